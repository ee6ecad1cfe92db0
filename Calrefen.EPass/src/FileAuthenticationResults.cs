/*
 * Holds the outcome of checking one file's signature: four AuthenticationResult values for trust,
 * certificate signature, file signature and message digest, and two CertificateValidity values for
 * the document signer and country signer certificates. Only library code can create an instance,
 * through the internal constructor. After that the values cannot change, because only getters are
 * exposed. Passport.CheckFileSignature keeps one instance per file type and hands the same object
 * to every later caller. AllValid reduces the six values to a single pass or fail answer.
 */
using Calrefen.EPass.Types;

namespace Calrefen.EPass
{
    /// <summary>
    /// Dieser Datentyp enthält alle Informationen einer EFScoSigDetails-Prüfung für eine Datei
    /// </summary>
    public class FileAuthenticationResults
    {
        /// <summary>
        /// The six arguments are stored one to one in the fields of the same meaning. Four of them
        /// share the type AuthenticationResult, so swapping two of them still compiles but labels
        /// the results wrongly.
        /// </summary>
        internal FileAuthenticationResults(AuthenticationResult documentSignerTrustStatus,
            AuthenticationResult documenttSignerCertificateSignatureCheck,
            AuthenticationResult fileSignatureCheck,
            AuthenticationResult fileMessageDigestCheck,
            CertificateValidity documentSignerCertificateValidity,
            CertificateValidity countrySignerCertificateValidity)
        {
            this.documentSignerTrustStatus = documentSignerTrustStatus;
            this.documenttSignerCertificateSignatureCheck = documenttSignerCertificateSignatureCheck;
            this.fileSignatureCheck = fileSignatureCheck;
            this.fileMessageDigestCheck = fileMessageDigestCheck;
            this.documentSignerCertificateValidity = documentSignerCertificateValidity;
            this.countrySignerCertificateValidity = countrySignerCertificateValidity;
        }

        /// <summary>
        /// Prüfung, ob alle Einzelprüfungsergebnisse korrekt sind.
        /// </summary>
        /// <returns>true, wenn alle Überprüfungen korrekt sind, anderenfalls false</returns>
        public bool AllValid()
        {
            // Each test returns false at the first value that differs from its success value, so
            // any other enum value counts as failure. For example, if all four
            // AuthenticationResult checks are Valid but the country signer certificate is not
            // Valid, the method only returns false at the last test.
            if (documentSignerTrustStatus != AuthenticationResult.Valid) return false;
            if (documenttSignerCertificateSignatureCheck != AuthenticationResult.Valid) return false;
            if (fileSignatureCheck != AuthenticationResult.Valid) return false;
            if (fileMessageDigestCheck != AuthenticationResult.Valid) return false;
            if (documentSignerCertificateValidity != CertificateValidity.Valid) return false;
            if (countrySignerCertificateValidity != CertificateValidity.Valid) return false;
            // This line is reached only when all four checks equal Valid and both certificates
            // equal Valid.
            return true;
        }


        /// <summary>
        /// Prüfungsergebnis: Das DocumentSigner Zertifikat ist beglaubigt
        /// </summary>
        public AuthenticationResult DocumentSignerTrustStatus
        {
            get
            {
                return documentSignerTrustStatus;
            }
        }
        /// <summary>
        /// Prüfungsergebnis: Die Signatur des DocumentSigner Zertifikates ist korrekt
        /// </summary>
        public AuthenticationResult DocumenttSignerCertificateSignatureCheck
        {
            get
            {
                return documenttSignerCertificateSignatureCheck;
            }
        }
        /// <summary>
        /// Prüfungsergebnis: Die Signatur der Datei ist korrekt
        /// </summary>
        public AuthenticationResult FileSignatureCheck
        {
            get
            {
                return fileSignatureCheck;
            }
        }
        /// <summary>
        /// Prüfungsergebnis: Der Hash für die Datei ist korrekt
        /// </summary>
        public AuthenticationResult FileMessageDigestCheck
        {
            get
            {
                return fileMessageDigestCheck;
            }
        }
        /// <summary>
        /// Prüfungsergebnis: Das DocumentSigner Zertifikat ist gültig
        /// </summary>
        public CertificateValidity DocumentSignerCertificateValidity
        {
            get
            {
                return documentSignerCertificateValidity;
            }
        }
        /// <summary>
        /// Prüfungsergebnis: Das CountrySigner Zertifikat ist gültig
        /// </summary>
        public CertificateValidity CountrySignerCertificateValidity
        {
            get
            {
                return countrySignerCertificateValidity;
            }
        }

        /// <summary>
        /// These fields are set once in the constructor and never reassigned. Passport returns the
        /// same cached instance from repeated CheckFileSignature calls, so every caller sees the
        /// same values.
        /// </summary>
        private AuthenticationResult documentSignerTrustStatus;
        private AuthenticationResult documenttSignerCertificateSignatureCheck;
        private AuthenticationResult fileSignatureCheck;
        private AuthenticationResult fileMessageDigestCheck;
        private CertificateValidity documentSignerCertificateValidity;
        private CertificateValidity countrySignerCertificateValidity;
    }
}
