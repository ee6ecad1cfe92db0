using System;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    /// <summary>
    /// An item of the native certificate store (certificate, masterlist or revocationlist),
    /// read as a property map. The store keeps the item; this object only references it.
    /// </summary>
    public class CertObject : MapObject
    {
        internal CertObject() : base(IntPtr.Zero, true)
        {
            CertType = CertItemType.None;
        }

        internal CertObject(CertItemType type, byte[] data) : base(AddItem(type, data), true)
        {
            CertType = type;
        }

        internal CertObject(CertItemType type, int index) : base(GetItem(type, index), true)
        {
            CertType = type;
        }

        internal CertObject(CertItemType type, IntPtr handle) : base(handle, true)
        {
            CertType = type;
        }

        private static IntPtr AddItem(CertItemType type, byte[] data)
        {
            IntPtr handle = IntPtr.Zero;
            ePassNative.AssertApi3(ePassNative.ePassGetCertHandle(type, data, data.Length, ref handle));
            return handle;
        }

        private static IntPtr GetItem(CertItemType type, int index)
        {
            IntPtr handle = IntPtr.Zero;
            ePassNative.AssertApi3(ePassNative.ePassCertStoreGetHandle(type, index, ref handle));
            return handle;
        }

        /// <summary>
        /// The type of the item.
        /// </summary>
        public CertItemType CertType { get; private set; }
    }
}
