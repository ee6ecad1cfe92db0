using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Specifies the type of application stored on the passport chip, or the application mentioned by the given AID.
    /// <para/>
    /// The value "ePassApiDotNet.Any" might help to select any supported application type for any action (File selection via foldername, 
    /// and folder open/validate action). 
    /// <para/>
    /// The value "ePassApiDotNet.ThisAppOnly" might help to select the corresponding specific application type for any action (
    /// 'File selection via foldername' or 'folder open/validate action').
    /// </summary>
    [Flags]
    public enum ApplicationType : UInt64
    {
        /// <summary>
        /// No application type.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Any application type
        /// </summary>
        Any = 0xFF_FFFF,

        /// <summary>
        /// MasterFile application
        /// </summary>
        MF = 0x1,

        /// <summary>
        /// Machine Readable Travel Document
        /// </summary>
        MRTD = 0x2,

        /// <summary>
        /// International Driving License
        /// </summary>
        IDL = 0x4,

        /// <summary>
        /// European Driving License
        /// </summary>
        EUDL = 0x8,

        /// <summary>
        /// Any Driving License Application Type - DL = IDL | EUDL
        /// </summary>
        DL = IDL | EUDL,

        /// <summary>
        /// Any Driving License or Machine Readable Travel Document  Application Type - DL = IDL | EUDL | MRTD
        /// </summary>
        MRTD_DL = MRTD | IDL | EUDL,

        /// <summary>
        /// Middleware for Belgian eID
        /// </summary>
        BEID = 0x20,

        /// <summary>
        /// Middleware for Belgian eID pictures
        /// </summary>
        BEIDPIC = 0x40,

        /// <summary>
        /// Middleware for Belgian eID pictures and files
        /// </summary>
        BELID = BEID | BEIDPIC,
    }
}
