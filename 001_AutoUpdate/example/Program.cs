/*
 * Passes the first two command-line arguments to AutoUpdate.DoUpdate along with CloseApplication,
 * then waits until that callback sets s_closed or a key is pressed.
 */
using System;
using System.Threading;

namespace AutoUpdateExample
{
    /// <summary>
    /// Runs the update check the way MeldaLor's MainWindow.TriggerAutoUpdate does:
    /// AutoUpdateExample.exe [remote path] [update file]
    /// </summary>
    internal static class Program
    {
        private static readonly ManualResetEvent s_closed = new ManualResetEvent(false);

        private static void Main(string[] a_args)
        {
            // A missing argument becomes an empty string, so running without arguments calls
            // DoUpdate("", "").
            string l_remotePath = a_args.Length > 0 ? a_args[0] : "";
            string l_updateFile = a_args.Length > 1 ? a_args[1] : "";
            AutoUpdate.AutoUpdate.DoUpdate(l_remotePath, l_updateFile, CloseApplication);

            Console.WriteLine("Checking " + AutoUpdate.AutoUpdate.REMOTEURI + AutoUpdate.AutoUpdate.UPDATEFILENAME + "; press a key to stop.");
            // Polls every 200 ms so a key press is noticed while waiting for the event.
            while (!s_closed.WaitOne(200))
            {
                // KeyAvailable throws when input is redirected, so in that case only the event can
                // end the wait.
                if (!Console.IsInputRedirected && Console.KeyAvailable)
                    return;
            }
            Console.WriteLine("The update asked the program to close.");
        }

        private static void CloseApplication()
        {
            s_closed.Set();
        }
    }
}
