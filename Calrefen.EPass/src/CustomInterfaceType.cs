using System;

namespace Calrefen.ePass
{
    public delegate void CustomLogging(String message);

    public delegate Result CustomFunction(CustomInterfaceType type, MapObject obj);

    public delegate Result CustomLoggingFunction(LoggingInfo infoobj);
    /// <summary>
    /// Definition of the provided callback types.
    /// </summary>
    public enum CustomInterfaceType : UInt64
    {
        /// <summary>
        /// will call callback function during internal logging with the internal
        /// log message
        /// </summary>
        Logging = 0x1,

        /// <summary>
        /// called before a pace authentication is performed to determine the correct information for the pace authentication
        /// </summary>
        PACE_Select = 0x10,

        /// <summary>
        /// called before the ca authentication is performed to select the keyslot
        /// </summary>
        CA_Select = 0x100,

        /// <summary>
        /// method to get the terminal authentication certificate chain
        /// </summary>
        TA_GetCertChain = 0x1000,

        /// <summary>
        /// method to get the terminal authentication signature
        /// </summary>
        TA_SignChallenge = 0x2000,
    }
}
