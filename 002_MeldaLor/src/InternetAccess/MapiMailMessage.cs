using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MeldaLor.InternetAccess
{
    /// <summary>
    /// A mail message handed to the default mail client through Simple MAPI (MAPI32.DLL).
    /// MAPI must be called from an STA thread, such as the WPF UI thread.
    /// </summary>
    public class MapiMailMessage
    {
        /// <summary>
        /// The MAPI recipient class codes, passed to MAPI unchanged.
        /// </summary>
        public enum RecipientType
        {
            To = 1,
            CC = 2,
            BCC = 3
        }

        private readonly string m_subject;
        private readonly List<string> m_files = new List<string>();
        private readonly RecipientCollection m_recipients = new RecipientCollection();

        /// <summary>
        /// Creates a message with the given subject.
        /// </summary>
        public MapiMailMessage(string a_subject)
        {
            m_subject = a_subject;
        }

        /// <summary>
        /// The paths of the files to attach.
        /// </summary>
        public List<string> Files
        {
            get { return m_files; }
        }

        /// <summary>
        /// The recipients of the message.
        /// </summary>
        public RecipientCollection Recipients
        {
            get { return m_recipients; }
        }

        /// <summary>
        /// Opens a new message with the subject, recipients and attachments in the default mail
        /// client, and returns once the user has sent or closed it.
        /// </summary>
        public void ShowDialog()
        {
            MAPIHelperInterop.MapiMessage l_message = new MAPIHelperInterop.MapiMessage();
            l_message.Subject = m_subject;
            using (RecipientCollection.InteropRecipientCollection l_recipients = m_recipients.GetInteropRepresentation())
            {
                l_message.RecipCount = m_recipients.Count;
                l_message.Recips = l_recipients.Handle;
                l_message.FileCount = m_files.Count;
                l_message.Files = AllocFiles();
                try
                {
                    MAPIHelperInterop.MAPISendMail(IntPtr.Zero, IntPtr.Zero, l_message, MAPIHelperInterop.MAPI_LOGON_UI | MAPIHelperInterop.MAPI_DIALOG, 0);
                }
                finally
                {
                    FreeFiles(l_message.Files);
                }
            }
        }

        /// <summary>
        /// Places one MapiFileDesc per attachment in one block of unmanaged memory.
        /// </summary>
        private IntPtr AllocFiles()
        {
            if (m_files.Count == 0)
            {
                return IntPtr.Zero;
            }
            int l_size = Marshal.SizeOf(typeof(MAPIHelperInterop.MapiFileDesc));
            IntPtr l_handle = Marshal.AllocHGlobal(m_files.Count * l_size);
            long l_ptr = l_handle.ToInt64();
            foreach (string l_file in m_files)
            {
                MAPIHelperInterop.MapiFileDesc l_desc = new MAPIHelperInterop.MapiFileDesc();
                l_desc.Position = -1;
                l_desc.PathName = l_file;
                l_desc.FileName = Path.GetFileName(l_file);
                Marshal.StructureToPtr(l_desc, new IntPtr(l_ptr), false);
                l_ptr += l_size;
            }
            return l_handle;
        }

        private void FreeFiles(IntPtr a_handle)
        {
            if (a_handle == IntPtr.Zero)
            {
                return;
            }
            Type l_type = typeof(MAPIHelperInterop.MapiFileDesc);
            int l_size = Marshal.SizeOf(l_type);
            long l_ptr = a_handle.ToInt64();
            for (int ii = 0; ii < m_files.Count; ii++)
            {
                Marshal.DestroyStructure(new IntPtr(l_ptr), l_type);
                l_ptr += l_size;
            }
            Marshal.FreeHGlobal(a_handle);
        }

        /// <summary>
        /// The Simple MAPI structures and call.
        /// </summary>
        internal static class MAPIHelperInterop
        {
            public const int MAPI_LOGON_UI = 0x1;
            public const int MAPI_DIALOG = 0x8;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public class MapiMessage
            {
                public int Reserved;
                public string Subject;
                public string NoteText;
                public string MessageType;
                public string DateReceived;
                public string ConversationID;
                public int Flags;
                public IntPtr Originator;
                public int RecipCount;
                public IntPtr Recips;
                public int FileCount;
                public IntPtr Files;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct MapiFileDesc
            {
                public int Reserved;
                public int Flags;
                public int Position;
                public string PathName;
                public string FileName;
                public IntPtr FileType;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct MapiRecipDesc
            {
                public int Reserved;
                public int RecipientClass;
                public string Name;
                public string Address;
                public int eIDSize;
                public IntPtr EntryID;
            }

            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
            public static extern int MAPISendMail(IntPtr a_session, IntPtr a_hwnd, MapiMessage a_message, int a_flags, int a_reserved);
        }
    }
}
