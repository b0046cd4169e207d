using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows;
using Infralution.Localization.Wpf;
using Microsoft.Win32;
using MeldaLor.InternetAccess;
using MeldaLor.RequestController;
using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor.UserInterface
{
  /// <summary>
  /// Interaction logic for GsmDiagnosticInfoPage.xaml.
  /// </summary>
  public partial class DiagnosticInfoPageGsm : BasePage
  {
    /// <summary>
    /// Static, so all instances share it, and each constructor replaces it with a new manager over
    /// the same resources.
    /// </summary>
    static private ResourceManager m_rm;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagnosticInfoPageGsm" />
    /// class and sets the GUI handler in the base class.
    /// </summary>
    public DiagnosticInfoPageGsm()
    {
      InitializeComponent();
      // sent resource from c# code
      m_rm = new ResourceManager(@"MeldaLor.Properties.Resources", typeof(DiagnosticInfoPageGsm).Assembly);
     SetGuiHandler(UpdateGui);
    }

    /// <summary>
    /// Retrieves the page info.
    /// </summary>
    public override void RetrievePageInfo()
    {
      // don't try to read info when there is no connection
      if (!Request_Response_Handler.INSTANCE.VGRCONNECTED) return;

      // Clearing the text before UpdateButtons disables Save and E-mail until a reply fills the
      // box again.
      txt_box_diag.Clear();

      // Update the buttons
      UpdateButtons();

      GalreraCommand command = new GalreraCommand("read_gsm_diagnostic_info");
      // The read command carries no parameter.
      command.VALUE = "";

      List<GalreraCommand> commandlist = new List<GalreraCommand>();

      commandlist.Add(command);

      // The reply is handled in UpdateGui, which fills txt_box_diag when the command tag matches.
      Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GALRERA_Message(commandlist, E_MessageType.RequestAndResonse));
    }

    /// <summary>
    /// Diagnostic info should be saved to txt file
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void bt_save_diag_Click(object sender, RoutedEventArgs e)
    {
      // Declared outside the try so that finally can close it even if Write throws.
      StreamWriter sw = null;

      // Configure save file dialog box
      Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
      dlg.DefaultExt = ".txt"; // Default file extension 
      dlg.Filter = "Text documents(.txt)|*.txt"; // Filter files by extension 

      // Show save file dialog box
      Nullable<bool> result = dlg.ShowDialog();
      // Process save file dialog box results
      if (result == false || result == null)
      {
        // A cancelled or closed dialog writes nothing.
        return;
      }

      try
      {
        // Save document
        string filename = dlg.FileName;
        // CreateText overwrites any existing file of the same name.
        sw = File.CreateText(filename);
        sw.Write(txt_box_diag.Text);
      }
      catch (Exception ex)
      {
        Request_Response_Handler.INSTANCE.DispatchMessageBox(ex.Message);
      }
      finally
      {
        if (sw != null) sw.Close();
      }
    }

    /// <summary>
    /// Email of diag info begins
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void bt_email_diag_Click(object sender, RoutedEventArgs e)
    {
      StreamWriter sw = null;
      // foldername eventually is <ApplicationData>/MeldaLor/EmailDiag/DiagInfoMMddyy_HHmmss.txt
      string folderName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
      folderName += @"\MeldaLor";
      // create folder if necessary
      if (!System.IO.Directory.Exists(folderName))
      {
        System.IO.Directory.CreateDirectory(folderName);
      }

      string filename = @"DiagInfo";

      // we create file name with current datetime. This gives the possibility to have multiple files
      string time = DateTime.Now.ToString("MMddyy_HHmmss");
      // The timestamp has one-second resolution, so two e-mails within the same second get the
      // same name and the second overwrites the first.
      filename = folderName + @"\EmailDiag\" + filename + time + ".txt";
      try
      {
        if (!System.IO.Directory.Exists(folderName + @"\EmailDiag"))
        {
          System.IO.Directory.CreateDirectory(folderName + @"\EmailDiag");
        }
        else
        {
          // folder already exists, try to delete existing files
          System.IO.DirectoryInfo emailDiagDir = new DirectoryInfo(folderName + @"\EmailDiag");
          // Only .txt files in EmailDiag are considered for removal.
          System.IO.FileInfo[] emailDiagFiles = emailDiagDir.GetFiles("*.txt");
          foreach (System.IO.FileInfo file in emailDiagFiles)
          {
            // make sure we don't remove the current file
            if (file.Name != (filename + time + ".txt")) file.Delete();
          }
        }

        // Flushed before the mail dialog attaches the file; closed in finally.
        sw = File.CreateText(filename);
        sw.Write(txt_box_diag.Text);
        sw.Flush();
        MapiMailMessage email = new MapiMailMessage("Diagnostic info");
        email.Files.Add(filename);
        email.ShowDialog();
      }
      catch (Exception ex)
      {
        Request_Response_Handler.INSTANCE.DispatchMessageBox(ex.Message);
      }
      finally
      {
        if (sw != null) sw.Close();
      }
    }

    #region IPage implementation

    /// <summary>
    /// Called by the Request_Response_Handler instance to update
    /// the received gui values.
    /// </summary>
    /// <param name="a_message"></param>
    public override void UpdateGui(GALRERA_Message a_message)
    {
      // Locks on the page instance so that concurrent calls apply one message at a time.
      lock (this)
      {
        // Text and buttons change only on Ok. Failed shows a localized error on a pool thread, and
        // any other result is ignored.
        if (a_message.RESPONSE_RESULT == E_MessageResult.Ok)
        {
          switch (a_message.MESSAGETYPE)
          {
            case E_MessageType.RequestAndResonse:
              foreach (GalreraCommand command in a_message.COMMANDLIST)
              {
                switch (command.COMMANDTAG)
                {
                  case "read_gsm_diagnostic_info":
                    // Every command in the list with this tag overwrites the text, so the last one
                    // wins.
                    string result = command.GetParameterValue();
                    txt_box_diag.Text = result;
                    break;
                }
              }
              break;
            case E_MessageType.InternetReady:
              // An internet-ready message clears the busy status on the firmware page, not on this
              // one.
              UpdateFirmwarePage.SwitchInternetBusyStatus(false); 
              break;
          }

          // Update the buttons
          UpdateButtons();
        }
        // Problems reading back
        else if (a_message.RESPONSE_RESULT == E_MessageResult.Failed)
        {
          // start a new thread to dispatch the error-message
          ThreadPool.QueueUserWorkItem(new
                                      WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), m_rm.GetString("RECEIVE_NOT_OK", CultureManager.UICulture));
        }
      }
    }

    /// <summary>
    /// Updates the buttons.
    /// </summary>
    public void UpdateButtons()
    {
      // Save and E-mail are enabled only while there is diagnostic text to write.
      if (txt_box_diag.Text != "")
      {
        bt_email_diag.IsEnabled = true;
        bt_save_diag.IsEnabled = true;
      }
      else
      {
        bt_email_diag.IsEnabled = false;
        bt_save_diag.IsEnabled = false;
      }
    }

    #endregion
  }
}
