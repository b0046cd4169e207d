/*
 * State used while the device is linked, allowing one outstanding command at a time through CAL's
 * STATE_IS_SENDING flag and arming the shared 60 s timer on each send. Receive only appends driver
 * chunks to CAL's buffer; the reader thread later calls ProcessReceiveData, which skips the
 * command's echo and gathers the rest until CAL.ValidateMessage accepts it, then passes it to
 * CAL.Receive. Timeout moves to TIMEOUT and ConnectionLost moves to NOT_CONNECTED.
 */
using System;
using MeldaLor.GalreraMessagesProvider;
using MeldaLor.RequestController;
using System.Threading;
using System.Management;

namespace MeldaLor.GALRERAAccess
{
    public class CAL_CONNECTED : CAL_STATE
    {
        public CAL_CONNECTED(CAL a_cal, ICommunicationDriver a_driver ) : base(a_cal, a_driver) { }

        public override ReceiveHandler GetReceiveHandler()
        {
            return Receive;
        }

        public override ForceCloseHandler GetCloseHandler()
        {
            return ConnectionLost;
        }

        /// <summary>
        /// Under the state mutex, a send made while one is still pending returns false without
        /// writing; if the driver fails, the flag is cleared so the next send can try.
        /// </summary>
        public override bool Send(String a_data)
        {
            m_cal.m_stateMutex.WaitOne();
            bool result = false;
            if (!m_cal.STATE_IS_SENDING)
            {
                m_cal.StartTimer();
                m_cal.STATE_IS_SENDING = true;
                if (m_driver.Send(a_data))
                {
                    result = true;
                }
                else
                {
                    m_cal.STATE_IS_SENDING = false;
                }
            }
            m_cal.m_stateMutex.ReleaseMutex();
            return result;
        }

        /// <summary>
        /// Switching to TIMEOUT and then firing the timer at once makes TIMEOUT's own Timeout run
        /// on the very next callback.
        /// </summary>
        public override void Timeout()
        {
            m_cal.m_stateMutex.WaitOne();
            m_cal.SetState(m_cal.TIMEOUT);
            m_cal.TriggerTimerDirect();
            m_cal.m_stateMutex.ReleaseMutex();
        }
        
        /// <summary>
        /// The state switches to NOT_CONNECTED before the link-down message goes out, and the
        /// request handler's waiter is released last so it sees the reset state.
        /// </summary>
        public override void ConnectionLost(int a_errorCode)
        {
            m_cal.m_stateMutex.WaitOne();
            m_cal.StopTimer();
            m_driver.Disconnect();
            m_cal.STATE_IS_SENDING = false;
            m_cal.FYSICAL_CONNECTED = false;
            m_cal.SetState(m_cal.NOT_CONNECTED);

            ResetStateMachine();

            m_cal.LinkStatus(false, "");
            m_cal.REQUESTING_IDENTITY = false;
            Request_Response_Handler.INSTANCE.m_resetEvent.Set();
            m_cal.m_stateMutex.ReleaseMutex();
        }

        public override void ResetStateMachine()
        {
            m_receivedData = "";
            m_responseData = "";
            m_answerOnCommand = false;
            m_cal.STATE_IS_SENDING = false;
        }

        /// <summary>
        /// Data is only handled while a send is pending; otherwise the drained text is dropped.
        /// Example with send string "X": the chunk "X\r\nV1\r\nOK\r\n" yields the echo line "X",
        /// and the rest "V1\r\nOK\r\n" moves to m_responseData, which ValidateMessage turns into
        /// "V1OK" and accepts, so CAL.Receive gets the answer.
        /// </summary>
        public override void ProcessReceiveData(String a_data)
        {
            lock (this)
            {
                if (m_cal.STATE_IS_SENDING)
                {
                    String line = "";
                    m_cal.StopTimer();
                    m_receivedData += a_data;

                    // The loop ends once m_receivedData is emptied, which happens whenever its
                    // text moves to m_responseData.
                    while (m_cal.HasNewLine(m_receivedData) && m_receivedData != "")
                    {
                        if (!m_answerOnCommand)
                        {
                            line = m_cal.ReadNextLine(ref m_receivedData);

                            if (m_cal.CURRENTCOMMAND != null && line == m_cal.CURRENTCOMMAND.GetSendString())
                            {
                                m_answerOnCommand = true;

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
                                        // The text is already in m_responseData, so it is cleared
                                        // here and the next chunk is appended to the partial
                                        // answer.
                                        m_receivedData = "";
                                    }
                                }
                            }
                            else if(line != "")
                            {
                                // A non-empty line that is not the echo is skipped, and waiting
                                // for the echo restarts the 60 s timer.
                                m_answerOnCommand = false;
                                m_cal.StartTimer();
                            }
                        }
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
                    }
                    // A partial answer restarts the timer, so only 60 s without new data counts as
                    // a timeout.
                    if (m_answerOnCommand)
                    {
                        m_cal.StartTimer();
                    }
                }
            }
        }

        public override void Receive(String a_data, bool a_validData, bool a_result)
        {
            // Runs on the driver's thread and only buffers; parsing happens on CAL's reader
            // thread.
            m_cal.WriteStringBuffer(a_data);
        }
    }
}
