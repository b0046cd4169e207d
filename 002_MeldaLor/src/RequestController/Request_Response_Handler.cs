/*
 * Routes GALRERA messages between one shared CAL communication object and a GUI callback.
 * Requests, responses and notifications are each handed to the thread pool, and each handler locks
 * on the instance monitor, so they run one at a time. A request is sent command by command through
 * CAL, and each successful send blocks on m_resetEvent before the next one goes out. The outcome
 * is then judged from each command's RESPONSE flag and passed to HandleGalreraResponse. For
 * Identity messages, that step updates CAL's identity state and signals IDENTITY_EVENT. For other
 * types, it forwards the message to the GUI handler set by SetGuiHandler.
 */
#region

using System;
using System.Collections.Generic;
using System.Resources;
using System.Threading;
using System.Windows;
using Infralution.Localization.Wpf;
using MeldaLor.GALRERAAccess;
using MeldaLor.GalreraMessagesProvider;

#endregion

namespace MeldaLor.RequestController
{
    public sealed class Request_Response_Handler : IDisposable
    {
        #region members

        /// <summary>
        /// Guards the lazy creation of the single instance in INSTANCE.
        /// </summary>
        private static readonly object padlock = new object();
        private static Request_Response_Handler s_instance;
        public GALRERAAccess.CAL m_cal;
        /// <summary>
        /// This class only resets this event and waits on it, so a send that returns true blocks
        /// until other code calls Set on it.
        /// </summary>
        public ManualResetEvent m_resetEvent;
        /// <summary>
        /// Static and null until SetGuiHandler runs; while it is null, the Dispatch methods for
        /// responses and messages drop their data.
        /// </summary>
        private static WINDOW_GUI_HANDLER m_guiHandler;
        private bool m_disposed;
        /// <summary>
        /// Busy marker: it is non-null while a request is in progress, and DispatchGalreraRequest
        /// refuses new requests until it is cleared.
        /// </summary>
        private GALRERA_Message m_processingMessage;
        private static ResourceManager m_rm;

        #endregion

        #region Constructor

        private Request_Response_Handler()
        {
            // Looks up strings by base name in this assembly; the handler passes
            // CultureManager.UICulture on each GetString call.
            m_rm = new ResourceManager("MeldaLor.Properties.Resources", typeof(Request_Response_Handler).Assembly);
            m_resetEvent = new ManualResetEvent(false);
            m_cal = new CAL();
        }

        /// <summary>
        /// Passes false so the finalizer does not touch the event or CAL, which may already be
        /// finalized.
        /// </summary>
        ~Request_Response_Handler()
        {
            Dispose(false);
        }

        #endregion

        #region production of  singelton instance
        public static Request_Response_Handler INSTANCE
        {
            get
            {
                lock (padlock)
                {
                    // The check runs inside the lock, so concurrent first callers still get one
                    // shared instance.
                    if (s_instance == null)
                        s_instance = new Request_Response_Handler();
                    return s_instance;
                }
            }
        }
        #endregion

        #region Properties

        public ResourceManager LANGUAGE_RESOURCE
        {
            get { return m_rm; }
        }

        public bool GALRERA_HAS_ETHERNET
        {
            get { return m_cal.HAS_ETHERNET; }
            set { m_cal.HAS_ETHERNET = value; }
        }

        public bool VGRCONNECTED
        {
            get { return m_cal.GALRERA_CONNECTED; }
        }

