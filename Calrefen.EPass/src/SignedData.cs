using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// An object representing a signed data object. Gives access to the certificates,
    /// the content and the validity of the object.
    /// </summary>
    public class SignedData : MapObject
    {
        internal SignedData(PropertyInfo info) : base(info) {}

        /// <summary>
        /// The DS certificate inside this document.
        /// </summary>
        public CertificateInfo DSCertificate
        {
            get
            {
                PropertyInfo info = GetPropertyInfo("DSCertificate");
                return info == null ? null : new CertificateInfo(info);
            }
        }

        /**
         * The CS certificate of the object, or null if there is no such object.
         */
        public CertificateInfo CSCertificate
        {
            get
            {
                PropertyInfo info = GetPropertyInfo("CSCertificate");
                return info == null ? null : new CertificateInfo(info);
            }
        }

        /**
         * The raw content (payload) of the Signed Data object without the type information
         * as described in RFC3852
         */
        public Byte[] Content
        {
            get { return GetBlob("Content"); }
        }

        /**
         * The intepreted string of the content type.
         */
        public String ContentType
        {
            get { return GetString("ContentType"); }
        }

        /**
         * The intepreted raw blob of the content type (with whitespaces discarded).
         */
        public Byte[] ContentTypeRaw
        {
            get { return GetBlob("ContentTypeRaw"); }
        }

        /**
         * The signerInfo octets as described in RFC3852.
         */
        public Byte[] SignerInfo
        {
            get { return GetBlob("SignerInfo"); }
        }

        /**
         * Gets the Validity object, or null if there is no such object.
         */
        public ValidityInfo Validity
        {
            get
            {
                PropertyInfo info = GetPropertyInfo("Validity");
                return info == null ? null : new ValidityInfo(info);
            }
        }
    }
}
