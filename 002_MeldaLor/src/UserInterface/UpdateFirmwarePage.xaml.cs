using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Threading;
using MeldaLor.RequestController;
using MeldaLor.InternetAccess;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Collections.Generic;
using MeldaLor.GalreraMessagesProvider;
using Infralution.Localization.Wpf;

namespace MeldaLor.UserInterface
{
    /// <summary>
    /// Interaction logic for UpdateFirmwarePage.xaml
    /// </summary>
    public partial class UpdateFirmwarePage : BasePage
    {
        /// <summary>
        /// Shared by every page instance and the background task. It holds the overview list loaded
        /// from the local file, and after a successful download it is replaced by the downloaded
        /// list.
        /// </summary>
        private static List<string> s_currentListOfFirmwareVersions;

        //for language
        private static System.Resources.ResourceManager m_rm;

        /// <summary>
        /// Each new page replaces the static resource manager and empties the static version list,
        /// so the last page built decides what the background task compares against.
        /// </summary>
        public UpdateFirmwarePage()
        {
            InitializeComponent();
            m_rm = new System.Resources.ResourceManager(
                             "MeldaLor.Properties.Resources",
                           typeof(UpdateFirmwarePage).Assembly);

            s_currentListOfFirmwareVersions = new List<string>();
            //register the page to the controller
            base.SetGuiHandler(UpdateGui);
        }

        //callback to post message to gui upon earlier Beginning a retrieveinternet
        public static RetrieveInternetCallback HANDLER_INTERNETTASK_ENDED
        {
            get { return new RetrieveInternetCallback(InternetTaskEnded); }
        }

        //proxy info is retrieved
        public static RetrieveInternetCallback HANDLER_PROXY_INFO_RETRIEVED
        {
            get { return new RetrieveInternetCallback(ProxyInfoRetrieved); }
        }

        //indication software overview file is read
        public static RetrieveInternetCallback HANDLER_OVERVIEW_FILE_RETRIEVED
        {
            get { return new RetrieveInternetCallback(OverviewFileRetrieved); }
        }

        //all firmware files are retrieved
        public static RetrieveInternetCallback HANDLER_ALL_FIRMWARE_RETRIEVED
        {
            get { return new RetrieveInternetCallback(AllFirmwareFilesRetrieved); }
        }


        /// <summary>
        /// Must run on the UI thread, because it touches WPF controls of the main window. It
        /// assumes the first window is MainWindow and that the grid, status bar, label and progress
        /// bar exist; the cast throws if the first window is another type.
        /// </summary>
        public static void SwitchInternetBusyStatus(bool a_on)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.Windows[0];

            if (mainWindow == null)
                return;

            Grid grid = (Grid)mainWindow.FindName("MainGrid");
            var statusBar = (StatusBar)grid.FindName("galreraStatusBar");
            Label busyLabel = (Label)statusBar.FindName("lb_internetbusy");
            ProgressBar busyBar = (ProgressBar)statusBar.FindName("internet_progressBar");

            if (a_on == true)
            {
                busyLabel.Visibility = Visibility.Visible;
                busyBar.Visibility = Visibility.Visible;
                busyBar.IsIndeterminate = true;
            }
            else
            {
                busyLabel.Visibility = Visibility.Hidden;
                busyBar.IsIndeterminate = false;
                busyBar.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only one download round runs at a time, guarded by
        /// FirmwareHandler.s_retrievingInternetData. The device version request is still sent on
        /// every visit, even when a download is already running.
        /// </summary>
        public override void RetrievePageInfo()
        {
            //if the internet task is already running, skip this..
            if (FirmwareHandler.s_retrievingInternetData == false)
            {
                FirmwareHandler.s_retrievingInternetData = true;

                //clear the list, in case the user repeatedly visits this page
                s_currentListOfFirmwareVersions.Clear();


                // The local overview list has to be loaded before the background task starts,
                // because GetNewFirmwareFiles compares the downloaded list against it.
                if (FirmwareHandler.FirmwareOverviewFileExists(s_currentListOfFirmwareVersions) == true)
                {
                    ls_box_firmware.Items.Clear();

                    foreach (string version in s_currentListOfFirmwareVersions)
                    {
                        ls_box_firmware.Items.Add(version);
                    }
                }

                //actives the update bar
                SwitchInternetBusyStatus(true);

                //launch task for retrieving new files
                ThreadPool.QueueUserWorkItem(InternetTask);
            }

            //current version
            List<GalreraCommand> commands = new List<GalreraCommand>();

            //retrieve new versions; write in page gui
            commands.Add(new GalreraCommand("read_firmware_versions"));
            Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GALRERA_Message(commands, E_MessageType.RequestAndResonse));
        }


