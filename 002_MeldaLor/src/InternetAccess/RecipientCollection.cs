using System.Runtime.InteropServices;
using System;
using System.Collections;

namespace MeldaLor.InternetAccess
{

    /// <summary>
    /// A collection of Recipient objects, that defines a set of recipients for a MAPI email
    /// </summary>
    public class RecipientCollection
        : CollectionBase
    {
        #region Public Methods
        /// <summary>
        /// Adds a pre-created recipient to the collection
        /// </summary>
        public void Add(Recipient value)
        {
            // No null or duplicate check: every value is appended as given.
            this.List.Add(value);
        }

        /// <summary>
        /// Creates a new recipient and then adds it to the collection
        /// </summary>
        /// <param name="address">Defines the email/fax address of the recipient.
        /// This is in Mapi, not .NET format, prefixed with SMTP:
        /// or if it is a fax, FAX:</param>
        public void Add(string address)
        {
            this.Add(new Recipient(address));
        }

        /// <summary>
        /// Creates a new recipient and then adds it to the collection
        /// </summary>
        /// <param name="address">Defines the email/fax address of the recipient.
        /// This is in Mapi, not .NET format, prefixed with SMTP:
        /// or if it is a fax, FAX:</param>
        /// <param name="displayName">A friendly name of the recipient for display</param>
        public void Add(string address, string displayName)
        {

            this.Add(new Recipient(address, displayName));
        }

        /// <summary>
        /// Creates a new recipient and then adds it to the collection
        /// </summary>
        /// <param name="address">Defines the email/fax address of the recipient.
        /// This is in Mapi, not .NET format, prefixed with SMTP:
        /// or if it is a fax, FAX:</param>
        /// <param name="recipientType">The type of recipient, e.g. To, CC, BCC</param>
        public void Add(string address, MapiMailMessage.RecipientType recipientType)
        {

            this.Add(new Recipient(address, recipientType));
        }

        /// <summary>
        /// Creates a new recipient and then adds it to the collection
        /// </summary>
        /// <param name="address">Defines the email/fax address of the recipient.
        /// This is in Mapi, not .NET format, prefixed with SMTP:
        /// or if it is a fax, FAX:</param>
        /// <param name="displayName">A friendly name of the recipient for display</param>
        /// <param name="recipientType">The type of recipient, e.g. To, CC, BCC</param>
        public void Add(string address, string displayName,
            MapiMailMessage.RecipientType recipientType)
        {
            this.Add(new Recipient(address, displayName, recipientType));
        }
        #endregion

        #region Default Property
        /// <summary>
        /// Retrieves a Recipient object from the collection by index
        /// </summary>
        public Recipient this[int index]
        {
            get { return (Recipient)List[index]; }
        }
        #endregion

        #region Marshaling
        /// <summary>
        /// Returns a struct that owns unmanaged memory. The caller must Dispose it after the MAPI
        /// call that uses Handle.
        /// </summary>
        internal InteropRecipientCollection GetInteropRepresentation()
        {
            return new InteropRecipientCollection(this);
        }
        #endregion

        //it is an inner struct as it is not used outside, other than causal inspection and instantiation (trivial exposure)
        internal struct InteropRecipientCollection : IDisposable
        {
            /// <summary>
            /// Points to one contiguous block of _count MapiRecipDesc structures, or is IntPtr.Zero
            /// for an empty collection.
            /// </summary>
            private IntPtr _handle;
            private int _count;

            /// <summary>
            /// The count is captured here, and Dispose relies on it to walk the same block.
            /// Example: 3 recipients of size s take 3*s bytes, with entry i at Handle + i*s.
            /// </summary>
            public InteropRecipientCollection(RecipientCollection outer)
            {
                _count = outer.Count;

                // An empty collection allocates nothing, and Dispose then does nothing.
                if (_count == 0)
                {
                    _handle = IntPtr.Zero;
                    return;
                }

                //allocate enough memory to hold all recipient structures
                int size = Marshal.SizeOf(typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc));
                _handle = Marshal.AllocHGlobal(_count * size);
                // Pointer arithmetic goes through Int64 so it works in both 32-bit and 64-bit
                // processes.
                long ptr = _handle.ToInt64();

                //place all interop recipients into the memory just allocated
                
                foreach (Recipient native in outer)
                {
                    // The block is fresh from AllocHGlobal, so StructureToPtr is told there is no
                    // old content to destroy.
                    MapiMailMessage.MAPIHelperInterop.MapiRecipDesc rec = native.GetInteropRepresentation();

                    //stick it in the memory block
                    Marshal.StructureToPtr(rec, new IntPtr(ptr), false);
                    ptr += size;
                }
            }

            public IntPtr Handle { get { return _handle; } }

            #region IDisposable Members

            /// <summary>
            /// DestroyStructure frees the memory that StructureToPtr allocated for each structure's
            /// string fields. This must happen before FreeHGlobal, while the block is still valid.
            /// Zeroing the fields makes a second Dispose on this same copy a no-op. A copy of the
            /// struct made earlier still holds the old handle.
            /// </summary>
            public void Dispose()
            {
                if (_handle != IntPtr.Zero)
                {
                    //first destroy all the structures
                    Type t = typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc);
                    int size = Marshal.SizeOf(t);
                    long ptr = _handle.ToInt64();
                    for (int cRecipient = 0; cRecipient < this._count; cRecipient++)
                    {
                        Marshal.DestroyStructure(new IntPtr(ptr), t);
                        ptr += size;
                    }

                    //then free the HGlobal itself
                    Marshal.FreeHGlobal(_handle);
                    _handle = IntPtr.Zero;
                    _count = 0;
                }
            }

            #endregion
        }
    }
}
