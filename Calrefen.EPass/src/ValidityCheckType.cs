namespace Calrefen.ePass
{
    /// <summary>
    /// Specifies the type of validity for signatures and certificates.
    /// </summary>
    public enum ValidityCheckType
    {
        Invalid = 0,
        Valid = 1,
        NotYetValid = 2,
        NotChecked = 3,
        Unknown = 4
    }
}
