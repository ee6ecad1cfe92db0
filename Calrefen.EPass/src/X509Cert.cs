/*
 * Wraps an X509 certificate, which is built from raw bytes, an index or a native handle. When the
 * handle refers to a certificate store, it also walks the child certificates. ChildCount asks the
 * native store for its size, GetChild wraps each child handle in a new X509Cert, and Childs
 * combines the two into a lazy sequence. The subject and issuer fields are read by name through
 * GetString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    public sealed class X509Cert : CertObject
    {
        public X509Cert(Byte[] data) : base(CertItemType.X509, data) { }

        public X509Cert(Int32 index) : base(CertItemType.X509, index) {}

        /// <summary>
        /// Used by GetChild to wrap handles returned from the native store.
        /// </summary>
        internal X509Cert(IntPtr handle) : base(CertItemType.X509, handle) { }

        /* Accessors for x509 certificate stores */
        public Int32 ChildCount
        {
            get
            {
                Int32 count = 0;
                CertItemType type = CertItemType.Any;
                // Each read of ChildCount makes a fresh native call. The type variable only
                // satisfies the by-ref parameter and is discarded.
                ePassNative.AssertApi3(ePassNative.ePassCertStoreGetInfo(Handle, ref type, ref count));
                return count;
            }
        }
        
        public X509Cert GetChild(Int32 index)
        {
            var _projectHandle = IntPtr.Zero;
            ePassNative.AssertApi3(ePassNative.ePassCertStoreGetChild(Handle, index, ref _projectHandle));
            return new X509Cert(_projectHandle);
        }

        public IEnumerable<X509Cert> Childs 
        {
            get
            {
                // ChildCount is re-evaluated on every loop check, so each step makes one native
                // query for the count and one for the child.
                for (int ind = 0; ind < ChildCount; ++ind)
                    yield return GetChild(ind);
            }
        }

        /* Accessors for x509 certificates */
        public String SubjectCountry { get { return GetString("SubjectCountry"); } }
        /// <summary>
        /// Each accessor passes its own property name as the key, so the C# name and the lookup
        /// string must stay identical.
        /// </summary>
        public String SubjectOrganization { get { return GetString("SubjectOrganization"); } }
        public String SubjectOrganizationUnit { get { return GetString("SubjectOrganizationUnit"); } }
        public String SubjectCommon { get { return GetString("SubjectCommon"); } }
        public String IssuerCountry { get { return GetString("IssuerCountry"); } }
        public String IssuerOrganization { get { return GetString("IssuerOrganization"); } }
        public String IssuerOrganizationUnit { get { return GetString("IssuerOrganizationUnit"); } }
        public String IssuerCommon { get { return GetString("IssuerCommon"); } }
    }
}
