namespace Calrefen.ePass
{
    /// <summary>
    /// Specifies the values available to describe the read result of the chip content.
    /// </summary>
    public enum PerformResult
    {
        // These values apply to biometric and datagroup results
        NotPerformed = 0,
        Succeeded = 1,
        Failed = 2,
        Unknown = 3
    }
}
