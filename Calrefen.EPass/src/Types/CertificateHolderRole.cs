namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the RollesType for the card.
    /// </summary>
    public enum CertificateHolderRole
    {
        Terminal = 0, //<Card Reader (Terminal).</summary>

        ForeignDV = 1, //<Foreign Document Verifier.</summary>

        DomesticDV = 2, //<Domestic Document Verifier.</summary>

        CVCA = 3, //<Card Verifiable Certificate Authority.</summary>

        Unknown = 4,
    }
}
