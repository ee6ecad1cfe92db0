using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Description of the datagroup to read - can be EF or DG.
    /// </summary>
    [Flags]
    public enum ReadType : UInt64
    {
        NONE = 0,
        DG01 = 0x01,
        DG02 = 0x02,
        DG03 = 0x04,
        DG04 = 0x08,
        DG05 = 0x10,
        DG06 = 0x20,
        DG07 = 0x40,
        DG08 = 0x80,
        DG09 = 0x100,
        DG10 = 0x200,
        DG11 = 0x400,
        DG12 = 0x800,
        DG13 = 0x1000,
        DG14 = 0x2000,
        DG15 = 0x4000,
        DG16 = 0x8000,
        /// <summary>
        /// This flag specifies the Additional Information file.
        /// <para/>
        /// Notice: should only be set if extended application mode is active.
        /// <para/>
        /// </summary>
        EFATRINFO = 0x1000_0000_00,

        /// <summary>
        /// Reads the EF.DIR on the chip.
        /// </summary>
        EFDIR = 0x2000_0000_00,

        /// <summary>
        /// Reads the public key material from the EF.CardAccess.
        /// </summary>
        EFCARDACCESS = 0x4000_0000_00,

        /// <summary>
        /// Reads the public key material from the EF.CardSecurity.
        /// </summary>
        EFCARDSECURITY = 0x8000_0000_00,

        /// <summary>
        /// Reads the public key material from the EF.SOD.
        /// </summary>
        EFSOD = 0x1000_0000_000,

        /// <summary>
        /// Reads the public key material from the EF.COM.
        /// </summary>
        EFCOM = 0x2000_0000_000,

        /// <summary>
        /// This enumeration value indicates that the Common Verifier Certificate Authority files shoulb be read.
        /// </summary>
        EFCVCA = 0x4000_0000_000,

        /// <summary>
        /// Indicate that all available datagroups/files should be read.
        /// </summary>
        ALL = 0xffff_ffff_ffff_ffff
    }
}
