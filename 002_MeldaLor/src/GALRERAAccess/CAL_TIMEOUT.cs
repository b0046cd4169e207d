/*
 * Handles the timed-out phase of the CAL connection state machine, and each handler holds CAL's
 * shared m_stateMutex. A first timer expiry clears the buffer and restarts the timer. The next one
 * moves CAL to NOT_CONNECTED and reports the link down with a localized no-response message.
 * Received data instead returns CAL to CONNECTED and buffers that data.
 */
using System;
using MeldaLor.RequestController;
using Infralution.Localization.Wpf;

namespace MeldaLor.GALRERAAccess {
    public class CAL_TIMEOUT: CAL_STATE {
        /// <summary>
        /// With 1, the first timeout retries and the second disconnects.
        /// </summary>
        private const int m_numberOfResend = 1;
        private int m_resendCount;

        public CAL_TIMEOUT(CAL a_cal, ICommunicationDriver a_driver):base (a_cal, a_driver) {}

        public override ForceCloseHandler GetCloseHandler() { return new ForceCloseHandler(this.ConnectionLost); }

        public override ReceiveHandler GetReceiveHandler() { return new ReceiveHandler(this.Receive); }

        public override void ResetStateMachine()
        {
            m_cal.ClearBuffer();
            m_resendCount = 0;
            m_cal.STATE_IS_SENDING = false;
        }

        public override void ConnectionLost(int a_errorCode) {
            m_cal.m_stateMutex.WaitOne();
            try {
                m_cal.StopTimer();
                // A lost connection skips the retries and drops the link at once, with an empty
                // status message.
                m_cal.SetState(m_cal.NOT_CONNECTED);
                this.ResetStateMachine();
                m_cal.LinkStatus(false, "");
            }
            finally { m_cal.m_stateMutex.ReleaseMutex(); }
        }

        public override void Timeout() {
            m_cal.m_stateMutex.WaitOne();
            try {
                if (m_resendCount < CAL_TIMEOUT.m_numberOfResend) 
                {
                    m_resendCount++;
                    // A failure here is ignored so the timer still restarts.
                    try { m_cal.ClearBuffer(); }
                    catch (Exception) { }
                    m_cal.StartTimer();
                } 
                else 
                {
                    m_resendCount = 0;
                    m_cal.StopTimer();
                    m_cal.SetState(m_cal.NOT_CONNECTED);
                    this.ResetStateMachine();
                    m_cal.LinkStatus(false, RequestController.Request_Response_Handler.INSTANCE.LANGUAGE_RESOURCE.GetString("ERROR_CONNECTION_NO_RESPONSE", CultureManager.UICulture));
                }
            }
            finally { m_cal.m_stateMutex.ReleaseMutex(); }
        }


        public override void Receive(string a_data, bool a_validData, bool a_result) {
            m_cal.m_stateMutex.WaitOne();
            // Any reply ends the timeout, so the retry count starts over.
            m_resendCount = 0;
            m_cal.SetState(m_cal.CONNECTED);
            m_cal.WriteStringBuffer(a_data);
            m_cal.m_stateMutex.ReleaseMutex();
        }
    }
}