        //post from GALRERA (read_firmware_versions), post from internet
        public override void UpdateGui(GALRERA_Message a_message)
        {
            // Serializes device replies and the internet-ready message on this page. Monitor.Exit
            // is not in a finally block, so an exception in a handler leaves the lock held.
            Monitor.Enter(this);

            switch (a_message.MESSAGETYPE)
            {
                //request from the gui to GALRERA, so we have to wait for an answer with the same message ID
                case E_MessageType.RequestAndResonse:

                    //handle each command
                    foreach (GalreraCommand command in a_message.COMMANDLIST)
                    {
                        switch (command.COMMANDTAG)
                        {
                            //answer on a window gui request
                            case "read_firmware_versions":
                                {
                                    Hashtable hTable = new Hashtable();
                                    if (command.GetParameterDictionary(hTable) == true)
                                    {
                                        // ToString throws NullReferenceException if the device
                                        // reply lacks any of these keys.
                                        lb_versionNumber.Content = hTable["GALRERA"].ToString();
                                        lb_OSversionNumber.Content = hTable["OS"].ToString();
                                        lb_FirwareversionNumber.Content = hTable["FIRMWARE"].ToString();
                                        lb_BootversionNumber.Content = hTable["BOOT"].ToString();
                                        lb_BuildDate.Content = hTable["BUILD-DATE"].ToString();
                                        lb_BuildWip.Content = hTable["BUILD-WIP"].ToString();
                                        lb_BuildOS.Content = hTable["BUILD-OS"].ToString();
                                    }
                                }
                                break;
                        }
                    }
                    break;

                case E_MessageType.InternetReady:
                    //reads the overview file and looks for differences with the current overview file
                    UpdateFirmwareInfo();

                    //switch off the internet busy status bar
                    SwitchInternetBusyStatus(false);
                    break;
            }

            Monitor.Exit(this);
        }


        /// <summary>
        /// Called from UpdateGui on an InternetReady message, before the busy bar is switched off.
        /// </summary>
        private static void UpdateFirmwareInfo()
        {
            MessageBox.Show("Functionality not implemented yet!");
        }

        /// <summary>
        /// Passes a null command list. UpdateGui's InternetReady branch never reads the command
        /// list.
        /// </summary>
        private static void SendInternetReadyToGui()
        {
            GALRERA_Message msg = new GALRERA_Message(null, E_MessageType.InternetReady);
            msg.RESPONSE_RESULT = E_MessageResult.Ok;
            Request_Response_Handler.INSTANCE.DispatchGalreraMessage(msg);
        }

        /// <summary>
        /// Runs on a thread-pool thread. AskProxyInfo then opens the dialog on its own STA thread,
        /// and the dialog is expected to report back through the callback it is given.
        /// </summary>
        private static void DispatchAskProxyInfo(object a_callback)
        {
            //Asks the proxy information in a seperate dialog executed by a thread from the threadpool
            FirmwareHandler.AskProxyInfo((RetrieveInternetCallback)a_callback);
        }

        /// <summary>
        /// Asks the proxy information on a thread from the threadpool
        /// </summary>
        private static void RetrieveProxyInfo()
        {
            //ask proxy info on a separate thread
            ThreadPool.QueueUserWorkItem(DispatchAskProxyInfo, HANDLER_PROXY_INFO_RETRIEVED);
        }


        private static void AllFirmwareFilesRetrieved(Object a_list)
        {
        }


        private static void OverviewFileRetrieved(Object a_list)
        {
        }


        //when we reached the task to retrieve the info from the internet in the RetrieveInternetCallbacks..
        private static void InternetTaskEnded(Object a_list)
        {
        }


        /// <summary>
        /// Asynchronous task that reads the software overview file at vrm internet site, compares it with the
        /// local variant and downloads new firmware, that is not yet in the overview file, in the local firmware directory
        /// Readme, a firmware update is not done by this application
        /// </summary>
        private static void InternetTask(object a_callback)
        {
            // Without a proxy the overview file is read directly on this pool thread. With a proxy
            // the flow continues in ProxyInfoRetrieved once the dialog answers.
            if (FirmwareHandler.IsProxyNeeded() == true)
            {
                RetrieveProxyInfo();
            }
            else
            {
                ReadSoftwareOverviewFile(true);
            }
        }



        /// <summary>
        /// The argument is true when the proxy credentials were given, false when the user gave up.
        /// On false, only the ready message is sent.
        /// </summary>
        private static void ProxyInfoRetrieved(object a_bool)
        {
            //retrieves the software list
            ReadSoftwareOverviewFile((bool)a_bool);
        }


