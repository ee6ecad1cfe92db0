using System;
using System.Collections.Generic;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    /// <summary>
    /// This object describes a certificate item in the native store API.
    /// It can be used to dive into the store tree and to view the actual data.
    /// These is no need to free or keep anything alive other than this 'reference'.
    /// Also note that this object is not a static piece of data, you will need to
    /// query GetChild again to get an update.
    /// </summary>
    public sealed class CertItem : CertObject
    {
        /// <summary>
        /// Creates an undefined item.
        /// </summary>
        public CertItem() : base() {}

        /// <summary>
        /// Creates a new immutable Certificate of the specified type.
        /// </summary>
        /// <param name="type">The type of the Certificate.</param>
        /// <param name="data">The raw data blob.</param>
        public CertItem(CertItemType type, byte[] data) : base(type, data) {}
        
        /// <summary>
        /// Gets a Certificate specified by type and index.
        /// </summary>
        /// <param name="type">The type of the Certificate.</param>
        /// <param name="index">The index of the Certificate.</param>
        public CertItem(CertItemType type, int index) : base(type, index) {}

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="type">The type of the item represented.</param>
        /// <param name="handle">The handle of the item.</param>
        internal CertItem(CertItemType type, IntPtr handle) : base(type, handle) {}

        /// <summary>
        /// The number of children of this item, if applicable.
        /// </summary>
        public Int32 ChildCount
        {
            get
            {
                int count = 0;
                CertItemType type = CertItemType.Any;
                ePassNative.AssertApi3(ePassNative.ePassCertStoreGetInfo(Handle, ref type, ref count));
                return count;
            }
        }

        /// <summary>
        /// Gets a child.
        /// </summary>
        /// <param name="index">The index of the child. If wrong, error will be generated. Also, if the item is backed by file, no items can be accessed.</param>
        /// <returns></returns>
        public CertItem GetChild(int index)
        {
            IntPtr handle = IntPtr.Zero;
            ePassNative.AssertApi3(ePassNative.ePassCertStoreGetChild(Handle, index, ref handle));
            return new CertItem(CertType, handle);
        }

        /// <summary>
        /// Returns all children of this item.
        /// </summary>
        public IEnumerable<CertItem> Childs
        {
            get
            {
                for (int i = 0; i < ChildCount; i++)
                    yield return GetChild(i);
                yield break;
            }
        }

    }
};
