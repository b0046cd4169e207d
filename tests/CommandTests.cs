/*
 * Tests GalreraCommand from both sides: the send string built from a tag and a value, and the
 * reading of reply lines. Device.Reply is given a command, its expected send string and the reply
 * lines; its result shows whether the command counts as answered. Each test then reads the result
 * as the pages do, either as one value or as a Hashtable of name and value pairs. The language
 * test reads one resource key in two cultures.
 */
using System.Collections;
using System.Globalization;
using MeldaLor.GalreraMessagesProvider;
using MeldaLor.RequestController;
using Xunit;

namespace Galrera.Tests
{
    /// <summary>
    /// The commands of the settings, diagnostic and firmware pages: what is sent, and each reply
    /// handed in through CAL's receive path and read back the way the page reads it.
    /// </summary>
    public class CommandTests
    {
        [Fact]
        public void Language_ResourcesAnswerInEnglishAndDutch()
        {
            // The same key gives a different text per culture, so the culture argument decides the
            // language.
            Assert.Equal("No GALRERA connected", Request_Response_Handler.INSTANCE.LANGUAGE_RESOURCE.GetString("NO_GALRERA", new CultureInfo("en-US")));
            Assert.Equal("Geen GALRERA aangesloten", Request_Response_Handler.INSTANCE.LANGUAGE_RESOURCE.GetString("NO_GALRERA", new CultureInfo("nl-NL")));
        }

        [Fact]
        public void SendString_RegisterWriteIsEscapedAndQuoted_ReadsAndActionsAreTheCommandAlone()
        {
            // Writing a register gives AT+VREG=2, then the quoted register name and the quoted
            // value with each quote and backslash escaped by a backslash. Reads with no value and
            // actions with an empty one send the bare command, while the test-SMS value is
            // appended as it stands, since it is already quoted.
            Assert.Equal("AT+VREG=2,\"smtp.subject\",\"say \\\"hi\\\" c:\\\\x\"", new GalreraCommand("write_smtp_subject", "say \"hi\" c:\\x").GetSendString());
            Assert.Equal("AT+VREG=1", new GalreraCommand("read_all_param").GetSendString());
            Assert.Equal("AT&F", new GalreraCommand("write_factory_settings", "").GetSendString());
            Assert.Equal("AT+VRESET", new GalreraCommand("write_reset_galrera", "").GetSendString());
            Assert.Equal("AT+VTSMS=\"+31612345678\",\"GALRERA Configuration Test SMS\"", new GalreraCommand("write_test_sms", "\"+31612345678\",\"GALRERA Configuration Test SMS\"").GetSendString());
        }

        [Fact]
        public void GeneralSettings_AllParametersAndTime()
        {
            GalreraCommand l_params = new GalreraCommand("read_all_param");
            // Each +VREG line holds the value first and the register name second; the final OK
            // ends the reply.
            Assert.True(Device.Reply(l_params, "AT+VREG=1", "+VREG: \"15\",\"log.interval\"", "+VREG: \"60\",\"logFlash.interval\"", "+VREG: \"2\",\"uart.1.function\"", "OK"));
            Hashtable l_table = new Hashtable();
            Assert.True(l_params.GetParameterDictionary(l_table));
            Assert.Equal("15", l_table["log.interval"]);
            Assert.Equal("60", l_table["logFlash.interval"]);
            Assert.Equal("2", l_table["uart.1.function"]);

            GalreraCommand l_time = new GalreraCommand("read_time");
            // The clock reply keeps its inner comma and is returned without its quotes.
            Assert.True(Device.Reply(l_time, "AT+CCLK?", "+CCLK: \"24/03/05,14:07:09\"", "OK"));
            Assert.Equal("24/03/05,14:07:09", l_time.GetParameterValue());
        }

        [Fact]
        public void GsmSettings_NetworkBandOrErrorFromOldFirmware()
        {
            GalreraCommand l_band = new GalreraCommand("read_network_band");
            Assert.True(Device.Reply(l_band, "AT+VREG=1,\"gsm.userBand\"", "+VREG: \"7\",\"gsm.userBand\"", "OK"));
            Assert.Equal("7", l_band.GetParameterValue());

            l_band = new GalreraCommand("read_network_band");
            // An ERROR reply still completes the command, and the page then reads "ERROR" as the
            // value.
            Assert.True(Device.Reply(l_band, "AT+VREG=1,\"gsm.userBand\"", "ERROR"));
            Assert.Equal("ERROR", l_band.GetParameterValue());
        }

