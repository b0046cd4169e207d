/*
 * Shows the device's GSM and SMS settings on a WPF page, lets the user edit them, and writes back
 * only the values that changed. RetrievePageInfo sends read requests, and UpdateGui takes the
 * responses, stores each loaded value in an m_ field and copies it into its control. Change
 * handlers compare each control with its stored value to colour it and to enable Undo and Save
 * through UpdateButtons. Save queues write commands for the differences plus a reset command, and
 * a successful write response makes the control's current value the new stored one. The sentinels
 * -1 and null mean nothing has been loaded yet, and ResetPage puts them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MeldaLor.RequestController;
using MeldaLor.GalreraMessagesProvider;
using MeldaLor.UserInterface.Forms;
using Infralution.Localization.Wpf;
using System.Resources;
using MeldaLor.Properties;
using System.Text.RegularExpressions;
using System.Threading;

namespace MeldaLor.UserInterface
{
    public partial class GSM_SettingsPage : BasePage
    {
        private const char PHONE_NUMBER_LIST_DELIMETER = ',';
        private const int MAX_ALERT_NUMBERS = 5;
        /// <summary>
        /// -1 means not loaded; otherwise it holds the value read from or last written to the
        /// device, 0 to 4294967295.
        /// </summary>
        private long m_smsMax24h = -1;
        /// <summary>
        /// Combo box index 0 to 3 of the loaded band, or -1 when none is known, which also matches
        /// an empty selection after ResetPage.
        /// </summary>
        private int m_networkBand = -1;
        /// <summary>
        /// Null until loaded, so TextChanged ignores the text set during loading.
        /// </summary>
        private string m_alertNumbers;
        private string m_smsLast24h;
        /// <summary>
        /// Static, but each new page replaces it with an equal manager over the same resource set.
        /// </summary>
        private static ResourceManager m_rm;

        public GSM_SettingsPage()
            : base()
        {
            this.InitializeComponent();
            m_rm = new ResourceManager("MeldaLor.Properties.Resources", typeof(GSM_SettingsPage).Assembly);
            // Responses from Request_Response_Handler reach this page through UpdateGui.
            this.SetGuiHandler(new GUI_HANDLER(this.UpdateGui));
            this.txt_alert_numbers.TextChanged += new TextChangedEventHandler(txt_alert_numbers_TextChanged);
            cmd_edit_alert_numbers.Click += new RoutedEventHandler(cmd_edit_alert_numbers_Click);
            txt_box_max_sms.TextChanged += new TextChangedEventHandler(txt_box_max_sms_TextChanged);
            txt_box_sms_last24.TextChanged += new TextChangedEventHandler(txt_box_sms_last24_TextChanged);
            this.cmbBox_network.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(cmbBox_network_SelectionChanged);
            // Both buttons stay disabled until UpdateButtons finds a control that differs from its
            // loaded value.
            this.bt_undo.IsEnabled = false;
            this.bt_save.IsEnabled = false;
        }

        void cmbBox_network_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes before a band is loaded, including the clear in ResetPage, are not
            // coloured.
            if (m_networkBand == -1)
                return;

            // For example, a loaded index of 1 and a selection of 2 gives the changed brush, and
            // going back to 1 gives the original brush.
            cmbBox_network.Background = m_networkBand != cmbBox_network.SelectedIndex ? m_changedBrush : m_originalBrush;
            this.UpdateButtons();
        }

        void txt_alert_numbers_TextChanged(object sender, TextChangedEventArgs e)
        {
            // UpdateGui sets m_alertNumbers before the text, so the loading change runs this
            // handler with equal values and paints the original brush.
            if (m_alertNumbers == null)
                return;

            txt_alert_numbers.Background = m_alertNumbers != txt_alert_numbers.Text ? m_changedBrush : m_originalBrush;

            this.UpdateButtons();
        }

        void cmd_edit_alert_numbers_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's result replaces the text, which raises TextChanged and so updates the
            // colour and the buttons. Each number is checked by IsValidPhoneNumber, with at most
            // five numbers separated by commas.
            txt_alert_numbers.Text = EditStrictStringListDialog.EditList(
                txt_alert_numbers.Text,
                PHONE_NUMBER_LIST_DELIMETER,
                MAX_ALERT_NUMBERS,
                IsValidPhoneNumber,
                PreEditPhoneNumber,
                PostEditPhoneNumber,
                Application.Current.Windows[0],
                Properties.Resources.GSM_ESL_TITLE,
                Properties.Resources.GSM_ESS_TITLE_ADD,
                Properties.Resources.GSM_ESS_TITLE_EDIT,
                Properties.Resources.GSM_TIP_EDIT_ALERT_NUMBER,
                "+",
                "");
        }

        void txt_box_sms_last24_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smsLast24h == null)
                return;

            txt_box_sms_last24.Background = m_smsLast24h != txt_box_sms_last24.Text ? m_changedBrush : m_originalBrush;
            this.UpdateButtons();
        }

        private void bt_reset_Click(object sender, RoutedEventArgs e)
        {
            // This only changes the text box, which then shows as changed. The counter reaches the
            // device only when Save sends write_sms_last24h.
            txt_box_sms_last24.Text = "0";
        }

        void txt_box_max_sms_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Until a value is loaded, edits to this box are neither coloured nor checked.
            if (m_smsMax24h == -1)
                return;

            long smsMax24h;

            if (!long.TryParse(txt_box_max_sms.Text, out smsMax24h))
            {
                smsMax24h = -1;
            }

            // -1 also marks text that does not parse as a long, so a typed "-1" shows as an error,
            // the same as non-numeric text and numbers outside 0..4294967295.
            if (smsMax24h < 0 || smsMax24h > uint.MaxValue)
            {
                // For example, "4294967296" and "abc" both show the error brush, and UpdateButtons
                // keeps Save disabled for them.
                txt_box_max_sms.Background = m_errorBrush;
            }
            else
            {
                if (m_smsMax24h != smsMax24h)
                {
                    txt_box_max_sms.Background = m_changedBrush;
                }
                else
                {
                    txt_box_max_sms.Background = m_originalBrush;
                }
            }
            this.UpdateButtons();
        }

        private void bt_save_Click(object sender, RoutedEventArgs e)
        {
            List<GalreraCommand> commandList = new List<GalreraCommand>();

            // ------------------------------------------------------------------

            string message = m_rm.GetString("ARE_YOU_SURE_PROGRAM", CultureManager.UICulture);
            string caption = m_rm.GetString("PROGRAMMING_GALRERA", CultureManager.UICulture);
            // Only OK goes on to build commands. Cancel or closing the box returns without sending
            // anything.
            MessageBoxResult result = System.Windows.MessageBox.Show(message, caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            switch (result)
            {
                // User pressed OK button
                case MessageBoxResult.OK:
                    break;
                case MessageBoxResult.Cancel:
                    return;
                default:
                    return;
            }

            // ------------------------------------------------------------------
            if (m_networkBand != cmbBox_network.SelectedIndex)
            {
                GalreraCommand cmd_cband = new GalreraCommand("write_network_band");
                // Index to band code: 0 gives "4", 1 gives "5", 2 gives "6", 3 gives "7". This is
                // the reverse of the mapping in UpdateGui, and any other index sends "7".
                switch (cmbBox_network.SelectedIndex)
                {
                    case 0:
                        cmd_cband.VALUE = "4";
                        break;
                    case 1:
                        cmd_cband.VALUE = "5";
                        break;
                    case 2:
                        cmd_cband.VALUE = "6";
                        break;
                    case 3:
                        cmd_cband.VALUE = "7";
                        break;
                    default:
                        cmd_cband.VALUE = "7";
                        break;
                }
                commandList.Add(cmd_cband);
            }
            // The alert numbers and the 24h counter are compared as plain strings, so only a
            // textual difference queues a write.
            if (m_alertNumbers != txt_alert_numbers.Text)
            {
                commandList.Add(new GalreraCommand("write_sms_alert_numbers", txt_alert_numbers.Text));
            }
            if (m_smsLast24h != txt_box_sms_last24.Text)
            {
                commandList.Add(new GalreraCommand("write_sms_last24h", txt_box_sms_last24.Text));
            }

            // UpdateButtons only enables Save when the text is a number from 0 to 4294967295, so
            // Convert.ToUInt32 does not throw here.
            long smsMax24h = Convert.ToUInt32(txt_box_max_sms.Text);
            // The stored values are not updated here. UpdateGui updates each one when its write
            // command comes back successful.
            if (m_smsMax24h != smsMax24h)
            {
                commandList.Add(new GalreraCommand("write_max_sms24h", smsMax24h));
            }

            // The reset command always goes last, even when no setting changed, so the list is
            // never empty.
            commandList.Add(new GalreraCommand("write_reset_galrera"));

            GALRERA_Message msg = new GALRERA_Message(commandList, E_MessageType.RequestAndResonse);
            // Every command goes in one message, and its response comes back to UpdateGui.
            Request_Response_Handler.INSTANCE.DispatchGalreraRequest(msg);
        }

        void bt_undo_Click(object sender, RoutedEventArgs e)
        {
            // Each assignment raises its change handler, which sets the control back to the
            // original brush.
            cmbBox_network.SelectedIndex = m_networkBand;
            txt_alert_numbers.Text = m_alertNumbers;
            txt_box_sms_last24.Text = m_smsLast24h;
            txt_box_max_sms.Text = m_smsMax24h.ToString();
            UpdateButtons();
        }

        private void SendTestSms_Click(object sender, RoutedEventArgs e)
        {
            string phNumber = txtMobileTestNumber.Text;
            // The device gets the number and a fixed message, each in double quotes and separated
            // by a comma.
            var commandList = new List<GalreraCommand>
            {
                new GalreraCommand("write_test_sms", $"\"{phNumber}\",\"GALRERA Configuration Test SMS\"")
            };

            var msg = new GALRERA_Message(commandList, E_MessageType.RequestAndResonse);
            Request_Response_Handler.INSTANCE.DispatchGalreraRequest(msg);
            // The field is cleared as soon as the request is queued, before any response arrives.
            txtMobileTestNumber.Text = "";
        }

        public override void RetrievePageInfo()
        {
            // Without a connection nothing is sent and the controls keep their current contents.
            if (!Request_Response_Handler.INSTANCE.VGRCONNECTED)
                return;

            // This re-enables the band box, which an earlier load may have disabled for firmware
            // without band support.
            cmbBox_network.IsEnabled = true;

            // read_all_param comes first, so its response can set the band before
            // read_network_band is handled.
            List<GalreraCommand> commandList = new List<GalreraCommand>
            {
               new GalreraCommand("read_all_param"),
               new GalreraCommand("read_network_band"),
            };

            Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GALRERA_Message(commandList, E_MessageType.RequestAndResonse));
        }

        public override void UpdateGui(GALRERA_Message a_message)
        {
            // The page itself is the lock, so responses are handled one at a time. The finally
            // block always releases it.
            Monitor.Enter(this);
            // Holds at most one message, shown after processing. A later error replaces an earlier
            // one.
            var text = "";
            try
            {
                // A response with any other result changes nothing, including the buttons.
                if (a_message.RESPONSE_RESULT == E_MessageResult.Ok)
                {
                    switch (a_message.MESSAGETYPE)
                    {
                        case E_MessageType.RequestAndResonse:
                            foreach (var item in a_message.COMMANDLIST)
                            {
                                switch (item.COMMANDTAG)
                                {
                                    case "read_all_param":
                                        {
                                            var hashT = new Hashtable();
                                            if (item.GetParameterDictionary(hashT))
                                            {
                                                // A missing gsm.userBand key means the firmware has
                                                // no band selection, so the box is disabled.
                                                string band = hashT["gsm.userBand"]?.ToString();
                                                if (band == null)
                                                {
                                                    // Firmware version does not support band selection
                                                    text = m_rm.GetString("ERROR_FIRMW_NOT_SUPPORTED", CultureManager.UICulture);
                                                    cmbBox_network.IsEnabled = false;
                                                }
                                                else
                                                {
                                                    // A code outside "4" to "7" leaves m_networkBand
                                                    // unchanged, so the selection is not set.
                                                    switch (band)
                                                    {
                                                        case "4":
                                                            m_networkBand = 0; break;
                                                        case "5":
                                                            m_networkBand = 1; break;
                                                        case "6":
                                                            m_networkBand = 2; break;
                                                        case "7":
                                                            m_networkBand = 3; break;
                                                    }

                                                    if (m_networkBand != -1)
                                                    {
                                                        cmbBox_network.SelectedIndex = m_networkBand;
                                                    }
                                                }

                                                // Hashtable returns null for a missing key, so a
                                                // missing entry throws here, processing stops, and
                                                // the outer catch shows the exception message.
                                                m_alertNumbers = hashT["sms.alertNumbers"].ToString();
                                                txt_alert_numbers.Text = m_alertNumbers;

                                                m_smsLast24h = hashT["sms.last24h"].ToString();
                                                txt_box_sms_last24.Text = m_smsLast24h;

                                                try
                                                {
                                                    // Non-numeric text or text above uint.MaxValue
                                                    // throws. The box then becomes read-only and
                                                    // m_smsMax24h keeps its earlier value.
                                                    m_smsMax24h = Convert.ToUInt32(hashT["sms.maxSmsPer24h"].ToString());
                                                    txt_box_max_sms.Text = m_smsMax24h.ToString();
                                                    txt_box_max_sms.IsReadOnly = false;
                                                }
                                                catch
                                                {
                                                    txt_box_max_sms.IsReadOnly = true;
                                                }
                                            }
                                            else
                                            {
                                                // Firmware version does not support dictionary parameters
                                                ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), m_rm.GetString("PARSE_PARAMETER_ERROR", CultureManager.UICulture));
                                            }
                                            break;
                                        }
                                    case "read_network_band":
                                        {
                                             // When read_all_param has already set the band, this
                                             // response is skipped and the loop moves on to the
                                             // next command.
                                             if (m_networkBand != -1) // Continue if network band is already set.
                                                continue;
                                             var result = item.GetParameterValue();
                                             // The device returns "ERROR" when the firmware has no
                                             // band selection.
                                             if (result == "ERROR")
                                             {
                                                // Firmware version does not support band selection
                                                text = m_rm.GetString("ERROR_FIRMW_NOT_SUPPORTED", CultureManager.UICulture);
                                                cmbBox_network.IsEnabled = false;
                                             }
                                             else
                                             {
                                                switch (result)
                                                {
                                                    case "4":
                                                        // The selection is set while m_networkBand is still
                                                        // -1, so the selection handler returns early and
                                                        // does not colour the box.
                                                        cmbBox_network.SelectedIndex = 0;
                                                        m_networkBand = 0;
                                                        break;
                                                    case "5":
                                                        cmbBox_network.SelectedIndex = 1;
                                                        m_networkBand = 1;
                                                        break;
                                                    case "6":
                                                        cmbBox_network.SelectedIndex = 2;
                                                        m_networkBand = 2;
                                                        break;
                                                    case "7":
                                                        cmbBox_network.SelectedIndex = 3;
                                                        m_networkBand = 3;
                                                        break;
                                                }
                                             }
                                            break;
                                        }
                                    case "write_network_band":
                                        // On a successful write, the control's current value
                                        // becomes the stored value that later edits are compared
                                        // with.
                                        m_networkBand = cmbBox_network.SelectedIndex;
                                        break;
                                    case "write_sms_alert_numbers":
                                        m_alertNumbers = txt_alert_numbers.Text;
                                        break;
                                    case "write_sms_last24h":
                                        m_smsLast24h = txt_box_sms_last24.Text;
                                        // UpdateButtons runs again after the loop, so this call
                                        // only repeats it earlier.
                                        this.UpdateButtons();
                                        break;
                                    case "write_max_sms24h":                                       
                                        m_smsMax24h = Convert.ToUInt32(txt_box_max_sms.Text);                      
                                        break;
                                }
                            }
                            break;
                        case E_MessageType.InternetReady:
                            // The page also receives InternetReady messages. It clears the
                            // firmware page's busy state and does nothing else with them.
                            UpdateFirmwarePage.SwitchInternetBusyStatus(false);
                            break;
                    }
                    this.UpdateButtons();
                }
            }
            catch (Exception exc)
            {
                text = exc.Message;
            }
            finally
            {
                // Both the firmware-support message and any exception text are shown the same way,
                // off the handling thread.
                if (text != "")
                    ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), text);

                Monitor.Exit(this);
            }
        }

        public override void ResetPage()
        {
            // The sentinels are restored before the controls are cleared, so the clearing does not
            // colour them.
            m_alertNumbers = null;
            m_smsLast24h = null;
            m_smsMax24h = -1;
            m_networkBand = -1;
            txt_alert_numbers.Text = "";
            txt_box_max_sms.Text = "";
            txt_box_sms_last24.Text = "";
            cmbBox_network.SelectedIndex = -1;
            // The buttons are not recomputed here.
            this.ChangeBackGroundToOriginal();
        }

        /// <summary>
        /// Validates than a phone number string matches E.164 international standard.
        /// Spaces are stripped as well as . - () which are allowed characters but
        /// are not part of E.164. We also allow a leading + sign.
        /// For the algorithm, +46123456 and 0046123456 are different numbers. 
        /// </summary>
        /// <param name="number">Number to validate.</param>
        /// <returns>True if E.164 compliant, false otherwise.</returns>
        public static bool IsValidPhoneNumber(string number)
        {
            if (string.IsNullOrEmpty(number))
                return false;

            // remove unregarded chars, but allow a leading +
            number = number.Replace(" ", "");
            // Only one leading + is removed. For example, "++46" keeps a + and then fails the
            // pattern.
            if (number.StartsWith("+"))
                number = number.Substring(1, number.Length - 1);

            number = number.Replace(".", "");
            number = number.Replace("-", "");
            number = number.Replace("(", "");
            number = number.Replace(")", "");

            // match with E.164
            return Regex.IsMatch(number, "^[1-9][0-9]{1,14}$");
        }

        public void ChangeBackGroundToOriginal()
        {
            this.cmbBox_network.Background = m_originalBrush;
            this.txt_alert_numbers.Background = m_originalBrush;
            this.txt_box_sms_last24.Background = m_originalBrush;
            this.txt_box_max_sms.Background = m_originalBrush;
        }

        /// <summary>
        /// Enables Undo when any control differs from its loaded value. Save also requires the max
        /// SMS text to be a number from 0 to 4294967295. For example, "abc" gives -1, so Undo is
        /// enabled but Save is not.
        /// </summary>
        public void UpdateButtons()
        {
            var enable = false;
            var isError = false;

            // Before a load, -1 equals the empty selection, so Undo stays disabled.
            enable |= m_networkBand != cmbBox_network.SelectedIndex;
            enable |= m_alertNumbers != txt_alert_numbers.Text;
            enable |= m_smsLast24h != txt_box_sms_last24.Text;
            long smsMax24h;
            if (!long.TryParse(txt_box_max_sms.Text, out smsMax24h))
            {
                smsMax24h = -1;
            }
            enable |= m_smsMax24h != smsMax24h;

            // Only the max SMS field can block Save. The other fields are not validated here.
            isError |= smsMax24h < 0 || smsMax24h > uint.MaxValue;

            this.bt_undo.IsEnabled = enable;
            this.bt_save.IsEnabled = enable && !isError;
        }

        /// <summary>
        /// Removes any "+" char at the start.
        /// This will allow user to edit the number without
        /// removal of the protected '+' char.
        /// </summary>
        /// <param name="number">Number to strip the '+' char from.</param>
        /// <returns>Number without '+'.</returns>
        private static string PreEditPhoneNumber(string number)
        {
            // Null and empty input are returned unchanged.
            if (!string.IsNullOrEmpty(number) && number.StartsWith("+"))
                number = number.Substring(1, number.Length - 1);
            return number;
        }

        /// <summary>
        /// Removes any spaces, -().
        /// Makes sure a '+' char is inserted at start of the newly sanitized number.
        /// '+' was removed in the PreEdit event.
        /// </summary>
        /// <param name="number">Number to strip spaces, -(), and add '+' to.</param>
        /// <returns>Sanitized number.</returns>
        private static string PostEditPhoneNumber(string number)
        {
            if(!string.IsNullOrEmpty(number))
            {
                // strip whitespace, -, ., (, )
                number = Regex.Replace(number, @"[\s\.\-()]", "");

                // make sure + is inserted at first place of this number
                if (!number.StartsWith("+"))
                    number = "+" + number;
            }
            // Null or empty input is returned without a + added.
            return number;
        }   
    }
}
