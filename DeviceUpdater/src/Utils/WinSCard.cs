/*
 * Wraps the PC/SC calls of winscard.dll that are needed to send escape commands to a reader. The
 * expected order is EstablishContext, then ListReaders to find a name, Connect with that name,
 * Control any number of times, and finally Disconnect. Each call is passed through Check, so every
 * nonzero PC/SC result becomes an exception instead of a return code. The context and card handles
 * go back to the caller, who must hand them to the later calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceUpdater.Utils
{
    /// <summary>
    /// PC/SC access (winscard.dll) to a smart-card reader: escape commands go through SCardControl.
    /// </summary>
    public static class WinSCard
    {
        private const uint SCARD_SCOPE_USER = 0;
        /// <summary>
        /// With direct sharing, the connection is made to the reader itself and no card needs to be
        /// present. That is why Connect can ask for protocol 0 (undefined).
        /// </summary>
        private const uint SCARD_SHARE_DIRECT = 3;
        private const uint SCARD_PROTOCOL_UNDEFINED = 0;
        private const uint SCARD_LEAVE_CARD = 0;
        /// <summary>
        /// Built like the Windows SCARD_CTL_CODE macro: the smart-card device type 0x31 goes in the
        /// high word, and function 3500 is shifted left past the two method bits, giving
        /// 0x00313520.
        /// </summary>
        private const uint IOCTL_CCID_ESCAPE = (0x31 << 16) | (3500 << 2);

        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport("winscard.dll", EntryPoint = "SCardListReadersA", CharSet = CharSet.Ansi)]
        private static extern int SCardListReaders(IntPtr hContext, string mszGroups, byte[] mszReaders, ref uint pcchReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardConnectA", CharSet = CharSet.Ansi)]
        private static extern int SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);

        [DllImport("winscard.dll")]
        private static extern int SCardControl(IntPtr hCard, uint dwControlCode, byte[] lpInBuffer, uint cbInBufferSize, byte[] lpOutBuffer, uint cbOutBufferSize, out uint lpBytesReturned);

        private static void Check(int result, string function)
        {
            // The code is shown as eight hex digits of its unsigned bit pattern; for example, -1
            // prints as 0xFFFFFFFF.
            if (result != 0)
                throw new Exception(function + " failed: 0x" + result.ToString("X8"));
        }

        public static IntPtr EstablishContext()
        {
            IntPtr context;
            Check(SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out context), "SCardEstablishContext");
            return context;
        }

        public static string[] ListReaders(IntPtr context)
        {
            uint length = 0;
            // Two-call pattern: with a null buffer, the first call only stores the needed length
            // in length. The second call fills a buffer of exactly that size.
            Check(SCardListReaders(context, null, null, ref length), "SCardListReaders");
            byte[] readers = new byte[length];
            Check(SCardListReaders(context, null, readers, ref length), "SCardListReaders");
            // The reply is a multi-string, with names separated by NUL and closed by an extra NUL.
            // "A\0B\0\0" splits into {"A", "B"}, because RemoveEmptyEntries drops the empty pieces
            // at the end.
            return Encoding.ASCII.GetString(readers, 0, (int)length).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static IntPtr Connect(IntPtr context, string readerName)
        {
            IntPtr card;
            uint protocol;
            // The negotiated protocol is read and discarded; only the card handle is kept for
            // Control and Disconnect.
            Check(SCardConnect(context, readerName, SCARD_SHARE_DIRECT, SCARD_PROTOCOL_UNDEFINED, out card, out protocol), "SCardConnect");
            return card;
        }

        public static void Disconnect(IntPtr card)
        {
            Check(SCardDisconnect(card, SCARD_LEAVE_CARD), "SCardDisconnect");
        }

        /// <summary>Sends an escape APDU; returns the reader's reply, which ends in the status word (the caller checks it).</summary>
        public static byte[] Control(IntPtr card, byte[] apdu)
        {
            // Replies are capped at 1024 bytes; a larger one makes SCardControl fail, and Check
            // then throws.
            byte[] reply = new byte[1024];
            uint length;
            Check(SCardControl(card, IOCTL_CCID_ESCAPE, apdu, (uint)apdu.Length, reply, (uint)reply.Length, out length), "SCardControl");
            // Trims the buffer to the bytes the reader actually returned; for example, a bare 90
            // 00 reply gives a two-byte array.
            Array.Resize(ref reply, (int)length);
            return reply;
        }
    }
}
