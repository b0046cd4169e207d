/*
 * Tests the link to the GALRERA without a real modem, through the Device helper and the
 * process-wide request handler and CAL singletons. Each test drives one path: starting with no
 * modem, taking or refusing a reply fed through CAL's receive path, the identity check that
 * decides Ethernet, the two ways the link is lost, and SerialDriver on its own. The tests share
 * the singletons' state, so several reset the fields they rely on first and restore them at the
 * end.
 */
using System.Collections.Generic;
using MeldaLor.GALRERAAccess;
using MeldaLor.GalreraMessagesProvider;
using MeldaLor.RequestController;
using Xunit;

namespace Galrera.Tests
{
    /// <summary>
    /// The device link: start without a modem, replies through CAL's receive path, the
    /// identity check, link loss and the serial driver's own rules.
    /// </summary>
    public class DeviceLinkTests
    {
        [Fact]
        public void Start_WithoutModem_ReportsLinkDownWithoutError()
        {
            // Drops GUI messages left by earlier tests, so the next message taken is one that
            // Start produced.
            Device.WatchGui();
            Device.Cal.REQUESTING_IDENTITY = false;
            // With the identity request turned off and no modem present, Start must end in a
            // LinkDown, which the next line waits up to 10 seconds for.
            Request_Response_Handler.INSTANCE.Start();

            GALRERA_Message l_message = Device.NextGuiMessage(10000);
            Assert.NotNull(l_message);
            Assert.Equal(E_MessageType.LinkDown, l_message.MESSAGETYPE);
            // An empty error text means the link simply did not come up; no failure is shown to
            // the user.
            Assert.Equal("", l_message.ERROR_MESSAGE);
            Assert.False(Request_Response_Handler.INSTANCE.VGRCONNECTED);
        }

        [Fact]
        public void Reply_AfterEchoAndOk_IsStoredOnTheCommand()
        {
            // Cleared first, so the check below shows that this reply set the event.
            Request_Response_Handler.INSTANCE.m_resetEvent.Reset();
            GalreraCommand l_command = new GalreraCommand("read_firmware_versions");
            // The line before the echo is skipped, and the reply counts only after the echo
            // "AT+VV" and the closing "OK".
            Assert.True(Device.Reply(l_command, "noise", "AT+VV", "+VV: \"GALRERA\",\"1.2\"", "OK"));

            // The lines after the echo are joined without their line ends: the version line
            // followed directly by "OK".
            Assert.Equal("+VV: \"GALRERA\",\"1.2\"OK", l_command.VALUE);
            Assert.True(Request_Response_Handler.INSTANCE.m_resetEvent.WaitOne(0));
            // The firmware version is the second quoted field of the +VV line.
            Assert.Equal("1.2", Device.Cal.FirmwareGALRERA);
            Assert.False(Device.Cal.STATE_IS_SENDING);
        }

        [Fact]
        public void Reply_WithoutEchoOrWithoutOk_IsNotTaken()
        {
            // The first reply lacks the echo and the second lacks the closing OK, so neither
            // command takes an answer.
            Assert.False(Device.Reply(new GalreraCommand("read_time"), "+CCLK: \"24/03/05,14:07:09\"", "OK"));
            Assert.False(Device.Reply(new GalreraCommand("read_time"), "AT+CCLK?", "+CCLK: \"24/03/05,14:07:09\""));
        }

