/*
 * Fetches an overview text file and firmware files over HTTP from a fixed base address into a
 * per-user application-data folder, and reads the saved overview back from disk. IsProxyNeeded
 * asks the system proxy whether the overview address is routed through it and stores the answer in
 * a static flag. RetrieveSoftwareOverviewFile and RetrieveFirmwareFile read that flag and, when it
 * is set, rebuild the proxy with the static user name and password, so IsProxyNeeded has to run
 * before them. AskProxyInfo either opens a proxy dialog on its own STA thread or answers its
 * callback at once. All state is static and shared by every caller.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Threading;
using System.Collections.Generic;
using MeldaLor.UserInterface;
using Infralution.Localization.Wpf;


namespace MeldaLor.InternetAccess
{
    /// <summary>
    /// Static helpers for reading and writing the overview file and the firmware downloads under
    /// %AppData%\MeldaLor\FirmwareUpdate.
    /// </summary>
    public class FirmwareHandler
    {
        /// <summary>
        /// Busy flag for callers; no method in this class reads or writes it.
        /// </summary>
        public static bool s_retrievingInternetData = false;

        /// <summary>
        /// The download methods use this pair as proxy credentials only while s_proxyNeeded is set;
        /// AskProxyInfo shows its dialog only when both are empty.
        /// </summary>
        public static string s_proxy_user = "";
        public static string s_proxy_password = "";

        /// <summary>
        /// Only IsProxyNeeded sets this. It starts false, so a download that runs before
        /// IsProxyNeeded sends no proxy credentials.
        /// </summary>
        private static bool s_proxyNeeded = false;
        /// <summary>
        /// Used both as the remote path after s_baseLink and as the local file name in
        /// FIRMWARE_DIRECTORY. FirmwareOverviewFileExists matches this exact name.
        /// </summary>
        public static string s_overviewfile = "software.txt";

        /// <summary>
        /// Remote names are appended directly to this prefix, so it must end with a slash.
        /// </summary>
        public static string s_baseLink = "https://downloads.example/dwl/";

        /// <summary>
        /// Rebuilt on every read and ends without a separator, so callers add "\\" before a file
        /// name. The getter does not create the folder; FirmwareOverviewFileExists does.
        /// </summary>
        public static string FIRMWARE_DIRECTORY
        {
            get
            {
                string directory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                directory += "\\MeldaLor";

                return directory + "\\FirmwareUpdate";
            }
        }

        //for language
        private static System.Resources.ResourceManager m_rm = new System.Resources.ResourceManager(
                             "MeldaLor.Properties.Resources",
                           typeof(FirmwareHandler).Assembly);

        /// <summary>
        /// m_rm is also set where it is declared, so the static methods have it without an instance.
        /// </summary>
        public FirmwareHandler()
        {
            //constructor
            m_rm = new System.Resources.ResourceManager(
                             "MeldaLor.Properties.Resources",
                           typeof(FirmwareHandler).Assembly);

        }

      
        /// <summary>
        /// The flag is reset to false first, so a thrown exception or a null proxy makes this
        /// return false.
        /// </summary>
        public static bool IsProxyNeeded()
        {
            s_proxyNeeded = false;

            try
            {
                WebRequest myWebRequest = WebRequest.Create(s_baseLink + s_overviewfile);

                IWebProxy currentProxy = myWebRequest.Proxy;

                if (currentProxy != null)
                {
                    // GetProxy returns the request address itself when no proxy applies. Any other
                    // text, for example a proxy host, means a proxy is in use.
                    string proxiedString = currentProxy.GetProxy(myWebRequest.RequestUri).ToString();
                    if (proxiedString != s_baseLink + s_overviewfile)
                    {
                        s_proxyNeeded = true;
                    }
                }
            }
            catch (Exception ) { }

            return s_proxyNeeded;
        }


        /// <summary>
        /// When a dialog is needed it runs on a new thread and this method returns before the user
        /// answers. The callback is then handled by the dialog.
        /// </summary>
        public static void AskProxyInfo(RetrieveInternetCallback a_callback)
        {
            Thread actionThread;

            HttpWebResponse response = null;
            //the response
            WebRequest myWebRequest = WebRequest.Create(s_baseLink + s_overviewfile);

            // This proxy is captured by the delegate below and used on the new thread.
            IWebProxy currentProxy = myWebRequest.Proxy;

          
                // When credentials are already set, no dialog is shown and the callback answers
                // true at once.
                if (s_proxy_user == "" && s_proxy_password == "")
                {
                    // Create a new thread and have it call a void method that takes no parameters.
                    ThreadStart threadStart = delegate()
                    {

                        // The dialog receives the proxy address, the request, the still-null
                        // response and the callback.
                        ProxyWindow pw = new ProxyWindow(currentProxy.GetProxy(myWebRequest.RequestUri).ToString(), myWebRequest, response, a_callback);
                        pw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        pw.Show();
                        // The Closed handler is attached after Show but before the dispatcher
                        // starts, so no close can be missed.
                        pw.Closed += delegate(Object sender2, EventArgs e2)
                        {
                            // Shutting down this thread's dispatcher ends Dispatcher.Run below,
                            // which lets the thread finish.
                            pw.Dispatcher.InvokeShutdown();
                        };
                        // Blocks and pumps messages for the window, because a WPF window needs a
                        // running dispatcher on the thread that created it.
                        System.Windows.Threading.Dispatcher.Run();
                    };

                    actionThread = new Thread(threadStart);
                    // WPF windows need an STA thread, and the apartment state must be set before
                    // Start.
                    actionThread.SetApartmentState(ApartmentState.STA);
                    actionThread.Start();
                }
                else
                {
                    // Runs synchronously on the calling thread.
                    a_callback(true);
                }
            
        }



        /// <summary>
        /// Returns the downloaded lines, or null on a non-OK status or any exception. While
        /// reading, each line is also written to the local overview file, so a failure partway can
        /// leave a partial file even though null is returned.
        /// </summary>
        public static List<string> RetrieveSoftwareOverviewFile()
        {
            StreamWriter sw1 = null;
            List<string> retrievedList = new List<string>();
            HttpWebResponse response = null;

            Stream dataStream = null;
            StreamReader reader = null;

            try
            {
                //the actual file to retrieve
                WebRequest myWebRequest = WebRequest.Create(s_baseLink + s_overviewfile);

                //proxy is authenticated?
                if (s_proxyNeeded == true)
                {
                    IWebProxy currentProxy = myWebRequest.Proxy;
                    // The new proxy points at the same address the system proxy chose for this
                    // request, but carries the stored credentials.
                    WebProxy newProxy = new WebProxy(currentProxy.GetProxy(myWebRequest.RequestUri))
                    {
                        Credentials = new NetworkCredential(s_proxy_user, s_proxy_password)
                    };


                    myWebRequest.Proxy = newProxy;
                }

                //the actual to retrieve
                response = (HttpWebResponse)myWebRequest.GetResponse();




                // GetResponse throws WebException for error statuses. That exception is caught
                // below and also yields null.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    dataStream = response.GetResponseStream();
                    Encoding encode = System.Text.Encoding.GetEncoding("utf-8");

                    reader = new StreamReader(dataStream, encode);

                    // Create a stream to write to file

                    sw1 = File.CreateText(FirmwareHandler.FIRMWARE_DIRECTORY + "\\" + s_overviewfile);

                    string retrievedLine;
                    do
                    {
                        // ReadLine returns null at the end of the stream, which ends the loop. An
                        // empty body gives an empty list, not null.
                        retrievedLine = reader.ReadLine();
                        if (retrievedLine != null)
                        {
                            retrievedList.Add(retrievedLine);
                            sw1.WriteLine(retrievedLine);
                        }
                    } while (retrievedLine != null);
                }
                else
                {
                    retrievedList = null;
                }
            }
            catch (Exception )
            {
                retrievedList = null;
            }
            finally
            {
                // Each resource is closed only if it was opened, because an exception can occur
                // before any of them exists.
                if (dataStream != null)
                    dataStream.Close();
                if (response != null)
                    response.Close();
                if (reader != null)
                    reader.Close();
                // Close the file.
                if (sw1 != null)
                    sw1.Close();
            }
            return retrievedList;
        }

        /// <summary>
        /// FileMode.Create truncates any existing overview before writing UTF-8 lines. Errors are
        /// shown in a message box on the calling thread instead of being thrown.
        /// </summary>
        public static void UpdateFirmwareOverviewFile(List<string> a_overview)
        {
            StreamWriter sw1 = null;
            FileStream file = null;

            try
            {
                file = new System.IO.FileStream(FirmwareHandler.FIRMWARE_DIRECTORY + "\\" + s_overviewfile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                sw1 = new System.IO.StreamWriter(file, Encoding.UTF8);

                foreach (string line in a_overview)
                {
                    sw1.WriteLine(line);
                }

                // Close the file.
                sw1.Close();
                // The finally block disposes again. This covers paths where an exception skips
                // these calls, and disposing a closed stream does nothing.
                file.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, m_rm.GetString("EXCEPTION", CultureManager.UICulture), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (sw1 != null)
                    sw1.Dispose();
                if (file != null)
                    file.Dispose();
            }
        }


        /// <summary>
        /// Returns true only when the server answers OK and the whole body has been copied. A name
        /// that resolves outside the folder, a non-OK status or any exception returns false.
        /// </summary>
        public static bool RetrieveFirmwareFile(string a_filename)
        {
            bool retrievedSucessFully = true;
            HttpWebResponse response = null;
            Stream dataStream = null;

            // Buffer for reading the data.   
            byte[] buffer = new byte[4096];

            try
            {
                //the firmware file has to end up inside the firmware directory
                string firmwareDirectory = Path.GetFullPath(FirmwareHandler.FIRMWARE_DIRECTORY).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Example: "..\\a.bin" resolves to the MeldaLor folder, which lacks the
                // "FirmwareUpdate\" prefix, so the method returns false before any request. The
                // trailing separator added above also stops a sibling such as "FirmwareUpdateX"
                // from matching.
                string localFilename = Path.GetFullPath(FirmwareHandler.FIRMWARE_DIRECTORY + "\\" + a_filename);
                if (!localFilename.StartsWith(firmwareDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                // The remote address uses a_filename unchanged, so only the local path is checked.
                WebRequest myWebRequest = WebRequest.Create(s_baseLink + a_filename);

                //proxy is authenticated?
                if (s_proxyNeeded == true)
                {
                    IWebProxy currentProxy = myWebRequest.Proxy;

                    WebProxy newProxy = new WebProxy(currentProxy.GetProxy(myWebRequest.RequestUri))
                    {
                        Credentials = new NetworkCredential(s_proxy_user, s_proxy_password)
                    };


                    myWebRequest.Proxy = newProxy;
                }

                response = (HttpWebResponse)myWebRequest.GetResponse();

                // Check successful GET.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Open data stream.
                    dataStream = response.GetResponseStream();

                    // FileMode.Create overwrites an earlier download. If the copy fails midway, a
                    // partial file remains and false is returned.
                    using (FileStream fileStream = new System.IO.FileStream(localFilename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        // Read the response data into the file.
                        int bytesReceived;
                        // Read returns 0 only at the end of the stream, and each pass writes just
                        // the bytes received.
                        while (0 < (bytesReceived = dataStream.Read(buffer, 0, buffer.Length)))
                        {
                            fileStream.Write(buffer, 0, bytesReceived);
                        }
                    }
                }
                else
                    retrievedSucessFully = false;
            }
            catch (Exception )
            {
                retrievedSucessFully = false;
            }
            finally
            {
                if (dataStream != null)
                    dataStream.Close();
                if (response != null)
                    response.Close();
            }

            return retrievedSucessFully;
        }


        /// <summary>
        /// Appends the saved overview lines to a_listOfFiles without clearing it. Returns true only
        /// if the folder already existed and held the overview file. On a first run the folder is
        /// created and false is returned.
        /// </summary>
        public static bool FirmwareOverviewFileExists(List<string> a_listOfFiles)
        {
            bool directoryFound = false;

            string localOverviewFilename = FirmwareHandler.FIRMWARE_DIRECTORY + "\\" + s_overviewfile;
            
            StreamReader sr = null;
            try
            {
                if (Directory.Exists(FirmwareHandler.FIRMWARE_DIRECTORY) == false)
                {
                    Directory.CreateDirectory(FirmwareHandler.FIRMWARE_DIRECTORY);
                }
                else
                {
                    System.IO.DirectoryInfo directory =
                     new System.IO.DirectoryInfo(FirmwareHandler.FIRMWARE_DIRECTORY);

                    // The search compares names exactly, including case. tel equal to Length means
                    // the overview file is absent.
                    System.IO.FileInfo[] overviewFileInfo = directory.GetFiles("*.txt");

                    int tel = 0;
                    while (tel < overviewFileInfo.Length && overviewFileInfo[tel].Name != s_overviewfile)
                    {
                        tel++;
                    }
                    if (tel < overviewFileInfo.Length)
                    {
                        sr = File.OpenText(localOverviewFilename);
                        string s = sr.ReadLine();
                        while (s != null)
                        {
                            a_listOfFiles.Add(s);
                            s = sr.ReadLine();
                        }
                        directoryFound = true;
                    }
                }
            }
            catch (Exception )
            { }
            finally
            {
                if (sr != null)
                    sr.Close();
            }

            // Exceptions are swallowed, so false can come with some lines already added to the
            // caller's list.
            return directoryFound;
        }



    } //end FirmwareHandler
} //end namespace
