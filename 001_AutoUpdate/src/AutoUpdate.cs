/*
 * Checks a remote descriptor file for a newer build of the running executable and, if the user
 * agrees, opens the progress form that installs it. DoUpdate fills the static URI, file-name and
 * folder fields, then queues CheckProxy on the thread pool. When a system proxy applies and the
 * shared cancel flag is clear, CheckProxy shows AskForm, and closing that form runs
 * ProxyInfoRetrieved; otherwise CheckProxy calls ProxyInfoRetrieved directly. ProxyInfoRetrieved
 * asks NeedToUpdate, prompts the user and calls TryToUpdate, and ProgressForm later reads the
 * archive name that NeedToUpdate stores.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.Reflection;
using System.Security.Principal;
using System.IO;

namespace AutoUpdate
{
    public delegate void AutoUpdate_Callback();

    public static class AutoUpdate
    {
        private const string s_ErrorMessage = "Running Auto Update exception:";

        private static WebProxy s_proxy = new WebProxy();
        private static bool s_proxyNeeded;
        private static string s_RemotePath = "http://updates.example/";
        private static string s_remoteUri = "";
        private static string s_UpdateFileName = "Update.txt";
        private static string s_downloadFileName = "";
        private static string s_applicationDirectory = "";

        private static AutoUpdate_Callback s_closeApplication;

        public static void DoUpdate(string a_remotePath, string a_filename, AutoUpdate_Callback a_closeFunction)
        {
            if (!string.IsNullOrEmpty(a_remotePath))
                s_RemotePath = a_remotePath;
            if (!string.IsNullOrEmpty(a_filename))
                s_UpdateFileName = a_filename;
            if (a_closeFunction != null)
                s_closeApplication = a_closeFunction;
            // Updates live under a folder named after the entry assembly, for example the base
            // path plus "MyApp/". s_RemotePath is joined as it stands, so it needs its own
            // trailing slash.
            s_remoteUri = s_RemotePath + Assembly.GetEntryAssembly().GetName().Name + "/";
            // The roaming application-data folder is where the progress form downloads the
            // archive, extracts it and writes its scripts.
            s_applicationDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            //start checking in a thread
            ThreadPool.QueueUserWorkItem(new WaitCallback(CheckProxy), new AutoUpdate_Callback(ProxyInfoRetrieved));
        }

        public static string REMOTEPATH
        {
            get { return s_RemotePath; }
        }

        public static string REMOTEURI
        {
            get { return s_remoteUri; }
        }

        public static string UPDATEFILENAME
        {
            get { return s_UpdateFileName; }
        }

        public static string DOWNLOADFILENAME
        {
            get { return s_downloadFileName; }
        }

        public static string ERRORMESSAGE
        {
            get { return s_ErrorMessage; }
        }

        public static bool PROXY_NEEDED
        {
            get { return s_proxyNeeded; }
        }

        public static WebProxy PROXY
        {
            get { return s_proxy; }
            set { s_proxy = value; }
        }

        public static string APPLICATIONDIR
        {
            get { return s_applicationDirectory; }
        }

        private static void CheckProxy(object a_data)
        {
            AutoUpdate_Callback l_callback = (AutoUpdate_Callback)a_data;
            try
            {
                // AskForm.s_proxy_canceled is still false on the first check, because no AskForm
                // has set it yet.
                if (ProxyNeeded() && !AskForm.s_proxy_canceled)
                {
                    AskCredential(l_callback);
                }
                else
                {
                    ProxyInfoRetrieved();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private static void AskCredential(AutoUpdate_Callback a_callback)
        {
            AskForm form = new AskForm(a_callback);
            // A remembered "cancel" closes the form in its constructor.
            if (!form.IsDisposed)
                Application.Run(form);
        }

        private static void ProxyInfoRetrieved()
        {
            // Stops when the user dismissed the credential dialog, so no download is tried through
            // the proxy without credentials.
            if (s_proxyNeeded && AskForm.s_proxy_canceled)
                return;
            try
            {
                if (NeedToUpdate())
                {
                    if (MessageBox.Show("There is a newer version available, \r\ndo you want to update now?\r\nThe application will be closed.",
                             "Auto update",
                             MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        TryToUpdate();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private static bool ProxyNeeded()
        {
            bool l_needed = false;
            try
            {
                //system credentials
                IWebProxy myproxy = WebRequest.GetSystemWebProxy();
                Uri uri = new Uri(s_remoteUri + s_UpdateFileName);
                Uri proxyUri = myproxy.GetProxy(uri);
                // GetProxy returns the target URI itself when the request bypasses the proxy, so a
                // different URI means a proxy applies. The logged-on user's credentials are used
                // until AskForm replaces them.
                if (uri != proxyUri)
                {
                    s_proxyNeeded = true;
                    s_proxy.Address = proxyUri;
                    s_proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                    l_needed = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return l_needed;
        }

        private static void TryToUpdate()
        {
            // With credentials entered, this runs from AskForm.OnClosed inside the dialog's
            // Application.Run loop, so Show is enough. In the other case the thread-pool thread
            // has no message loop, and Application.Run starts one.
            if (s_proxyNeeded && !AskForm.s_proxy_canceled)
            {
                ProgressForm form = new ProgressForm(s_closeApplication);
                form.Show();
            }
            else
            {
                ProgressForm form = new ProgressForm(s_closeApplication);
                Application.Run(form);
            }
        }

        private static bool NeedToUpdate()
        {
            string l_found = "";
            WebClient client = new WebClient();
            if (s_proxyNeeded)
                client.Proxy = s_proxy;
            try
            {
                // A WebException, such as a missing descriptor, leaves l_found empty, which counts
                // as no update.
                l_found = client.DownloadString(s_remoteUri + s_UpdateFileName);
            }
            catch (WebException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(s_ErrorMessage + ex.Message);
            }
            finally
            {
                client.Dispose();
            }
            if (l_found == "")
                return false;
            // Removing \n and splitting on \r leaves the first CRLF-delimited line in lines[0].
            l_found = l_found.Replace("\n", "");
            string[] lines = l_found.Split("\r".ToCharArray());
            string[] items = lines[0].Split(";".ToCharArray());
            Version currentVersion;
            if (!Version.TryParse(Application.ProductVersion, out currentVersion))
                return false;
            Version found;
            if (!Version.TryParse(items[1], out found))
                return false;
            // An entry naming any other executable, or a version that is not greater than the
            // current one, is ignored.
            if ((Application.StartupPath.ToLower() + Path.DirectorySeparatorChar + items[0].ToLower() == Application.ExecutablePath.ToLower()) && (found.CompareTo(currentVersion) > 0))
            {
                // Rejecting invalid file-name characters, path separators among them, keeps the
                // archive name a bare file name. It is appended to the remote URI and ends up in
                // the start command of downloadUpdate.bat.
                if (items[2].IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    return false;
                s_downloadFileName = items[2];
                return true;
            }
            return false;
        }
    }
}
