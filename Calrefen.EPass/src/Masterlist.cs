/*
 * Masterlist item of the native certificate store, registered from raw bytes or fetched by index.
 */
using System;

namespace Calrefen.ePass
{
    public sealed class Masterlist : CertObject
    {
        public Masterlist(Byte[] data) : base(CertItemType.Masterlist, data) { }

        public Masterlist(Int32 index) : base(CertItemType.Masterlist, index) { }
    }
}
