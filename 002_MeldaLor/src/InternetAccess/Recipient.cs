namespace MeldaLor.InternetAccess
{
    /// <summary>
    /// Defines a Mapi recipient, to be held in a  Recipient Collection
    /// </summary>
    public class Recipient
    {

        #region Public Fields
        /// <summary>
        /// The address to send to, in machine readable format,
        /// prefixed with the address type, e.g. SMTP: or FAX:
        /// When RecipientDescription is set, this value is ignored
        /// </summary>
        public string Address;

        /// <summary>
        /// The friendly name of this recipient
        /// </summary>
        public string DisplayName;

        /// <summary>
        /// The type of recipient this is - To, CC, BCC etc
        /// </summary>
        public MapiMailMessage.RecipientType RecipientType = MapiMailMessage.RecipientType.To;
        #endregion

        #region Constructors
        /// <summary>
        /// Instantiates a new Recipient object
        /// </summary>
        /// <param name="address">Machine readable address, prefixed with SMTP:</param>
        public Recipient(string address)
        {
            // RecipientType keeps its field default, To.
            Address = address;
        }

        /// <summary>
        /// Instantiates a new Recipient object
        /// </summary>
        /// <param name="address">Machine readable address, prefixed with SMTP:</param>
        /// <param name="displayName">Friendly name of the recipient for display</param>
        public Recipient(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName;
        }

        /// <summary>
        /// Instantiates a new Recipient object
        /// </summary>
        /// <param name="address">Machine readable address, prefixed with SMTP:</param>
        /// <param name="recipientType">The type of recipient, e.g. To, CC, BCC</param>
        public Recipient(string address, MapiMailMessage.RecipientType recipientType)
        {
            Address = address;
            RecipientType = recipientType;
        }

        /// <summary>
        /// Instantiates a new Recipient object
        /// </summary>
        /// <param name="address">Machine readable address, prefixed with SMTP:</param>
        /// <param name="displayName">Friendly name of the recipient for display</param>
        /// <param name="recipientType">The type of recipient, e.g. To, CC, BCC</param>
        public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType)
        {
            Address = address;
            DisplayName = displayName;
            RecipientType = recipientType;
        }
        #endregion

        /// <summary>
        /// With no display name, the address itself is sent as Name and the interop Address stays
        /// unset. With a display name, both fields are filled. RecipientClass is the enum's numeric
        /// value passed through unchanged, so the RecipientType values must match the MAPI
        /// recipient class codes.
        /// </summary>
        internal MapiMailMessage.MAPIHelperInterop.MapiRecipDesc GetInteropRepresentation()
        {
            MapiMailMessage.MAPIHelperInterop.MapiRecipDesc interop = new MapiMailMessage.MAPIHelperInterop.MapiRecipDesc();
            if (DisplayName == null)
            {
                interop.Name = Address;
            }
            else
            {
                interop.Name = DisplayName;
                interop.Address = Address;
            }
            interop.RecipientClass = (int)RecipientType;
            return interop;
        }
    }
}
