using System;
using System.Linq;
using System.Threading;
using System.Management;


namespace MeldaLor.GALRERAAccess
{
    public class CAL_NOT_CONNECTED : CAL_STATE
    {
        public CAL_NOT_CONNECTED(CAL a_cal, ICommunicationDriver a_driver) : base(a_cal, a_driver)
        {
        }

        #region Interface implementation
        
        public override ReceiveHandler GetReceiveHandler()
        {
            return new ReceiveHandler(Receive);
        }

        public override ForceCloseHandler GetCloseHandler()
        {
            return new ForceCloseHandler(ConnectionLost);
        }

        public override void Timeout()
        {
            m_cal.m_stateMutex.WaitOne();

            String connectionError = "";

            if (!m_cal.REQUESTING_IDENTITY)
            {
                // Set before the check so later timeouts skip the identity request while the flag
                // stays set.
                m_cal.REQUESTING_IDENTITY = true;
                if (m_cal.GALRERAConnected(ref connectionError))
                {
                    m_cal.StartGalreraWatcher();
                    m_cal.SetState(m_cal.CONNECTED);
                    m_cal.LinkStatus(true, "");
                }
                else
                {
                    m_cal.StartGalreraWatcher();
                    //A valid identity is not received within X seconds of connection attempt -> show error dialog
                    m_cal.LinkStatus(false, connectionError);
                    // Signals the handler's reset event so whatever waits on it is released after
                    // the failed identity check.
                    RequestController.Request_Response_Handler.INSTANCE.m_resetEvent.Set();
                }
            }

            m_cal.m_stateMutex.ReleaseMutex();
        }

        public override void ResetStateMachine()
        {
            // Drops partial data so the next reply is not appended to an old one.
            m_receivedData = "";
            m_responseData = "";
            m_answerOnCommand = false;
            m_cal.STATE_IS_SENDING = false;
            m_cal.ClearBuffer();
        }

        public override bool Send(String a_data)
        {
            bool isSend = false;

            // Only one command may be outstanding; a failed driver send clears the flag so the
            // next send is allowed.
            if (!m_cal.STATE_IS_SENDING)
            {
                m_cal.StartTimer();
                m_cal.STATE_IS_SENDING = true;

                if (m_driver.Send(a_data))
                {
                    isSend = true;
                }
                else
                {
                    m_cal.STATE_IS_SENDING = false;
                }
            }

            return isSend;
        }

        //User plugged GALRERA into or unplugged it from usb port
        public override void GalreraDisconnected(object sender, EventArrivedEventArgs e)
        {  
            m_cal.m_stateMutex.WaitOne();

            String connectionError = "";

            // Each device event flips the flag, so plug and unplug events must strictly alternate
            // for it to match the real port state.
            m_cal.FYSICAL_CONNECTED = !m_cal.FYSICAL_CONNECTED;

            if (m_cal.FYSICAL_CONNECTED)
                if (m_cal.GALRERAConnected(ref connectionError))
                {
                    m_cal.SetState(m_cal.CONNECTED);
                    m_cal.LinkStatus(true, "");
                }
                else if(connectionError != "")
                {
                     // Queued to the thread pool so the dialog does not block this handler while
                     // the state mutex is held; an empty error shows no dialog.
                     ThreadPool.QueueUserWorkItem(new WaitCallback(RequestController.Request_Response_Handler.INSTANCE.DispatchMessageBox), connectionError);
                }

            m_cal.m_stateMutex.ReleaseMutex();
        }

        // Data received from GALRERA
        public override void ProcessReceiveData(string a_data)
        {
            // Lock this post ProcessReceiveData method.
            // Because 2 thread (GALRERA thread & User Interface Thread) may enter to this point simultaneously
            System.Threading.Monitor.Enter(this);

            //Only handle received data when the state machine expects response
            if (m_cal.STATE_IS_SENDING)
            {
                // Stopped while parsing; restarted only if a reply is still expected.
                m_cal.StopTimer();
                m_receivedData += a_data;

                // The first complete line should echo the sent command; the response only counts
                // after that echo.
                while (m_cal.HasNewLine(m_receivedData) && m_receivedData != "")
                {
                    //No answer on command has already been received, the first received line is supposed to be the answer on command
                    if (m_answerOnCommand == false)
                    {
                        String strTempLine = m_cal.ReadNextLine(ref m_receivedData);

                        // we received the correct "answer on send command"
                        if (m_cal.CURRENTCOMMAND != null && strTempLine == m_cal.CURRENTCOMMAND.GetSendString())
                        {
                            m_answerOnCommand = true;
                            // Anything after the echo is the start of the response.
                            if (m_receivedData != "")
                            {
                                m_responseData += m_receivedData;
                                if (m_cal.ValidateMessage(ref m_responseData))
                                {
                                    m_cal.STATE_IS_SENDING = false;
                                    m_cal.Receive(m_responseData, true, true);
                                    m_responseData = "";
                                    m_receivedData = "";
                                    m_answerOnCommand = false;
                                }
                                else
                                {
                                    // Already appended to m_responseData, so an incomplete
                                    // response keeps growing across calls until it validates.
                                    m_receivedData = "";
                                }
                            }
                        }
                        // Did we receive an incorrect "answer on command"?
                        // wait another sec in case real answer on command still has to be received and continue.
                            else if (strTempLine != "")
                            {
                                // A line that is not the echo is dropped, and the timer restarts
                                // to wait for the real echo.
                                m_answerOnCommand = false;
                                m_cal.StartTimer();
                            }
                    }//end if (m_answerOnCommand == false)
                    else if (m_receivedData != "")
                    {
                        m_responseData += m_receivedData;
                        if (m_cal.ValidateMessage(ref m_responseData))
                        {
                            m_cal.STATE_IS_SENDING = false;
                            m_cal.Receive(m_responseData, true, true);
                            m_responseData = "";
                            m_receivedData = "";
                            m_answerOnCommand = false;
                        }
                        else
                        {
                            m_receivedData = "";
                        }
                    }
                }//end while (m_cal.HasNewLine(m_receivedData) && m_receivedData != "")

                // The echo arrived but the response is incomplete, so keep waiting with a fresh
                // timeout.
                if (m_answerOnCommand)
                {
                    m_cal.StartTimer();
                }
            }

            System.Threading.Monitor.Exit(this);
        }

        public override void Receive(String a_data, bool a_validData, bool a_result)
        {
            //Extract the firmware version when it is part of the answer
            if (a_data.Contains("+VV: \"GALRERA\""))
            {
                int index = a_data.IndexOf("+VV: \"GALRERA\"");
                // The version line must end in "\r\n" in the same reply; for "+VV:
                // \"GALRERA\",\"1.2\"\r\n" the length covers everything up to the CRLF.
                int length = a_data.IndexOf("\r\n", index) - index;
                m_cal.FirmwareGALRERA = a_data.Substring(index, length);
                // Strips the marker, quotes and commas: "+VV: \"GALRERA\",\"1.2\"" becomes ",\"1.2\"",
                // then ",1.2", then "1.2".
                m_cal.FirmwareGALRERA = m_cal.FirmwareGALRERA.Replace("+VV: \"GALRERA\"", "").Replace("\"", "").Replace("\r", "").Replace("\n", "").Replace(",", "");
            }

            //Show answer to user
            m_cal.WriteStringBuffer(a_data);
        }

        #endregion
    }
}
