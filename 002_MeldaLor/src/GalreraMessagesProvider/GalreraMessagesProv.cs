namespace MeldaLor.GalreraMessagesProvider
{
    /// <summary>
    /// Categorises the messages passed back to the message processing layers
    /// after message has been decoded by the GALRERAMessageDecode layer
    /// which filters and delivers them to the client layer
    /// </summary>
    public enum E_MessageType
    {
        /// <summary>
        /// Only this category carries a request or response for the client layer; the others report
        /// link state, traces or module details.
        /// </summary>
        RequestAndResonse,    // post message to the layer
        GalreraTrace,             // GALRERA generated trace
        LinkOn,               // GALRERA has connected
        LinkDown,             // GALRERA has disconnected
        InternetReady,        // Web server has been setup
        Identity,             // WIFI module identity
        RequestOnly,          // a request that expects no response
        ResponseOnly          // a response that was not requested
    }

    /// <summary>
    /// Indicates outcome of a text to GALRERA_Project conversion session
    /// </summary>
    public enum E_MessageResult
    {
        /// <summary>
        /// Abort and Failed are set when a command got no answer, Abort while a reset was running.
        /// </summary>
        Error,                // the translation process was unable to process a message
        Ok,                   // all messages were successfully processed and converted
        Reset,                // reboot the equipment
        Abort,                // no answer while the equipment was being reset
        Failed                // a command got no answer
    }
}
