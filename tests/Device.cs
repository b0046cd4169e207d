using System;
using System.Collections.Concurrent;
using System.Threading;
using MeldaLor.GALRERAAccess;
using MeldaLor.GalreraMessagesProvider;
using MeldaLor.RequestController;

namespace Galrera.Tests
{
    /// <summary>
    /// Plays the GALRERA: hands its replies to the driver's current receive handler, as
    /// SerialDriver does when bytes arrive, and collects what reaches the GUI handler.
    /// </summary>
    internal static class Device
    {
        public static readonly BlockingCollection<GALRERA_Message> GuiMessages = new BlockingCollection<GALRERA_Message>();

        public static CAL Cal
        {
            get { return Request_Response_Handler.INSTANCE.m_cal; }
        }

        /// <summary>
        /// Sets the GUI handler to one that collects the messages, and drops earlier ones.
        /// </summary>
        public static void WatchGui()
        {
            Request_Response_Handler.INSTANCE.SetGuiHandler(a_message => GuiMessages.Add((GALRERA_Message)a_message));
            GALRERA_Message l_old;
            while (GuiMessages.TryTake(out l_old))
            {
            }
        }

        public static GALRERA_Message NextGuiMessage(int a_milliseconds)
        {
            GALRERA_Message l_message;
            return GuiMessages.TryTake(out l_message, a_milliseconds) ? l_message : null;
        }

        /// <summary>
        /// Makes the command outstanding, hands the reply in line by line and tells whether the
        /// command took an answer.
        /// </summary>
        public static bool Reply(GalreraCommand a_command, params string[] a_lines)
        {
            Cal.ClearBuffer();
            Cal.CURRENTCOMMAND = a_command;
            Cal.STATE_IS_SENDING = true;
            foreach (string l_line in a_lines)
            {
                Cal.DRIVER.GetReceiveHandler()(l_line + "\r\n", true, true);
            }
            bool l_answered = WaitFor(() => a_command.RESPONSE);
            Cal.StopTimer();
            return l_answered;
        }

        public static bool WaitFor(Func<bool> a_condition, int a_milliseconds = 2000)
        {
            for (int l_waited = 0; !a_condition(); l_waited += 20)
            {
                if (l_waited >= a_milliseconds)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
