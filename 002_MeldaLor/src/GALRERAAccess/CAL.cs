/*
 * Talks to a serial device through a driver and a set of state objects (NOT_CONNECTED, CONNECTED,
 * TIMEOUT), passing sends, received data, timer expiry and USB events to whichever state is
 * current. Chunks from the driver go to the current state's receive handler; CONNECTED appends
 * them to m_buffer through WriteStringBuffer. Once the buffer holds a CRLF, m_readEvent wakes a
 * thread-pool reader that drains the buffer into the state's ProcessReceiveData. When a state
 * judges an answer complete it calls Receive, which stores it on the current command and signals
 * Request_Response_Handler's reset event. GALRERAConnected finds the device through WMI, connects
 * the driver and checks identity by dispatching two read commands and waiting on IDENTITY_EVENT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using MeldaLor.Properties;
using MeldaLor.GalreraMessagesProvider;
using MeldaLor.RequestController;
using System.Management;
using Infralution.Localization.Wpf;
using System.Resources;
using System.Windows;
using System.Text.RegularExpressions;

namespace MeldaLor.GALRERAAccess
{
    /// <summary>
    /// Implements IDisposable so the USB watcher, the timer and the driver can be released; the
    /// finalizer path releases none of them.
    /// </summary>
    public class CAL : IDisposable
    {
        /***************************************************
         *               Identity validation               *
         ***************************************************/
        private bool m_waiting_Identity_aborted;
        private bool m_galreraHasEthernet;
        /// <summary>
        /// Decides whether the reader thread takes m_stateMutex around ProcessReceiveData;
        /// LinkStatus clears it when the link goes down.
        /// </summary>
        private bool m_validIdentity;
        private bool m_requestingIdentity;
        private bool m_currentStateSending;

        /// <summary>
        /// Static, so each new CAL replaces the instance used by every CAL.
        /// </summary>
        private static ResourceManager m_rm;

        /// <summary>
        /// Manual-reset: ValidIdentity resets it right before dispatching the identity request and
        /// waits up to 5 s for it to be set through IDENTITY_EVENT.
        /// </summary>
        private ManualResetEvent m_identityEvent;
        private ICommunicationDriver m_driver;

        /// <summary>
        /// True only while the last command passed to Send or SendIdentityRequest has the tag
        /// write_reset_galrera.
        /// </summary>
        private bool m_resetCommand;
        /// <summary>
        /// Receive writes the answer into this command, and CONNECTED compares echoed lines against
        /// its send string.
        /// </summary>
        private GalreraCommand m_currentProcessingCommand;
        private bool m_galreraConnected;
        /// <summary>
        /// True when the WMI search in GALRERAConnected finds exactly one matching modem, even if
        /// connecting to it then fails.
        /// </summary>
        private bool m_fysicalConnected;
        private String m_connectedPort;
        private String m_galreraFirmwareVersion;

        // This is the time in milliseconds, before the SW goes to waitstate Timout
        private const int timeout_ms = 60000;

        /// <summary>
        /// Each state object is created once per CAL and reused; SetState only switches which one
        /// is current.
        /// </summary>
        public readonly CAL_STATE NOT_CONNECTED;
        public readonly CAL_STATE CONNECTED;
        public readonly CAL_STATE TIMEOUT;
        private CAL_STATE m_currentState;

        /// <summary>
        /// One timer is shared by all states; each firing calls Timeout.
        /// </summary>
        private Timer m_timer;

        private bool m_disposed;

        /// <summary>
        /// Stays null if building the WMI query in CreateWatchGalreraEvent throws.
        /// </summary>
        private System.Management.ManagementEventWatcher watchGalrera;
        public Mutex m_stateMutex;
        public Mutex m_bufferMutex;

        /// <summary>
        /// Guarded by m_bufferMutex; WriteStringBuffer appends, and ReadStringBuffer and
        /// ClearBuffer empty it.
        /// </summary>
        public StringBuilder m_buffer;

        /// <summary>
        /// Auto-reset, so each Set releases the reader for a single pass.
        /// </summary>
        public AutoResetEvent m_readEvent;
        /// <summary>
        /// Static text from the last drain, cleared by ClearBuffer.
        /// </summary>
        private static String s_readThreadBuffer = "";

        public bool WAITING_IDENTY_ABORTED
        {
            get { return this.m_waiting_Identity_aborted; }
        }
    
        public bool HAS_ETHERNET
        {
            get { return this.m_galreraHasEthernet; }
            set { this.m_galreraHasEthernet = value; }
        }

        public bool VALID_IDENTITY
        {
            get { return this.m_validIdentity; }
            set { this.m_validIdentity = value; }
        }

        public bool REQUESTING_IDENTITY
        {
            get { return this.m_requestingIdentity; }
            set { this.m_requestingIdentity = value; }
        }

        public bool STATE_IS_SENDING
        {
            get { return this.m_currentStateSending; }
            set { this.m_currentStateSending = value; }
        }

        public ManualResetEvent IDENTITY_EVENT
        {
            get { return this.m_identityEvent; }
            set { this.m_identityEvent = value; }
        }

        public ICommunicationDriver DRIVER
        {
            get { return this.m_driver; }
        }
        
        public bool ISRESETCOMMAND
        {
            get { return this.m_resetCommand; }
        }

        public GalreraCommand CURRENTCOMMAND
        {
            get { return this.m_currentProcessingCommand; }
            set { this.m_currentProcessingCommand = value; }
        }

        public bool GALRERA_CONNECTED
        {
            get { return this.m_galreraConnected; }
            set { this.m_galreraConnected = value; }
        }

        public bool FYSICAL_CONNECTED
        {
            get { return this.m_fysicalConnected; }
            set { this.m_fysicalConnected = value; }
        }

        public String CONNECTED_PORT
        {
            get { return this.m_connectedPort ?? String.Empty; }
            set { this.m_connectedPort = value; }
        }

        public String FirmwareGALRERA
        {
            get { return this.m_galreraFirmwareVersion; }
            set { this.m_galreraFirmwareVersion = value; }
        }

        /* Parameterless contructor */
        public CAL()
        {
            m_waiting_Identity_aborted = false;
            m_requestingIdentity = false;
            m_fysicalConnected = false;
            m_galreraHasEthernet = false;
            m_validIdentity = false;
            m_identityEvent = new ManualResetEvent(false);
            m_currentStateSending = false;
            m_readEvent = new AutoResetEvent(false);

            m_stateMutex = new Mutex();
            m_bufferMutex = new Mutex();
            m_rm = new ResourceManager("MeldaLor.Properties.Resources", typeof(CAL).Assembly);

            // The driver starts with this class's Receive and ConnectionLost; SetState later
            // replaces both with the current state's handlers.
            m_driver = new SerialDriver(Receive, ConnectionLost);
            
            // The states are given m_driver, so the driver has to be created before them.
            NOT_CONNECTED = new CAL_NOT_CONNECTED(this, m_driver);
            CONNECTED = new CAL_CONNECTED(this, m_driver);
            TIMEOUT = new CAL_TIMEOUT(this, m_driver);

            // Must be set before CreateWatchGalreraEvent, which attaches this state's handler, and
            // before SetState, which reads Status() of the current state.
            m_currentState = NOT_CONNECTED;

            CreateWatchGalreraEvent();

            // The timer is created armed and stopped at once, so nothing fires until a state
            // starts it.
            m_timer = new Timer(Timeout, null, timeout_ms, timeout_ms);
            StopTimer();

            // Current is already NOT_CONNECTED, so the watcher handler is detached and attached
            // again (leaving one subscription), and the driver gets that state's handlers.
            SetState(NOT_CONNECTED);

            m_buffer = new StringBuilder();
            // The reader loops forever on a pool thread, woken only through m_readEvent.
            ThreadPool.QueueUserWorkItem(ReadBufferThread, m_readEvent);
        }

        ~CAL()
        {
            Dispose(false);
        }

        /// <summary>
        /// Reads data from the buffer
        /// </summary>
        /// <param name="a_event">Event handler for reading wiat pattern</param>
        private void ReadBufferThread(Object a_event)
        {
            // Each wake drains the whole buffer, which can hold several lines or an unfinished
            // last line; the state keeps any partial remainder.
            AutoResetEvent readEvent = (AutoResetEvent)a_event;
            s_readThreadBuffer = "";

            while (true)
            {
                readEvent.WaitOne();
                s_readThreadBuffer = ReadStringBuffer();

                // Before identity is valid, the data is processed without taking m_stateMutex.
                if (m_validIdentity)
                {
                    m_stateMutex.WaitOne();
                    m_currentState.ProcessReceiveData(s_readThreadBuffer);
                    m_stateMutex.ReleaseMutex();
                }
                else
                {
                    m_currentState.ProcessReceiveData(s_readThreadBuffer);
                }
            }
        }

        private String ReadStringBuffer()
        {
            // Copying and clearing under one lock means each chunk appended by WriteStringBuffer
            // lands in exactly one drain.
            m_bufferMutex.WaitOne();
            String result = m_buffer.ToString();
            m_buffer.Remove(0, m_buffer.Length);
            m_bufferMutex.ReleaseMutex();
            return result;
        }

        /// <summary>
        /// Runs on a timer thread; locking this serializes it with ValidIdentity, which holds the
        /// same lock during its waits.
        /// </summary>
        private void Timeout(Object a_state)
        {
            Monitor.Enter(this);
            // The timer is stopped before the state handles expiry, so any restart comes from the
            // state itself.
            StopTimer();
            m_currentState.Timeout();

            // If expiry left the machine NOT_CONNECTED with a command pending, the request
            // handler's waiter is released instead of waiting for an answer.
            if (m_currentState.Status() == "CAL_NOT_CONNECTED" && m_currentProcessingCommand != null)
            {
                Request_Response_Handler.INSTANCE.m_resetEvent.Set();
            }
            Monitor.Exit(this);
        }

        internal void SetState(CAL_STATE a_state)
        {
            // NOT_CONNECTED's GalreraDisconnected handler is attached to the USB watcher only while
            // that state is current.
            if (m_currentState.Status() == "CAL_NOT_CONNECTED")
            {
                watchGalrera.EventArrived -= m_currentState.GalreraDisconnected;
            }
            m_currentState = a_state;
            if (m_currentState.Status() == "CAL_NOT_CONNECTED")
            {
                watchGalrera.EventArrived += m_currentState.GalreraDisconnected;
            }
            else if (m_currentState.Status() == "CAL_CONNECTED")
               {
                   // Entering CONNECTED drops leftover buffered text and every state's partial
                   // data, so an earlier reply cannot mix into the next answer.
                   ClearBuffer();
               }

            // Incoming data and close events from the driver then go to the new state's own
            // handlers.
            m_driver.SetReceiveHandler(m_currentState.GetReceiveHandler());
            m_driver.SetCloseHandler(m_currentState.GetCloseHandler());
        }

        /// <summary>
        /// Returns true only when IDENTITY_EVENT is set within 5 s and m_validIdentity is true by
        /// then; otherwise a localized message is written to a_errorMessage.
        /// </summary>
        private bool ValidIdentity(ref String a_errorMessage)
        {
            Monitor.Enter(this);
            bool result = true;

            // read_firmware_versions and then read_type_GALRERA are dispatched together as one
            // Identity message.
            List<GalreraCommand> commands = new List<GalreraCommand>();
            GalreraCommand command = new GalreraCommand("read_firmware_versions");
            commands.Add(command);
            command = new GalreraCommand("read_type_GALRERA");
            commands.Add(command);

            m_waiting_Identity_aborted = false;
            // The 3 s sleep happens while the lock on this is held, so Timeout blocks for that
            // time too.
            Thread.Sleep(3000);/// GALRERA's need some time..
            // Resetting just before dispatch keeps an earlier Set from counting as this request's
            // answer.
            m_identityEvent.Reset();
            Request_Response_Handler.INSTANCE.DispatchGalreraRequest(new GALRERA_Message(commands, E_MessageType.Identity));
            if (m_identityEvent.WaitOne(5000))
            {
                if (!m_validIdentity)
                {
                    result = false;
                    a_errorMessage = Request_Response_Handler.INSTANCE.LANGUAGE_RESOURCE.GetString("ERROR_INVALID_IDENTITY", CultureManager.UICulture);
                }
            }
            else
            {
                // On no answer the abort flag is raised and the timer stopped, so a late timeout
                // does not act on the abandoned request.
                m_waiting_Identity_aborted = true;
                StopTimer();
                result = false;
                a_errorMessage = Request_Response_Handler.INSTANCE.LANGUAGE_RESOURCE.GetString("ERROR_IDENTITY_NOT_ON_TIME", CultureManager.UICulture);
            }
            Monitor.Exit(this);
            return result;
        }

        /// <summary>Event that checks for new usb-device connections. When connected it will Send message to trigger Validate GALRERA identity</summary>
        private void CreateWatchGalreraEvent()
        {
            ManagementScope scope = new ManagementScope("root\\CIMV2");
            scope.Options.EnablePrivileges = true;

            try
            {
                WqlEventQuery galreraQuery = new WqlEventQuery();
                galreraQuery.EventClassName = "__InstanceCreationEvent";
                galreraQuery.WithinInterval = new TimeSpan(0, 0, 1);
                galreraQuery.Condition = "TargetInstance ISA 'Win32_USBControllerdevice'";
                watchGalrera = new ManagementEventWatcher(scope, galreraQuery);
                watchGalrera.EventArrived += m_currentState.GalreraDisconnected; //Handle new event
            }
            catch (Exception)
            {
            }
        }

        public void WriteStringBuffer(String a_data)
        {
            // Called from CONNECTED.Receive on the driver's thread, in parallel with the reader
            // thread.
            m_bufferMutex.WaitOne();
            m_buffer.Append(a_data);

            // The whole unread buffer is tested for CRLF, so a CR and LF that arrive in two chunks
            // still wake the reader.
            if (HasNewLine(m_buffer.ToString()))
            {
                m_readEvent.Set();
            }

            m_bufferMutex.ReleaseMutex();
        }

        /// <summary>
        /// The command becomes current before any check, even if it is not sent. CRLF is appended.
        /// write_reset_galrera is flagged for ISRESETCOMMAND.
        /// </summary>
        public bool Send(GalreraCommand a_data)
        {
            // Returns true only when the link is up, the driver is open and the current state
            // accepts the send; every other path shows a localized message box.
            bool result = false;
            m_currentProcessingCommand = a_data;

            if (m_galreraConnected)
            {
                if (m_driver.IsOpen())
                {
                    m_resetCommand = a_data.COMMANDTAG == "write_reset_galrera" ? true : false;
                    // In CONNECTED this returns false while an earlier command is still
                    // unanswered.
                    result = m_currentState.Send(a_data.GetSendString() + "\r\n");

                    if (!result)
                    {
                        Request_Response_Handler.INSTANCE.DispatchMessageBox(m_rm.GetString("SEND_ERROR", CultureManager.UICulture));
                    }
                }
                else
                {
                    Request_Response_Handler.INSTANCE.DispatchMessageBox(m_rm.GetString("CONNECTION_ERROR", CultureManager.UICulture));
                }
            }
            else
            {
                Request_Response_Handler.INSTANCE.DispatchMessageBox(m_rm.GetString("CONNECTION_ERROR", CultureManager.UICulture));
            }
            return result;
        }

        public void ClearBuffer()
        {
            // The buffer mutex is held across every state's clear as well, so the reader cannot
            // drain while the data is half reset.
            m_bufferMutex.WaitOne();
            m_buffer.Remove(0, m_buffer.Length);

            NOT_CONNECTED.ClearReceiveAndResponseData();
            CONNECTED.ClearReceiveAndResponseData();
            TIMEOUT.ClearReceiveAndResponseData();

            s_readThreadBuffer = "";

            m_bufferMutex.ReleaseMutex();
        }

        public void ConnectionLost(int a_errorCode)
        {
            
        }

        /// <summary>
        /// Precondition: when a_validData is true, a current command must exist. a_result becomes
        /// its RESPONSE, and the reset event releases the request handler waiting for this answer.
        /// </summary>
        public void Receive(String a_data, bool a_validData, bool a_result)
        {
            if (a_validData)
            {
               m_currentProcessingCommand.VALUE = a_data;
                m_currentProcessingCommand.RESPONSE = a_result;

                Request_Response_Handler.INSTANCE.m_resetEvent.Set();
            }
        }

        /// <summary>
        /// Decides whether the accumulated answer is complete for the current command's tag. Most
        /// branches strip CR and LF from a_data itself, so the caller's text loses its line breaks;
        /// read_diagnostic_info works on a copy and read_flash_log leaves it untouched. Returns
        /// false on any exception, such as a null current command. Example, default branch:
        /// "value\r\nOK\r\n" becomes "valueOK", which ends in OK, so true; "value\r\n" gives false.
        /// </summary>
        public bool ValidateMessage(ref String a_data)
        {
            bool result = false;
            try
            {
                switch (m_currentProcessingCommand.COMMANDTAG)
                {
                    case "read_diagnostic_info": // Run test commando Should end with OK or ERROR twice
                        String inputCommand = a_data;
                        inputCommand = inputCommand.Replace("\r", "");
                        inputCommand = inputCommand.Replace("\n", "");
                        // With the line breaks already removed, (\r\n)* can only match empty text,
                        // so the text must end in two tokens: "x OK\r\nOK" becomes "x OKOK" and
                        // matches, while "x\r\nOK" does not.
                        if (Regex.IsMatch(inputCommand, @"^.*(OK|ERROR){1}(\r\n)*(OK|ERROR){1}$"))
                        {
                            // Serial data received!!
                            result = true;
                        }
                        break;
                    case "read_type_GALRERA":
                        a_data = a_data.Replace("\r", "");
                        a_data = a_data.Replace("\n", "");
                        if (Regex.IsMatch(a_data, @"^.*\+VREG.*(OK|ERROR){1}$"))
                        {
                            // Serial data received!!
                            result = true;
                        }
                        break;
                    case "read_firmware_versions":
                        a_data = a_data.Replace("\r", "");
                        a_data = a_data.Replace("\n", "");
                        if (Regex.IsMatch(a_data, @"^.*\+VV.*(OK|ERROR){1}$"))
                        {
                            // Serial data received!!
                            result = true;
                        }
                        break;
                    case "read_flash_log":
                        // Matches when either text appears anywhere in the answer, line breaks
                        // included.
                        if (a_data.Contains("+VADCSV: OK") || a_data.Contains("ERROR"))
                        {
                            // Serial data received!!
                            result = true;
                        }
                        break;
                    default:
                        a_data = a_data.Replace("\r", "");
                        a_data = a_data.Replace("\n", "");
                        if (Regex.IsMatch(a_data, @"^.*(OK|ERROR){1}$"))
                        {
                            // Serial data received!!
                            result = true;
                        }
                        break;
                }// end of switch
            }
            catch (Exception)
            {
            }

            return result;
        }

        public void StopTimer()
        {
            // An infinite due time disables the timer, and the period is then unused.
            m_timer.Change(System.Threading.Timeout.Infinite, timeout_ms);
        }

        public void TriggerTimerDirect()
        {
            // A due time of 0 runs Timeout at once on a pool thread, then every timeout_ms until
            // changed.
            m_timer.Change(0, timeout_ms);
        }

        /// <summary>
        /// Each call restarts the full 60 s countdown, so CONNECTED calling it on every partial
        /// answer means only 60 s of silence times out.
        /// </summary>
        public void StartTimer()
        {
            m_timer.Change(timeout_ms, timeout_ms);
        }

        public void FirstStartTimer()
        {
            // A 3 s due time and period, far shorter than timeout_ms.
            m_timer.Change(3000, 3000);
        }

        /// <summary>
        /// Link down also clears the Ethernet and identity flags, so after reconnecting the
        /// identity has to be valid again; both messages carry no command list.
        /// </summary>
        public void LinkStatus(bool a_connected, String a_message)
        {
            GALRERA_Message new_message;
            if (a_connected == true)
            {
                m_galreraConnected = true;
                new_message = new GALRERA_Message(null, E_MessageType.LinkOn);
                Request_Response_Handler.INSTANCE.DispatchGalreraMessage(new_message);
            }
            else
            {
                m_galreraConnected = false;
                m_galreraHasEthernet = false;
                m_validIdentity = false;
                new_message = new GALRERA_Message(null, E_MessageType.LinkDown);
                new_message.ERROR_MESSAGE = a_message;
                Request_Response_Handler.INSTANCE.DispatchGalreraMessage(new_message);
            }
        }

        public bool GALRERAConnected(ref String a_errorMessage)
        {
            ManagementScope scope = new ManagementScope("root\\CIMV2");
            // The LIKE clauses match DeviceID or PNPDeviceID against fixed vendor and product
            // patterns written in differing letter case.
            ObjectQuery getGalrera = new ObjectQuery("select * from Win32_POTSModem where (DeviceID like '%VID_114F&PID_1234%')" +
                                                                               " or (PNPDeviceID like '%Vid_114F&Pid_1234%')" +
                                                                                  " or (PNPDeviceID like '%vid_114F&vid_1234%')");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, getGalrera);
            ManagementObjectCollection collection = searcher.Get();

            // Zero matches or more than one both take the disconnect branch.
            if (collection.Count == 1) //The GALRERA is connected
            {
                m_fysicalConnected = true;
                foreach (ManagementObject galrera in collection)
                {
                    // The driver connects only when the device reports ConfigManagerErrorCode 0,
                    // using its AttachedTo value as the port; otherwise m_galreraConnected keeps
                    // its earlier value, which is what is returned.
                    if ((Convert.ToUInt32(galrera.GetPropertyValue("ConfigManagerErrorCode")) == 0) && m_driver.Connect(galrera.GetPropertyValue("AttachedTo").ToString()))
                    {
                        m_galreraConnected = true;
                        // On failure the link is dropped and all shared request state is reset,
                        // and the reset event releases any waiter.
                        if (!ValidIdentity(ref a_errorMessage))
                        {
                            // GALRERA not valid
                            m_driver.Disconnect();
                            m_galreraConnected = false;
                            m_currentProcessingCommand = null;
                            m_currentStateSending = false;
                            Request_Response_Handler.INSTANCE.PROCESSING = null;
                            m_currentState.ResetStateMachine();
                            Request_Response_Handler.INSTANCE.m_resetEvent.Set();
                        }

                        // Runs after either outcome, dropping the identity answers from the buffer
                        // and the states.
                        ClearBuffer();
                    }
                }
            }
            else
            {
                m_fysicalConnected = false;
                m_galreraConnected = false;
                m_driver.Disconnect();
            }
            collection.Dispose();
            searcher.Dispose();

            return m_galreraConnected;
        }

        /// <summary>Sends an identity request to a connected GALRERA</summary>
        /// <returns>True if send succeeds, false otherwise</returns>
        public bool SendIdentityRequest(GalreraCommand a_data)
        {
            bool result = false;
            m_currentProcessingCommand = a_data;


            if (m_galreraConnected)
            {
                if (m_driver.IsOpen())
                {
                    m_resetCommand = a_data.COMMANDTAG == "write_reset_galrera" ? true : false;
                    if (m_currentState.Status() == "CAL_NOT_CONNECTED")
                    {
                        ClearBuffer();
                        result = m_currentState.Send(a_data.GetSendString() + "\r\n");

                        if (!result)
                        {
                            Request_Response_Handler.INSTANCE.DispatchMessageBox(m_rm.GetString("SEND_ERROR", CultureManager.UICulture));
                        }
                    }
                    else
                    {
                        Request_Response_Handler.INSTANCE.DispatchMessageBox(m_rm.GetString("ERROR_STATE_MACHINE", CultureManager.UICulture));
                    }
                }
                else
                {
                    Request_Response_Handler.INSTANCE.DispatchMessageBox(m_rm.GetString("CONNECTION_ERROR", CultureManager.UICulture));
                }
            }
            else
            {
                Request_Response_Handler.INSTANCE.DispatchMessageBox(m_rm.GetString("CONNECTION_ERROR", CultureManager.UICulture));
            }
            return result;
        }

        /// <summary>
        /// Splits off the text up to and including the first OK and leaves the rest in a_string;
        /// expects OK to be present. Example: "12OK34" returns "12OK" and leaves "34"; "12OK"
        /// leaves "".
        /// </summary>
        public String SubstringToOk(ref String a_string)
        {
            int index = a_string.IndexOf("OK");
            String result = a_string.Substring(0, index + "OK".Length);

            a_string = a_string.Length == (index) + "OK".Length ? "" : a_string.Substring(index + "OK".Length);

            return result;
        }

        /// <summary>
        /// Same split on the first ERROR: "x ERROR\r\n" returns "x ERROR" and leaves "\r\n".
        /// </summary>
        public String SubstringToError(ref String a_string)
        {
            int index = a_string.IndexOf("ERROR");
            String result = a_string.Substring(0, index + "ERROR".Length);

            a_string = a_string.Length == (index) + "ERROR".Length ? "" : a_string.Substring(index + "ERROR".Length);

            return result;
        }

        /// <summary>
        /// Only the CR LF pair counts; a lone CR or LF does not.
        /// </summary>
        public bool HasNewLine(String a_string)
        {
            return a_string.Contains("\r\n");
        }

        /// <summary>
        /// Strips any leading run of CR and LF characters; an empty string stays empty.
        /// </summary>
        public void RemoveNewLineInfront(ref String a_string)
        {
            while (a_string.IndexOf("\r") == 0 || a_string.IndexOf("\n") == 0)
            {
                a_string = a_string.Substring(1);
            }
        }

        /// <summary>
        /// Returns the first line and removes it, plus the line breaks around it, from a_string.
        /// Example: "\r\nAT\r\nOK\r\n" returns "AT" and leaves "OK\r\n". If there is no CR or LF,
        /// the whole string is returned and a_string is left as it was.
        /// </summary>
        public String ReadNextLine(ref String a_string)
        {
            RemoveNewLineInfront(ref a_string);
            String result;

            // A CR is preferred as the line end; LF is searched for only when the text has no CR
            // at all.
            int index = a_string.IndexOf("\r");
            if (index == -1)
            {
                index = a_string.IndexOf("\n");
            }
            if (a_string != "" && index != -1)
            {
                result = a_string.Substring(0, index);

                if (index + 1 == a_string.Length)
                {
                    a_string = "";
                }
                else
                {
                    a_string = a_string.Substring(index + 1);
                    RemoveNewLineInfront(ref a_string);
                }
            }
            else
            {
                result = a_string;
            }

            return result;
        }

        public void StartGalreraWatcher()
        {
            // Must be called once after construction for USB arrival events to reach the states.
            watchGalrera.Start();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed resources are released only when disposing; m_disposed is set on both paths, so
        /// later calls do nothing.
        /// </summary>
        private void Dispose(bool a_disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.m_disposed)
            {
                // If disposing equals true
                if (a_disposing)
                {
                    // Dispose managed resources.
                    if (this.watchGalrera != null)
                    {
                        this.watchGalrera.Stop();
                        this.watchGalrera.Dispose();
                    }
                    if (this.m_timer != null)
                    {
                        this.m_timer.Dispose();
                    }
                    if (this.m_driver != null)
                    {
                        this.m_driver.Dispose();
                    }
                }
            }
            this.m_disposed = true;
        }
    }
}
