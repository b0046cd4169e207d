using System.Collections.Generic;
using System.Linq;

namespace MeldaLor.GalreraMessagesProvider
{
    /// <summary>
    /// Galrera Message
    /// </summary>
    public class GALRERA_Message
    {
        public List<GalreraCommand> COMMANDLIST { get; set; }
        public E_MessageType MESSAGETYPE { get; set; }
        public E_MessageResult RESPONSE_RESULT { get; set; } //Available from response/request results
        private string m_errorMessage;
        public string ERROR_MESSAGE
        {
            // Never returns null; an unset message reads as an empty string.
            get { return m_errorMessage ?? ""; }
            set { m_errorMessage = value; }
        }


        public GALRERA_Message()
        {

        }

        /// <summary>
        /// New msg
        /// </summary>
        /// <param name="a_listOfCommand">List of commands and values</param>
        /// <param name="a_messageType">typeof command, request, response, etc</param>
        public GALRERA_Message(List<GalreraCommand> a_listOfCommand, E_MessageType a_messageType)
        {
            COMMANDLIST = a_listOfCommand;
            MESSAGETYPE = a_messageType; 
            // Starts as Error; the result is only changed when a response is processed.
            RESPONSE_RESULT = E_MessageResult.Error;
            m_errorMessage = "";
        }
    }
}
