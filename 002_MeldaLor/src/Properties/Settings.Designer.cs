namespace MeldaLor.Properties
{
    /// <summary>
    /// The AT command of each command tag (GalreraCommand.GetSendString puts it in front of the
    /// value) and the auto-update location.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=1")]
        public string read_all_param
        {
            get { return ((string)(this["read_all_param"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"log.interval\",")]
        public string write_log_interval
        {
            get { return ((string)(this["write_log_interval"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"logFlash.interval\",")]
        public string write_flashlog_interval
        {
            get { return ((string)(this["write_flashlog_interval"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"uart.1.function\",")]
        public string write_uart_1_function
        {
            get { return ((string)(this["write_uart_1_function"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"gsm.userBand\",")]
        public string write_network_band
        {
            get { return ((string)(this["write_network_band"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"sms.alertNumbers\",")]
        public string write_sms_alert_numbers
        {
            get { return ((string)(this["write_sms_alert_numbers"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"sms.last24h\",")]
        public string write_sms_last24h
        {
            get { return ((string)(this["write_sms_last24h"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"sms.maxSmsPer24h\",")]
        public string write_max_sms24h
        {
            get { return ((string)(this["write_max_sms24h"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"gprs.enabled\",")]
        public string write_gprs_enabled
        {
            get { return ((string)(this["write_gprs_enabled"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"gprs.apn\",")]
        public string write_apn
        {
            get { return ((string)(this["write_apn"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"gprs.user\",")]
        public string write_gprs_user
        {
            get { return ((string)(this["write_gprs_user"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"gprs.pass\",")]
        public string write_gprs_pass
        {
            get { return ((string)(this["write_gprs_pass"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"eth.dhcpEnabled\",")]
        public string write_DHCP_setting
        {
            get { return ((string)(this["write_DHCP_setting"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"eth.ip\",")]
        public string write_IP_address
        {
            get { return ((string)(this["write_IP_address"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"eth.netMask\",")]
        public string write_mask
        {
            get { return ((string)(this["write_mask"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"eth.gw\",")]
        public string write_gateway
        {
            get { return ((string)(this["write_gateway"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"eth.dns1\",")]
        public string write_DNS1
        {
            get { return ((string)(this["write_DNS1"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"eth.dns2\",")]
        public string write_DNS2
        {
            get { return ((string)(this["write_DNS2"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"http.proxy\",")]
        public string write_http_proxy
        {
            get { return ((string)(this["write_http_proxy"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"http.proxyPort\",")]
        public string write_http_proxy_port
        {
            get { return ((string)(this["write_http_proxy_port"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"http.credentials\",")]
        public string write_http_credentials
        {
            get { return ((string)(this["write_http_credentials"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.sys.Name\",")]
        public string write_snmp_sys_name
        {
            get { return ((string)(this["write_snmp_sys_name"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.sys.Contact\",")]
        public string write_snmp_sys_contact
        {
            get { return ((string)(this["write_snmp_sys_contact"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.sys.Location\",")]
        public string write_snmp_sys_location
        {
            get { return ((string)(this["write_snmp_sys_location"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.rocommunity\",")]
        public string write_snmp_ro_community
        {
            get { return ((string)(this["write_snmp_ro_community"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.rwcommunity\",")]
        public string write_snmp_rw_community
        {
            get { return ((string)(this["write_snmp_rw_community"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.trapsink.community\",")]
        public string write_snmp_trap_community
        {
            get { return ((string)(this["write_snmp_trap_community"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.trapsink.addr\",")]
        public string write_snmp_trap_dest_ip
        {
            get { return ((string)(this["write_snmp_trap_dest_ip"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.trapsink.port\",")]
        public string write_snmp_trap_dest_port
        {
            get { return ((string)(this["write_snmp_trap_dest_port"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.ups.IdentName\",")]
        public string write_snmp_ups_ident_name
        {
            get { return ((string)(this["write_snmp_ups_ident_name"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.ups.IdentAttachedDevices\",")]
        public string write_snmp_ups_ident_attached_devices
        {
            get { return ((string)(this["write_snmp_ups_ident_attached_devices"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"snmp.ups.ConfigLowBattTime\",")]
        public string write_snmp_ups_low_bat_config_time
        {
            get { return ((string)(this["write_snmp_ups_low_bat_config_time"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.enabled\",")]
        public string write_smtp_enabled
        {
            get { return ((string)(this["write_smtp_enabled"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.server\",")]
        public string write_smtp_server
        {
            get { return ((string)(this["write_smtp_server"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.port\",")]
        public string write_smtp_port
        {
            get { return ((string)(this["write_smtp_port"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.auth\",")]
        public string write_smtp_auth
        {
            get { return ((string)(this["write_smtp_auth"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.user\",")]
        public string write_smtp_user
        {
            get { return ((string)(this["write_smtp_user"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.pass\",")]
        public string write_smtp_password
        {
            get { return ((string)(this["write_smtp_password"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.senderName\",")]
        public string write_smtp_sender_name
        {
            get { return ((string)(this["write_smtp_sender_name"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.senderEmail\",")]
        public string write_smtp_sender_email
        {
            get { return ((string)(this["write_smtp_sender_email"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.subject\",")]
        public string write_smtp_subject
        {
            get { return ((string)(this["write_smtp_subject"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.toList\",")]
        public string write_smtp_to_list
        {
            get { return ((string)(this["write_smtp_to_list"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.ccList\",")]
        public string write_smtp_cc_list
        {
            get { return ((string)(this["write_smtp_cc_list"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=2,\"smtp.bccList\",")]
        public string write_smtp_bcc_list
        {
            get { return ((string)(this["write_smtp_bcc_list"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=1,\"gsm.userBand\"")]
        public string read_network_band
        {
            get { return ((string)(this["read_network_band"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VREG=3")]
        public string read_type_GALRERA
        {
            get { return ((string)(this["read_type_GALRERA"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VV")]
        public string read_firmware_versions
        {
            get { return ((string)(this["read_firmware_versions"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VIP")]
        public string read_current_ip_config
        {
            get { return ((string)(this["read_current_ip_config"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+CCLK?")]
        public string read_time
        {
            get { return ((string)(this["read_time"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+CCLK=")]
        public string write_time
        {
            get { return ((string)(this["write_time"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VDIAG")]
        public string read_diagnostic_info
        {
            get { return ((string)(this["read_diagnostic_info"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VSMS=1")]
        public string read_vebus_bmv_diagnostic_info
        {
            get { return ((string)(this["read_vebus_bmv_diagnostic_info"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VSMS=2")]
        public string read_gprs_diagnostic_info
        {
            get { return ((string)(this["read_gprs_diagnostic_info"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VGSM=")]
        public string read_gsm_diagnostic_info
        {
            get { return ((string)(this["read_gsm_diagnostic_info"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VTSMS=")]
        public string write_test_sms
        {
            get { return ((string)(this["write_test_sms"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT&F")]
        public string write_factory_settings
        {
            get { return ((string)(this["write_factory_settings"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AT+VRESET")]
        public string write_reset_galrera
        {
            get { return ((string)(this["write_reset_galrera"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://updates.example/")]
        public string UpdateWebSite
        {
            get { return ((string)(this["UpdateWebSite"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Update.txt")]
        public string UpdateInfoFile
        {
            get { return ((string)(this["UpdateInfoFile"])); }
        }
    }
}
