namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the authentication type for the card.
    /// </summary>
    public enum AuthenticationType
    {
        Plain = 0, //<NoBAC / NoPACE / NoBAPLITE.</summary>

        BAC = 1, //<Use Basic Access Control.</summary>

        PACE = 2, //<Use Password Authenticated Connection Establishment.</summary>

        BAP = 3, //<Use Basic Access Protocol.</summary>

        EIDSAM = 4, // Authentication is performed via an EIDSAM token.

        PACEBAC = 5, //<Use Password Authenticated Connection Establishment with Basic Access Control.</summary>
    }
}
