namespace Calrefen.EPass.Types
{
    internal enum ReaderState
    {
        Unknown = -1, //<status unknown</summary>

        Error = -2, //<error looking up status</summary>

        Absent = 0, //<card is absent</summary>

        Present = 1, //<card is present</summary>

        Unpowered = 2, //<card is present but unpowered</summary>

        InUse = 3, //<card is allocated but not used</summary>

        Exclusive = 4, //<card is in use</summary>

        Mute = 5, //<card is mute</summary>
    }
}
