using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// An enumeration of the access keys that can be used to access the MRZ File.
    /// </summary>
    [Flags]
    public enum KeyType : UInt64
    {
        /// <summary>
        /// Can be used for access data.<para/>
        /// Data elements from the MRZ.
        /// </summary>
        MRZ = 0x1,
        /// <summary>
        /// Can be used for access data.<para/>
        /// The chip or the terminal can use this CAN. <para/>
        /// It is needed to restore the chip after card suspension (entered three times wrong CAN)
        /// </summary>
        CAN = 0x2,

        /// <summary>
        /// The default key type.
        /// </summary>
        AUTO = 0xFF
    }
}
