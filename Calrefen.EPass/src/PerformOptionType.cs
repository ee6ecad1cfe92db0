using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Options to use extended performance modes
    /// </summary>
    [Flags]
    public enum PerformOptionType : UInt64
    {
        None = 0,
        NoDisconnect = 0x1000,
        ImgConversion = 0x10000
    }
}
