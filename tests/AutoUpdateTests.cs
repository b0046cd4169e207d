/*
 * Tests the auto-update library against a LocalServer that serves fixed files over HTTP. The
 * private static fields of AutoUpdate are set through reflection so that the update check and the
 * download read from that server and write into a temporary folder. The proxy tests work on the
 * AskForm controls directly and on the saved Proxy_Canceled setting. Statics and saved settings
 * outlive each test, so a test that changes them puts them back or sets them again before use.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using AutoUpdate;
using Xunit;

namespace Galrera.Tests
{
    /// <summary>
    /// The auto-update library: the update check, the proxy dialog and the download (forms under Xvfb).
    /// </summary>
    public class AutoUpdateTests
    {
        /// <summary>
        /// Writes a private static field of AutoUpdate by name; the value stays for later tests in
        /// the same process until set again.
        /// </summary>
        private static void SetField(string a_name, object a_value)
        {
            typeof(AutoUpdate.AutoUpdate).GetField(a_name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, a_value);
        }

        /// <summary>
        /// Saves the setting as well as setting it, so the value persists and a later Reload reads
        /// it back.
        /// </summary>
        private static void RememberCancel(bool a_value)
        {
            Settings.Default.Proxy_Canceled = a_value;
            Settings.Default.Save();
        }

        [Fact]
        public void UpdateCheck_FetchesTheUpdateFileOfTheRunningProgram()
        {
            using (LocalServer l_server = new LocalServer())
            {
                l_server.Add("/AutoUpdateExample/Update.txt", Encoding.ASCII.GetBytes("AutoUpdateExample.exe;0.0.0.1;Update.zip\r\n"));
                // Runs the example program as its own process, under mono outside Windows with the
                // quoted program path first, and passes the server address as its argument.
                string l_example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoUpdateExample.exe");
                bool l_windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
                ProcessStartInfo l_start = new ProcessStartInfo(l_windows ? l_example : "mono", (l_windows ? "" : "\"" + l_example + "\" ") + l_server.BaseAddress);
                l_start.UseShellExecute = false;
                l_start.RedirectStandardInput = true;
                using (Process l_process = Process.Start(l_start))
                {
                    try
                    {
                        Assert.Equal("/AutoUpdateExample/Update.txt", l_server.NextRequest(30000));
                    }
                    finally
                    {
                        // Killed in finally so the child process does not outlive the test when
                        // the request never arrives or the assertion fails.
                        l_process.Kill();
                    }
                }
            }
        }

        [Fact]
        public void UpdateCheck_OffersOnlyAHigherVersionOfTheRunningProgram()
        {
            // Each line of Update.txt reads program name;version;download file, so the test
            // runner's own executable name makes the line apply to the running program.
            MethodInfo l_needToUpdate = typeof(AutoUpdate.AutoUpdate).GetMethod("NeedToUpdate", BindingFlags.NonPublic | BindingFlags.Static);
            string l_exe = Path.GetFileName(Application.ExecutablePath);
            using (LocalServer l_server = new LocalServer())
            {
                SetField("s_remoteUri", l_server.BaseAddress);
                SetField("s_UpdateFileName", "Update.txt");
                l_server.Add("/Update.txt", Encoding.ASCII.GetBytes(l_exe + ";9.1.0.0;Update.zip\r\n"));
                Assert.True((bool)l_needToUpdate.Invoke(null, null));
                Assert.Equal("Update.zip", AutoUpdate.AutoUpdate.DOWNLOADFILENAME);
                l_server.Add("/Update.txt", Encoding.ASCII.GetBytes(l_exe + ";0.0.0.1;Update.zip\r\n"));
                Assert.False((bool)l_needToUpdate.Invoke(null, null));
            }
        }

        [Fact]
        public void ProxyDialog_CancelRemembersTheChoiceAndOkSetsTheCredentials()
        {
            RememberCancel(false);
            bool l_answered = false;
            AskForm l_form = new AskForm(delegate { l_answered = true; });
            ((CheckBox)l_form.Controls.Find("chkbxRememberChoice", true)[0]).Checked = true;
            ((Button)l_form.CancelButton).PerformClick();
            // Reload rereads the saved settings, proving Cancel with the remember box checked
            // persisted the choice rather than only setting it in memory.
            Settings.Default.Reload();
            Assert.True(Settings.Default.Proxy_Canceled);
            Assert.True(AskForm.s_proxy_canceled);
            Assert.True(l_answered);

            RememberCancel(false);
            // Built with a null callback; the OK path must set the proxy credentials from the two
            // text boxes and clear the cancel flag.
            l_form = new AskForm(null);
            l_form.Controls.Find("UserName", true)[0].Text = "user";
            l_form.Controls.Find("Password", true)[0].Text = "secret";
            ((Button)l_form.AcceptButton).PerformClick();
            NetworkCredential l_credential = (NetworkCredential)AutoUpdate.AutoUpdate.PROXY.Credentials;
            Assert.False(AskForm.s_proxy_canceled);
            Assert.Equal("user", l_credential.UserName);
            Assert.Equal("secret", l_credential.Password);
        }

        [Fact]
        public void ProxyDialog_RememberedCancelIsSkippedQuietly()
        {
            RememberCancel(true);
            try
            {
                bool l_answered = false;
                AutoUpdate_Callback l_callback = delegate { l_answered = true; };
                // With a remembered cancel, AskCredential must return without calling back and
                // still mark the proxy as canceled.
                typeof(AutoUpdate.AutoUpdate).GetMethod("AskCredential", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { l_callback });
                Assert.False(l_answered);
                Assert.True(AskForm.s_proxy_canceled);
            }
            finally
            {
                // Cleared in finally so later tests and runs do not start with a remembered
                // cancel.
                RememberCancel(false);
            }
        }

        [Fact]
        public void Download_StoresTheUpdateWritesTheBatchesAndReplacesTheReadOnlyUpdateFolder()
        {
            // A unique folder under the temp path keeps parallel or repeated runs apart.
            string l_dir = Path.Combine(Path.GetTempPath(), "galrera-update-" + Guid.NewGuid().ToString("N"));
            DirectoryInfo l_update = Directory.CreateDirectory(Path.Combine(l_dir, "Update"));
            File.WriteAllText(Path.Combine(l_update.FullName, "old.txt"), "previous update");
            // The old Update folder holds a file and is read-only, so the download has to replace
            // it.
            l_update.Attributes = FileAttributes.ReadOnly;
            using (LocalServer l_server = new LocalServer())
            {
                l_server.Add("/Update.zip", new byte[] { 0x50, 0x4B, 0x05, 0x06 });
                SetField("s_applicationDirectory", l_dir);
                SetField("s_remoteUri", l_server.BaseAddress);
                SetField("s_downloadFileName", "Update.zip");

                // Creating the progress form starts the download.
                new ProgressForm(null);
                Assert.Equal("/Update.zip", l_server.NextRequest(10000));
                // Polls up to 100 times at 100 ms, about 10 seconds, until old.txt is gone and the
                // folder exists again; Refresh is needed because DirectoryInfo keeps the state it
                // last read.
                for (int ii = 0; ii < 100 && (File.Exists(Path.Combine(l_update.FullName, "old.txt")) || !l_update.Exists); ii++)
                {
                    Thread.Sleep(100);
                    l_update.Refresh();
                }
            }
            // Four bytes were served, so the stored Update.zip must be exactly four bytes long.
            Assert.Equal(4, new FileInfo(Path.Combine(l_dir, "Update.zip")).Length);
            Assert.Equal(SecurityProtocolType.SystemDefault, ServicePointManager.SecurityProtocol);
            Assert.Empty(l_update.GetFiles());
            // The new Update folder is empty yet read-only again.
            Assert.True((l_update.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
            Assert.Contains("Xcopy /s *", File.ReadAllText(Path.Combine(l_dir, "CopyUpdate.bat")));

            string l_batch = File.ReadAllText(Path.Combine(l_dir, "downloadUpdate.bat"));
            foreach (string l_part in new[] { "uitpakken", "kopieer", "delete" })
            {
                Assert.Contains("call:" + l_part, l_batch);
                // Each label must be called and must have a body of its own: a line holding only
                // the label, with an optional carriage return for CRLF files, then at least one
                // line up to the first goto:eof.
                Assert.Matches(new Regex("^:" + l_part + "\r?$(.|\n)*?^goto:eof", RegexOptions.Multiline), l_batch);
            }
            // The copy label must first change into Update and only then call CopyUpdate.bat.
            Assert.Matches(new Regex(":kopieer\r?\ncd Update\r?\ncall .*CopyUpdate\\.bat"), l_batch);
            Assert.Matches(new Regex("^:einde\r?$", RegexOptions.Multiline), l_batch);
            l_update.Attributes = FileAttributes.Normal;
            Directory.Delete(l_dir, true);
        }
    }
}
