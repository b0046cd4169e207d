/*
 * Loads, edits and writes a device's network settings: GPRS, Ethernet addressing, HTTP proxy,
 * SNMP, web login and SMTP. UpdateGui fills a baseline field for each setting from a
 * read_all_param response. The change handlers compare their control with that baseline, paint
 * m_originalBrush, m_changedBrush or m_errorBrush, and call UpdateButtons to enable Undo and Save.
 * Save_Click sends one message with a write command per changed field and a final reset command.
 * The write tags in the response make UpdateGui copy the sent control values into the baselines.
 * ResetPage returns the baselines to their not-loaded values, so the guarded handlers ignore edits
 * until the next load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Threading;
using System.Text;
using MeldaLor.RequestController;
using MeldaLor.UserInterface.Controls;
using System.Text.RegularExpressions;
using MeldaLor.UserInterface.Forms;

namespace MeldaLor.UserInterface
{

    /// <summary>
    /// Interaction logic for NetworkSettingsPage.xaml
    /// </summary>
    public partial class NetworkSettingsPage : BasePage
    {
        /// <summary>
        /// Defaults used when a port box is left empty. GetUserSelectedPort returns these instead
        /// of parsing, so an empty proxy box counts as 80, an empty SMTP box as 25 and an empty
        /// trap destination box as 162, both for coloring and for what Save_Click sends.
        /// </summary>
        private const UInt16 DEFAULT_PROXY_PORT = 80;
        private const UInt16 DEFAULT_SMTP_PORT = 25;
        private const UInt16 DEFAULT_SNMP_TRAP_PORT = 162; // default port for SNMP traps
        /// <summary>
        /// IsValidCommunityString rejects any community shorter than this. "public" (6 characters)
        /// passes and "abc" fails, and UpdateButtons keeps Save disabled while any of the three
        /// communities fails.
        /// </summary>
        private const int MIN_COMMUNITY_STRING_LENGTH = 6;
        // SMTP authentication types
        private enum SmtpAuth { Unknown = -1, None = 0 };
        // Character used to separate strings in the recipient list fields
        private const char EMAIL_LIST_DELIMETER = ',';

        /// <summary>
        /// Static, so it is shared by all instances and replaced each time a page is constructed.
        /// Save_Click reads the confirmation title and text from it in the current UI culture.
        /// </summary>
        static System.Resources.ResourceManager m_rm;

        /// <summary>
        /// Baseline GPRS state as the combo index loaded from the device (0 off, 1 on). -1 means
        /// nothing has been loaded, and cmbBox_gprsEnabled_SelectionChanged returns early while it
        /// holds that value.
        /// </summary>
        private int m_gprsEnabled = -1;
        /// <summary>
        /// Baseline GPRS texts. Null marks them as not loaded, so their TextChanged handlers skip
        /// coloring until UpdateGui fills them.
        /// </summary>
        private string m_gprsApn = null;
        private string m_gprsUser = null;
        private string m_gprsPassword = null;

        /// <summary>
        /// Baseline Ethernet addressing from the device. The address strings stay null until
        /// loaded, which makes the address handlers return early. The DHCP flag has no such
        /// sentinel and simply defaults to false.
        /// </summary>
        private bool m_ethDhcpEnabled = false;
        private string m_ethIpAddress = null;
        private string m_ethNetMask = null;
        private string m_ethGateway = null;
        private string m_ethDns1 = null;
        private string m_ethDns2 = null;
        /// <summary>
        /// One-shot timer created by RetrievePageInfo to ask for the live IP configuration five
        /// seconds after the full parameter read. ResetPage disposes it if it is still set.
        /// </summary>
        private System.Threading.Timer m_ethInitialIpInfoRequestTimer = null;

        /// <summary>
        /// Proxy baseline. m_httpProxyOn is the combo index (0 off, 1 on), derived on load from
        /// whether the stored server is empty. -1 in either int field means not loaded.
        /// </summary>
        private int m_httpProxyOn = -1;
        private string m_httpProxyServer = null;
        private int m_httpProxyPort = -1;

        /// <summary>
        /// Set only when every SNMP key was read without an exception. Save_Click, bt_undo_Click
        /// and UpdateButtons skip all SNMP fields while it is false.
        /// </summary>
        private bool m_snmpSupported = false;
        /// <summary>
        /// SNMP texts, null until loaded. Their TextChanged handlers use that null to skip
        /// coloring.
        /// </summary>
        private string m_snmpSysName = null;
        private string m_snmpSysContact = null;
        private string m_snmpSysLocation = null;
        private string m_snmpRoCommunity = null;
        private string m_snmpRwCommunity = null;
        private string m_snmpTrapCommunity = null;
        private string m_snmpTrapDestIp = null;
        /// <summary>
        /// -1 until loaded. A trap port that fails UInt16 conversion on load also leaves it at -1
        /// and makes the box read-only.
        /// </summary>
        private int m_snmpTrapDestPort = -1;
        private string m_snmpUpsIdentName = null;
        private string m_snmpUpsIdentAttachedDevices = null;
        /// <summary>
        /// Held as long so the full UInt32 range read from the device fits alongside -1. Here -1
        /// means not loaded; from GetUserSelectedSnmpLowBatTime it means invalid input.
        /// </summary>
        private long m_snmpUpsLowBatTime = -1;

        /// <summary>
        /// Web login baseline decoded from the stored credentials. An empty stored value yields
        /// false with empty user name and password. m_webUsername being null keeps
        /// WebAuthSettingChanged and the user name handler inactive until loaded.
        /// </summary>
        private bool m_webUseAuth = false;
        private string m_webUsername = null;
        private string m_webPassword = null;

        /// <summary>
        /// True only after the optional SMTP keys were read without an exception. All SMTP
        /// comparisons and writes are skipped while it is false.
        /// </summary>
        bool m_smtpSupported = false;
        private bool m_smtpEnabled = false;
        private string m_smtpServer = null;
        private int m_smtpPort = -1;
        /// <summary>
        /// Unknown (-1) marks the auth mode as not loaded. Other values are combo indexes: 0 is
        /// None, and higher indexes are cast to SmtpAuth without a named member but keep their
        /// number for comparisons.
        /// </summary>
        private SmtpAuth m_smtpAuth = SmtpAuth.Unknown;
        /// <summary>
        /// SMTP texts and password. A key absent from the device loads as an empty string, which
        /// already counts as loaded for the handlers' null guards.
        /// </summary>
        private string m_smtpUser = null;
        private string m_smtpPassword = null;
        private string m_smtpSenderName = null;
        private string m_smtpSenderEmail = null;
        private string m_smtpSubject = null;
        private string m_smtpToList = null;
        private string m_smtpCcList = null;
        private string m_smtpBccList = null;

        /// <summary>
        /// Hooks every editor to its change handler in code. All baselines start at their
        /// not-loaded values, so the guarded handlers ignore changes until UpdateGui loads device
        /// values. Both buttons start disabled until UpdateButtons finds a difference.
        /// </summary>
        public NetworkSettingsPage()
        {
            InitializeComponent();
            m_rm = new System.Resources.ResourceManager("MeldaLor.Properties.Resources", typeof(NetworkSettingsPage).Assembly);

            cmbBox_gprsEnabled.SelectionChanged += new SelectionChangedEventHandler(cmbBox_gprsEnabled_SelectionChanged);
            txt_box_apn.TextChanged += new TextChangedEventHandler(txt_box_apn_TextChanged);
            txt_box_gprs_user.TextChanged += new TextChangedEventHandler(txt_box_gprs_user_TextChanged);
            txt_box_gprs_password.TextChanged += new TextChangedEventHandler(txt_box_gprs_password_TextChanged);

            // Only Checked is wired, not Unchecked, so each radio handler runs for the button that
            // became checked. DhcpSettingChanged and the other radio handlers read the sender to
            // tell which one it was.
            radio_bt_auto_ip_setting.Checked += DhcpSettingChanged;
            radio_bt_ip_setting.Checked += DhcpSettingChanged;
            iab_ip_address.AddressChanged += iab_ip_address_AddressChanged;
            iab_mask.AddressChanged += iab_mask_AddressChanged;
            iab_gateway.AddressChanged += iab_gateway_AddressChanged;
            iab_dns1.AddressChanged += iab_dns1_AddressChanged;
            iab_dns2.AddressChanged += iab_dns2_AddressChanged;
            cmd_eth_update_current_values.Click += cmd_eth_update_current_values_Click;

            cmbBox_proxy_on.SelectionChanged += new SelectionChangedEventHandler(cmbBox_proxy_on_SelectionChanged);
            txt_box_proxy_server.TextChanged += new TextChangedEventHandler(txt_box_proxy_server_TextChanged);
            txt_box_proxy_port.TextChanged += new TextChangedEventHandler(txt_box_proxy_port_TextChanged);

            txt_snmp_sys_name.TextChanged += new TextChangedEventHandler(txt_snmp_sys_name_TextChanged);
            txt_snmp_sys_contact.TextChanged += new TextChangedEventHandler(txt_snmp_sys_contact_TextChanged);
            txt_snmp_sys_location.TextChanged += new TextChangedEventHandler(txt_snmp_sys_location_TextChanged);
            txt_snmp_ro_community.TextChanged += new TextChangedEventHandler(txt_snmp_ro_community_TextChanged);
            txt_snmp_rw_community.TextChanged += new TextChangedEventHandler(txt_snmp_rw_community_TextChanged);
            txt_snmp_trap_community.TextChanged += new TextChangedEventHandler(txt_snmp_trap_community_TextChanged);
            iab_snmp_trap_dest_ip.AddressChanged += iab_snmp_trap_dest_ip_AddressChanged;
            txt_snmp_trap_dest_port.TextChanged += new TextChangedEventHandler(txt_snmp_trap_dest_port_TextChanged);
            txt_snmp_ups_ident_name.TextChanged += new TextChangedEventHandler(txt_snmp_ups_ident_name_TextChanged);
            txt_snmp_ups_ident_attached_devices.TextChanged += new TextChangedEventHandler(txt_snmp_ups_ident_attached_devices_TextChanged);
            txt_snmp_ups_low_bat_time.TextChanged += new TextChangedEventHandler(txt_snmp_ups_low_bat_time_TextChanged);

            rad_web_no_auth.Checked += WebAuthSettingChanged;
            rad_web_auth.Checked += WebAuthSettingChanged;
            txt_web_username.TextChanged += new TextChangedEventHandler(txt_web_username_TextChanged);
            pass_web_password.PasswordChanged += new RoutedEventHandler(pass_web_password_PasswordChanged);
            pass_web_confirm_password.PasswordChanged += new RoutedEventHandler(pass_web_confirm_password_PasswordChanged);

            rad_smtp_disable.Checked += smtp_enabled_changed;
            rad_smtp_enable.Checked += smtp_enabled_changed;
            txt_smtp_server.TextChanged += new TextChangedEventHandler(txt_smtp_server_TextChanged);
            txt_smtp_port.TextChanged += new TextChangedEventHandler(txt_smtp_port_TextChanged);
            cmb_smtp_auth.SelectionChanged += new SelectionChangedEventHandler(cmb_smtp_auth_SelectionChanged);
            txt_smtp_user.TextChanged += new TextChangedEventHandler(txt_smtp_user_TextChanged);
            pass_smtp_password.PasswordChanged += new RoutedEventHandler(pass_smtp_password_PasswordChanged);
            pass_smtp_confirmed_password.PasswordChanged += new RoutedEventHandler(pass_smtp_confirmed_password_PasswordChanged);
            txt_smtp_sender_name.TextChanged += new TextChangedEventHandler(txt_smtp_sender_name_TextChanged);
            txt_smtp_sender_email.TextChanged += new TextChangedEventHandler(txt_smtp_sender_email_TextChanged);
            cmd_smtp_edit_sender.Click += new RoutedEventHandler(cmd_edit_sender_Click);
            txt_smtp_subject.TextChanged += new TextChangedEventHandler(txt_smtp_subject_TextChanged);
            txt_smtp_to_list.TextChanged += new TextChangedEventHandler(txt_smtp_to_list_TextChanged);
            cmd_smtp_edit_to.Click += new RoutedEventHandler(cmd_smtp_edit_to_Click);
            txt_smtp_cc_list.TextChanged += new TextChangedEventHandler(txt_smtp_cc_list_TextChanged);
            cmd_smtp_edit_cc.Click += new RoutedEventHandler(cmd_smtp_edit_cc_Click);
            txt_smtp_bcc_list.TextChanged += new TextChangedEventHandler(txt_smtp_bcc_list_TextChanged);
            cmd_smtp_edit_bcc.Click += new RoutedEventHandler(cmd_smtp_edit_bcc_Click);

            bt_undo.IsEnabled = false;
            bt_save.IsEnabled = false;
        }

        /// <summary>
        /// Colors the combo against the loaded GPRS state. The APN, user and password boxes are
        /// enabled for any index other than 0. While GPRS is off, Save_Click and UpdateButtons
        /// ignore those three fields, so disabling them keeps the form consistent with what is
        /// sent.
        /// </summary>
        private void cmbBox_gprsEnabled_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_gprsEnabled == -1)
            {
                return;
            }
            
            cmbBox_gprsEnabled.Background = (m_gprsEnabled == cmbBox_gprsEnabled.SelectedIndex) ? m_originalBrush : m_changedBrush;
			bool enable = (cmbBox_gprsEnabled.SelectedIndex != 0); // 0 for OFF, 1 for ON
			txt_box_apn.IsEnabled = enable;
            txt_box_gprs_user.IsEnabled = enable;
            txt_box_gprs_password.IsEnabled = enable;
            
            UpdateButtons();
        }

        /// <summary>
        /// Returns until the baseline exists, then shows m_changedBrush whenever the text differs
        /// from what the device reported. For example, a baseline "abc" and typed "abcd" gives the
        /// changed brush, and typing back to "abc" restores m_originalBrush.
        /// </summary>
        private void txt_box_apn_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_gprsApn == null)
            {
                return;
            }

            txt_box_apn.Background = (m_gprsApn == txt_box_apn.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        private void txt_box_gprs_user_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_gprsUser == null)
            {
                return;
            }

            txt_box_gprs_user.Background = (m_gprsUser == txt_box_gprs_user.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        /// <summary>
        /// The GPRS password sits in a plain TextBox, so it is compared through Text like the other
        /// GPRS fields, not through a PasswordBox.
        /// </summary>
        private void txt_box_gprs_password_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_gprsPassword == null)
            {
                return;
            }
            
            txt_box_gprs_password.Background = (m_gprsPassword == txt_box_gprs_password.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        /// <summary>
        /// Marks the auto/static choice as changed when it differs from the loaded DHCP flag; a
        /// null IsChecked always counts as changed. The address panel is enabled unless the auto
        /// radio raised the event. Switching to static reruns each address handler, so the five
        /// boxes are recolored against their baselines before UpdateButtons includes them again.
        /// </summary>
        private void DhcpSettingChanged(object sender, RoutedEventArgs e)
        {
            stk_auto_ip.Background = ((this.m_ethDhcpEnabled == radio_bt_auto_ip_setting.IsChecked) && (radio_bt_auto_ip_setting.IsChecked != null)) ? m_originalBrush : m_changedBrush;
            ip_address_panel.IsEnabled = (sender != radio_bt_auto_ip_setting);
            if ((radio_bt_ip_setting.IsChecked == true) && (radio_bt_ip_setting.IsChecked != null))
            {
                iab_ip_address_AddressChanged(iab_ip_address);
                iab_mask_AddressChanged(iab_mask);
                iab_gateway_AddressChanged(iab_gateway);
                iab_dns1_AddressChanged(iab_dns1);
                iab_dns2_AddressChanged(iab_dns2);

            }
            UpdateButtons();
        }

        /// <summary>
        /// Each address handler compares the box's IpAddress string with its loaded baseline.
        /// DhcpSettingChanged also calls them directly with the box as sender, which is unused.
        /// </summary>
        private void iab_dns2_AddressChanged(object sender)
        {
            if (m_ethDns2 == null)
            {
                return;
            }
            iab_dns2.Background = (m_ethDns2 == iab_dns2.IpAddress) ? m_originalBrush : m_changedBrush;
            UpdateButtons();

        }

        private void iab_dns1_AddressChanged(object sender)
        {
            if (m_ethDns1 == null)
            {
                return;
            }
            iab_dns1.Background = (m_ethDns1 == iab_dns1.IpAddress) ? m_originalBrush : m_changedBrush;
            UpdateButtons();

        }

        private void iab_gateway_AddressChanged(object sender)
        {
            if (m_ethGateway == null)
            {
                return;
            }
            iab_gateway.Background = (m_ethGateway == iab_gateway.IpAddress) ? m_originalBrush : m_changedBrush;
            UpdateButtons();

        }

        private void iab_mask_AddressChanged(object sender)
        {
            if (m_ethNetMask == null)
            {
                return;
            }
            iab_mask.Background = (m_ethNetMask == iab_mask.IpAddress) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        private void iab_ip_address_AddressChanged(object sender)
        {
            if (m_ethIpAddress == null)
            {
                return;
            }

            iab_ip_address.Background = (m_ethIpAddress == iab_ip_address.IpAddress) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        /// <summary>
        /// Refreshes the read-only current address boxes. RequestIpInfo disables this button, and
        /// only a successful read_current_ip_config response in UpdateGui enables it again.
        /// </summary>
        private void cmd_eth_update_current_values_Click(object sender, RoutedEventArgs e)
        {
            RequestIpInfo();
        }

        /// <summary>
        /// Index 0 disables both proxy boxes. Index 1 enables them and reruns the server check, so
        /// an empty server is flagged with m_errorBrush as soon as the proxy is switched on. The
        /// port box is not rechecked here.
        /// </summary>
        private void cmbBox_proxy_on_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_httpProxyOn == -1)
            {
                return;
            }

            cmbBox_proxy_on.Background = (m_httpProxyOn == cmbBox_proxy_on.SelectedIndex) ? m_originalBrush : m_changedBrush;
            switch (cmbBox_proxy_on.SelectedIndex)
            {
                case 0:
                    txt_box_proxy_server.IsEnabled = false;
                    txt_box_proxy_port.IsEnabled = false;
                    break;
                case 1:
                    txt_box_proxy_server.IsEnabled = true;
                    txt_box_proxy_server_TextChanged(txt_box_proxy_server, null);
                    txt_box_proxy_port.IsEnabled = true;
                    break;
            }

            UpdateButtons();
        }

        /// <summary>
        /// Unlike most handlers this one has no not-loaded guard. It compares the trimmed text with
        /// the baseline, so "  proxy  " equals a baseline of "proxy". It then overrides the color
        /// with m_errorBrush whenever the trimmed text is empty.
        /// </summary>
        private void txt_box_proxy_server_TextChanged(object sender, TextChangedEventArgs e)
        {
            string userProxyServer = GetUserSelectedProxyServer();
            txt_box_proxy_server.Background = (m_httpProxyServer == userProxyServer) ? m_originalBrush : m_changedBrush;
            if (userProxyServer == "")
            {
                txt_box_proxy_server.Background = m_errorBrush;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Parses through GetUserSelectedProxyPort. An empty box counts as 80; text outside 0 to
        /// 65535 or non-numeric text returns -1 and gets m_errorBrush. Otherwise the number is
        /// compared with the baseline, so "0080" against a baseline of 80 keeps m_originalBrush.
        /// </summary>
        private void txt_box_proxy_port_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_httpProxyPort == -1)
            {
                return;
            }

            int userProxyPort = GetUserSelectedProxyPort();
            if (userProxyPort < 0)
            {
                txt_box_proxy_port.Background = m_errorBrush;
            }
            else
            {
                txt_box_proxy_port.Background = (m_httpProxyPort == userProxyPort) ? m_originalBrush : m_changedBrush;
            }

            UpdateButtons();
        }

        /// <summary>
        /// The SNMP identity texts are free-form. Only the community strings, the trap port and the
        /// low-battery time are validated.
        /// </summary>
        private void txt_snmp_sys_name_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpSysName == null)
            {
                return;
            }
            
            txt_snmp_sys_name.Background = (m_snmpSysName == txt_snmp_sys_name.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        private void txt_snmp_sys_contact_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpSysContact == null)
            {
                return;
            }

            txt_snmp_sys_contact.Background = (m_snmpSysContact == txt_snmp_sys_contact.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        private void txt_snmp_sys_location_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpSysLocation == null)
            {
                return;
            }

            txt_snmp_sys_location.Background = (m_snmpSysLocation == txt_snmp_sys_location.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        /// <summary>
        /// Validity is checked before difference, so a too-short community shows m_errorBrush even
        /// when it equals the loaded value. UpdateButtons applies the same test to block Save.
        /// </summary>
        private void txt_snmp_ro_community_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpRoCommunity == null)
            {
                return;
            }

            if (!IsValidCommunityString(txt_snmp_ro_community.Text))
            {
                txt_snmp_ro_community.Background = m_errorBrush;
            }
            else
            {
                txt_snmp_ro_community.Background = (m_snmpRoCommunity == txt_snmp_ro_community.Text) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        private void txt_snmp_rw_community_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpRwCommunity == null)
            {
                return;
            }

            if (!IsValidCommunityString(txt_snmp_rw_community.Text))
            {
                txt_snmp_rw_community.Background = m_errorBrush;
            }
            else
            {
                txt_snmp_rw_community.Background = (m_snmpRwCommunity == txt_snmp_rw_community.Text) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        private void txt_snmp_trap_community_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpTrapCommunity == null)
            {
                return;
            }

            if (!IsValidCommunityString(txt_snmp_trap_community.Text))
            {
                txt_snmp_trap_community.Background = m_errorBrush;
            }
            else
            {
                txt_snmp_trap_community.Background = (m_snmpTrapCommunity == txt_snmp_trap_community.Text) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        /// <summary>
        /// The trap destination address is compared as the string the IP box reports, with no
        /// format check here.
        /// </summary>
        private void iab_snmp_trap_dest_ip_AddressChanged(object Sender)
        {
            if (m_snmpTrapDestIp == null)
            {
                return;
            }

            iab_snmp_trap_dest_ip.Background = (m_snmpTrapDestIp == iab_snmp_trap_dest_ip.IpAddress) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        /// <summary>
        /// An empty box means the default trap port 162, so clearing a box whose baseline is 162
        /// keeps m_originalBrush. Text like "abc" or "70000" returns -1 and shows m_errorBrush.
        /// </summary>
        private void txt_snmp_trap_dest_port_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpTrapDestPort == -1)
            {
                return;
            }

            int userTrapDestPort = GetUserSelectedSnmpTrapDestPort();
            if (userTrapDestPort == -1)
            {
                txt_snmp_trap_dest_port.Background = m_errorBrush;
            }
            else
            {
                txt_snmp_trap_dest_port.Background = (m_snmpTrapDestPort == userTrapDestPort) ? m_originalBrush : m_changedBrush;
            }

            UpdateButtons();
        }

        private void txt_snmp_ups_ident_name_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpUpsIdentName == null)
            {
                return;
            }
            txt_snmp_ups_ident_name.Background = (m_snmpUpsIdentName == txt_snmp_ups_ident_name.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        private void txt_snmp_ups_ident_attached_devices_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpUpsIdentAttachedDevices == null)
            {
                return;
            }
            txt_snmp_ups_ident_attached_devices.Background = (m_snmpUpsIdentAttachedDevices == txt_snmp_ups_ident_attached_devices.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        /// <summary>
        /// Accepts any whole number from 0 to 4294967295. An empty box fails Convert.ToUInt32 and
        /// returns -1, so unlike the ports there is no default, and clearing the box shows
        /// m_errorBrush.
        /// </summary>
        private void txt_snmp_ups_low_bat_time_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_snmpUpsLowBatTime == -1)
            {
                return;
            }

            long userLowBatTime = GetUserSelectedSnmpLowBatTime();
            if (userLowBatTime == -1)
            {
                txt_snmp_ups_low_bat_time.Background = m_errorBrush;
            }
            else
            {
                txt_snmp_ups_low_bat_time.Background = (m_snmpUpsLowBatTime == userLowBatTime) ? m_originalBrush : m_changedBrush;
            }

            UpdateButtons();
        }

        /// <summary>
        /// Returns until the credentials have been loaded. The auth grid is enabled only when the
        /// auth radio raised the event. The user name and password are then rechecked, so their
        /// error or changed coloring follows the new mode.
        /// </summary>
        private void WebAuthSettingChanged(object sender, RoutedEventArgs e)
        {
            if (m_webUsername == null)
            {
                return;
            }
            stk_web_auth.Background = ((m_webUseAuth == rad_web_auth.IsChecked) && (rad_web_auth.IsChecked != null)) ? m_originalBrush : m_changedBrush;
            grd_web_auth.IsEnabled = (sender == rad_web_auth);

            txt_web_username_TextChanged(txt_web_username, null);
            pass_web_password_PasswordChanged(pass_web_password, null);
            UpdateButtons();
        }

        /// <summary>
        /// Rejects an empty name, any character outside printable ASCII and any ':', then colors a
        /// valid name against the baseline.
        /// </summary>
        private void txt_web_username_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_webUsername == null)
            {
                return;
            }

            if (!IsValidUsername(txt_web_username.Text))
            {
                txt_web_username.Background = m_errorBrush;
            }
            else
            {
                txt_web_username.Background = (m_webUsername == txt_web_username.Text) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Checks the password with IsValidPassword, then recolors the confirm box, because whether
        /// a confirmation is needed depends on whether this password still equals the loaded one.
        /// </summary>
        private void pass_web_password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (m_webPassword == null)
            {
                return;
            }

            if (!IsValidPassword(pass_web_password.Password))
            {
                pass_web_password.Background = m_errorBrush;
            }
            else
            {
                pass_web_password.Background = (m_webPassword == pass_web_password.Password) ? m_originalBrush : m_changedBrush;
            }
            ValidateConfirmedWebPassword();
            UpdateButtons();
        }

        /// <summary>
        /// Only the confirm box's own color changes here. It is never compared with a baseline,
        /// only with the main password.
        /// </summary>
        private void pass_web_confirm_password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (m_webPassword == null)
            {
                return;
            }

            ValidateConfirmedWebPassword();
            UpdateButtons();
        }

        /// <summary>
        /// Has no not-loaded guard. It colors the enable choice against the loaded flag and enables
        /// the whole SMTP tab control only when the enable radio raised the event. On enabling, it
        /// reruns the server, user, password, sender name and sender email checks; the port, auth,
        /// subject and list handlers are not rerun.
        /// </summary>
        private void smtp_enabled_changed(object sender, RoutedEventArgs e)
        {
            stk_smtp_enable.Background = ((m_smtpEnabled == rad_smtp_enable.IsChecked) && (rad_smtp_enable.IsChecked != null)) ? m_originalBrush : m_changedBrush;
            smtp_tabs.IsEnabled = (sender == rad_smtp_enable);

            if ((rad_smtp_enable.IsChecked == true) && (rad_smtp_enable.IsChecked != null))
            {
                // must revalidate these objects since they are enabled/disabled together with the tab
                txt_smtp_server_TextChanged(txt_smtp_server, null);
                txt_smtp_user_TextChanged(txt_smtp_user, null);
                pass_smtp_password_PasswordChanged(pass_smtp_password, null);
                txt_smtp_sender_name_TextChanged(txt_smtp_sender_name, null);
                txt_smtp_sender_email_TextChanged(txt_smtp_sender_email, null);
            }

            UpdateButtons();
        }

        /// <summary>
        /// Trims before checking, so a server made only of spaces is empty and shows m_errorBrush.
        /// A trimmed value equal to the baseline shows m_originalBrush.
        /// </summary>
        private void txt_smtp_server_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smtpServer == null)
            {
                return;
            }

            string userSmtpServer = GetUserSelectedSmtpServer();
            if (userSmtpServer == "")
            {
                txt_smtp_server.Background = m_errorBrush;
            }
            else
            {
                txt_smtp_server.Background = (m_smtpServer == userSmtpServer) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        /// <summary>
        /// An empty box counts as port 25, and -1 from GetUserSelectedSmtpPort shows m_errorBrush.
        /// UpdateButtons also blocks Save when the port is 0.
        /// </summary>
        private void txt_smtp_port_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smtpPort == -1)
            {
                return;
            }

            int userSmtpPort = GetUserSelectedSmtpPort();
            if (userSmtpPort == -1)
            {
                txt_smtp_port.Background = m_errorBrush;
            }
            else
            {
                txt_smtp_port.Background = (m_smtpPort == userSmtpPort) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Index 0 means no authentication and disables the user and password boxes. Any higher
        /// index enables them and rechecks user and password, so an empty user turns to
        /// m_errorBrush as soon as authentication is chosen. The index is cast to SmtpAuth to
        /// compare with the baseline.
        /// </summary>
        private void cmb_smtp_auth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_smtpAuth == SmtpAuth.Unknown)
            {
                return;
            }

            cmb_smtp_auth.Background = (m_smtpAuth == (SmtpAuth)cmb_smtp_auth.SelectedIndex) ? m_originalBrush : m_changedBrush;
            bool enable = (cmb_smtp_auth.SelectedIndex > 0);
            txt_smtp_user.IsEnabled = enable;
            pass_smtp_password.IsEnabled = enable;
            pass_smtp_confirmed_password.IsEnabled = enable;

            if (enable)
            {
                // must revalidate these objects since they are enabled/disabled together
                txt_smtp_user_TextChanged(txt_smtp_user, null);
                pass_smtp_password_PasswordChanged(pass_web_password, null);
            }
            UpdateButtons();
        }

        /// <summary>
        /// The SMTP user only needs to be non-empty. No character check is applied here, unlike the
        /// web user name.
        /// </summary>
        private void txt_smtp_user_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smtpUser == null)
            {
                return;
            }

            if (txt_smtp_user.Text == "")
            {
                 txt_smtp_user.Background = m_errorBrush;
            }
            else
            {
                txt_smtp_user.Background = (m_smtpUser == txt_smtp_user.Text) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Uses the same check as the web password, then recolors the SMTP confirm box, whose
        /// verdict depends on this password.
        /// </summary>
        private void pass_smtp_password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (m_smtpPassword == null)
            {
                return;
            }

             if (!IsValidPassword(pass_smtp_password.Password))
            {
                pass_smtp_password.Background = m_errorBrush;
            }
            else
            {
                pass_smtp_password.Background = (m_smtpPassword == pass_smtp_password.Password) ? m_originalBrush : m_changedBrush;
            }

           ValidateConfirmedSmtpPassword();
            UpdateButtons();
        }

        private void pass_smtp_confirmed_password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (m_smtpPassword == null)
            {
                return;
            }

            ValidateConfirmedSmtpPassword();
            UpdateButtons();
        }

        /// <summary>
        /// Trimmed before the empty check, so a name of spaces alone is an error. Save_Click writes
        /// the trimmed text back into the box before sending it.
        /// </summary>
        private void txt_smtp_sender_name_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smtpSenderName == null)
            {
                return;
            }

            string userSenderName = GetUserSelectedSmtpSenderName();
            if (userSenderName == "")
            {
                txt_smtp_sender_name.Background = m_errorBrush;
            }
            else
            {
                txt_smtp_sender_name.Background = (m_smtpSenderName == userSenderName) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Only emptiness is checked while typing. IsValidEmailAddress is handed to the edit dialog
        /// opened by cmd_edit_sender_Click instead.
        /// </summary>
        private void txt_smtp_sender_email_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smtpSenderEmail == null)
            {
                return;
            }

            if (txt_smtp_sender_email.Text == "")
            {
                txt_smtp_sender_email.Background = m_errorBrush;
            }
            else
            {
                txt_smtp_sender_email.Background = (m_smtpSenderEmail == txt_smtp_sender_email.Text) ? m_originalBrush : m_changedBrush;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Opens the strict string dialog on the current sender address, with IsValidEmailAddress
        /// as its validator and the first application window as owner. The title uses the add text
        /// when the box is empty and the edit text otherwise. Assigning the result fires the
        /// TextChanged handler, which recolors the box.
        /// </summary>
        private void cmd_edit_sender_Click(object sender, RoutedEventArgs e)
        {
            string currentEmail = txt_smtp_sender_email.Text;
            txt_smtp_sender_email.Text = EditStrictStringDialog.EditString(
                currentEmail,
                new ValidateStrictStringCallback(IsValidEmailAddress),
                Application.Current.Windows[0],
                (currentEmail == "") ? Properties.Resources.NSP_SMTP_ESS_TITLE_ADD : Properties.Resources.NSP_SMTP_ESS_TITLE_EDIT,
                Properties.Resources.NSP_SMTP_TIP_EDIT_EMAIL);
        }

        /// <summary>
        /// The subject and recipient lists have no validation. They only affect Undo and Save
        /// through their difference from the baseline.
        /// </summary>
        private void txt_smtp_subject_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(m_smtpSubject == null)
            {
                return;
            }
            txt_smtp_subject.Background = (m_smtpSubject == txt_smtp_subject.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        private void txt_smtp_to_list_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smtpToList == null)
            {
                return;
            }
            txt_smtp_to_list.Background = (m_smtpToList == txt_smtp_to_list.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        /// <summary>
        /// Each list button passes its own box to EditEmailList, so the three buttons share one
        /// dialog setup.
        /// </summary>
        private void cmd_smtp_edit_to_Click(object sender, RoutedEventArgs e)
        {
            EditEmailList(txt_smtp_to_list);
        }

        private void txt_smtp_cc_list_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smtpCcList == null)
            {
                return;
            }
            txt_smtp_cc_list.Background = (m_smtpCcList == txt_smtp_cc_list.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        private void cmd_smtp_edit_cc_Click(object sender, RoutedEventArgs e)
        {
            EditEmailList(txt_smtp_cc_list);
        }

        private void txt_smtp_bcc_list_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_smtpBccList == null)
            {
                return;
            }
            txt_smtp_bcc_list.Background = (m_smtpBccList == txt_smtp_bcc_list.Text) ? m_originalBrush : m_changedBrush;
            UpdateButtons();
        }

        private void cmd_smtp_edit_bcc_Click(object sender, RoutedEventArgs e)
        {
            EditEmailList(txt_smtp_bcc_list);
        }

        /// <summary>
        /// Asks for confirmation first, and only OK sends anything. Each section adds a write only
        /// for values that differ from their baselines, and only for fields the current choices
        /// make active, mirroring the checks in UpdateButtons. Baselines are not updated here;
        /// UpdateGui does that per command tag when the response returns, reading the same controls
        /// again.
        /// </summary>
        protected void Save_Click(object sender, RoutedEventArgs e)
        {
            List<GalreraMessagesProvider.GalreraCommand> t_commands = new List<GalreraMessagesProvider.GalreraCommand>();
            string ProgramWarning = m_rm.GetString("ARE_YOU_SURE_PROGRAM", Infralution.Localization.Wpf.CultureManager.UICulture);
            string ProgramIndentifying = m_rm.GetString("PROGRAMMING_GALRERA", Infralution.Localization.Wpf.CultureManager.UICulture);
            MessageBoxResult userOption = MessageBox.Show(ProgramWarning, ProgramIndentifying, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            if (userOption == MessageBoxResult.OK)
            {
                if (m_gprsEnabled != cmbBox_gprsEnabled.SelectedIndex)
                {
                    t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_gprs_enabled", cmbBox_gprsEnabled.SelectedIndex));
                }

                // GPRS texts are written only while GPRS is on; while it is off, the device keeps
                // whatever it held.
                if (cmbBox_gprsEnabled.SelectedIndex == 1)
                {
                    // GPRS is on
                    if (m_gprsApn != txt_box_apn.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_apn", txt_box_apn.Text));
                    }

                    if (m_gprsUser != txt_box_gprs_user.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_gprs_user", txt_box_gprs_user.Text));
                    }
                    if (m_gprsPassword != txt_box_gprs_password.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_gprs_pass", txt_box_gprs_password.Text));
                    }
                }

                // Sent as 1 for automatic and 0 for static whenever the choice differs from the
                // baseline or IsChecked is null.
                if ((m_ethDhcpEnabled != radio_bt_auto_ip_setting.IsChecked) || (radio_bt_auto_ip_setting.IsChecked == null))
                {
                    t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_DHCP_setting", (radio_bt_auto_ip_setting.IsChecked == true) ? 1 : 0));
                }

                // Static addresses are written only in static mode; in automatic mode, edits to
                // the address boxes are not sent.
                if ((radio_bt_ip_setting.IsChecked == true) && (radio_bt_ip_setting.IsChecked != null))
                {
                    if (m_ethIpAddress != iab_ip_address.IpAddress)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_IP_address", iab_ip_address.IpAddress));
                    }
   
                    if (m_ethNetMask != iab_mask.IpAddress)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_mask", iab_mask.IpAddress));
                    }
    
                    if (m_ethGateway != iab_gateway.IpAddress)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_gateway", iab_gateway.IpAddress));
                    }
 
                    if (m_ethDns1 != iab_dns1.IpAddress)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_DNS1", iab_dns1.IpAddress));
                    }
  
                    if (m_ethDns2 != iab_dns2.IpAddress)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_DNS2", iab_dns2.IpAddress));
                    }
                }

                // Turning the proxy off is sent as an empty server. Turning it on has no separate
                // command: the server write below carries it.
                if (m_httpProxyOn != cmbBox_proxy_on.SelectedIndex)
                {
                    if (cmbBox_proxy_on.SelectedIndex == 0)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_http_proxy", ""));
                    }
                }

                if (cmbBox_proxy_on.SelectedIndex == 1)
                {
                    // The trimmed server is written back into the box because the write_http_proxy
                    // response branch reads the box text as the new baseline. Without this, the
                    // baseline would keep the spaces, and the next trimmed comparison would count
                    // as a change.
                    string userProxyServer = GetUserSelectedProxyServer();
                    // Proxy is on
                    if (m_httpProxyServer != userProxyServer)
                    {
                        txt_box_proxy_server.Text = userProxyServer;
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_http_proxy", userProxyServer));
                    }
                    // An empty port box sends the default 80 here.
                    int userProxyPort = GetUserSelectedProxyPort();
                    if (m_httpProxyPort != userProxyPort)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_http_proxy_port", userProxyPort));
                    }
                }
                // SNMP writes run only when the load found all SNMP keys. The community checks in
                // UpdateButtons keep Save disabled while any community is too short.
                if (m_snmpSupported)
                {
                    if (m_snmpSysName != txt_snmp_sys_name.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_sys_name", txt_snmp_sys_name.Text));
                    }
                    if (m_snmpSysContact != txt_snmp_sys_contact.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_sys_contact", txt_snmp_sys_contact.Text));
                    }
                    if (m_snmpSysLocation != txt_snmp_sys_location.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_sys_location", txt_snmp_sys_location.Text));
                    }
                    if (m_snmpRoCommunity != txt_snmp_ro_community.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_ro_community", txt_snmp_ro_community.Text));
                    }
                    if (m_snmpRwCommunity != txt_snmp_rw_community.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_rw_community", txt_snmp_rw_community.Text));
                    }
                    if (m_snmpTrapCommunity != txt_snmp_trap_community.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_trap_community", txt_snmp_trap_community.Text));
                    }
                    if (m_snmpTrapDestIp != iab_snmp_trap_dest_ip.IpAddress)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_trap_dest_ip", iab_snmp_trap_dest_ip.IpAddress));
                    }
                    // An empty trap port box sends 162.
                    int userTrapDestPort = GetUserSelectedSnmpTrapDestPort();
                    if (m_snmpTrapDestPort != userTrapDestPort)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_trap_dest_port", userTrapDestPort));
                    }
                    if (m_snmpUpsIdentName != txt_snmp_ups_ident_name.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_ups_ident_name", txt_snmp_ups_ident_name.Text));
                    }
                    if (m_snmpUpsIdentAttachedDevices != txt_snmp_ups_ident_attached_devices.Text)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_ups_ident_attached_devices", txt_snmp_ups_ident_attached_devices.Text));
                    }
                    long userLowBatTime = GetUserSelectedSnmpLowBatTime();
                    if (m_snmpUpsLowBatTime != userLowBatTime)
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_snmp_ups_low_bat_config_time", userLowBatTime));
                    }
                }
                // Switching from authentication to none sends empty credentials, which is how the
                // load path recognises no authentication.
                if ((m_webUseAuth != rad_web_auth.IsChecked) || (rad_web_auth.IsChecked == null))
                {
                    if ((rad_web_auth.IsChecked != true) && (rad_web_auth.IsChecked != null))
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_http_credentials", ""));
                    }
                }
                if ((rad_web_auth.IsChecked == true) && (rad_web_auth.IsChecked != null))
                {
                    // Either part changing rewrites the whole pair, since both travel in one
                    // value.
                    if ((m_webUsername != txt_web_username.Text) || (m_webPassword != pass_web_password.Password))
                    {
                        // The device keeps web credentials as Base64 of the ASCII text
                        // "user:password". For example, "admin" and "secret" become
                        // "admin:secret", which is sent as "YWFawR77a3ExstT3". The read path
                        // splits on the first ':', so IsValidUsername rejects a ':' in the user
                        // name and keeps the pair recoverable.
                        string httpCredentials = txt_web_username.Text + ":" + pass_web_password.Password;
                        // ASCII is enough because IsValidUsername and IsValidPassword limit both
                        // parts to printable ASCII, and UpdateButtons blocks Save otherwise.
                        byte[] httpCredentialsBytes = Encoding.ASCII.GetBytes(httpCredentials);
                        httpCredentials = System.Convert.ToBase64String(httpCredentialsBytes);
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_http_credentials", httpCredentials));
                    }
                }
                if (m_smtpSupported)
                {
                    // The enable flag is written as 1 or 0 when it differs from the baseline. The
                    // other SMTP fields are written only while SMTP is enabled.
                    if ((m_smtpEnabled != rad_smtp_enable.IsChecked) || (rad_smtp_enable.IsChecked == null)) // if checked
                    {
                        t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_enabled", (rad_smtp_enable.IsChecked == true) ? 1 : 0)); // build command
                    }

                    if ((rad_smtp_enable.IsChecked == true) && (rad_smtp_enable.IsChecked != null)) // if checked
                    {
                        // As with the proxy, the trimmed server goes back into the box so the
                        // write_smtp_server response stores the trimmed value as the baseline.
                        string userSmtpServer = GetUserSelectedSmtpServer();
                        if (m_smtpServer != userSmtpServer)
                        {
                            txt_smtp_server.Text = userSmtpServer;
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_server", userSmtpServer));
                        }
                        int userSmtpPort = GetUserSelectedSmtpPort();
                        if (m_smtpPort != userSmtpPort)
                        {
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_port", userSmtpPort));
                        }
                        // The combo index itself is sent as the auth value, matching the load
                        // path, which maps smtp.auth straight to SelectedIndex.
                        if (m_smtpAuth != (SmtpAuth)cmb_smtp_auth.SelectedIndex)
                        {
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_auth", cmb_smtp_auth.SelectedIndex));
                        }
                        // User and password are written only when an auth index above 0 is chosen.
                        if (cmb_smtp_auth.SelectedIndex > 0)
                        {
                            if (m_smtpUser != txt_smtp_user.Text)
                            {
                                t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_user", txt_smtp_user.Text));
                            }
                            if (m_smtpPassword != pass_smtp_password.Password)
                            {
                                t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_password", pass_smtp_password.Password));
                            }
                        }
                        // The trimmed sender name is written back into the box for the same
                        // baseline reason as the servers.
                        string userSenderName = GetUserSelectedSmtpSenderName();
                        if (m_smtpSenderName != userSenderName)
                        {
                            txt_smtp_sender_name.Text = userSenderName;
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_sender_name", userSenderName));
                        }
                        if (m_smtpSenderEmail != txt_smtp_sender_email.Text)
                        {
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_sender_email", txt_smtp_sender_email.Text));
                        }
                        if (m_smtpSubject != txt_smtp_subject.Text)
                        {
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_subject", txt_smtp_subject.Text));
                        }
                        if (m_smtpToList != txt_smtp_to_list.Text)
                        {
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_to_list", txt_smtp_to_list.Text));
                        }
                        if (m_smtpCcList != txt_smtp_cc_list.Text)
                        {
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_cc_list", txt_smtp_cc_list.Text));
                        }
                        if (m_smtpBccList != txt_smtp_bcc_list.Text)
                        {
                            t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_smtp_bcc_list", txt_smtp_bcc_list.Text));
                        }
                    }
                }
                // The reset command is appended after all field writes in the same message, so it
                // is the last entry in the command list.
                t_commands.Add(new GalreraMessagesProvider.GalreraCommand("write_reset_galrera"));
                GalreraMessagesProvider.GALRERA_Message t_message = new GalreraMessagesProvider.GALRERA_Message(t_commands, GalreraMessagesProvider.E_MessageType.RequestAndResonse);
                // Both buttons stay disabled until the response reaches UpdateGui, whose closing
                // UpdateButtons call recomputes them against the new baselines.
                bt_save.IsEnabled = false;
                bt_undo.IsEnabled = false;
                Request_Response_Handler.INSTANCE.DispatchGalreraRequest(t_message);
            }
        }

        /// <summary>
        /// Puts every control back to its baseline. Each assignment fires the matching handler,
        /// which finds the value equal to its baseline and restores m_originalBrush. The confirm
        /// boxes are cleared, since an unchanged password needs no confirmation.
        /// </summary>
        private void bt_undo_Click(object sender, RoutedEventArgs e)
        {
            cmbBox_gprsEnabled.SelectedIndex = m_gprsEnabled;
            txt_box_apn.Text = m_gprsApn;
            txt_box_gprs_user.Text = m_gprsUser;
            txt_box_gprs_password.Text = m_gprsPassword;

            radio_bt_auto_ip_setting.IsChecked = this.m_ethDhcpEnabled;
            radio_bt_ip_setting.IsChecked = !this.m_ethDhcpEnabled;

            iab_ip_address.IpAddress = m_ethIpAddress;
            iab_mask.IpAddress = m_ethNetMask;
            iab_gateway.IpAddress = m_ethGateway;
            iab_dns1.IpAddress = m_ethDns1;
            iab_dns2.IpAddress = m_ethDns2;

            txt_box_proxy_server.Text = m_httpProxyServer;
            // Ports and the low-battery time are held as numbers, so they are converted back to
            // text for their boxes.
            txt_box_proxy_port.Text = System.Convert.ToString(m_httpProxyPort);
            // The proxy combo is set after the server and port boxes, so its handler enables or
            // disables the boxes and reruns the server check on the restored text.
            cmbBox_proxy_on.SelectedIndex = m_httpProxyOn;
            if (m_snmpSupported)
            {
                txt_snmp_sys_name.Text = m_snmpSysName;
                txt_snmp_sys_contact.Text = m_snmpSysContact;
                txt_snmp_sys_location.Text = m_snmpSysLocation;
                txt_snmp_ro_community.Text = m_snmpRoCommunity;
                txt_snmp_rw_community.Text = m_snmpRwCommunity;
                txt_snmp_trap_community.Text = m_snmpTrapCommunity;
                iab_snmp_trap_dest_ip.IpAddress = m_snmpTrapDestIp;
                txt_snmp_trap_dest_port.Text = System.Convert.ToString(m_snmpTrapDestPort);
                txt_snmp_ups_ident_name.Text = m_snmpUpsIdentName;
                txt_snmp_ups_ident_attached_devices.Text = m_snmpUpsIdentAttachedDevices;
                txt_snmp_ups_low_bat_time.Text = System.Convert.ToString(m_snmpUpsLowBatTime);
            }
            // Setting one radio's IsChecked fires WebAuthSettingChanged for it, which sets the
            // auth grid's enabled state.
            if (m_webUseAuth)
            {
                rad_web_auth.IsChecked = true;
            }
            else
            {
                rad_web_no_auth.IsChecked = true;
            }
            txt_web_username.Text = m_webUsername;
            pass_web_password.Password = m_webPassword;
            pass_web_confirm_password.Password = "";
            if (m_smtpSupported)
            {
                rad_smtp_disable.IsChecked = !this.m_smtpEnabled;
                rad_smtp_enable.IsChecked = this.m_smtpEnabled;
                txt_smtp_server.Text = m_smtpServer;
                txt_smtp_port.Text = m_smtpPort.ToString();
                // The auth index is restored from the enum's number, reversing the cast used when
                // loading.
                cmb_smtp_auth.SelectedIndex = (int)m_smtpAuth;
                txt_smtp_user.Text = m_smtpUser;
                pass_smtp_password.Password = m_smtpPassword;
                pass_smtp_confirmed_password.Password = "";
                txt_smtp_sender_name.Text = m_smtpSenderName;
                txt_smtp_sender_email.Text = m_smtpSenderEmail;
                txt_smtp_subject.Text = m_smtpSubject;
                txt_smtp_to_list.Text = m_smtpToList;
                txt_smtp_cc_list.Text = m_smtpCcList;
                txt_smtp_bcc_list.Text = m_smtpBccList;
            }
            UpdateButtons();
        }

        /// <summary>
        /// Does nothing unless the request handler reports a connection. Otherwise it asks for
        /// every parameter and arms a one-shot timer whose callback requests the live IP
        /// configuration after 5000 ms. The infinite period makes the timer fire once.
        /// </summary>
        public override void RetrievePageInfo()
        {
            if (Request_Response_Handler.INSTANCE.VGRCONNECTED)
            {
                List<GalreraMessagesProvider.GalreraCommand> t_commands = new List<GalreraMessagesProvider.GalreraCommand>() { new GalreraMessagesProvider.GalreraCommand("read_all_param") };
                Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GalreraMessagesProvider.GALRERA_Message(t_commands, GalreraMessagesProvider.E_MessageType.RequestAndResonse));
                m_ethInitialIpInfoRequestTimer = new Timer(RequestInitialIpInfo, null, 5000, System.Threading.Timeout.Infinite);
            }
        }


        /// <summary>
        /// Applies device responses under a lock on this page, and only when the result is Ok. For
        /// a request/response message each command tag is handled in turn: read tags load baselines
        /// and controls, and write tags copy the control value that was sent into its baseline.
        /// UpdateButtons runs after every Ok message, so the buttons follow the new baselines.
        /// </summary>
        public override void UpdateGui(GalreraMessagesProvider.GALRERA_Message a_message)
        {
            Monitor.Enter(this);
            if (a_message.RESPONSE_RESULT == GalreraMessagesProvider.E_MessageResult.Ok)
            {
                switch (a_message.MESSAGETYPE)
                {
                    case GalreraMessagesProvider.E_MessageType.RequestAndResonse:
                        foreach (GalreraMessagesProvider.GalreraCommand command_i in a_message.COMMANDLIST)
                        {
                            switch (command_i.COMMANDTAG)
                            {
                                // The live configuration is a nested table under ETH. When there
                                // is no ETH entry, the five current-value boxes are blanked
                                // instead. The refresh button is re-enabled in both cases.
                                case "read_current_ip_config":
                                    Hashtable t_ipConfig = new Hashtable();
                                    if (command_i.GetParameterDictionary(t_ipConfig))
                                    {
                                        Hashtable t_ethIpConfig = (Hashtable)t_ipConfig["ETH"];
                                        if (t_ethIpConfig != null)
                                        {
                                            this.iab_current_ip_address.IpAddress = (string)t_ethIpConfig["IP"];
                                            this.iab_current_mask.IpAddress = (string)t_ethIpConfig["NETMASK"];
                                            this.iab_current_gateway.IpAddress = (string)t_ethIpConfig["GW"];
                                            this.iab_current_dns1.IpAddress = (string)t_ethIpConfig["DNS1"];
                                            this.iab_current_dns2.IpAddress = (string)t_ethIpConfig["DNS2"];
                                        }
                                        else
                                        {
                                            this.iab_current_ip_address.IpAddress = "";
                                            this.iab_current_mask.IpAddress = "";
                                            this.iab_current_gateway.IpAddress = "";
                                            this.iab_current_dns1.IpAddress = "";
                                            this.iab_current_dns2.IpAddress = "";
                                        }
                                        cmd_eth_update_current_values.IsEnabled = true;
                                    }
                                    break;
                                case "read_all_param":
                                    Hashtable t_parameters = new Hashtable();
                                    if (command_i.GetParameterDictionary(t_parameters))
                                    {
                                        // Devices with Ethernet show the Ethernet, SNMP and web
                                        // tabs and hide GPRS. Other devices show GPRS and hide
                                        // those three. The SNMP and SMTP loads below can still
                                        // hide their own tabs.
                                        if (Request_Response_Handler.INSTANCE.GALRERA_HAS_ETHERNET)
                                        {
                                            tab_gprs.Visibility = System.Windows.Visibility.Collapsed;
                                            tab_eth.Visibility = System.Windows.Visibility.Visible;
                                            tab_snmp.Visibility = System.Windows.Visibility.Visible;
                                            tab_web.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        else
                                        {
                                            tab_gprs.Visibility = System.Windows.Visibility.Visible;
                                            tab_eth.Visibility = System.Windows.Visibility.Collapsed;
                                            tab_snmp.Visibility = System.Windows.Visibility.Collapsed;
                                            tab_web.Visibility = System.Windows.Visibility.Collapsed;
                                        }

                                        // Each baseline is stored before its control is set, so
                                        // the change handler fired by the assignment sees the
                                        // control equal to the baseline and paints
                                        // m_originalBrush. Any value other than "1" loads as off.
                                        m_gprsEnabled = (t_parameters["gprs.enabled"].ToString() == "1") ? 1 : 0;
                                        cmbBox_gprsEnabled.SelectedIndex = m_gprsEnabled;

                                        m_gprsApn = t_parameters["gprs.apn"].ToString();
                                        txt_box_apn.Text = m_gprsApn;

                                        m_gprsUser = t_parameters["gprs.user"].ToString();
                                        txt_box_gprs_user.Text = m_gprsUser;

                                        m_gprsPassword = t_parameters["gprs.pass"].ToString();
                                        txt_box_gprs_password.Text = m_gprsPassword;

                                        // The DHCP flag also chooses which current-values panel is
                                        // shown. Hidden keeps the other panel's layout space.
                                        if (t_parameters["eth.dhcpEnabled"].ToString() == "1")
                                        {
                                            this.m_ethDhcpEnabled = true;
                                            radio_bt_auto_ip_setting.IsChecked = true;
                                            eth_current_values_dhcp.Visibility = System.Windows.Visibility.Visible;
                                            eth_current_values_static.Visibility = System.Windows.Visibility.Hidden;
                                        }
                                        else
                                        {
                                            this.m_ethDhcpEnabled = false;
                                            radio_bt_ip_setting.IsChecked = true;
                                            eth_current_values_dhcp.Visibility = System.Windows.Visibility.Hidden;
                                            eth_current_values_static.Visibility = System.Windows.Visibility.Visible;
                                        }

                                        m_ethIpAddress = t_parameters["eth.ip"].ToString();
                                        iab_ip_address.IpAddress = m_ethIpAddress;
                                        
                                        m_ethNetMask = t_parameters["eth.netMask"].ToString();
                                        iab_mask.IpAddress = m_ethNetMask;

                                        m_ethGateway = t_parameters["eth.gw"].ToString();
                                        iab_gateway.IpAddress = m_ethGateway;

                                        m_ethDns1 = t_parameters["eth.dns1"].ToString();
                                        iab_dns1.IpAddress = m_ethDns1;

                                        m_ethDns2 = t_parameters["eth.dns2"].ToString();
                                        iab_dns2.IpAddress = m_ethDns2;
                                    
                                        // A server that is empty after trimming means the proxy is
                                        // off. The on/off baseline is derived from it, and the
                                        // boxes are enabled to match.
                                        m_httpProxyServer = t_parameters["http.proxy"].ToString().Trim();
                                        txt_box_proxy_server.Text = m_httpProxyServer;
                                        if (m_httpProxyServer == "")
                                        {
                                            this.m_httpProxyOn = 0;
                                            txt_box_proxy_server.IsEnabled = false;
                                            txt_box_proxy_port.IsEnabled = false;
                                        }
                                        else
                                        {
                                            this.m_httpProxyOn = 1;
                                            txt_box_proxy_server.IsEnabled = true;
                                            txt_box_proxy_port.IsEnabled = true;
                                        }

                                        cmbBox_proxy_on.SelectedIndex = m_httpProxyOn;

                                        // A port that is not a valid UInt16 leaves the baseline
                                        // unchanged, so after ResetPage it stays at -1 and the
                                        // port handler skips coloring. The box is made read-only
                                        // in that case.
                                        try
                                        {
                                            m_httpProxyPort = System.Convert.ToUInt16(t_parameters["http.proxyPort"].ToString());
                                            txt_box_proxy_port.Text = System.Convert.ToString(m_httpProxyPort);
                                            txt_box_proxy_port.IsReadOnly = false;
                                        }
                                        catch
                                        {
                                            txt_box_proxy_port.IsReadOnly = true;
                                        }

                                        // The Hashtable indexer returns null for a key that is not
                                        // present, so an absent SNMP key throws at ToString. The
                                        // catch then marks SNMP unsupported and hides its tab.
                                        // Fields assigned before that key keep their values.
                                        try
                                        {
                                            m_snmpSysName = t_parameters["snmp.sys.Name"].ToString();
                                            txt_snmp_sys_name.Text = m_snmpSysName;
                                            m_snmpSysContact = t_parameters["snmp.sys.Contact"].ToString();
                                            txt_snmp_sys_contact.Text = m_snmpSysContact;
                                            m_snmpSysLocation = t_parameters["snmp.sys.Location"].ToString();
                                            txt_snmp_sys_location.Text = m_snmpSysLocation;
                                            m_snmpRoCommunity = t_parameters["snmp.rocommunity"].ToString();
                                            txt_snmp_ro_community.Text = m_snmpRoCommunity;
                                            m_snmpRwCommunity = t_parameters["snmp.rwcommunity"].ToString();
                                            txt_snmp_rw_community.Text = m_snmpRwCommunity;
                                            m_snmpTrapCommunity = t_parameters["snmp.trapsink.community"].ToString();
                                            txt_snmp_trap_community.Text = m_snmpTrapCommunity;
                                            m_snmpTrapDestIp = t_parameters["snmp.trapsink.addr"].ToString();
                                            iab_snmp_trap_dest_ip.IpAddress = m_snmpTrapDestIp;
                                            try
                                            {
                                                m_snmpTrapDestPort = System.Convert.ToUInt16(t_parameters["snmp.trapsink.port"].ToString());
                                                txt_snmp_trap_dest_port.Text = System.Convert.ToString(m_snmpTrapDestPort);
                                                txt_snmp_trap_dest_port.IsReadOnly = false;
                                            }
                                            catch
                                            {
                                                txt_snmp_trap_dest_port.IsReadOnly = true;
                                            }
                                            m_snmpUpsIdentName = t_parameters["snmp.ups.IdentName"].ToString();
                                            txt_snmp_ups_ident_name.Text = m_snmpUpsIdentName;
                                            m_snmpUpsIdentAttachedDevices = t_parameters["snmp.ups.IdentAttachedDevices"].ToString();
                                            txt_snmp_ups_ident_attached_devices.Text = m_snmpUpsIdentAttachedDevices;
                                            try
                                            {
                                                m_snmpUpsLowBatTime = System.Convert.ToUInt32(t_parameters["snmp.ups.ConfigLowBattTime"].ToString());
                                                txt_snmp_ups_low_bat_time.Text = System.Convert.ToString(m_snmpUpsLowBatTime);
                                                txt_snmp_ups_low_bat_time.IsReadOnly = false;
                                            }
                                            catch
                                            {
                                                txt_snmp_ups_low_bat_time.IsReadOnly = true;
                                            }
                                            m_snmpSupported = true;
                                        }
                                        catch
                                        {
                                            m_snmpSupported = false;
                                            tab_snmp.Visibility = System.Windows.Visibility.Collapsed;
                                        }

                                        // Empty credentials mean no authentication and load empty
                                        // baselines, which still count as loaded for the web
                                        // handlers' null guards.
                                        string httpCredentials = t_parameters["http.credentials"].ToString();
                                        if (httpCredentials == "")
                                        {
                                            this.m_webUseAuth = false;
                                            m_webUsername = "";
                                            m_webPassword = "";
                                            rad_web_no_auth.IsChecked = true;
                                        }
                                        else
                                        {
                                            this.m_webUseAuth = true;
                                            byte[] httpCredentialsBytes = System.Convert.FromBase64String(httpCredentials);
                                            httpCredentials = Encoding.ASCII.GetString(httpCredentialsBytes);

                                            // For example, a decoded "admin:pa:ss" gives user name
                                            // "admin" and password "pa:ss", so a colon is accepted
                                            // in the password but not in the user name.
                                            int indexOfColon = httpCredentials.IndexOf(':');

                                            m_webUsername = httpCredentials.Substring(0, indexOfColon);
                                            m_webPassword = httpCredentials.Substring(indexOfColon + 1);
                                            rad_web_auth.IsChecked = true;
                                        }
                                        txt_web_username.Text = this.m_webUsername;
                                        // The confirm box starts empty. IsConfirmedPasswordValid
                                        // accepts that as long as the password still equals this
                                        // baseline.
                                        pass_web_password.Password = this.m_webPassword;
                                        pass_web_confirm_password.Password = "";
                                        // SMTP settings - optional
                                        try
                                        {
                                            // Every SMTP key is optional. An absent enable flag
                                            // loads as disabled, an absent server or port leaves
                                            // that baseline unchanged, and absent text keys load
                                            // as empty strings. A value that fails conversion
                                            // throws, and the catch hides the SMTP tab.
                                            if (t_parameters["smtp.enabled"] != null)
                                            {
                                                // Any value other than "0" counts as enabled.
                                                m_smtpEnabled = (t_parameters["smtp.enabled"].ToString() != "0");
                                            }
                                            else
                                            {
                                                m_smtpEnabled = false;
                                            }
                                            rad_smtp_disable.IsChecked = !this.m_smtpEnabled;
                                            rad_smtp_enable.IsChecked = this.m_smtpEnabled;

                                            if (t_parameters["smtp.server"] != null)
                                            {
                                                m_smtpServer = t_parameters["smtp.server"].ToString().Trim();
                                            }
                                            txt_smtp_server.Text = m_smtpServer;

                                            if (t_parameters["smtp.port"] != null)
                                            {
                                                m_smtpPort = System.Convert.ToUInt16(t_parameters["smtp.port"].ToString());
                                                txt_smtp_port.Text = m_smtpPort.ToString();
                                                txt_smtp_port.IsReadOnly = false;
                                            }
                                            else
                                            {
                                                txt_smtp_port.IsReadOnly = true;
                                            }

                                            if (t_parameters["smtp.auth"] != null)
                                            {
                                                // Parsed as a byte, so a value outside 0 to 255 or
                                                // non-numeric text throws and hides the SMTP tab.
                                                m_smtpAuth = (SmtpAuth)System.Convert.ToByte(t_parameters["smtp.auth"].ToString());
                                                cmb_smtp_auth.SelectedIndex = (int)m_smtpAuth;
                                                cmb_smtp_auth.IsReadOnly = false;
                                            }
                                            else
                                            {
                                                cmb_smtp_auth.IsReadOnly = true;
                                            }

                                            m_smtpUser = (t_parameters["smtp.user"] != null) ? t_parameters["smtp.user"].ToString() : "";
                                            txt_smtp_user.Text = m_smtpUser;

                                            m_smtpPassword = (t_parameters["smtp.pass"] != null) ? t_parameters["smtp.pass"].ToString() : "";
                                            pass_smtp_password.Password = m_smtpPassword;
                                            pass_smtp_confirmed_password.Password = "";

                                            m_smtpSenderName = (t_parameters["smtp.senderName"] != null) ? t_parameters["smtp.senderName"].ToString().Trim() : "";
                                            txt_smtp_sender_name.Text = m_smtpSenderName;

                                            m_smtpSenderEmail = (t_parameters["smtp.senderEmail"] != null) ? t_parameters["smtp.senderEmail"].ToString() : "";
                                            txt_smtp_sender_email.Text = m_smtpSenderEmail;

                                            m_smtpSubject = (t_parameters["smtp.subject"] != null) ? t_parameters["smtp.subject"].ToString() : "";
                                            txt_smtp_subject.Text = m_smtpSubject;

                                            m_smtpToList = (t_parameters["smtp.toList"] != null) ? t_parameters["smtp.toList"].ToString() : "";
                                            txt_smtp_to_list.Text = m_smtpToList;

                                            m_smtpCcList = (t_parameters["smtp.ccList"] != null) ? t_parameters["smtp.ccList"].ToString() : "";
                                            txt_smtp_cc_list.Text = m_smtpCcList;

                                            m_smtpBccList = (t_parameters["smtp.bccList"] != null) ? t_parameters["smtp.bccList"].ToString() : "";
                                            txt_smtp_bcc_list.Text = m_smtpBccList;

                                            m_smtpSupported = true;
                                            // The tab is made visible only after every SMTP read
                                            // succeeded.
                                            tab_smtp.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        catch
                                        {
                                            m_smtpSupported = false;
                                            tab_smtp.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                        // check tab visibility
                                        TabItem t_selected_tab_page = (TabItem)tab_control.SelectedItem;
                                        // When the selected tab is still visible, this break
                                        // leaves the read_all_param case at once. Otherwise the
                                        // loop below walks forward from index 0.
                                        if (t_selected_tab_page.Visibility == System.Windows.Visibility.Visible)
                                        {
                                            break;
                                        }
                                        // start back at [0], then go forward until a visible tab is found. 
                                        tab_control.SelectedIndex = 0;
                                        t_selected_tab_page = (TabItem)tab_control.SelectedItem;
                                        // Stops at the first visible tab. One of the GPRS and
                                        // Ethernet tabs was set Visible earlier in this branch.
                                        while (t_selected_tab_page.Visibility != System.Windows.Visibility.Visible)
                                        {
                                            tab_control.SelectedIndex++;
                                            t_selected_tab_page = (TabItem)tab_control.SelectedItem;
                                        }
                                    }
                                    break;

                                // Write responses echo the tags sent by Save_Click. Each copies
                                // the control's current value into its baseline, so the baseline
                                // becomes whatever the control holds when the response arrives.
                                case "write_gprs_enabled":
                                    m_gprsEnabled = cmbBox_gprsEnabled.SelectedIndex;
                                    break;
                                case "write_apn":
                                    m_gprsApn = txt_box_apn.Text;
                                    break;
                                case "write_gprs_user":
                                    m_gprsUser = txt_box_gprs_user.Text;
                                    break;
                                case "write_gprs_pass":
                                    m_gprsPassword = txt_box_gprs_password.Text;
                                    break;
                                case "write_DHCP_setting":
                                    this.m_ethDhcpEnabled = radio_bt_auto_ip_setting.IsChecked.Value;
                                    break;
                                case "write_IP_address":
                                    m_ethIpAddress = iab_ip_address.IpAddress;
                                    break;
                                case "write_mask":
                                    m_ethNetMask = iab_mask.IpAddress;
                                    break;
                                case "write_gateway":
                                    m_ethGateway = iab_gateway.IpAddress;
                                    break;
                                case "write_DNS1":
                                    m_ethDns1 = iab_dns1.IpAddress;
                                    break;
                                case "write_DNS2":
                                    m_ethDns2 = iab_dns2.IpAddress;
                                    break;
                                // Proxy off is stored on the device as an empty server string. The
                                // on/off baseline is therefore derived from the server that was
                                // sent rather than stored on its own.
                                case "write_http_proxy":
                                    m_httpProxyServer = (cmbBox_proxy_on.SelectedIndex == 0) ? "" : txt_box_proxy_server.Text;
                                    m_httpProxyOn = (m_httpProxyServer == "") ? 0 : 1;
                                    break;
                                case "write_http_proxy_port":
                                    // This only runs for a port that GetUserSelectedPort accepted;
                                    // an empty box sent the default port.
                                    m_httpProxyPort = GetUserSelectedProxyPort();
                                    break;
                                case "write_snmp_sys_name":
                                    m_snmpSysName = txt_snmp_sys_name.Text;
                                    break;
                                case "write_snmp_sys_contact":
                                    m_snmpSysContact = txt_snmp_sys_contact.Text;
                                    break;
                                case "write_snmp_sys_location":
                                    m_snmpSysLocation = txt_snmp_sys_location.Text;
                                    break;
                                case "write_snmp_ro_community":
                                    m_snmpRoCommunity = txt_snmp_ro_community.Text;
                                    break;
                                case "write_snmp_rw_community":
                                    m_snmpRwCommunity = txt_snmp_rw_community.Text;
                                    break;
                                case "write_snmp_trap_community":
                                    m_snmpTrapCommunity = txt_snmp_trap_community.Text;
                                    break;
                                case "write_snmp_trap_dest_ip":
                                    m_snmpTrapDestIp = iab_snmp_trap_dest_ip.IpAddress;
                                    break;
                                // Reparses the box the same way Save_Click did, so an empty box
                                // stores 162.
                                case "write_snmp_trap_dest_port":
                                    m_snmpTrapDestPort = GetUserSelectedSnmpTrapDestPort();
                                    break;
                                case "write_snmp_ups_ident_name":
                                    m_snmpUpsIdentName = txt_snmp_ups_ident_name.Text;
                                    break;
                                case "write_snmp_ups_ident_attached_devices":
                                    m_snmpUpsIdentAttachedDevices = txt_snmp_ups_ident_attached_devices.Text;
                                    break;
                                // Parsed directly from the box. For valid input this equals the
                                // value Save_Click got from GetUserSelectedSnmpLowBatTime.
                                case "write_snmp_ups_low_bat_config_time":
                                    m_snmpUpsLowBatTime = System.Convert.ToUInt32(txt_snmp_ups_low_bat_time.Text);
                                    break;
                                case "write_http_credentials":
                                    // The flag follows the radio state at response time. Empty
                                    // credentials were sent for "no authentication", so empty
                                    // strings become the baselines.
                                    m_webUseAuth = ((rad_web_auth.IsChecked == true) && (rad_web_auth.IsChecked != null)) ? true : false;
                                    m_webUsername = m_webUseAuth ? txt_web_username.Text : "";
                                    m_webPassword = m_webUseAuth ? pass_web_password.Password : "";
                                    break;
                                case "write_smtp_enabled":
                                    m_smtpEnabled = ((rad_smtp_enable.IsChecked == true) && (rad_smtp_enable.IsChecked != null)) ? true : false;
                                    break;
                                case "write_smtp_server":
                                    m_smtpServer = txt_smtp_server.Text;
                                    break;
                                // Reparsed like the proxy port, so an empty box stores 25.
                                case "write_smtp_port":
                                    m_smtpPort = GetUserSelectedSmtpPort();
                                    break;
                                case "write_smtp_auth":
                                    m_smtpAuth = (SmtpAuth)cmb_smtp_auth.SelectedIndex;
                                    break;
                                case "write_smtp_user":
                                    m_smtpUser = txt_smtp_user.Text;
                                    break;
                                case "write_smtp_password":
                                    m_smtpPassword = pass_smtp_password.Password;
                                    break;
                                case "write_smtp_sender_name":
                                    m_smtpSenderName = txt_smtp_sender_name.Text;
                                    break;
                                case "write_smtp_sender_email":
                                    m_smtpSenderEmail = txt_smtp_sender_email.Text;
                                    break;
                                case "write_smtp_subject":
                                    m_smtpSubject = txt_smtp_subject.Text;
                                    break;
                                case "write_smtp_to_list":
                                    m_smtpToList = txt_smtp_to_list.Text;
                                    break;
                                case "write_smtp_cc_list":
                                    m_smtpCcList = txt_smtp_cc_list.Text;
                                    break;
                                case "write_smtp_bcc_list":
                                    m_smtpBccList = txt_smtp_bcc_list.Text;
                                    break;
                            }
                        }
                        break;
                    // Calls UpdateFirmwarePage.SwitchInternetBusyStatus with false; no baselines
                    // change for this message type.
                    case GalreraMessagesProvider.E_MessageType.InternetReady:
                         UpdateFirmwarePage.SwitchInternetBusyStatus(false);
                         break;
                }
                UpdateButtons();
            }
            Monitor.Exit(this);
        }

        /// <summary>
        /// Recomputes both buttons from scratch. undoEnable becomes true if any active field
        /// differs from its baseline. saveEnable collects conditions that block saving, such as an
        /// empty server or a short community. Save is enabled only when something changed and
        /// nothing blocks it; for example, a changed 3-character community leaves Undo on and Save
        /// off. Fields made inactive by the current choices (GPRS off, DHCP on, proxy off, SMTP
        /// auth index 0, SMTP off) are left out, matching Save_Click.
        /// </summary>
        public void UpdateButtons()
        {
            bool undoEnable = false, saveEnable = false;

            // GPRS settings
            undoEnable |= (m_gprsEnabled != cmbBox_gprsEnabled.SelectedIndex);
            // GPRS texts count only while index 1 is selected, the same test Save_Click uses.
            if (cmbBox_gprsEnabled.SelectedIndex == 1)
            {
                undoEnable |= (m_gprsApn != txt_box_apn.Text);
                undoEnable |= (m_gprsUser != txt_box_gprs_user.Text);
                undoEnable |= (m_gprsPassword != txt_box_gprs_password.Text);
            }

            // Eth settings
            undoEnable |= ((m_ethDhcpEnabled != radio_bt_auto_ip_setting.IsChecked) || (radio_bt_auto_ip_setting.IsChecked == null));

            if ((radio_bt_ip_setting.IsChecked == true) && (radio_bt_ip_setting.IsChecked != null))
            {
                undoEnable |= (m_ethIpAddress != iab_ip_address.IpAddress);
                undoEnable |= (m_ethNetMask != iab_mask.IpAddress);
                undoEnable |= (m_ethGateway != iab_gateway.IpAddress);
                undoEnable |= (m_ethDns1 != iab_dns1.IpAddress);
                undoEnable |= (m_ethDns2 != iab_dns2.IpAddress);
            }

            // Proxy settings
            undoEnable |= (m_httpProxyOn != cmbBox_proxy_on.SelectedIndex);
            // Proxy server and port count only while the proxy is on. An empty server or an
            // unparsable port blocks Save.
            if (cmbBox_proxy_on.SelectedIndex == 1)
            {
                string userProxyServer = GetUserSelectedProxyServer();
                undoEnable |= (m_httpProxyServer != userProxyServer);
                saveEnable |= (userProxyServer == "");

                int userProxyPort = GetUserSelectedProxyPort();
                undoEnable |= (m_httpProxyPort != userProxyPort);
                saveEnable |= (userProxyPort < 0);
            }

            // SNMP Settings
            if (m_snmpSupported)
            {
                // Unlike the other SNMP texts, the three communities are validated even when
                // unchanged, so a loaded community under six characters keeps Save off until it is
                // lengthened.
                undoEnable |= (m_snmpSysName != txt_snmp_sys_name.Text);
                undoEnable |= (m_snmpSysContact != txt_snmp_sys_contact.Text);
                undoEnable |= (m_snmpSysLocation != txt_snmp_sys_location.Text);
                undoEnable |= (m_snmpRoCommunity != txt_snmp_ro_community.Text);
                saveEnable |= !IsValidCommunityString(txt_snmp_ro_community.Text);
                undoEnable |= (m_snmpRwCommunity != txt_snmp_rw_community.Text);
                saveEnable |= !IsValidCommunityString(txt_snmp_rw_community.Text);
                undoEnable |= (m_snmpTrapCommunity != txt_snmp_trap_community.Text);
                saveEnable |= !IsValidCommunityString(txt_snmp_trap_community.Text);
                undoEnable |= (m_snmpTrapDestIp != iab_snmp_trap_dest_ip.IpAddress);
                int userTrapDestPort = GetUserSelectedSnmpTrapDestPort();
                undoEnable |= (m_snmpTrapDestPort != userTrapDestPort);
                saveEnable |= (userTrapDestPort < 0);
                undoEnable |= (m_snmpUpsIdentName != txt_snmp_ups_ident_name.Text);
                undoEnable |= (m_snmpUpsIdentAttachedDevices != txt_snmp_ups_ident_attached_devices.Text);
                long userLowBatTime = GetUserSelectedSnmpLowBatTime();
                undoEnable |= (m_snmpUpsLowBatTime != userLowBatTime);
                saveEnable |= (userLowBatTime < 0);
            }

            // Web Settings
            undoEnable |= (m_webUseAuth != rad_web_auth.IsChecked) || (rad_web_auth.IsChecked == null);
            // With authentication on, the confirm check also applies, so a new password blocks
            // Save until the confirm box matches it.
            if ((rad_web_auth.IsChecked == true) && (rad_web_auth.IsChecked != null))
            {
                undoEnable |= (m_webUsername != txt_web_username.Text);
                saveEnable |= !IsValidUsername(txt_web_username.Text);

                undoEnable |= (m_webPassword != pass_web_password.Password);
                saveEnable |= !IsValidPassword(pass_web_password.Password);

                saveEnable |= !IsConfirmedWebPasswordValid();
            }

            // SMTP counts only when supported, and its fields only while enabled. Here the port
            // must be at least 1, stricter than the proxy check, which only rejects -1.
            if (m_smtpSupported)
            {
                undoEnable |= (m_smtpEnabled != rad_smtp_enable.IsChecked) || (rad_smtp_enable.IsChecked == null);
                if ((rad_smtp_enable.IsChecked == true) && (rad_smtp_enable.IsChecked != null))
                {
                    string userSmtpServer = GetUserSelectedSmtpServer();
                    undoEnable |= (m_smtpServer != userSmtpServer);
                    saveEnable |= (userSmtpServer == "");

                    int userSmtpPort = GetUserSelectedSmtpPort();
                    undoEnable |= (m_smtpPort != userSmtpPort);
                    saveEnable |= (userSmtpPort < 1);

                    undoEnable |= (m_smtpAuth != (SmtpAuth)cmb_smtp_auth.SelectedIndex);
                    if (cmb_smtp_auth.SelectedIndex > 0)
                    {
                        undoEnable |= (m_smtpUser != txt_smtp_user.Text);
                        saveEnable |= (txt_smtp_user.Text == "");

                        undoEnable |= (m_smtpPassword != pass_smtp_password.Password);
                        saveEnable |= !IsValidPassword(pass_smtp_password.Password);
                        saveEnable |= !IsConfirmedSmtpPasswordValid();
                    }
                    string userSenderName = GetUserSelectedSmtpSenderName();
                    undoEnable |= (m_smtpSenderName != userSenderName);
                    saveEnable |= (userSenderName == "");
                    undoEnable |= (m_smtpSenderEmail != txt_smtp_sender_email.Text);
                    saveEnable |= (txt_smtp_sender_email.Text == "");

                    // no checks required
                    undoEnable |= (m_smtpSubject != txt_smtp_subject.Text);
                    undoEnable |= (m_smtpToList != txt_smtp_to_list.Text);
                    undoEnable |= (m_smtpCcList != txt_smtp_cc_list.Text);
                    undoEnable |= (m_smtpBccList != txt_smtp_bcc_list.Text);
                }
            }
            bt_undo.IsEnabled = undoEnable;
            bt_save.IsEnabled = undoEnable && !saveEnable;
        }

        /// <summary>
        /// Sets every editor's background to m_originalBrush, clearing changed and error colors
        /// alike. ResetPage calls it.
        /// </summary>
        public void ChangeBackGroundToOriginal()
        {
            // GPRS settings
            cmbBox_gprsEnabled.Background = m_originalBrush;
            txt_box_apn.Background = m_originalBrush;
            txt_box_gprs_user.Background = m_originalBrush;
            txt_box_gprs_password.Background = m_originalBrush;

            // Eth settings
            stk_auto_ip.Background = m_originalBrush;

            iab_ip_address.Background = m_originalBrush;
            iab_mask.Background = m_originalBrush;
            iab_gateway.Background = m_originalBrush;
            iab_dns1.Background = m_originalBrush;
            iab_dns2.Background = m_originalBrush;

            // Proxy settings
            cmbBox_proxy_on.Background = m_originalBrush;

            txt_box_proxy_server.Background = m_originalBrush;
            txt_box_proxy_port.Background = m_originalBrush;

            // SNMP settings
            txt_snmp_sys_name.Background = m_originalBrush;
            txt_snmp_sys_contact.Background = m_originalBrush;
            txt_snmp_sys_location.Background = m_originalBrush;
            txt_snmp_ro_community.Background = m_originalBrush;
            txt_snmp_rw_community.Background = m_originalBrush;
            txt_snmp_trap_community.Background = m_originalBrush;
            iab_snmp_trap_dest_ip.Background = m_originalBrush;
            txt_snmp_trap_dest_port.Background = m_originalBrush;
            txt_snmp_ups_ident_name.Background = m_originalBrush;
            txt_snmp_ups_ident_attached_devices.Background = m_originalBrush;
            txt_snmp_ups_low_bat_time.Background = m_originalBrush;

            // Web settings
            stk_web_auth.Background = m_originalBrush;
            txt_web_username.Background = m_originalBrush;
            pass_web_password.Background = m_originalBrush;
            pass_web_confirm_password.Background = m_originalBrush;

            // SMTP settings
            stk_smtp_enable.Background = m_originalBrush;
            txt_smtp_server.Background = m_originalBrush;
            txt_smtp_port.Background = m_originalBrush;
            cmb_smtp_auth.Background = m_originalBrush;
            txt_smtp_user.Background = m_originalBrush;
            pass_smtp_password.Background = m_originalBrush;
            pass_smtp_confirmed_password.Background = m_originalBrush;
            txt_smtp_sender_name.Background = m_originalBrush;
            txt_smtp_sender_email.Background = m_originalBrush;
            txt_smtp_subject.Background = m_originalBrush;
            txt_smtp_to_list.Background = m_originalBrush;
            txt_smtp_cc_list.Background = m_originalBrush;
            txt_smtp_bcc_list.Background = m_originalBrush;
        }

        /// <summary>
        /// Returns every baseline to its not-loaded value (null, -1, Unknown or false), so guarded
        /// handlers stop coloring until the next read_all_param response. Also clears the current
        /// IP boxes, disables the refresh button and disposes any pending initial IP timer. The
        /// editable controls keep their contents.
        /// </summary>
        public override void ResetPage()
        {
            // GPRS settings
            m_gprsEnabled = -1;
            m_gprsApn = null;
            m_gprsUser = null;
            m_gprsPassword = null;

            // Eth settings
            m_ethIpAddress = null;
            m_ethNetMask = null;
            m_ethGateway = null;
            m_ethDns1 = null;
            m_ethDns2 = null;
            m_ethDhcpEnabled = false;

            cmd_eth_update_current_values.IsEnabled = false;
            iab_current_ip_address.IpAddress = "";
            iab_current_mask.IpAddress = "";
            iab_current_gateway.IpAddress = "";
            iab_current_dns1.IpAddress = "";
            iab_current_dns2.IpAddress = "";
            // Disposing stops the one-shot timer from requesting IP info after the page has been
            // reset.
            if (m_ethInitialIpInfoRequestTimer != null)
            {
                m_ethInitialIpInfoRequestTimer.Dispose();
                m_ethInitialIpInfoRequestTimer = null;
            }

            // Proxy settings
            m_httpProxyOn = -1;
            m_httpProxyServer = null;
            m_httpProxyPort = -1;

            ChangeBackGroundToOriginal();

            // SNMP settings
            m_snmpSupported = false;
            m_snmpSysName = null;
            m_snmpSysContact = null;
            m_snmpSysLocation = null;
            m_snmpRoCommunity = null;
            m_snmpRwCommunity = null;
            m_snmpTrapCommunity = null;
            m_snmpTrapDestIp = null;
            m_snmpTrapDestPort = -1;
            m_snmpUpsIdentName = null;
            m_snmpUpsIdentAttachedDevices = null;
            m_snmpUpsLowBatTime = -1;
            
            // Web settings
            m_webUseAuth = false;
            m_webUsername = null;
            m_webPassword = null;

            // SMTP
            m_smtpSupported = false;
            m_smtpEnabled = false;
            m_smtpServer = null;
            m_smtpPort = -1;
            m_smtpAuth = SmtpAuth.Unknown;
            m_smtpUser = null;
            m_smtpPassword = null;
            m_smtpSenderName = null;
            m_smtpSenderEmail = null;
            m_smtpSubject = null;
            m_smtpToList = null;
            m_smtpCcList = null;
            m_smtpBccList = null;
        }

        public static bool IsValidEmailAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            return Regex.IsMatch(
                address.ToLower(),
                @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$");
        }

        /// <summary>
        /// Hands the box's text, the ',' delimiter and IsValidEmailAddress to the list dialog,
        /// owned by the first application window, with the list, add, edit and tip resource texts.
        /// Assigning the result fires the box's TextChanged handler, which recolors it.
        /// </summary>
        private void EditEmailList(TextBox source)
        {
            source.Text = EditStrictStringListDialog.EditList(
                source.Text,
                EMAIL_LIST_DELIMETER,
                0,
                new ValidateStrictStringCallback(IsValidEmailAddress),
                null,
                null,
                Application.Current.Windows[0],
                Properties.Resources.NSP_SMTP_ESL_TITLE,
                Properties.Resources.NSP_SMTP_ESS_TITLE_ADD,
                Properties.Resources.NSP_SMTP_ESS_TITLE_EDIT,
                Properties.Resources.NSP_SMTP_TIP_EDIT_EMAIL);
        }

        /// <summary>
        /// Can be called from the timer's thread pool thread, so when not on the UI thread it
        /// reposts itself through the button's Dispatcher and returns. The rest then runs on the UI
        /// thread, where it disables the button and sends read_current_ip_config.
        /// </summary>
        private void RequestIpInfo()
        {
            if (cmd_eth_update_current_values.Dispatcher.Thread != Thread.CurrentThread)
            {
                // Run this method on the same thread as the UI.
                cmd_eth_update_current_values.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(RequestIpInfo));
                return;
            }
            this.cmd_eth_update_current_values.IsEnabled = false;
            List<GalreraMessagesProvider.GalreraCommand> t_commands = new List<GalreraMessagesProvider.GalreraCommand>() { new GalreraMessagesProvider.GalreraCommand("read_current_ip_config") };
            Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GalreraMessagesProvider.GALRERA_Message(t_commands, GalreraMessagesProvider.E_MessageType.RequestAndResonse));
        }

        /// <summary>
        /// Timer callback. Disposes the one-shot timer and forwards to RequestIpInfo, which moves
        /// the work to the UI thread.
        /// </summary>
        private void RequestInitialIpInfo(Object state)
        {
            if (m_ethInitialIpInfoRequestTimer != null)
            {
                m_ethInitialIpInfoRequestTimer.Dispose();
            }
            RequestIpInfo();
        }

        /// <summary>
        /// Returns the default for empty text, the parsed value for 0 to 65535, and -1 for anything
        /// Convert.ToUInt16 rejects. For example, "" gives the default, "8080" gives 8080, " 25 "
        /// gives 25 since surrounding white space is allowed, and "70000", "-1" or "abc" give -1.
        /// </summary>
        private int GetUserSelectedPort(string portText, UInt16 defaultValue)
        {
            if (string.IsNullOrEmpty(portText))
            {
                return defaultValue;
            }
            try
            {
                return System.Convert.ToUInt16(portText);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Trimming means surrounding spaces never count as a change or as content.
        /// </summary>
        private string GetUserSelectedServer(TextBox serverBox)
        {
            return serverBox.Text.Trim();
        }

        private string GetUserSelectedProxyServer()
        {
            return GetUserSelectedServer(txt_box_proxy_server);
        }

        private string GetUserSelectedSmtpServer()
        {
            return GetUserSelectedServer(txt_smtp_server);
        }

        /// <summary>
        /// Trimmed like the servers, so the empty checks and baseline comparisons ignore
        /// surrounding spaces.
        /// </summary>
        private string GetUserSelectedSmtpSenderName()
        {
            return txt_smtp_sender_name.Text.Trim();
        }

        private int GetUserSelectedProxyPort()
        {
            return GetUserSelectedPort(txt_box_proxy_port.Text, DEFAULT_PROXY_PORT);
        }

        private int GetUserSelectedSnmpTrapDestPort()
        {
            return GetUserSelectedPort(txt_snmp_trap_dest_port.Text, DEFAULT_SNMP_TRAP_PORT);
        }

        private int GetUserSelectedSmtpPort()
        {
            return GetUserSelectedPort(txt_smtp_port.Text, DEFAULT_SMTP_PORT);
        }

        /// <summary>
        /// Returns -1 for empty or non-numeric text and for values outside the UInt32 range. The
        /// long return type keeps -1 distinct from every valid value.
        /// </summary>
        private long GetUserSelectedSnmpLowBatTime()
        {
            try
            {
                return System.Convert.ToUInt32(txt_snmp_ups_low_bat_time.Text);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Null and empty fail. Otherwise only length counts, so any six characters, spaces
        /// included, pass.
        /// </summary>
        private bool IsValidCommunityString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            return (value.Length >= MIN_COMMUNITY_STRING_LENGTH);
        }

        /// <summary>
        /// Accepts characters from space (0x20) to tilde (0x7E). An empty string passes since the
        /// loop never runs, which is why the callers test for empty first. A tab or an accented
        /// letter fails.
        /// </summary>
        private bool IsPrintableAsciiString(string text)
        {
            foreach (char withinString in text)
            {
                if ((withinString < ' ') || (withinString > '~')) // printable ASCII range
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The ':' ban exists because the credentials are joined and later split on the first ':';
        /// a colon in the name would shift that split.
        /// </summary>
        private bool IsValidUsername(string username)
        {
            if (username == "")
            {
                return false; // user name cannot be left empty
            }
            if (!IsPrintableAsciiString(username))
            {
                return false;
            }
            if (username.Contains(":"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Non-empty printable ASCII. Spaces are allowed, and there is no minimum length.
        /// </summary>
        private bool IsValidPassword(string password)
        {
            if (password == "")
            {
                return false; // passwords cannot be left empty
            }
            if (!IsPrintableAsciiString(password))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For example, with a loaded password "abc", leaving the main box at "abc" passes even
        /// with an empty confirm box, while changing it to "abcd" passes only once the confirm box
        /// also holds "abcd".
        /// </summary>
        private bool IsConfirmedPasswordValid(string originalPassword, string mainPassword, string confirmedPassword)
        {
            // if original password validates, and the confirmed password hasn't been edited, then it is also valid - confirm - real programming happens only in save
            if (originalPassword == mainPassword)
            {
                return true;
            }
            
            return confirmedPassword == mainPassword; // return true if both fields match otherwise form failure            
        }

        private bool IsConfirmedWebPasswordValid()
        {
            return IsConfirmedPasswordValid(m_webPassword, pass_web_password.Password, pass_web_confirm_password.Password);
        }

        private bool IsConfirmedSmtpPasswordValid()
        {
            return IsConfirmedPasswordValid(m_smtpPassword, pass_smtp_password.Password, pass_smtp_confirmed_password.Password);
        }

        /// <summary>
        /// Paints only m_originalBrush or m_errorBrush; the confirm box never shows m_changedBrush.
        /// </summary>
        private void ValidateConfirmedPassword(string originalPassword, string mainPassword, PasswordBox confirmedBox)
        {
            confirmedBox.Background = IsConfirmedPasswordValid(originalPassword, mainPassword, confirmedBox.Password) ? m_originalBrush : m_errorBrush;
        }

        private void ValidateConfirmedWebPassword()
        {
            ValidateConfirmedPassword(m_webPassword, pass_web_password.Password, pass_web_confirm_password);
        }

        private void ValidateConfirmedSmtpPassword()
        {
            ValidateConfirmedPassword(m_smtpPassword, pass_smtp_password.Password, pass_smtp_confirmed_password);
        }
    }
}
