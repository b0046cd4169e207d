using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows;
using Infralution.Localization.Wpf;
using MeldaLor.InternetAccess;
using MeldaLor.RequestController;
using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor.UserInterface
{
  /// <summary>
  /// Interaction logic for GprsDiagnosticInfoPage.xaml.
  /// </summary>
  public partial class DiagnosticInfoPageGprs : BasePage
  {
    static private ResourceManager m_rm;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagnosticInfoPageGprs" />
    /// class and sets the GUI handler in the base class.
    /// </summary>
    public DiagnosticInfoPageGprs()
    {
      InitializeComponent();
      m_rm = new ResourceManager(@"MeldaLor.Properties.Resources", typeof(DiagnosticInfoPageGprs).Assembly);
      SetGuiHandler(UpdateGui);
    }

    /// <summary>
    /// Reads the GPRS diagnostic info from the GALRERA; UpdateGui shows the reply.
    /// </summary>
    public override void RetrievePageInfo()
    {
      if (!Request_Response_Handler.INSTANCE.VGRCONNECTED) return;

      txt_box_diag.Clear();
      UpdateButtons();

      List<GalreraCommand> commandlist = new List<GalreraCommand>();
      commandlist.Add(new GalreraCommand("read_gprs_diagnostic_info"));
      Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GALRERA_Message(commandlist, E_MessageType.RequestAndResonse));
    }

    /// <summary>
    /// Saves the diagnostic info to a text file the user picks.
    /// </summary>
    private void bt_save_diag_Click(object sender, RoutedEventArgs e)
    {
      Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
      dlg.DefaultExt = ".txt";
      dlg.Filter = "Text documents(.txt)|*.txt";
      if (dlg.ShowDialog() != true) return;

      try
      {
        File.WriteAllText(dlg.FileName, txt_box_diag.Text);
      }
      catch (Exception ex)
      {
        Request_Response_Handler.INSTANCE.DispatchMessageBox(ex.Message);
      }
    }

    /// <summary>
    /// Writes the diagnostic info to &lt;ApplicationData&gt;\MeldaLor\EmailDiag and attaches it to a new
    /// mail message.
    /// </summary>
    private void bt_email_diag_Click(object sender, RoutedEventArgs e)
    {
      string folderName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\MeldaLor\EmailDiag";
      string filename = folderName + @"\GprsInfo" + DateTime.Now.ToString("MMddyy_HHmmss") + ".txt";
      try
      {
        Directory.CreateDirectory(folderName);
        foreach (FileInfo file in new DirectoryInfo(folderName).GetFiles("*.txt"))
        {
          file.Delete();
        }
        File.WriteAllText(filename, txt_box_diag.Text);

        MapiMailMessage email = new MapiMailMessage("Diagnostic info");
        email.Files.Add(filename);
        email.ShowDialog();
      }
      catch (Exception ex)
      {
        Request_Response_Handler.INSTANCE.DispatchMessageBox(ex.Message);
      }
    }

    /// <summary>
    /// Called by the Request_Response_Handler instance to update
    /// the received gui values.
    /// </summary>
    public override void UpdateGui(GALRERA_Message a_message)
    {
      lock (this)
      {
        if (a_message.RESPONSE_RESULT == E_MessageResult.Ok)
        {
          if (a_message.MESSAGETYPE == E_MessageType.RequestAndResonse)
          {
            foreach (GalreraCommand command in a_message.COMMANDLIST)
            {
              if (command.COMMANDTAG == "read_gprs_diagnostic_info")
              {
                txt_box_diag.Text = command.GetParameterValue();
              }
            }
          }
          else if (a_message.MESSAGETYPE == E_MessageType.InternetReady)
          {
            UpdateFirmwarePage.SwitchInternetBusyStatus(false);
          }
          UpdateButtons();
        }
        else if (a_message.RESPONSE_RESULT == E_MessageResult.Failed)
        {
          ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), m_rm.GetString("RECEIVE_NOT_OK", CultureManager.UICulture));
        }
      }
    }

    /// <summary>
    /// Save and E-mail are enabled only while there is diagnostic text.
    /// </summary>
    public void UpdateButtons()
    {
      bt_email_diag.IsEnabled = txt_box_diag.Text != "";
      bt_save_diag.IsEnabled = txt_box_diag.Text != "";
    }
  }
}
