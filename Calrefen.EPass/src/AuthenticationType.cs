using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// A set of authentication options that can be used in a bitvector to perform a on-chip-check.
    /// </summary>
    [Flags]
    public enum AuthenticationType : UInt64
    {
        /// <summary>
        /// No authentication is chosen / performed.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Basic Access Control
        /// </summary>
        BAC = 0x01,
        /// <summary>
        /// Basic Authentication Protocol
        /// </summary>
        BAP = 0x02,
        /// <summary>
        /// PACE Access Control
        /// </summary>
        PACE = 0x04,
        /// <summary>
        /// PACE-CAM Access Control
        /// </summary>
        PACECAM = 0x08,
        /// <summary>
        /// PACE Access Control (any)
        /// </summary>
        PACEFULL = PACE | PACECAM,
        /// <summary>
        /// Any basic access control: BAC, PACE or BAP (Access control)
        /// </summary>
        BASICACCESS = BAC | PACEFULL | BAP,
        /// <summary>
        /// Check active authentication
        /// </summary>
        AA = 0x10,
        /// <summary>
        /// Check passive authentication
        /// </summary>
        PA = 0x20,
        /// <summary>
        /// Check chip authentication
        /// </summary>
        CA = 0x100,
        /// <summary>
        /// Check EAC terminal authentication
        /// </summary>
        TA = 0x200,
        /// <summary>
        /// Check the cards EAC
        /// </summary>
        EAC = CA | TA,
        /// <summary>
        /// Check all possible authentications available
        /// </summary>
        FULL = 0xffff,
        /// <summary>
        /// Auto mode, IDL -> PACE -> BAP -> BAC
        /// </summary>
        AutoAppSelection = 0x1000
    }
}
