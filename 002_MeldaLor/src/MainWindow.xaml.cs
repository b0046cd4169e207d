using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Resources;
using Infralution.Localization.Wpf;

using MeldaLor.InternetAccess;
using MeldaLor.RequestController;
using MeldaLor.GalreraMessagesProvider;
using MeldaLor.UserInterface;

namespace MeldaLor
{
    /// <summary>
    /// This is the main screen of the GALRERA-Configure application.
    /// This screen allows the end user to view/modify setting of GALRERA device 
    /// and view/modify GALRERA device statistics.        
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Starts with the "no device" text; LinkOn and LinkDown replace it through SetImageText,
        /// and the bound GALRERA_TEXT block follows each change.
        /// </summary>
        readonly private ObservableString connectedText = new ObservableString(MeldaLor.Properties.Resources.NO_GALRERA);

        /// <summary>
        /// When false, the next OnItemSelected call is swallowed and the flag is set back to true,
        /// so exactly one selection event is skipped.
        /// </summary>
        private bool triggerOnItemSelected = true;
        /// <summary>
        /// Static, so it is shared by every MainWindow; it holds the page that LinkOn navigates
        /// back to after a reconnect.
        /// </summary>
        private static BasePage currentPage;
        private static ResourceManager resourceManager;

        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Static and filled with Add in the constructor, so building a second MainWindow in one
        /// process throws on the duplicate keys.
        /// </summary>
        private static readonly Dictionary<PageType, UiPage> pages = new Dictionary<PageType, UiPage>();
        public const PageType DefaultPage = PageType.GENERAL_SETTINGS;

        public MainWindow()
        {
            // Init the GUI components.
            this.InitializeComponent();

            resourceManager = new ResourceManager("MeldaLor.Properties.Resources", typeof(MainWindow).Assembly);

            // Set all text blocks to process the displayed data, as defined by the application.
            this.GALRERA_TEXT.DataContext = connectedText;

            // + Create all the sub-pages, handing over the reference to the menu-item that triggers them.
            pages.Add(PageType.CONNECT_GALRERA, new UiPage(null, new PleaseConnectGALRERA()));
            // Each selector is the TreeViewItem from the XAML; GetPage(TreeViewItem) maps a
            // clicked item back to its page by reference.
            pages.Add(PageType.GENERAL_SETTINGS, new UiPage(this.Change_General_Settings, new GeneralSettingsPage()));
            pages.Add(PageType.GSM_SETTINGS, new UiPage(this.Change_GSM_Settings, new GSM_SettingsPage()));
            pages.Add(PageType.NETWORK_SETTINGS, new UiPage(this.Change_Network_Settings, new NetworkSettingsPage()));
            pages.Add(PageType.FACTORY_SETTINGS, new UiPage(this.Restore_Factory_Settings, new FactorySettingPage()));
            pages.Add(PageType.UPDATE_FIRMWARE, new UiPage(this.Update_Firmware, new UpdateFirmwarePage()));

            // Diagnostic pages follow the same pattern; their selectors live in
            // Diagnostic_actions, which SetSelectedItems also clears.
            pages.Add(PageType.DIAGNOSTIC_INFO, new UiPage(this.Show_diag_info, new DiagnosticInfoPage()));
            pages.Add(PageType.DIAGNOSTIC_INFO_VEBUS_BMV, new UiPage(this.Show_diag_VEBus_BMV, new DiagnosticInfoPageVebusBmv()));
            pages.Add(PageType.DIAGNOSTIC_INFO_GPRS, new UiPage(this.Show_diag_GPRS, new DiagnosticInfoPageGprs()));
            pages.Add(PageType.DIAGNOSTIC_INFO_SMS, new UiPage(this.Show_diag_GSM, new DiagnosticInfoPageGsm()));
            pages.Add(PageType.STORED_TRACES, new UiPage(this.Stored_traces, new StoreTracesPage()));
            pages.Add(PageType.LIVE_SMS_TRACE, new UiPage(this.Live_SMS_trace, new LiveSMSTracePage()));

            // Set the default startup page.
            currentPage = GetPage(DefaultPage);
            // Indicate that triggering of an item selected event is currently turned on.
            triggerOnItemSelected = true;

            // Connect the request/response handler to this GUI's update-routine
            Request_Response_Handler.INSTANCE.SetGuiHandler(new WINDOW_GUI_HANDLER(UpdateGui));

            //+ Set the language to all elements of the application.
            SetLanguage();

            //+ Connect a delegate that is called whenever an item is selected from the TreeView-Menu
            foreach (var kvp in pages)
            {
                // CONNECT_GALRERA has a null selector and is skipped here, so it can only be reached
                // through code, never from the menu.
                TreeViewItem selector = kvp.Value.Selector;   // verwijzing naar de TreeViewItem uit het menu
                if (selector != null)
                {
                    selector.Selected += OnItemSelected;
                }
            }
            this.Closing += MainWindow_Closing;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Start on the main page.
            frame1.Navigate(GetPage(PageType.CONNECT_GALRERA));

            // Force startup-page to be active
            TreeViewItem START_PAGE = GetSelector(DefaultPage);
            // Selecting the item raises OnItemSelected, which only navigates when a device is
            // already connected; otherwise the connect page stays in the frame.
            START_PAGE.IsSelected = true;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(START_PAGE), START_PAGE);

