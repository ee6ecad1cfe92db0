namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the FileType Type for the card.
    /// </summary>
    public enum FileType
    {
        Unknown = 0, //<Unknown Type.</summary>

        SOD = 1, //<Document Security.</summary>

        COM = 2, //<Common Data.</summary>

        CVCA = 3, //<Card Verifiable Certificate Authority.</summary>

        CardSecurity = 4, //<Card Security.</summary>

        CardAccess = 5, //<Card Access.</summary>

        ChipSecurity = 6, //<Chip Security.</summary>

        ComIdl = 7, //<Common Data of the driving license.</summary>

        SodIdl = 8, //<Document Security of the driving license.</summary>
    }
}
