/*
 * Reads and writes string values stored under ushort keys in the device EEPROM, using a native
 * handle supplied by DevDevice when it creates this object. Reads ask for the stored size, then
 * copy that many bytes into unmanaged memory; writes ASCII-encode the value and pass a pinned
 * array. Failures inside either path are rethrown as InvalidOperationException with the original
 * as its cause.
 */
namespace Calrefen.Scan
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;

    public class Eeprom
    {
        internal IntPtr handle;
        internal Eeprom(IntPtr handle)
        {
            this.handle = handle;
        }

        public string GetValue(ushort key)
        {
            IntPtr unmanagedData = IntPtr.Zero;
            string str = null;
            try
            {
                int length = CalrefenScanNative.Dev_EepromGetValueSize(handle, key);
                // A stored size of zero returns an empty string and skips the read.
                if (length == 0)
                {
                    str = "";
                }
                else
                {
                    unmanagedData = Marshal.AllocHGlobal(length);
                    Exception.AssertTrue(CalrefenScanNative.Dev_EepromGetValue(handle, key, unmanagedData, (uint)length));
                    // Reads exactly length characters, so any zero bytes inside the value stay in
                    // the string.
                    str = Marshal.PtrToStringAnsi(unmanagedData, length);
                }
            }
            catch (System.Exception cause)
            {
                throw new InvalidOperationException("Iterator access failed.", cause);
            }
            finally
            {
                if (unmanagedData != IntPtr.Zero) Marshal.FreeHGlobal(unmanagedData);
                unmanagedData = IntPtr.Zero;
            }
            return str;
        }

        public void SetValue(ushort key,string value )
        {
            // Runs outside the try block, so a null value throws ArgumentNullException unwrapped.
            byte[] ba = Encoding.ASCII.GetBytes(value);
            GCHandle pinnedarray = GCHandle.Alloc(ba, GCHandleType.Pinned);
            
            try
            {
                IntPtr pointer = pinnedarray.AddrOfPinnedObject();
                CalrefenScanNative.Dev_EepromSetValue(handle, key, pointer, (uint)ba.Length);
            }
            catch (System.Exception cause)
            {
                throw new InvalidOperationException("Iterator access failed.", cause);
            }
            finally
            {
                // Unpins the array whether the native write succeeds or throws.
                pinnedarray.Free();
            }
        }

        public string this[ushort key]
        {
            get { return GetValue(key); }
            set { SetValue(key, value); }
        }
    }
}