            // Start the event handler thread.
            Request_Response_Handler.INSTANCE.Start();

            // Lastly initiate Auto Update.
            ThreadPool.QueueUserWorkItem(new WaitCallback(TriggerAutoUpdate), null);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow newWindow = new AboutWindow();
            newWindow.ShowDialog();
        }

        private void OnItemSelected(object sender, RoutedEventArgs e)
        {
            // Serializes selection handling with UpdateGuiInDispatherThread, which locks on the
            // same window object.
            lock (this)
            {
                if (triggerOnItemSelected)
                {
                    // A busy page keeps the frame where it is; the user gets a message box
                    // instead, shown from a pool thread so this handler does not block.
                    if (!currentPage.PageBusy())
                    {
                        TreeViewItem element = (TreeViewItem)sender;

                        // clear unselect' selected items , ....
                        SetSelectedItems(element);

                        // Selected bubbles up through parent items, so only the item that raised
                        // the event switches the page; bubbled copies just clear the other
                        // selections.
                        if (element == e.OriginalSource)
                        {
                            // Get the current page.
                            currentPage = GetPage(element);

                            // only activate page when we are connected
                            if (Request_Response_Handler.INSTANCE.VGRCONNECTED)
                            {
                                currentPage.firmwareVersionRemote = FirmwareVersion;

                                // de Navigate MOET maar 1 keer met de pagina aangeroepen worden anders
                                // wijkt de status van het DispatcherObject af van wat het moet zijn
                                // en wordt er dus een exceptie gegenereerd.
                                // Dus pagina's die in de pages{} buffer staan mogen niet opnieuw als argument
                                // in de Navigate-functie worden gezet!
                                frame1.Navigate(currentPage);
                                // The page is disabled while RetrievePageInfo runs so the user
                                // cannot edit fields that are still being filled.
                                currentPage.IsEnabled = false;
                                currentPage.RetrievePageInfo();
                                currentPage.IsEnabled = true;
                           }
                       }
                    }
                    else
                    {
                        // The message box runs on a pool thread through DispatchMessageBox, so the
                        // lock is not held while the user reads it.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), resourceManager.GetString("CANNOT_NAVIGATE", CultureManager.UICulture));
                    }
                }
                else
                {
                    // Reset the flag indicating we changed focus.
                    triggerOnItemSelected = true;
                }
            }
        }
        
        /// <summary>
        /// Language_MenuItem_Checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Language_MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            if (menuItem == null)
                return;

            // Remove the check mark from all items except
            // the one that is currently checked
            foreach (MenuItem item in ((MenuItem)menuItem.Parent).Items)
            {
                // The menu items are checkable, so a click can leave several checked; this keeps
                // exactly one checked.
                item.IsChecked = (item == menuItem);
            }

            switch (menuItem.Name)
            {
                case "english"  : App.SetCulture("en-US", true); break;
                case "dutch"    : App.SetCulture("nl-NL", true); break;
                // Any unknown item name falls back to English.
                default         : App.SetCulture("en-US", true); break;
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while firmware data is still being fetched from the internet; the
            // user must wait and close again.
            if (FirmwareHandler.s_retrievingInternetData)
            {
                MessageBox.Show(resourceManager.GetString("STILL_INTERNET", CultureManager.UICulture), resourceManager.GetString("INFORMATION", CultureManager.UICulture), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                e.Cancel = true;
            }
            else
            {
                if (Request_Response_Handler.INSTANCE != null)
                {
                    // Disposed here because WPF raises Closing before the window goes away and the
                    // handler thread must not outlive it.
                    Request_Response_Handler.INSTANCE.Dispose();
                }
            }
        }

        private void SetSelectedItems(TreeViewItem selectedItem)
        {
            foreach (TreeViewItem item in this.Settings_actions.Items)
            {
                if (item != selectedItem)
                {
                    item.IsSelected = false;
                }
            }
            foreach (TreeViewItem item in this.Diagnostic_actions.Items)
            {
                if (item != selectedItem)
                {
                    item.IsSelected = false;
                }
            }
        }

        private void TriggerAutoUpdate(object a_object)
        {
            // Runs on a pool thread from Window_Loaded, so a slow update check never blocks the
            // UI; the callback may therefore arrive off the dispatcher thread.
            string UpdateWebSite = MeldaLor.Properties.Settings.Default["UpdateWebSite"].ToString();
            string UpdateInfoFile = MeldaLor.Properties.Settings.Default["UpdateInfoFile"].ToString();
            AutoUpdate.AutoUpdate.DoUpdate(UpdateWebSite, UpdateInfoFile, this.CloseApplication);
        }


        private void CloseApplicationDispatcher(object a_object)
        {
            Application.Current.Shutdown();
        }

        private void SetLanguage()
        {
            string culture = CultureManager.UICulture.IetfLanguageTag;
            // Only the two supported cultures tick a menu item; any other culture leaves both
            // unticked.
            switch (culture)
            {
                case "nl-NL":
                    ((MenuItem)menu1.FindName("dutch")).IsChecked = true;
                    break;
                case "en-US":
                    ((MenuItem)menu1.FindName("english")).IsChecked = true;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Show appropriate page refelction link situation
        /// </summary>
        /// <param name="a_connected"></param>
        private void UpdateConnectedPage(bool a_connected)
        {
            // On connect the remembered page is shown again and refreshed with the device's
            // firmware version.
            if (a_connected)
            {
                // start GUI as it should be
                currentPage.firmwareVersionRemote = FirmwareVersion;                
                frame1.Navigate(currentPage);
                currentPage.RetrievePageInfo();
            }
            else
            {
                // On disconnect every page is cleared so stale device data is not shown after the
                // next connection.
                ResetAllPages();
                frame1.Navigate(GetPage(PageType.CONNECT_GALRERA));
            }
        }

        private void SetImageText(object a_text)
        {
            connectedText.Value = a_text.ToString();
        }

        private void UpdateGuiInDispatherThread(object a_object)
        {
            lock (this)
            {
                // UpdateGui always wraps the message in a one-element object array, so index 0 is
                // the GALRERA_Message.
                object[] parameters = (object[])a_object;
                GALRERA_Message l_message = (GALRERA_Message)parameters[0];

                try
                {

                    switch (l_message.MESSAGETYPE)
                    {
                        case E_MessageType.GalreraTrace:
                            break;

                        case E_MessageType.RequestAndResonse:
                            // Responses go to whatever page is in the frame right now; a page that
                            // was navigated away from no longer gets its reply.
                            BasePage l_page = (BasePage)frame1.Content;
                            l_page.m_guiHandler(l_message);
                            break;

                        case E_MessageType.LinkOn:
                            Image l_galreraImg = (Image)this.FindName("GALRERA_IMAGE");
                            l_galreraImg.Source = new BitmapImage(new Uri("images/galrera.png", UriKind.Relative));

                            FirmwareVersion = Request_Response_Handler.INSTANCE.m_cal.FirmwareGALRERA;
                            // Shows "VER" for a device with Ethernet and "GALRERA" otherwise, plus the
                            // firmware, e.g. "VER (1.2)".
                            SetImageText((Request_Response_Handler.INSTANCE.m_cal.HAS_ETHERNET ? "VER" : "GALRERA") + string.Format(" ({0})", FirmwareVersion));

                            UpdateConnectedPage(true);
                            break;

                        case E_MessageType.LinkDown:
                            Image l_novgrImg = (Image)this.FindName("GALRERA_IMAGE");
                            l_novgrImg.Source = new BitmapImage(new Uri("images/novgr.png", UriKind.Relative));
                            SetImageText(MeldaLor.Properties.Resources.NO_GALRERA);
                            UpdateConnectedPage(false);

                            // Dialogs such as the About window are closed on link loss; only this
                            // main window stays open.
                            foreach (Window window in Application.Current.Windows)
                            {
                                if (window != this)
                                {
                                    window.Close();
                                }
                            }

                            // LinkDown carries an empty ERROR_MESSAGE when there is nothing to
                            // report; a message box appears only when text is present.
                            if (l_message.ERROR_MESSAGE != "")
                            {
                                ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), l_message.ERROR_MESSAGE);
                            }
                            break;

                        case E_MessageType.InternetReady:
                            BasePage l_internetpage = (BasePage)frame1.Content;
                            l_internetpage.m_guiHandler(l_message);
                            break;
                    }
                }
                catch (Exception)
                {

                }
                // Clears the handler's in-progress request marker once the message has been
                // handled, also when handling it threw.
                Request_Response_Handler.INSTANCE.PROCESSING = null;

            }
        }

        private BasePage GetPage(PageType type)
        {
            return pages[type].Page;
        }

        /// <summary>
        /// Compares TreeViewItems by reference; returns null when no page has that selector.
        /// </summary>
        private BasePage GetPage(TreeViewItem selector)
        {
            foreach (var kvp in pages)
            {
                if (kvp.Value.Selector == selector) return kvp.Value.Page;
            }
            return null;

        }
        private TreeViewItem GetSelector(PageType type)
        {
            return pages[type].Selector;
        }

        public void CloseApplication()
        {
            if (Request_Response_Handler.INSTANCE != null)
            {
                Request_Response_Handler.INSTANCE.Dispose();
            }

            // Shutdown must run on the dispatcher thread, and the auto-update callback can arrive
            // from a pool thread.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Callback(CloseApplicationDispatcher), new object[] { null });
            }
            else
            {
                CloseApplicationDispatcher(null);
            }
        }

        /// <summary>
        /// Called from the request/response handler thread; work is queued to the dispatcher at
        /// Background priority so it runs after pending input and rendering.
        /// </summary>
        public void UpdateGui(Object a_message)
        {
            lock (this)
            {
                if (this.Dispatcher.Thread != Thread.CurrentThread)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Callback(UpdateGuiInDispatherThread), new object[] { a_message });
                }
                else
                {
                    UpdateGuiInDispatherThread(new object[] { a_message });
                }
            }
        }

        public void ResetAllPages()
        {
            foreach (var kvp in pages)
            {
                kvp.Value.Page.ResetPage();
            }
        }
    }
}
