namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the CertificateType for the card.
    /// </summary>
    public enum CertificateType
    {
        Unknown = 0, //<Unknown Type.</summary>

        X509 = 1, //<X509 Certificate</summary>

        CV = 2, //<CardVerifiable Certificate</summary>
    }
}
