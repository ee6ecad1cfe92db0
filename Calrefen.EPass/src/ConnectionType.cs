using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Description of the connection types
    /// </summary>
    public enum ConnectionType : UInt64
    {
        // Share modes
        ConnectExclusiv = 0x10_0001,
        // This application will gain exclusive access to the smart card.
        ConnectShared = 0x10_0002,
        // Other applications can access the smart card too
        ConnectDirect = 0x10_0003,
        // Direct access to card reader


        // Actions performed at termination
        DisconnectLeave = 0x20_0000,
        // Don't do anything with the card
        DisconnectReset = 0x20_0010,
        // Reset the card, so it can be used by others
        DisconnectUnpower = 0x20_0020,
        // Power down the card and leave it inserted
        DisconnectEject = 0x20_0030,
        // Eject the card

        // Reconnect mode
        ReconnectSharedReset = 0x40_1200 // Reconnect after reset.
    }
}
