namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// <c>CertificateInfo</c> is used to specify information contained in an AT terminal certificate.
    /// </para>
    /// <para>
    /// A certificate is issued by a countries IS. During a CVCA certificate enrollment buildup
    /// depending certificates are issued by subordinated instances and other countries.
    /// The certificates are working together like a chain of trust.
    /// </para>
    /// </summary>
    public class CertificateInfo : MapObject
    {
        internal CertificateInfo(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the reference to the terminal certificates issuer.
        /// </para>
        /// <para>
        /// The issuer of the terminal certificate is generally the time controlling instance.
        /// </para>
        /// </summary>
        public string Issuer
        {
            get
            {
                return GetString("Issuer");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data describing the terminal certificates issuer.
        /// </para>
        /// </summary>
        public byte[] IssuerRaw
        {
            get
            {
                return GetBlob("IssuerRaw");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the ISO 3166-1 three letter country identifier.
        /// </para>
        /// </summary>
        public string CountryCode
        {
            get
            {
                return GetString("CountryCode");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the unique house number of the terminal.
        /// </para>
        /// <para>
        /// The serial number is an integer differently coded with each generation of terminal certificates.
        /// </para>
        /// </summary>
        public byte[] SerialNumber
        {
            get
            {
                return GetBlob("SerialNumber");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the terminals name.
        /// </para>
        /// <para>
        /// The subject is an arbitrary name that the issuer gives the terminal.
        /// Together with the serial number this makes up the terminal reference which is used in SetATConfiguration.
        /// </para>
        /// </summary>
        public string Subject
        {
            get
            {
                return GetString("Subject");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the signature algorithm as used during signing the certificate.
        /// </para>
        /// </summary>
        public string SignatureAlgorithm
        {
            get
            {
                return GetString("SignatureAlgorithm");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the certificates validity.
        /// </para>
        /// </summary>
        public string ValidFrom
        {
            get
            {
                return GetString("ValidFrom");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the certificates expiration date.
        /// </para>
        /// </summary>
        public string ValidUntil
        {
            get
            {
                return GetString("ValidUntil");
            }
        }

        /// <summary>
        /// <para>
        /// Gets an encoded reference to the issuers public key, used to sign the terminal certificate.
        /// </para>
        /// </summary>
        public byte[] AuthorityKeyIdentifier
        {
            get
            {
                return GetBlob("AuthorityKeyIdentifier");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the complete binary data read from the document.
        /// </para>
        /// </summary>
        public byte[] Data
        {
            get
            {
                return GetBlob("Data");
            }
        }
    }
}
