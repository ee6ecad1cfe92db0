namespace Calrefen.ePass
{
    /// <summary>
    /// Represents the state of a passport
    /// </summary>
    public enum PassportState
    {
        Unknown = -1,
        Ready = 1,
        Unready = 0
    }
}
