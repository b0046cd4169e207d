/*
 * Tests the recipient list of a diagnostic e-mail as handed to Simple MAPI. The collection is
 * turned into one unmanaged block of MapiRecipDesc structures, which the test reads back entry by
 * entry and then frees.
 */
using System;
using System.Runtime.InteropServices;
using MeldaLor.InternetAccess;
using Xunit;

namespace Galrera.Tests
{
    /// <summary>
    /// E-mailing a diagnostic report: the recipients handed to Simple MAPI.
    /// </summary>
    public class MapiMailMessageTests
    {
        [Fact]
        public void Recipients_AreMarshalledIntoOneBlockAndFreed()
        {
            MapiMailMessage l_mail = new MapiMailMessage("Diagnostic info");
            l_mail.Recipients.Add("SMTP:service@example.com");
            l_mail.Recipients.Add("SMTP:support@example.com", "Support", MapiMailMessage.RecipientType.CC);

            // The block holds the recipients one after another, in the order they were added.
            RecipientCollection.InteropRecipientCollection l_block = l_mail.Recipients.GetInteropRepresentation();
            // The size of one entry is the step from one recipient to the next.
            int l_size = Marshal.SizeOf(typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc));
            MapiMailMessage.MAPIHelperInterop.MapiRecipDesc l_first = (MapiMailMessage.MAPIHelperInterop.MapiRecipDesc)Marshal.PtrToStructure(l_block.Handle, typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc));
            MapiMailMessage.MAPIHelperInterop.MapiRecipDesc l_second = (MapiMailMessage.MAPIHelperInterop.MapiRecipDesc)Marshal.PtrToStructure(new IntPtr(l_block.Handle.ToInt64() + l_size), typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc));

            Assert.Equal("SMTP:service@example.com", l_first.Name);
            // A recipient added with only one string has that string as its name and no address.
            Assert.Null(l_first.Address);
            // Class 1 is the Simple MAPI To recipient; the CC recipient below has class 2.
            Assert.Equal(1, l_first.RecipientClass);
            Assert.Equal("Support", l_second.Name);
            Assert.Equal("SMTP:support@example.com", l_second.Address);
            Assert.Equal(2, l_second.RecipientClass);

            l_block.Dispose();
            // Disposing frees the block and zeroes the handle, so a second free has nothing to
            // release.
            Assert.Equal(IntPtr.Zero, l_block.Handle);
        }
    }
}
