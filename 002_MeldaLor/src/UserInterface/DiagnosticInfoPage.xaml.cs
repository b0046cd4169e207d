/*
 * Shows the diagnostic report the device returns, and lets the user save it to a text file or
 * attach it to a new mail message. RetrievePageInfo sends a single "read_diagnostic_info" request,
 * and the reply arrives in UpdateGui, which fills the text box. Both buttons stay disabled while
 * the text box is empty, so saving and mailing only ever act on a received report. UpdateGui also
 * handles the InternetReady signal and reports failed replies through a message box queued on the
 * thread pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using MeldaLor.GalreraMessagesProvider;
using MeldaLor.RequestController;
using MeldaLor.InternetAccess; 

namespace MeldaLor.UserInterface{

    public partial class DiagnosticInfoPage:BasePage
    {
        //ResourceManager
        private static System.Resources.ResourceManager m_rm;
        
        /// <summary>
        /// Public instance field holding this page's short name.
        /// </summary>
        public string m_Name = "diagnostic";
               
        public  DiagnosticInfoPage():base(){
            InitializeComponent();
            // The static manager is rebuilt on every construction, and all instances share the
            // last one. UpdateGui uses it to look up localized error text.
            m_rm = new System.Resources.ResourceManager("MeldaLor.Properties.Resources",
                                                        typeof(DiagnosticInfoPage).Assembly);
            // Wraps UpdateGui in the GUI_HANDLER delegate and hands it to the base page's
            // SetGuiHandler.
            SetGuiHandler(new GUI_HANDLER(UpdateGui));
        }
        public override void RetrievePageInfo()
        {            
            // When no connection is flagged, nothing is cleared or sent, so the previous report
            // and button states stay as they were.
            if (!Request_Response_Handler.INSTANCE.VGRCONNECTED)
            {
                return;
            }

            txt_box_diag.Clear();
            // The box was just cleared, so this disables both buttons until a reply fills it
            // again.
            UpdateButtons();

            List<GalreraCommand> commandList = new List<GalreraCommand>();
            GalreraCommand command = new GalreraCommand("read_diagnostic_info");
            // The read command carries no value of its own, only the tag that UpdateGui matches in
            // the reply.
            command.VALUE = "";
            commandList.Add(command);

            // The reply is expected to come back as a RequestAndResonse message with the same
            // command tag, which UpdateGui uses to fill the text box.
            Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GALRERA_Message(commandList, E_MessageType.RequestAndResonse));

        }      

        /// <summary>
        /// Writes the report text to the chosen file, replacing any existing file of that name.
        /// Errors are shown in a message box, and finally closes the writer even when Write throws.
        /// </summary>
        private void bt_save_diag_Click(object sender, RoutedEventArgs e)
        {
            // Stays null if the dialog is cancelled or CreateText throws, which is how the finally
            // block knows whether there is a writer to close.
            StreamWriter file = null;
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".txt"; // Default file extension
            dlg.Filter = "Text documents(.txt)|*.txt";
      

            // Show save file dialog box
            bool? result = dlg.ShowDialog();
                        

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                try
                {
                    String filename = dlg.FileName;
                  
                   
                    
                    // CreateText opens the file for UTF-8 text.
                    file = File.CreateText(filename);
                    file.Write(txt_box_diag.Text);                  
                    
                    
                }
                catch (Exception ex)
                {
                    Request_Response_Handler.INSTANCE.DispatchMessageBox(ex.Message);
                }
                finally
                {
                    if (file != null)
                    {
                        file.Close();
                    }
                }

            }
                       

        }
        /// <summary>
        /// Writes the report to a timestamped text file under the application data folder, in its
        /// EmailDiag subfolder, then attaches it to a new mail message in the default client. A
        /// failure along the way is shown in a message box.
        /// </summary>
        private void bt_email_diag_Click(object sender, RoutedEventArgs e)
        {
            StreamWriter file = null;

            //file handling
            //----------------------------------------------------------------
            String appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The MeldaLor folder is created outside the try block, so an exception from
            // CreateDirectory here is not turned into a message box.
            appDataDir += "\\MeldaLor";
            if (!Directory.Exists(appDataDir))
            {
                //create new folder
                Directory.CreateDirectory(appDataDir);
            }

         

            //get filenames of files
            String filename  = "DiagInfo";
            String timestamp;
            //create prefix - format 072610_083030
            timestamp = DateTime.Now.ToString(@"MMddyy_HHmmss");

            // The result is ApplicationData\MeldaLor\EmailDiag\DiagInfo plus the timestamp plus
            // .txt, so each press gets a name down to the second.
            filename = appDataDir + "\\EmailDiag\\" + filename + timestamp + ".txt";

                    
           


            try{
                //prepare filestream for writing
                if (!Directory.Exists(appDataDir + "\\EmailDiag"))
                {
                    //create new folder
                    Directory.CreateDirectory(appDataDir + "\\EmailDiag");
                }

                //delete old data here
                DirectoryInfo dir = new DirectoryInfo(appDataDir + "\\EmailDiag");
                // Lists the .txt files already in EmailDiag before the new report is created.
                FileInfo[] diaginfoFiles = dir.GetFiles("*.txt");
                foreach (FileInfo tempFile in diaginfoFiles)
                {
                    if (tempFile.Name == filename + timestamp + ".txt")
                    {
                        //do not delete right now
                    }
                    else
                    {
                       tempFile.Delete();
                    }

                }

                // Flushed before the mail dialog attaches the file; closed in finally.
                file = File.CreateText(filename);
                file.Write(txt_box_diag.Text);
                file.Flush();

                //now show email dialog
                MapiMailMessage message = new MapiMailMessage("Diagnostic info");
                // The attachment is added by path, so the report must already be flushed to disk
                // at this point.
                message.Files.Add(filename);
                message.ShowDialog();
            
            }
            catch (Exception ex)
            {
                Request_Response_Handler.INSTANCE.DispatchMessageBox(ex.Message);
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
               
            }
            
        }

        //---------------------------------
        //Response
        //---------------------------------
        public override void UpdateGui(GALRERA_Message a_message)
        {
            // Locking on the page serializes concurrent calls to UpdateGui, so reply handling and
            // button updates do not interleave.
            lock (this)
            {
                if (a_message.RESPONSE_RESULT == E_MessageResult.Ok)
                {
                    switch(a_message.MESSAGETYPE)
                    {
                            
                        // A reply may carry several commands, and only the "read_diagnostic_info"
                        // one changes the text box.
                        case E_MessageType.RequestAndResonse:
                            foreach (GalreraCommand command in a_message.COMMANDLIST)
                            {
                                switch (command.COMMANDTAG)
                                {
                                    case "read_diagnostic_info":
                                        String value = command.GetParameterValue();
                                        txt_box_diag.Text = value;
                                            
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                            //SIGNALING TO HANDLE INTERNET READY
                         case E_MessageType.InternetReady:
                            // Clears the internet busy status through UpdateFirmwarePage's static
                            // method.
                            UpdateFirmwarePage.SwitchInternetBusyStatus(false);
                            break;
                            
                            default:
                            break;
                    }
                    // Runs for every Ok message, so the buttons follow whatever text the box holds
                    // after this reply.
                    UpdateButtons();
                }
                else if (a_message.RESPONSE_RESULT == E_MessageResult.Failed)
                {
                    // The message box is dispatched on a thread-pool thread with the
                    // RECEIVE_NOT_OK string in the current UI culture. Results that are neither Ok
                    // nor Failed are ignored.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), m_rm.GetString("RECEIVE_NOT_OK", Infralution.Localization.Wpf.CultureManager.UICulture));
                }
            }
        }

        //---------------------------------
        //HELPERS
        //---------------------------------
        public void UpdateButtons()
        {
            // Both buttons are enabled or disabled together.
            if (txt_box_diag.Text == "")
            {
               //just disable buttons
                bt_email_diag.IsEnabled = false;
                bt_save_diag.IsEnabled = false;
            }
            else
            {
                bt_email_diag.IsEnabled = true;
                bt_save_diag.IsEnabled = true;
            }   
        }
    }
}
