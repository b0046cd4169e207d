namespace MeldaLor.GALRERAAccess
{
    /// <summary>
    /// Handle received messages
    /// </summary>
    /// <param name="a_data">the message received</param>
    /// <param name="a_validData">true if message has valid CRC</param>
    /// <param name="a_result">true if successfully delivered</param>
    public delegate void ReceiveHandler(string a_data, bool a_validData, bool a_result);

    /// <summary>
    /// Handle no response timeouts
    /// </summary>
    public delegate void TimeoutHandler();
}
