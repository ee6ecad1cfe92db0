using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Describes the type of a certificate item.
    /// </summary>
    public enum CertItemType : Int64
    {
        /// <summary>
        /// Any certificate type
        /// </summary>
        // ReSharper disable once InconsistentNaming
        Any = 0x0001_FFFF,

        /// <summary>
        /// No certificate type
        /// </summary>
        None = 0,

        /// <summary>
        /// x509 certificate type
        /// </summary>
        X509 = 0x0001_0001,
        // CAdES signature also uses this type!

        /// <summary>
        /// CV certificate type
        /// </summary>
        // ReSharper disable once InconsistentNaming
        CV = 0x0001_0002,

        /// <summary>
        /// x509 masterlist certificate type
        /// </summary>
        Masterlist = 0x0001_0100,
        // also x509 masterlist signature certificate store type

        /// <summary>
        /// x509 revocation list certificate type
        /// </summary>
        Revocationlist = 0x0001_0200
    }
}