        public GALRERA_Message PROCESSING
        {
            get { return m_processingMessage; }
            set { m_processingMessage = value; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Starts CAL's first-start timer; nothing else in this class runs until a message is
        /// dispatched.
        /// </summary>
        public void Start()
        {
            m_cal.FirstStartTimer();
        }

        public void SetGuiHandler(WINDOW_GUI_HANDLER a_handler)
        {
            m_guiHandler = a_handler;
        }

        /// <summary>
        /// Takes an object so it can be queued directly as a WaitCallback, as the handlers below
        /// do; a null message shows nothing.
        /// </summary>
        public void DispatchMessageBox(object a_message)
        {
            if (a_message == null)
                return;
            string l_message = a_message.ToString();
            MessageBox.Show(l_message, m_rm.GetString("EXCEPTION", CultureManager.UICulture), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// passes a response message from ProtocollHandler to GUI
        /// </summary>
        /// <param name="a_data"></param>
        public void DispatchGalreraResponse(GALRERA_Message a_data)
        {
            // Without a GUI handler, the response is never processed, including Identity responses
            // that would set IDENTITY_EVENT.
            if (m_guiHandler != null)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(HandleGalreraResponse), a_data);
            }
        }


        /// <summary>
        /// passes a message (like Trace or Link on/off) from ProtocollHandler to GUI
        /// </summary>
        /// <param name="a_data"></param>
        public void DispatchGalreraMessage(GALRERA_Message a_data)
        {
            if (m_guiHandler != null)
                ThreadPool.QueueUserWorkItem(new WaitCallback(HandleGalreraMessage), a_data);
        }

        public void DispatchGalreraRequest(GALRERA_Message a_data)
        {
            // Accepts only one request at a time; a second request while PROCESSING is set shows
            // the BUSY_PROGRAMMING error box instead.
            if (m_processingMessage == null) // no galrera message is received before
            {
                m_processingMessage = a_data;
                ThreadPool.QueueUserWorkItem(new WaitCallback(HandleGalreraRequest), a_data);
            }
            else
                ThreadPool.QueueUserWorkItem(INSTANCE.DispatchMessageBox, m_rm.GetString("BUSY_PROGRAMMING", CultureManager.UICulture));
        }

        #endregion

        #region private methods

        private void HandleGalreraRequest(object a_data)
        {
            Monitor.Enter(this);
            try
            {
                GALRERA_Message request = (GALRERA_Message)a_data;
                // An empty command list sends nothing and reports nothing, so PROCESSING stays
                // set.
                if (request.COMMANDLIST.Count > 0)
                {
                    for (int ii = 0; ii < request.COMMANDLIST.Count; ii++)
                    {
                        // Reset before each send so that a Set left over from the previous command
                        // cannot release this command's wait early.
                        m_resetEvent.Reset();
                        bool l_res = false;
                        if (request.MESSAGETYPE == E_MessageType.Identity)
                        {
                            // The first identity command is always sent, and the second only if
                            // the first got a response. A third command, or a second after a
                            // failed first, ends the request with no response and no
                            // IDENTITY_EVENT signal.
                            if (ii == 0)
                                l_res = m_cal.SendIdentityRequest(request.COMMANDLIST[ii]);//read out version of modem
                            else if (ii == 1 && request.COMMANDLIST[0].RESPONSE)
                                l_res = m_cal.SendIdentityRequest(request.COMMANDLIST[ii]);//read out version of modem
                            else// go out 
                            {
                                m_cal.CURRENTCOMMAND = null;
                                INSTANCE.PROCESSING = null;
                                Monitor.Exit(this);
                                return;
                            }
                        }
                        else if (m_cal.GALRERA_CONNECTED)
                            l_res = m_cal.Send(request.COMMANDLIST[ii]);
                        else
                        {
                            m_cal.CURRENTCOMMAND = null;
                            INSTANCE.PROCESSING = null;
                            Monitor.Exit(this);
                            return;
                        }
                        // A send that returns false skips the wait, and the loop moves on to the
                        // next command.
                        if (l_res)
                            m_resetEvent.WaitOne();
                    }
                    // Counts the leading commands that got a response. For example, responses
                    // true, false, true give jj = 1, which is less than 3, so the result is
                    // Failed, or Abort when CAL flags a reset command.
                    int jj = 0;
                    while (jj< request.COMMANDLIST.Count && request.COMMANDLIST[jj].RESPONSE)
                    {
                        jj++;
                    }
                    if (jj < request.COMMANDLIST.Count)
                    {
                        m_cal.CURRENTCOMMAND = null;
                        request.RESPONSE_RESULT = (m_cal.ISRESETCOMMAND) ? E_MessageResult.Abort : E_MessageResult.Failed;
                    }
                    else
                        request.RESPONSE_RESULT = E_MessageResult.Ok;

                    // Cleared on every completion path before the result is reported.
                    m_cal.CURRENTCOMMAND = null;
                    // Called while the monitor is still held. Monitor is reentrant, so
                    // HandleGalreraResponse can enter it again on this thread.
                    HandleGalreraResponse(request);
                }
            }
            catch (Exception)
            {
                // A step that throws ends the request as failed, so the busy marker is cleared
                // and identity waiters are released.
                m_cal.CURRENTCOMMAND = null;
                ((GALRERA_Message)a_data).RESPONSE_RESULT = E_MessageResult.Failed;
                // This is the same reporting step as on success, so Identity waiters are released
                // even when a step throws.
                HandleGalreraResponse(a_data);
            }
            Monitor.Exit(this);
        }

        private void HandleGalreraMessage(object a_data)
        {
            Monitor.Enter(this);
            try
            {
                if (m_guiHandler != null)
                {
                    GALRERA_Message message = (GALRERA_Message)a_data;
                    // Only these four types reach the GUI; any other message type is ignored.
                    switch (message.MESSAGETYPE)
                    {
                        case E_MessageType.LinkOn:
                            m_guiHandler(message);
                            break;
                        case E_MessageType.LinkDown:
                            m_guiHandler(message);
                            break;
                        case E_MessageType.GalreraTrace:
                            m_guiHandler(message);
                            break;
                        case E_MessageType.InternetReady:
                            m_guiHandler(message);
                            break;


                    }
                }
            }
            catch (Exception e)
            {
                // Shown from another pool thread, so this handler does not block on the modal box
                // while holding the monitor.
                ThreadPool.QueueUserWorkItem(INSTANCE.DispatchMessageBox, e.Message);
            }
            Monitor.Exit(this);
        }

        private void HandleGalreraResponse(object a_data)
        {
            Monitor.Enter(this);
            try
            {
                GALRERA_Message message = (GALRERA_Message)a_data;
                switch (message.MESSAGETYPE)
                {
                    case E_MessageType.Identity:
                        if (message.RESPONSE_RESULT == E_MessageResult.Ok)
                        {
                            List<GalreraCommand> l_responseList = message.COMMANDLIST;
                            // An identity is accepted only if the list holds exactly the two
                            // expected tags in this order and the device is still connected.
                            if (l_responseList.Count == 2
                                && l_responseList[0].COMMANDTAG == "read_firmware_versions"
                            && l_responseList[1].COMMANDTAG == "read_type_GALRERA" && m_cal.GALRERA_CONNECTED)
                            {
                                if (l_responseList[0].RESPONSE 
                                    && l_responseList[0].IsGALRERAModem()
                                    && l_responseList[1].RESPONSE)
                                {
                                    // "1" marks a device with Ethernet and "0" one without. Any
                                    // other value leaves VALID_IDENTITY and GALRERA_HAS_ETHERNET as
                                    // they were.
                                    if (l_responseList[1].GetParameterValue() == "1")
                                    {
                                        m_cal.VALID_IDENTITY = true;
                                        INSTANCE.GALRERA_HAS_ETHERNET = true;
                                    }
                                    else if (l_responseList[1].GetParameterValue() == "0")
                                    {
                                        m_cal.VALID_IDENTITY = true;
                                        INSTANCE.GALRERA_HAS_ETHERNET = false;
                                    }
                                }
                                else
                                {
                                    m_cal.VALID_IDENTITY = false;

                                }
                            }
                            else
                                m_cal.VALID_IDENTITY = false;
                            // An error box is shown only for an invalid identity whose wait was
                            // not aborted.
                            if (!m_cal.VALID_IDENTITY && !m_cal.WAITING_IDENTY_ABORTED)
                                ThreadPool.QueueUserWorkItem(DispatchMessageBox, LANGUAGE_RESOURCE.GetString("ERROR_NOT_SUPPORTED", CultureManager.UICulture));
                        }
                        // Runs for every Identity message, including failed ones, so waiters on
                        // IDENTITY_EVENT are always released here.
                        INSTANCE.PROCESSING = null;
                        m_cal.IDENTITY_EVENT.Set();
                        break;
                    
                    default:
                        if (m_guiHandler != null)
                        {
                            m_guiHandler(message);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
            // Reached even when the GUI handler throws, because the empty catch swallows the
            // exception; such failures are not reported.
            Monitor.Exit(this);
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: managed resources are closed only on an explicit Dispose, and
        /// the flag makes repeated calls harmless.
        /// </summary>
        private void Dispose(bool a_disposing)
        {
            if (m_disposed == false)
            {
                if (a_disposing)
                {
                    if (m_resetEvent != null)
                        m_resetEvent.Close();
                    if (m_cal != null)
                        m_cal.Dispose();
                }
            }
            // Set on every call, including finalizer calls, so a later Dispose does nothing.
            m_disposed = true;
        }
        #endregion
    }
}