        [Fact]
        public void Identity_GalreraFirmwareAndType_DecideEthernet()
        {
            Device.WatchGui();
            CAL l_cal = Device.Cal;
            // Type "1" must report Ethernet and type "0" must not.
            foreach (string l_type in new[] { "1", "0" })
            {
                GalreraCommand l_firmware = new GalreraCommand("read_firmware_versions");
                Assert.True(Device.Reply(l_firmware, "AT+VV", "+VV: \"GALRERA\",\"1.2\"", "OK"));
                Assert.True(l_firmware.IsGALRERAModem());
                GalreraCommand l_galreraType = new GalreraCommand("read_type_GALRERA");
                Assert.True(Device.Reply(l_galreraType, "AT+VREG=3", "+VREG: \"type\",\"" + l_type + "\",\"GALRERA\"", "OK"));

                GALRERA_Message l_identity = new GALRERA_Message(new List<GalreraCommand> { l_firmware, l_galreraType }, E_MessageType.Identity);
                l_identity.RESPONSE_RESULT = E_MessageResult.Ok;
                // Set on each pass so that the dispatch below has to validate the identity again.
                l_cal.GALRERA_CONNECTED = true;
                l_cal.VALID_IDENTITY = false;
                l_cal.IDENTITY_EVENT.Reset();
                Request_Response_Handler.INSTANCE.DispatchGalreraResponse(l_identity);

                // The identity event is set once dispatch has checked both replies, so waiting on
                // it prevents reading the flags too early.
                Assert.True(l_cal.IDENTITY_EVENT.WaitOne(3000));
                Assert.True(l_cal.VALID_IDENTITY);
                Assert.Equal(l_type == "1", Request_Response_Handler.INSTANCE.GALRERA_HAS_ETHERNET);
            }
            // Restored because CAL is shared with the other tests.
            l_cal.GALRERA_CONNECTED = false;
            l_cal.VALID_IDENTITY = false;
        }

        [Fact]
        public void LinkLoss_SecondTimeoutReportsNoResponse_ForcedCloseReportsNothing()
        {
            Device.WatchGui();
            CAL l_cal = Device.Cal;
            l_cal.GALRERA_CONNECTED = true;
            l_cal.SetState(l_cal.CONNECTED);

            // CONNECTED moves to TIMEOUT and fires the timer again; that first time-out retries.
            l_cal.TriggerTimerDirect();
            // The receive handler's Target is the current state object, which shows that the first
            // time-out moved CAL into TIMEOUT.
            Assert.True(Device.WaitFor(() => l_cal.DRIVER.GetReceiveHandler().Target == l_cal.TIMEOUT));
            // The first time-out only retries, so no message may reach the GUI within a second.
            Assert.Null(Device.NextGuiMessage(1000));

            // A second time-out while in TIMEOUT gives up, reports the link as down with an error
            // text and returns to NOT_CONNECTED.
            l_cal.TriggerTimerDirect();
            GALRERA_Message l_message = Device.NextGuiMessage(3000);
            Assert.Equal(E_MessageType.LinkDown, l_message.MESSAGETYPE);
            Assert.Equal("The GALRERA does not respond. The connection has been closed.", l_message.ERROR_MESSAGE);
            Assert.Same(l_cal.NOT_CONNECTED, l_cal.DRIVER.GetReceiveHandler().Target);
            Assert.False(l_cal.GALRERA_CONNECTED);

            l_cal.GALRERA_CONNECTED = true;
            l_cal.SetState(l_cal.CONNECTED);
            // A close handed in by the driver ends the link too, but its LinkDown carries an empty
            // error text.
            l_cal.DRIVER.GetCloseHandler()(SerialDriver.ERROR_PORT_FAILED);
            l_message = Device.NextGuiMessage(3000);
            Assert.Equal(E_MessageType.LinkDown, l_message.MESSAGETYPE);
            Assert.Equal("", l_message.ERROR_MESSAGE);
            Assert.Same(l_cal.NOT_CONNECTED, l_cal.DRIVER.GetReceiveHandler().Target);
            Assert.False(l_cal.GALRERA_CONNECTED);
        }

        [Fact]
        public void SerialDriver_HandsOnWholeLinesAndRefusesWhatCannotWork()
        {
            List<string> l_pieces = new List<string>();
            SerialDriver l_driver = new SerialDriver((a_data, a_valid, a_result) => l_pieces.Add(a_data), a_code => { });

            // The data arrives in three pieces that split a line in its middle and between its CR
            // and LF.
            l_driver.Receive("AT+VV\r\n+VV: \"GAL");
            l_driver.Receive("RERA\",\"1.2\"\r");
            l_driver.Receive("\nOK");
            // Only lines ended by CRLF are handed on, each with its line end; the final "OK" has
            // none and is held back.
            Assert.Equal(new[] { "AT+VV\r\n", "+VV: \"GALRERA\",\"1.2\"\r\n" }, l_pieces);

            // No port has this name, so Connect fails, the port stays closed and Send refuses the
            // data.
            Assert.False(l_driver.Connect("/dev/no-such-galrera"));
            Assert.False(l_driver.IsOpen());
            Assert.False(l_driver.Send("AT+VV\r\n"));
        }
    }
}
