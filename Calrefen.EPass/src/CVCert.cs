/*
 * Certificate store item of CV type, registered from raw bytes or fetched by store index.
 */
using System;

namespace Calrefen.ePass
{
    public sealed class CVCert : CertObject
    {
        public CVCert(Byte[] data) : base(CertItemType.CV, data) { }

        public CVCert(Int32 index) : base(CertItemType.CV, index) { }
    }
}
