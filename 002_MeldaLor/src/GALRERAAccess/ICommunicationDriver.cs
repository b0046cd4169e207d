namespace MeldaLor.GALRERAAccess
{
    /// <summary>
    /// Shut down the connection, the channel is dead
    /// </summary>
    /// <param name="a_errorCode">the terminal error</param>
    public delegate void ForceCloseHandler(int a_errorCode);

    /// <summary>
    /// Communication Driver interface
    /// </summary>
    public interface ICommunicationDriver
    {
        /// <summary>
        /// Connect the port
        /// </summary>
        /// <param name="a_commPort">port name</param>
        /// <returns>true if successful</returns>
        bool Connect(string a_commPort);

        /// <summary>
        /// Disconnect the port
        /// </summary>
        /// <returns>true if successful</returns>
        bool Disconnect();

        /// <summary>
        /// Send a message on this port
        /// </summary>
        /// <param name="a_message">message</param>
        /// <returns>true if successful</returns>
        bool Send(string a_message);

        /// <summary>
        /// Handle messages received on this port
        /// </summary>
        /// <param name="a_message">message</param>
        void Receive(string a_message);

        /// <summary>
        /// Is the port open?
        /// </summary>
        /// <returns>true if open</returns>
        bool IsOpen();

        /// <summary>
        /// Get the current port name
        /// </summary>
        /// <returns>port name</returns>
        string GetPortName();

        /// <summary>
        /// Gets the current receive message handler for this channel
        /// </summary>
        ReceiveHandler GetReceiveHandler();

        /// <summary>
        /// Sets the current receive message handler for this channel
        /// </summary>
        void SetReceiveHandler(ReceiveHandler a_receiveHandler);

        /// <summary>
        /// Gets the forced close handler for this channel
        /// </summary>
        ForceCloseHandler GetCloseHandler();

        /// <summary>
        /// Sets the forced close handler for this channel
        /// </summary>
        void SetCloseHandler(ForceCloseHandler a_closeHandler);

        /// <summary>
        /// Release all resources used.
        /// </summary>
        void Dispose();
    }
}
