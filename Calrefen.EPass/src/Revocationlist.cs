/*
 * Revocationlist item of the native certificate store, registered from raw bytes or fetched by its
 * store index.
 */
using System;

namespace Calrefen.ePass
{
    public sealed class Revocationlist : CertObject
    {
        public Revocationlist(Byte[] data) : base(CertItemType.Revocationlist, data) { }

        public Revocationlist(Int32 index) : base(CertItemType.Revocationlist, index) { }
    }
}
