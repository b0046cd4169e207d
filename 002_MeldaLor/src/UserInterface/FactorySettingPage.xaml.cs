/*
 * Asks the user to confirm, then sends one request that writes the factory settings and resets the
 * device. The reply arrives through UpdateGui, which the constructor registers as this page's GUI
 * handler. The main window calls that handler for request/response and internet-ready messages
 * while this page is shown in its frame. A successful factory-settings reply resets every page of
 * the main window, and a failed one queues a message box on a pool thread.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using MeldaLor.RequestController;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using Infralution.Localization.Wpf;

using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor.UserInterface
{
    /// <summary>
    /// Interaction logic for FactorySettingPage.xaml
    /// </summary>
    public partial class FactorySettingPage : BasePage
    {
        /// <summary>
        /// Static and reassigned by each constructor call; both the handler and the click method
        /// read their localized strings from it.
        /// </summary>
        private static ResourceManager m_rm;

        public FactorySettingPage()
        {
            InitializeComponent();

            m_rm = new ResourceManager("MeldaLor.Properties.Resources", typeof(FactorySettingPage).Assembly);

            // Without this registration the main window's call to m_guiHandler would not reach
            // this page's UpdateGui.
            SetGuiHandler(UpdateGui);
        }

        public override void UpdateGui(GALRERA_Message a_message)
        {
            lock (this)
            {
                // Results other than Ok and Failed skip both branches and only re-enable the
                // button.
                if (a_message.RESPONSE_RESULT == E_MessageResult.Ok)
                {
                    switch (a_message.MESSAGETYPE)
                    {
                        case E_MessageType.RequestAndResonse:
                            foreach (GalreraCommand l_cmd in a_message.COMMANDLIST)
                            {
                                switch (l_cmd.COMMANDTAG)
                                {
                                    case "write_factory_settings":
                                        // As a GOOD MEASURE ; reset the pages when we set back the GALRERA to Factory Settings
                                        ((MainWindow)System.Windows.Application.Current.Windows[0]).ResetAllPages();
                                        break;

                                }
                            }

                            break;

                        case E_MessageType.InternetReady:
                            // Clears the internet-busy status that UpdateFirmwarePage keeps.
                            UpdateFirmwarePage.SwitchInternetBusyStatus(false);
                            break;
                    }
                }
                else if (a_message.RESPONSE_RESULT == E_MessageResult.Failed)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), m_rm.GetString("RECEIVE_NOT_OK", CultureManager.UICulture));
                }

                // Enables the button again on any result, including Failed, after bt_fac_Click
                // disabled it.
                bt_fac.IsEnabled = true;
            }
        }

        private void bt_fac_Click(object sender, RoutedEventArgs e)
        {
            List<GalreraCommand> l_commands = new List<GalreraCommand>();

            string l_message = m_rm.GetString("ARE_YOU_SURE_PROGRAM_FACTORY", CultureManager.UICulture);
            string l_caption = m_rm.GetString("INFORMATION", CultureManager.UICulture);
            // Only OK builds and sends the request; Cancel leaves the page unchanged.
            MessageBoxResult l_result = System.Windows.MessageBox.Show(l_message, l_caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            switch (l_result)
            {
                case MessageBoxResult.OK:
                    // Both commands travel in one message, in order: write_factory_settings first,
                    // then write_reset_galrera.
                    GalreraCommand l_cmd = new GalreraCommand("write_factory_settings");
                    l_cmd.VALUE = "";
                    l_commands.Add(l_cmd);

                    l_cmd = new GalreraCommand("write_reset_galrera");
                    l_cmd.VALUE = "";
                    l_commands.Add(l_cmd);

                    GALRERA_Message l_request = new GALRERA_Message(l_commands, E_MessageType.RequestAndResonse);
                    // Disabled before dispatch so a second click cannot send another request until
                    // UpdateGui re-enables the button.
                    bt_fac.IsEnabled = false;

                    Request_Response_Handler.INSTANCE.DispatchGalreraRequest(l_request);
                    break;
                case MessageBoxResult.Cancel:
                    break;
            }
        }
    }
}
