using System;
using System.IO.Ports;

namespace MeldaLor.GALRERAAccess
{
    /// <summary>
    /// Serial link to the GALRERA over the port its USB modem driver creates. Received text goes to
    /// the current receive handler in pieces that end at a line break. A read or write error on the
    /// open port closes it and calls the current close handler.
    /// </summary>
    public class SerialDriver : ICommunicationDriver
    {
        /// <summary>
        /// Error code handed to the close handler when the open port fails.
        /// </summary>
        public const int ERROR_PORT_FAILED = 1;

        private const int m_baudRate = 115200;

        private SerialPort m_port;
        private ReceiveHandler m_receiveHandler;
        private ForceCloseHandler m_closeHandler;

        /// <summary>
        /// Received text after the last line break, kept until its line break arrives.
        /// </summary>
        private String m_pending = "";

        /// <summary>
        /// Keeps both handlers; no port is opened yet.
        /// </summary>
        public SerialDriver(ReceiveHandler a_receiveHandler, ForceCloseHandler a_closeHandler)
        {
            m_receiveHandler = a_receiveHandler;
            m_closeHandler = a_closeHandler;
        }

        /// <summary>
        /// Opens the port, e.g. "COM3", with 8 data bits, no parity, one stop bit, DTR and RTS on.
        /// A port already open is closed first.
        /// </summary>
        public bool Connect(string a_commPort)
        {
            Disconnect();
            m_pending = "";
            try
            {
                SerialPort l_port = new SerialPort(a_commPort, m_baudRate, Parity.None, 8, StopBits.One);
                l_port.DtrEnable = true;
                l_port.RtsEnable = true;
                l_port.DataReceived += Port_DataReceived;
                l_port.Open();
                m_port = l_port;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool Disconnect()
        {
            SerialPort l_port = m_port;
            m_port = null;
            if (l_port != null && l_port.IsOpen)
            {
                try
                {
                    l_port.Close();
                }
                catch (Exception)
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the text as given; false when the port is not open or the write fails.
        /// </summary>
        public bool Send(string a_message)
        {
            SerialPort l_port = m_port;
            if (l_port == null || !l_port.IsOpen)
            {
                return false;
            }
            try
            {
                l_port.Write(a_message);
            }
            catch (Exception)
            {
                PortFailed();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hands every complete line to the current receive handler as (text, true, true) and keeps
        /// the rest until its line break arrives.
        /// </summary>
        public void Receive(string a_message)
        {
            m_pending += a_message;
            int l_end = m_pending.LastIndexOf("\r\n");
            if (l_end == -1)
            {
                return;
            }
            String l_lines = m_pending.Substring(0, l_end + 2);
            m_pending = m_pending.Substring(l_end + 2);
            m_receiveHandler(l_lines, true, true);
        }

        public bool IsOpen()
        {
            SerialPort l_port = m_port;
            return l_port != null && l_port.IsOpen;
        }

        public string GetPortName()
        {
            SerialPort l_port = m_port;
            return l_port == null ? "" : l_port.PortName;
        }

        public ReceiveHandler GetReceiveHandler()
        {
            return m_receiveHandler;
        }

        public void SetReceiveHandler(ReceiveHandler a_receiveHandler)
        {
            m_receiveHandler = a_receiveHandler;
        }

        public ForceCloseHandler GetCloseHandler()
        {
            return m_closeHandler;
        }

        public void SetCloseHandler(ForceCloseHandler a_closeHandler)
        {
            m_closeHandler = a_closeHandler;
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void Port_DataReceived(object a_sender, SerialDataReceivedEventArgs a_args)
        {
            String l_text;
            try
            {
                l_text = ((SerialPort)a_sender).ReadExisting();
            }
            catch (Exception)
            {
                // A port that Disconnect already closed is no failure.
                if (a_sender == m_port)
                {
                    PortFailed();
                }
                return;
            }
            Receive(l_text);
        }

        /// <summary>
        /// The device was unplugged or the port broke: close it and tell the current state.
        /// </summary>
        private void PortFailed()
        {
            Disconnect();
            m_closeHandler(ERROR_PORT_FAILED);
        }
    }
}
