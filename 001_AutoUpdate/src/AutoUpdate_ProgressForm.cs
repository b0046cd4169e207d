/*
 * Downloads the update archive, writes two batch scripts and hands the installation to them before
 * the application closes. The constructor starts the background worker at once. DoWork downloads
 * Update.zip, writes CopyUpdate.bat and downloadUpdate.bat, resets the Update folder, launches
 * downloadUpdate.bat and exits the application. Every path and name comes from AutoUpdate's static
 * properties, so AutoUpdate.DoUpdate and NeedToUpdate must run first.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Threading;

namespace AutoUpdate
{
    internal delegate void CloseMethod(Form form);

    internal partial class ProgressForm : Form
    {
        private AutoUpdate_Callback _closeCallback;

        public ProgressForm(AutoUpdate_Callback a_closeCallback)
        {
            InitializeComponent();
            _closeCallback = a_closeCallback;
            // Work starts during construction, before the form is shown, so the download begins
            // whether Show or Application.Run follows.
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Moves Close onto the form's UI thread. Called from another thread, it invokes itself
        /// through Invoke, and that second call takes the else branch.
        /// </summary>
        private static void CloseForm(Form form)
        {
            if (form.InvokeRequired)
            {
                CloseMethod method = new CloseMethod(CloseForm);
                form.Invoke(method, new object[] { form });
            }
            else
            {
                form.Close();
            }
        }

        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Nothing further happens when the download fails, because DownloadFile has already
            // shown the error.
            if (DownloadFile())
            {
                WriteUnzipBatch();
                WriteBatch();
                DirectoryInfo l_path = new DirectoryInfo(Path.Combine(AutoUpdate.APPLICATIONDIR, "Update"));
                try
                {
                    // Read-only has to be cleared first, because the line below marks this folder
                    // read-only, so an earlier run can leave it that way before Delete.
                    if ((l_path.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        l_path.Attributes = FileAttributes.Normal;
                    }
                }
                catch (Exception)
                {
                    //exception if the dir doesn't exist
                }
                Thread.Sleep(2000);
                l_path.Delete(true);
                l_path.Create();
                l_path.Attributes = FileAttributes.ReadOnly;
                Process.Start(Path.Combine(AutoUpdate.APPLICATIONDIR, "downloadUpdate.bat"));
                // The five-second wait lets the script get going before the close callback and
                // Application.Exit end this process.
                Thread.Sleep(5000);
                if (_closeCallback != null)
                    _closeCallback();
                Thread.Sleep(50);
                Application.Exit();
            }
        }

        private bool DownloadFile()
        {
            WebClient l_client = new WebClient();
            try
            {
                Directory.CreateDirectory(Path.Combine(AutoUpdate.APPLICATIONDIR, "Update"));
                if (AutoUpdate.PROXY_NEEDED)
                    l_client.Proxy = AutoUpdate.PROXY;
                // The TLS versions are left to the operating system. This setting applies to the
                // whole process, not only to this client.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                // The archive is always saved as Update.zip in the application-data folder, which
                // is the name downloadUpdate.bat extracts.
                l_client.DownloadFile(AutoUpdate.REMOTEURI + AutoUpdate.DOWNLOADFILENAME, Path.Combine(AutoUpdate.APPLICATIONDIR, "Update.zip"));
                return true;
            }
            catch (WebException ex)
            {
                MessageBox.Show(AutoUpdate.ERRORMESSAGE + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(AutoUpdate.ERRORMESSAGE + ex.Message);
            }
            finally
            {
                l_client.Dispose();
            }
            return false;
        }

        private void WriteBatch()
        {
            // downloadUpdate.bat calls uitpakken, kopieer and delete in order, then starts the
            // program named by the archive's base name. For example, "MyApp.zip" gives start ""
            // "MyApp", where the empty quotes fill start's title argument, since a leading quoted
            // argument would otherwise be taken as the window title.
            using (FileStream l_file = new FileStream(Path.Combine(AutoUpdate.APPLICATIONDIR, "downloadUpdate.bat"), FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter l_writer = new StreamWriter(l_file, System.Text.Encoding.UTF8))
                {
                    l_writer.WriteLine("@echo off");
                    l_writer.WriteLine("");
                    l_writer.WriteLine("cd \"" + AutoUpdate.APPLICATIONDIR + "\"");
                    l_writer.WriteLine("set ex=0");
                    // loc keeps the application-data folder, so kopieer can call CopyUpdate.bat
                    // from it after changing into Update, and return to it afterwards.
                    l_writer.WriteLine("set loc=%cd%");
                    l_writer.WriteLine("set slash=\\");
                    l_writer.WriteLine("set /p a=<rundownload.dat");
                    l_writer.WriteLine("call:uitpakken");
                    l_writer.WriteLine("call:kopieer");
                    l_writer.WriteLine("call:delete");
                    l_writer.WriteLine("start \"\" " + QuoteBatchArgument(AutoUpdate.DOWNLOADFILENAME.Split(".".ToCharArray())[0]));
                    l_writer.WriteLine("exit");
                    l_writer.WriteLine("");
                    l_writer.WriteLine(":uitpakken");
                    l_writer.WriteLine("if exist loguitpakken.txt goto bestaatloguitpakken");
                    l_writer.WriteLine(":bestaatloguitpakken");
                    // ex counts extraction attempts. Values 0, 1 and 2 each allow one try, and
                    // reaching 3 jumps to einde, which exits without copying.
                    l_writer.WriteLine("if %ex% == 3 goto einde");
                    l_writer.WriteLine("echo uitpakken (%ex%) >> loguitpakken.txt");
                    l_writer.WriteLine("set /a ex+=1");
                    l_writer.WriteLine("rmdir /s/q Update");
                    l_writer.WriteLine("call 7za.exe x Update.zip -oUpdate -y > nul");
                    l_writer.WriteLine("if errorlevel 1 goto bestaatloguitpakken");
                    l_writer.WriteLine("del Update.zip > nul");
                    l_writer.WriteLine("goto:eof");
                    l_writer.WriteLine("");
                    l_writer.WriteLine(":kopieer");
                    l_writer.WriteLine("cd Update");
                    l_writer.WriteLine("call \"%loc%%slash%CopyUpdate.bat\"");
                    l_writer.WriteLine("cd \"%loc%\"");
                    l_writer.WriteLine("goto:eof");
                    l_writer.WriteLine("");
                    l_writer.WriteLine(":delete");
                    l_writer.WriteLine("rmdir /s/q Update");
                    l_writer.WriteLine("goto:eof");
                    l_writer.WriteLine("");
                    l_writer.WriteLine(":einde");
                    l_writer.WriteLine("exit");
                }
            }
        }

        private static string QuoteBatchArgument(string a_value)
        {
            // Quotes are stripped and % is doubled so cmd cannot expand variables. For example,
            // 50%off is written as "50%%off", which the script reads as 50%off.
            return "\"" + a_value.Replace("\"", "").Replace("%", "%%") + "\"";
        }

        private void WriteUnzipBatch()
        {
            // CopyUpdate.bat runs with Update as its current folder. After a pause it deletes the
            // local update descriptor and copies every extracted file and subfolder over the
            // application-data folder, overwriting without prompting and skipping the names listed
            // in update-exclude.txt.
            using (FileStream l_file = new FileStream(Path.Combine(AutoUpdate.APPLICATIONDIR, "CopyUpdate.bat"), FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter l_writer = new StreamWriter(l_file, System.Text.Encoding.UTF8))
                {
                    l_writer.WriteLine("@echo off");
                    // Five pings to localhost, one second apart, make a pause of about four
                    // seconds before copying.
                    l_writer.WriteLine("ping 127.0.0.1 -n 5 -w 1000 >nul");
                    l_writer.WriteLine("del \"" + Path.Combine(AutoUpdate.APPLICATIONDIR, AutoUpdate.UPDATEFILENAME) + "\"");
                    l_writer.WriteLine("Xcopy /s * \"" + AutoUpdate.APPLICATIONDIR + "\" /y /EXCLUDE:update-exclude.txt"); //<- Exclude gebruikt om update.exe op slot te houden
                }
            }
        }
    }
}