        [Fact]
        public void NetworkSettings_CurrentIpConfigAndEscapedValues()
        {
            GalreraCommand l_ip = new GalreraCommand("read_current_ip_config");
            Assert.True(Device.Reply(l_ip, "AT+VIP", "+VIP: \"ETH\",\"IP\",\"192.0.2.10\"", "+VIP: \"ETH\",\"NETMASK\",\"255.255.255.0\"", "+VIP: \"ETH\",\"GW\",\"192.0.2.1\"", "OK"));
            Hashtable l_table = new Hashtable();
            Assert.True(l_ip.GetParameterDictionary(l_table));
            // +VIP replies are nested: the first field picks an inner Hashtable per interface,
            // keyed by the second field.
            Hashtable l_eth = (Hashtable)l_table["ETH"];
            Assert.Equal("192.0.2.10", l_eth["IP"]);
            Assert.Equal("255.255.255.0", l_eth["NETMASK"]);
            Assert.Equal("192.0.2.1", l_eth["GW"]);

            GalreraCommand l_params = new GalreraCommand("read_all_param");
            // Values built with Escape, one of them ending in a backslash, must come back
            // unescaped in the table.
            Assert.True(Device.Reply(l_params, "AT+VREG=1", "+VREG: \"say \\\"hi\\\" c:\\\\x\",\"smtp.subject\"", "+VREG: \"" + GalreraCommand.Escape(@"C:\new\") + "\",\"smtp.pass\"", "+VREG: \"0\",\"eth.dhcpEnabled\"", "OK"));
            l_table = new Hashtable();
            Assert.True(l_params.GetParameterDictionary(l_table));
            Assert.Equal("say \"hi\" c:\\x", l_table["smtp.subject"]);
            Assert.Equal(@"C:\new\", l_table["smtp.pass"]);
            Assert.Equal("0", l_table["eth.dhcpEnabled"]);
        }

        [Fact]
        public void Diagnostics_InfoNeedsTwoOks_SmsRepliesComeOneFieldALine()
        {
            GalreraCommand l_info = new GalreraCommand("read_diagnostic_info", "");
            // The first OK does not complete this command; a second OK fed straight into the
            // driver's receive handler does, and WaitFor waits for RESPONSE to turn true.
            Assert.False(Device.Reply(l_info, "AT+VDIAG", "GSM: registered", "OK"));
            Device.Cal.DRIVER.GetReceiveHandler()("OK\r\n", true, true);
            Assert.True(Device.WaitFor(() => l_info.RESPONSE));
            // The value is the raw text, with both OK lines kept and each line ending in CRLF.
            Assert.Equal("GSM: registered\r\nOK\r\nOK\r\n", l_info.GetParameterValue());

            GalreraCommand l_vebus = new GalreraCommand("read_vebus_bmv_diagnostic_info", "");
            Assert.True(Device.Reply(l_vebus, "AT+VSMS=1", "+VSMS: \"VE.Bus: on Alarms: none Warnings: none DC: 26V AC in: 230V AC out: 230V Battery: 80% Level: 3 TTG: 5h\"", "OK"));
            // The SMS text is split before each field label with a CRLF; between the AC out field
            // and Battery the expected text holds an empty line.
            Assert.Equal("VE.Bus: on \r\nAlarms: none \r\nWarnings: none \r\nDC: 26V \r\nAC in: 230V \r\nAC out: 230V \r\n\r\nBattery: 80% \r\nLevel: 3 \r\nTTG: 5h", l_vebus.GetParameterValue());

            GalreraCommand l_gprs = new GalreraCommand("read_gprs_diagnostic_info");
            Assert.True(Device.Reply(l_gprs, "AT+VSMS=2", "+VSMS: \"user: a pass: b apn: c state: d ip: e ns1: f ns2: g\"", "OK"));
            Assert.Equal("user: a \r\npass: b \r\napn: c \r\nstate: d \r\nip: e \r\nns1: f \r\nns2: g", l_gprs.GetParameterValue());
        }

        [Fact]
        public void Firmware_AllVersionLinesLandInTheTable()
        {
            GalreraCommand l_firmware = new GalreraCommand("read_firmware_versions");
            Assert.True(Device.Reply(l_firmware, "AT+VV", "+VV: \"GALRERA\",\"1.2\"", "+VV: \"OS\",\"3.1\"", "+VV: \"FIRMWARE\",\"2.0\"", "+VV: \"BOOT\",\"1.0\"",
                "+VV: \"BUILD-DATE\",\"2024-03-05\"", "+VV: \"BUILD-WIP\",\"0\"", "+VV: \"BUILD-OS\",\"linux\"", "OK"));
            Hashtable l_table = new Hashtable();
            Assert.True(l_firmware.GetParameterDictionary(l_table));
            // All seven +VV lines are kept, one entry each, keyed by the first field.
            Assert.Equal(7, l_table.Count);
            Assert.Equal("3.1", l_table["OS"]);
            Assert.Equal("linux", l_table["BUILD-OS"]);
        }
    }
}