        /// <summary>
        /// Given an build firmware file, extract the firmware filename from it
        /// </summary>
        /// <param name="a_string"></param>
        /// <returns></returns>
        private static string ExtractFirmwareFilename(string a_string)
        {
            // Returns "" when the line has no comma; the error box is shown on the calling
            // background thread. For example, "fw_1_2.bin,1.2" gives "fw_1_2.bin".
            string filename = "";

            //the filename lies before the ","
            int idx = a_string.IndexOf(',');
            if (idx != -1)
                filename = a_string.Substring(0, idx);
            else
                MessageBox.Show(m_rm.GetString("FILENAME_DOESNOT_EXIST", CultureManager.UICulture), m_rm.GetString("EXCEPTION", CultureManager.UICulture), MessageBoxButton.OK, MessageBoxImage.Error);
            
            return filename;
        }


        /// <summary>
        /// Entries are removed from the retrieved list, not the iterated one, so the loop stays
        /// valid. Any entry that failed is left out of the saved overview, and it is tried again on
        /// the next visit.
        /// </summary>
        private static void RetrieveFirmwareFiles(List<string> a_listOfToRetrieveFiles, List<string> a_listOfRetrievedfirmwareFiles)
        {
            foreach (string firmwareFile in a_listOfToRetrieveFiles)
            {
                //retrieve new firmware file
                if (FirmwareHandler.RetrieveFirmwareFile(ExtractFirmwareFilename(firmwareFile)) == false)
                {
                    //remove the unsuccessfully retrieved filename from the overview file
                    a_listOfRetrievedfirmwareFiles.Remove(firmwareFile);
                }
            }
        }


        /// <summary>
        /// Every path must send InternetReady and clear s_retrievingInternetData. Otherwise the
        /// busy bar stays on and later visits never start a new download.
        /// </summary>
        private static void ReadSoftwareOverviewFile(bool a_bool)
        {
            if (a_bool == true)
            {
                try
                {
                    //retrieve new overview file, returns updated list
                    List<string> tmpList = FirmwareHandler.RetrieveSoftwareOverviewFile();

                    //compare with current overview file
                    List<string> newFirmwareFiles = GetNewFirmwareFiles(s_currentListOfFirmwareVersions, tmpList);

                    //retrieve new firmware files, remove them from overview file if they are not retrieved
                    RetrieveFirmwareFiles(newFirmwareFiles, tmpList);

                    //write the new list in the local file, for next time
                    s_currentListOfFirmwareVersions = tmpList;
                    // RetrieveSoftwareOverviewFile returns null on any failure. That null reaches
                    // GetNewFirmwareFiles and throws NullReferenceException, which the catch below
                    // turns into a plain ready message.
                    FirmwareHandler.UpdateFirmwareOverviewFile(s_currentListOfFirmwareVersions);

                    //if all finished,send ok to the gui
                    SendInternetReadyToGui();

                    //update is ready
                    FirmwareHandler.s_retrievingInternetData = false;
                }
                catch (WebException )
                {
                    //most likely internet is down or proxy does not work, take the local copy
                    SendInternetReadyToGui();

                    //update is ready
                    FirmwareHandler.s_retrievingInternetData = false;
                }
                catch (NullReferenceException )
                {
                    SendInternetReadyToGui();

                    //update is ready
                    FirmwareHandler.s_retrievingInternetData = false;
                }
                catch (Exception e)
                {
                    SendInternetReadyToGui();

                    //update is ready
                    FirmwareHandler.s_retrievingInternetData = false;
                    // The message box goes through the request handler on a pool thread, not
                    // directly from here.
                    ThreadPool.QueueUserWorkItem(Request_Response_Handler.INSTANCE.DispatchMessageBox, e.Message);
                }
            }
            else
            {
                SendInternetReadyToGui();

                //update is ready
                FirmwareHandler.s_retrievingInternetData = false;
            }
        }

        /// <summary>
        /// Exact string match on whole lines. A changed line for the same file counts as new, and
        /// duplicate lines in the retrieved list are each added.
        /// </summary>
        private static List<string> GetNewFirmwareFiles(List<string> a_currentList, List<string> a_retrievedList)
        {
            List<string> newList = new List<string>();

            foreach (string firmwareFile in a_retrievedList)
            {
                if (a_currentList.Contains(firmwareFile) == false)
                {
                    newList.Add(firmwareFile);
                }
            }
            return newList;
        }

        private void bt_updateFromFile_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Functionality not implemented yet!");
        }

        private void bt_updateFirmware_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Functionality not implemented yet!");
        }
    }
}
