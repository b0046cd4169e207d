/*
 * Tests the firmware downloads against a LocalServer on this machine, by pointing
 * FirmwareHandler's static base link at it. One test fetches the software overview and a firmware
 * file, checks that a name leading out of the firmware folder is refused, and checks that the
 * stored overview is read back. The other checks that a known proxy user answers the proxy
 * question at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using MeldaLor.InternetAccess;
using Xunit;

namespace Galrera.Tests
{
    /// <summary>
    /// The firmware downloads of the Update firmware page, from a server on this machine.
    /// </summary>
    public class FirmwareHandlerTests
    {
        [Fact]
        public void Downloads_StoreTheOverviewAndFirmwareInTheFirmwareFolderOnly()
        {
            byte[] l_firmware = Encoding.ASCII.GetBytes("firmware 1.3");
            using (LocalServer l_server = new LocalServer())
            {
                l_server.Add("/software.txt", Encoding.ASCII.GetBytes("fw_1_2.bin,1.2\r\nfw_1_3.bin,1.3\r\n"));
                l_server.Add("/fw_1_3.bin", l_firmware);
                // Served, so that a refusal of "..\\x" below comes from FirmwareHandler and not
                // from a missing file.
                l_server.Add("/x", l_firmware);
                FirmwareHandler.s_baseLink = l_server.BaseAddress;
                // Its result is not used here.
                FirmwareHandler.FirmwareOverviewFileExists(new List<string>());

                // The overview comes back as one entry per line, without the CRLF line ends.
                List<string> l_overview = FirmwareHandler.RetrieveSoftwareOverviewFile();
                Assert.Equal(new[] { "fw_1_2.bin,1.2", "fw_1_3.bin,1.3" }, l_overview);
                Assert.True(FirmwareHandler.RetrieveFirmwareFile("fw_1_3.bin"));
                Assert.Equal(l_firmware, File.ReadAllBytes(FirmwareHandler.FIRMWARE_DIRECTORY + "\\fw_1_3.bin"));
                // The name climbs out of the firmware folder, so the download is refused and, as
                // the next line checks, nothing is written beside the folder.
                Assert.False(FirmwareHandler.RetrieveFirmwareFile("..\\x"));
                Assert.False(File.Exists(FirmwareHandler.FIRMWARE_DIRECTORY + "\\..\\x"));

                List<string> l_stored = new List<string>();
                // After the downloads the stored overview is found, and its entries are copied
                // into the list.
                Assert.True(FirmwareHandler.FirmwareOverviewFileExists(l_stored));
                Assert.Equal(l_overview, l_stored);
            }
        }

        [Fact]
        public void AskProxyInfo_KnownCredentials_AnswersTrueAtOnce()
        {
            object l_answer = null;
            FirmwareHandler.s_proxy_user = "user";
            try
            {
                FirmwareHandler.AskProxyInfo(a_answer => l_answer = a_answer);
            }
            finally
            {
                // Cleared again because s_proxy_user is static and would otherwise carry over into
                // other tests.
                FirmwareHandler.s_proxy_user = "";
            }
            Assert.Equal(true, l_answer);
        }
    }
}
