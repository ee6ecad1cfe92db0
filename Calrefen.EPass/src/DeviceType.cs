using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Definition of device types
    /// </summary>
    public enum DeviceType : UInt64
    {
        /// <summary>
        /// PENTA II card reader
        /// </summary>
        PENTA = 0x1,
        ICON = 0x2,
        IDENTY = 0x3,
        PENTA4X = 0x10,
        ID1GO = 0x20,
        ID1GO_INTERNAL = 0x30,
        ID1GO_EXTERNAL = 0x40
    }
}
