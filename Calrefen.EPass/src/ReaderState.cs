namespace Calrefen.ePass
{
    /// <summary>
    /// State of a card reader.
    /// </summary>
    public enum ReaderState
    {
        /// <summary>
        /// Unknown state (error).
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Status error.
        /// </summary>
        Error = -2,

        /// <summary>
        /// Card absent.
        /// </summary>
        Absent = 0,

        /// <summary>
        /// Card present.
        /// </summary>
        Present = 1,

        /// <summary>
        /// Card present but unpowered.
        /// </summary>
        Unpowered = 2,

        /// <summary>
        /// Card in use.
        /// </summary>
        InUse = 3,

        /// <summary>
        /// Card used exclusive.
        /// </summary>
        Exclusive = 4,

        /// <summary>
        /// Card mute.
        /// </summary>
        Mute = 5,
    }
}
