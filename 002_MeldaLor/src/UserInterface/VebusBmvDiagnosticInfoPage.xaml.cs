/*
 * A page that asks the modem for its VE.Bus/BMV diagnostic text and shows it in a text box.
 * RetrievePageInfo clears the box and dispatches the read. The reply comes back through UpdateGui,
 * which fills the box with the reformatted text from GetParameterValue. The save and email buttons
 * are enabled only while the box holds text. The email path writes the text to a timestamped file
 * under the roaming application data folder and attaches it to a mail dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Infralution.Localization.Wpf;
using Microsoft.Win32;
using MeldaLor.InternetAccess;
using MeldaLor.RequestController;
using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor.UserInterface
{
    /// <summary>
    /// Interaction logic for VebusBmvDiagnosticInfoPage.xaml
    /// </summary>
    public partial class DiagnosticInfoPageVebusBmv : BasePage
    {
        /// <summary>
        /// Static, so every new page instance replaces the one shared ResourceManager.
        /// </summary>
        private static ResourceManager m_rm;

        public DiagnosticInfoPageVebusBmv()
        {
            InitializeComponent();
            m_rm = new ResourceManager("MeldaLor.Properties.Resources", typeof(DiagnosticInfoPageVebusBmv).Assembly);
            this.SetGuiHandler(new GUI_HANDLER(UpdateGui));
        }


        /// <summary>
        /// Does nothing when no modem is connected. Clearing the box first leaves the save and
        /// email buttons disabled until a reply arrives.
        /// </summary>
        public override void RetrievePageInfo()
        {
            if (Request_Response_Handler.INSTANCE.VGRCONNECTED)
            {
                txt_box_diag.Clear();
                UpdateButtons();
                GalreraCommand readCmd = new GalreraCommand("read_vebus_bmv_diagnostic_info");
                // With an empty value, GetSendString sends only the setting's command text for
                // this tag.
                readCmd.VALUE = "";

                List<GalreraCommand> cmdList = new List<GalreraCommand> { readCmd };
                Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GALRERA_Message(cmdList, E_MessageType.RequestAndResonse));
            }
        }

        private void bt_save_diag_Click(object sender, RoutedEventArgs e)
        {
            //Set up SaveFile dialog
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.DefaultExt = ".txt";
            sfd.Filter = "Text documents(.txt)|*.txt";
            // ShowDialog returns a nullable bool; null or false means the user cancelled.
            if (!(sfd.ShowDialog() ?? false))
            {
                return;
            }

            // Closed in finally, so the file handle is released even when writing fails.
            StreamWriter writer = null;
            try
            {
                string fileName = sfd.FileName;
                writer = File.CreateText(fileName);
                writer.Write(this.txt_box_diag.Text);
            }
            catch (Exception ex) { Request_Response_Handler.INSTANCE.DispatchMessageBox(ex.Message); }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
		}
		
		private void bt_email_diag_Click(object sender, RoutedEventArgs e)
		{
		    StreamWriter writer = null;
            // Files go to the roaming application data folder, under MeldaLor\EmailDiag.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\MeldaLor";
		    if(!Directory.Exists(localAppData))
                Directory.CreateDirectory(localAppData);

            string fileName = "DiagInfo";
            // The timestamp changes each second, so two clicks within the same second produce the
            // same name and CreateText overwrites the file.
            string suffix = DateTime.Now.ToString("MMddyy_HHmmss");
            fileName = localAppData + "\\EmailDiag\\" + fileName + suffix + ".txt";
            
            try
            {
                if (!Directory.Exists(localAppData + "\\EmailDiag"))
                    Directory.CreateDirectory(localAppData + "\\EmailDiag");

                //Delete old files if any exist
                var emailDiagDir = new DirectoryInfo(localAppData + "\\EmailDiag");
                var emailDiagFiles = emailDiagDir.GetFiles("*.txt");
                foreach (FileInfo file in emailDiagFiles)
                {
                    if (file.Name != fileName + suffix + ".txt")
                        file.Delete();
                }

                // Flushed before the mail dialog attaches the file; closed in finally.
                writer = File.CreateText(fileName);
			    writer.Write(this.txt_box_diag.Text);
			    writer.Flush();
				// The flushed file is attached to a mail titled Diagnostic info, and the mail
				// dialog is shown.
				MapiMailMessage message = new MapiMailMessage("Diagnostic info");
				message.Files.Add(fileName);
				message.ShowDialog();
            }
            catch (Exception ex)
            {
                Request_Response_Handler.INSTANCE.DispatchMessageBox(ex.Message);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
		}

        /// <summary>
        /// Holds the page's monitor across the update so that overlapping handler calls run one at
        /// a time. Results other than Ok and Failed are ignored.
        /// </summary>
        public override void UpdateGui(GALRERA_Message a_message)
        {
            Monitor.Enter(this);

            if (a_message.RESPONSE_RESULT == E_MessageResult.Ok) //Request was successfull
            {
                string value;
                switch (a_message.MESSAGETYPE) //Split between different response handles
                {
                    case E_MessageType.RequestAndResonse:
                        foreach (GalreraCommand cmd in a_message.COMMANDLIST)
                        {
                            switch (cmd.COMMANDTAG)
                            {
                                case "read_vebus_bmv_diagnostic_info":
                                    value = cmd.GetParameterValue();
                                    // GetParameterValue has already removed the reply wrapper and
                                    // split the text into labelled lines.
                                    this.txt_box_diag.Text = value;
                                    break;
                            }
                        }
                        break;
                    case E_MessageType.RequestOnly:
                    case E_MessageType.ResponseOnly:
                        break;
                    case E_MessageType.InternetReady:
                        // This message type carries no reply data; it only clears the firmware
                        // page's internet-busy flag.
                        UpdateFirmwarePage.SwitchInternetBusyStatus(false);
                        break;
                    default:
                        break;
                }
                // Re-checks the buttons because the text box may have just been filled.
                UpdateButtons();

            }
            else if (a_message.RESPONSE_RESULT == E_MessageResult.Failed) // Write failed
            {
                // The localised RECEIVE_NOT_OK text is shown from a thread-pool thread, so this
                // handler does not wait on the message box.
                ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), m_rm.GetString("RECEIVE_NOT_OK", CultureManager.UICulture));
            }

            Monitor.Exit(this);
        }

        /// <summary>
        /// Both buttons follow the same rule: enabled exactly when the box is non-empty.
        /// </summary>
        public void UpdateButtons() 
        {
            if (this.txt_box_diag.Text != "")
            {
                this.bt_email_diag.IsEnabled = true;
                this.bt_save_diag.IsEnabled = true;
            }
            else
            {
                this.bt_email_diag.IsEnabled = false;
                this.bt_save_diag.IsEnabled = false;
            }
        }
    }
}
