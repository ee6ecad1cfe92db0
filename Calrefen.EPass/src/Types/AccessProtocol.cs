namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the application AccessProtocol for the card.
    /// </summary>
    public enum AccessProtocol
    {
        Plain = 0, //<NoBAC / NoPACE / NoBAPLITE.</summary>

        BAC = 1, //<Use Basic Access Control.</summary>

        PACE = 2, //<Use Password Authenticated Connection Establishment.</summary>

        BAP = 3, //<Use Basic Access Protocol.</summary>
    }
}
