using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.IO;

namespace Calrefen.FullPage
{
    public class PlugEventArgs : EventArgs
    {
        public PlugEventArgs(PlugState state)
        {
            State = state;
        }
        public PlugState State { get; private set; }
    }

    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(Pair<double> position)
        {
            Position = position;
        }
        public Pair<double> Position { get; private set; }
    }

    public class BarcodeEventArgs : EventArgs
    {
        public BarcodeEventArgs(byte[] data)
        {
            Data = data;
        }
        public byte[] Data { get; private set; }
    }

    public class MsrEventArgs : EventArgs
    {
        public MsrEventArgs(byte[] data)
        {
            Data = data;
        }
        public byte[] Data { get; private set; }
    }

    public class OcrEventArgs : EventArgs
    {
        public OcrEventArgs(string data)
        {
            Data = data;
        }
        public string Data { get; private set; }
    }

    public class PsaException : Exception
    {
        public PsaException()
            : base()
        {
            Result = Result.Fail;
        }

        public PsaException(string message)
            : base(message)
        {
            Result = Result.Fail;
        }

        public PsaException(Result result, string message = null)
            : base(message != null ? message : result.ToString())
        {
            Result = result;
        }

        public PsaException(string message, PsaException inner)
            : base(message, inner)
        {
            Result = Result.Fail;
        }

        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        protected PsaException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            Result = Result.Fail;
        }

        public static void Assert(int result, string message = null)
        {
            if (result != (int)Result.Success)
            {
                if (message == null)
                {
                    Result unused = Result.Fail;
                    message = Api.getLastPSAError(ref unused);
                }

                throw new PsaException((Result)result, message);
            }
        }
        public static void Assert(Result result, string message = null)
        {
            if (result != Result.Success)
            {
                if (message == null)
                {
                    Result unused = Result.Fail;
                    message = Api.getLastPSAError(ref unused);
                }

                throw new PsaException(result, message);
            }
        }

        public Result Result;
    }

    /// <summary>
    /// Struct encapsulating a generic pair.
    /// </summary>
    /// <typeparam name="T">Type of the values.</typeparam>
    public struct Pair<T>
    {
        public Pair(T x, T y)
        {
            X = x;
            Y = y;
        }

        public T X;
        public T Y;
    }

    public class Tools
    {
        /// <summary>
        /// Convert a null terminated byte sequence into a string
        /// Characters after the first null terminator will be 
        /// discarded.
        /// </summary>
        /// <param name="data">Null terminated byte sequence (e.g. C string).</param>
        /// <returns>NUll terminated sequence encoded as string or the entire sequence
        /// if the terminator is not found.</returns>
        public static string CstrToString(byte[] data)
        {
            Encoding encoding = Encoding.ASCII;

            int stop = Array.FindIndex(data, 0, x => x == 0);
            if (stop < 0)
                return encoding.GetString(data);
            return encoding.GetString(data, 0, stop);
        }

        /// <summary>
        /// Convert a GDI Bitmap to a raw pixel data array.
        /// </summary>
        /// <param name="bmp">bitmap to convert</param>
        /// <returns>raw packed R,G,B data</returns>
        public static unsafe byte[] BitmapToRaw(Bitmap bmp)
        {
            BitmapData bitmapData = bmp.LockBits(new Rectangle(new Point(), bmp.Size),
                                                 ImageLockMode.ReadOnly,
                                                 PixelFormat.Format24bppRgb);
            byte[] rawData = new byte[bmp.Width * bmp.Height * 3];
            fixed (byte* p = rawData)
            {
                for (int y = 0; y < bmp.Height; ++y)
                {
                    byte* src = (byte*)bitmapData.Scan0 + y * bitmapData.Stride;
                    byte* dst = p + y * bmp.Width * 3;
                    byte* dstEnd = dst + bmp.Width * 3;
                    while (dst < dstEnd)
                    {
                        dst[2] = src[0];
                        dst[1] = src[1];
                        dst[0] = src[2];
                        dst += 3;
                        src += 3;
                    }
                }
            }

            bmp.UnlockBits(bitmapData);
            return rawData;
        }

        /// <summary>
        /// Convert raw pixel data into a bitmap.
        /// </summary>
        /// <param name="rawData">a 24bpp unpadded raw data buffer (w * h * 3 bytes)</param>
        /// <param name="width">image width.</param>
        /// <param name="height">image height.</param>
        /// <returns>Bitmap containing an image copy.</returns>
        public static unsafe Bitmap RawToBitmap(byte[] rawData, int width, int height)
        {
            Bitmap image = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = image.LockBits(new Rectangle(0, 0, width, height),
                                             ImageLockMode.WriteOnly,
                                             PixelFormat.Format24bppRgb);

            byte* p = (byte*)data.Scan0;
            for (int h = 0; h < height; h++)
            {
                p = (byte*)data.Scan0 + data.Stride * h;
                for (int w = 0; w < width; w++)
                {
                    p[w * 3 + 2] = rawData[(h * width + w) * 3 + 0];
                    p[w * 3 + 1] = rawData[(h * width + w) * 3 + 1];
                    p[w * 3 + 0] = rawData[(h * width + w) * 3 + 2];
                }
            }
            image.UnlockBits(data);

            return image;
        }

        public static unsafe Bitmap Raw8BitToBitmap(byte[] rawData, int width, int height)
        {
            Bitmap image = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = image.LockBits(new Rectangle(0, 0, width, height),
                                             ImageLockMode.WriteOnly,
                                             PixelFormat.Format24bppRgb);

            byte* p = (byte*)data.Scan0;
            for (int h = 0; h < height; h++)
            {
                p = (byte*)data.Scan0 + data.Stride * h;
                for (int w = 0; w < width; w++)
                {
                    byte value = rawData[(h * width + w)];
                    p[w * 3 + 2] = value;
                    p[w * 3 + 1] = value;
                    p[w * 3 + 0] = value;
                }
            }
            image.UnlockBits(data);

            return image;
        }

        /// <summary>
        /// Convert a GDI bitmap to PNG.
        /// </summary>
        /// <param name="bmp">Any GDI bitmap.</param>
        /// <returns>A byte array containing the PNG data or null is the input was not a valid bitmap.</returns>
        public static byte[] BitmapToPng(Bitmap bmp)
        {
            if (bmp == null)
                return null;

            try
            {
                using (MemoryStream pngData = new MemoryStream())
                {
                    bmp.Save(pngData, ImageFormat.Png);
                    return pngData.ToArray();
                }
            }
            catch (ExternalException e)
            {
                // Some EXTERNAL error occured, return null to indicate an error. For 
                // example: Parameter is not valid.
                e.GetBaseException();
            }
            return null;
        }
    }

    internal enum DebugLevel { None, Notice, System, Error }

    /// <summary>
    /// A delegate for a function that handles the logging output of the API.
    /// <see cref="Calrefen.FullPage.Api.LogHandler"/>
    /// </summary>
    /// <param name="message">A log message</param>
    public delegate void LogHandler(string message);

    /// <summary>
    /// Log level.
    /// 
    /// The chosen log level define the upper log level that will be processed/shown.
    /// E.g. the log level Error will start logging all messages including 
    /// the levels Error and Fatal but no less important messages like Warn.
    /// 
    /// The level "Full" will show all messages.
    /// </summary>
    public enum LogLevel
    {
        Off = 0x10,   ///< Do not log any messages (default)
        Fatal = 0x11,   ///< Only fatal errors (API corrupted)
        Error = 0x12,   ///< Some kind of error (device not found, etc.)
        Warn = 0x13,   ///< Something the user should maybe know
        Info = 0x14,   ///< Additional information
        Debug = 0x15,   ///< Additional debug information
        Trace = 0x16    ///< Enable full logging (do not use this level if you do not need it)
    };

    public enum Result
    {
        Success = 0,
        Fail = 1,

        // Device errors
        Device_NotFound = 0x33,
        Device_NotConnected = 0x34,
        Device_AlreadyConnected = 0x35,
        Device_UnexpectedAnswer = 0x36,

        // Un-categorized device errors
        UnkownError = 0x63,

        // Interface errors
        Intf_InvalidBufferSize = 0x47,
        Intf_NotCalibrated = 0x48,
        Intf_InvalidArgument = 0x49,

        UnsupportedFunction = 0x62
    }

    public enum LightSource
    {
        Infrared = 0,
        Visible = 1,
        Ultraviolet = 2,
        UltravioletVisible = 3
    }

    public enum DocumentShape
    {
        NoClippingFound = 0,
        Id1 = 1,
        Id2 = 2,
        Id3 = 3,
        Unknown = 9999
    }

    public enum ImageClipping
    {
        None = 0,
        Document,
        Face,
        Mrz,
    }

    public enum ImageFileType
    {
        Raw = 0,
        Bmp,
        Png,
        Jpeg,
        Ppm,
    }

    public enum ImageOptimize
    {
        None = 0,
        Best,
    }

    public enum UvDullTestType
    {
        Document = 0,
        Mrz,
        Face
    }

    public enum UvDullTestResult
    {
        Fail = 0,
        Success,
        NotAvailable
    }

    public enum LedUsage : byte
    {
        Permanent = 2,
        Flashing = 3
    }

    public enum LedColor : byte
    {
        Black = 0,
        Red,
        Green,
        Yellow,
        Blue,
        Purple,
        Turquoise,
        White
    }

    public enum DeviceType
    {
        Unknown = 0,
        Gen3 = 1,
        Gen4 = 2
    };

    public enum DeviceUpdateType : uint
    {
        Firmware = 0U,   ///< Updates the Firmware (forced reconfiguration/reinitialization)
        Configuration = 1U,   ///< Updates the FPGA configuration
        Bootloader = 0xF0000000U   ///< Updates the Bootloader (- EXTREMELY DANGEROUS -)
    };

    public enum PropertyKey : uint
    {
        None = 0,

        DllCompileDate = 1,    ///< The API DLL build date (YYYY-MM-DD)
        DllCompileTime = 2,    ///< The API DLL build time (HH:MM:SS)
        DllVersionString = 3,    ///< The API DLL version ("%d.%d.$d.%d", Major.Minor.Build.Revision)
        ApiVersionString = 4,    ///< The API version ("%d.%d", Version.Number)

        DeviceVid = 20,   ///< Vendor Id of the currently attached device
        DevicePid = 21,   ///< Product Id of the currently attached device
        DeviceFirmwareDate = 22,   ///< Device firmware build time
        DeviceFirmwareTime = 23,   ///< Device firmware build date
        DeviceFirmwareVersionString = 24,   ///< Device firmware version ("%d.%d.$d.%d", Major.Minor.Build.Revision)
        DeviceFirmwareVersionMajor = 25,   ///< The device firmware major version
        DeviceFirmwareVersionMinor = 26,   ///< The device firmware minor version

        DeviceBarcodeFirmwareRevisionInfo = 30,   ///< The version and revision information of the barcode sendor (LITEON Firmware Revision Number)

        DeviceProductionId = 51,   ///< Retrieves the production ID of the currently attached device (available since 2.11)
        DeviceSerialNumber = 52,   ///< Serial number of the device (returns empty strings for CALREFEN self assembled modules)
        DevicePcbRevision = 53,   ///< PCB revision of the Embedded Board of HSPB modules (returns empty strings for FPA modules)
        DeviceIlluminationRevision = 54,   ///< Illumination type revision (e.g. T-210)
        DeviceIlluminationRevisionVerbose = 55,   ///< Illumination type revision (verbose, e.g. Rev. 3)
        DeviceIlluminationGeneration = 56,   ///< Illumination generation (e.g. 5)
        DeviceIlluminationGenerationVerbose = 57,   ///< Illumination generation (verbose, e.g. 2nd generation of T-2xx and B-10x)
        DeviceIlluminationVariant = 58,   ///< Illumination variant (e.g. B)
        DeviceIlluminationVariantVerbose = 59,   ///< Illumination variant (verbose, e.g. 1. UV and 1. W-LED)

        DeviceSupportUvLight = 100,  ///< 1 if the device supports UV dull detection, otherwise 0
        DeviceSupportColor = 101,  ///< 1 if the device supports color sensing, otherwise 0
        DeviceSupportBarcode = 102,  ///< 1 if the device supports barcode scanning, otherwise 0
        DeviceSupportMsr = 103,  ///< 1 if the device supports magnetic stripe readers, otherwise 0
        DeviceSupportTextDisplay = 104,  ///< 1 if the device supports text displays, otherwise 0
        DeviceSupportExternalStatusLed = 105,  ///< 1 if the device supports external status leds, otherwise 0
        DeviceSupportExternalBuzzer = 106,  ///< 1 if the device supports an external buzzer, otherwise 0
        DeviceSupportGraphicalDisplay = 107,  ///< 1 if the device supports a graphical display TFT, otherwise 0
        DeviceSupportGlareReduction = 108,  ///< 1 if the device comes with glare reduction, otherwise 0
        DeviceSupportBatteryChargeLevel = 109,  ///< 1 if the device is able to measure its battery charge level, otherwise 0
        DeviceSupportRealTimeClock = 110,  ///< 1 if the device is equipped with a real time clock, otherwise 0

        DeviceSupportDocFlipHandling = 120,  ///< 1 if the device supports 4th image acquisition after document flip handling, otherwise 0
        DeviceSupportBarcodeOnPc = 121,  ///< 1 if the device supports on PC barcode scanning, otherwise 0
    };

    public enum ScanResolution : uint
    {
        Undefined = 0,
        Low = 1,    ///< Slowest, but most sensitive and compatible resolution setting (972x550 px)
        Default = 2,    ///< Default resolution setting (1944x1100)
        Med3 = 3,    ///< Medium default resolution for scanners without motion detection (972x550)
        Med4 = 4,    ///< Medium default resolution for scanners with motion detection (972x550)
        High = 5     ///< Currently without function. Do not use.
    }

    [Flags]
    public enum ScanLightFlags
    {
        None = 0,
        Use = 1,                       ///< Use the light source for illumination
        AmbientLightElimination = 2    ///< Apply the ambient light elimination algorithm for scans with this light source (recomputation if required)
    }

    [Flags]
    public enum ScanFlags : uint
    {
        None = 0,
        ForceRawColors = 1,     ///< Force the raw color output (supported from DIS v01.16 up)
        ForceCalrefenColors = 2,   ///< Force the CALREFEN color output (supported from DIS v01.16 up)

        /**
         * @brief If enabled the motion detection will activate a strict serialization,
         *        meaning that if a movement in the picture is detected the acquisition of
         *        the others lights will be stopped and a negative result will be
         *        delivered. This will not halt the remove right away, instead the scan
         *        will be delivered after all lights have been turned off. This flag is
         *        default off.
         */
        MotionDetectionNegativeOnFail = 0x100
    }

    [Flags]
    public enum DeviceInfoFlags : uint
    {
        None = 0,
        UvLight = 0x00000001,
        Color = 0x00000002,
        Barcode = 0x00000004,
        Msr = 0x00000008,
        TextDisplay = 0x00000010,
        ExternalStatusLed = 0x00000020,
        ExternalBuzzer = 0x00000040,
        GraphicalDisplay = 0x00000080,
        GlareReduction = 0x00000200,
        BatteryChargeLevel = 0x00000400,
        RealTimeClock = 0x00000800,
        DocFlipHandling = 0x00001000
    }

    public enum PlugState
    {
        Plugged = 0,
        Unplugged = 1
    }

    #region Native Interface API structures

    /// <summary>
    /// Byte alignment 1 byte, packed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TPSAAPIInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1, SizeConst = 12)]
        public byte[] CompileDate;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1, SizeConst = 9)]
        public byte[] CompileTime;
        public int Version;	///< The API version
        public int Number;	///< The API number
    };

    /// <summary>
    /// Byte alignment 1 byte, packed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TPSADeviceInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] CompileDate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public byte[] CompileTime;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool Support_UV;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool Support_Color;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool Support_Barcode;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool Support_MSR;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool Support_Display;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool Support_ExtStatusLed;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool Support_ExtBuzzer;

        public int Version;	///< The device version
        public int Number;	///< The device number
    };

    /// <summary>
    /// Byte alignment 1 byte, packed.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct TPSAScanSettings
    {
        [FieldOffset(0), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool ScanIRLight;
        [FieldOffset(1), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool ScanUvOnlyLight;
        [FieldOffset(2), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool ScanUV3Light;
        [FieldOffset(3), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool ScanVisibleLight;
        [FieldOffset(4)]
        public ScanResolution Resolution;
    }

    /// <summary>
    /// Byte alignment 1 byte, packed.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct TPSAScanSettingsEx
    {
        [FieldOffset(0)]
        public ScanLightFlags ScanIRLight;       ///< Enable IR light light and optionally activate ambient light elimination. See @ref ScanLightFlags.
        [FieldOffset(4)]
        public ScanLightFlags ScanUvOnlyLight;   ///< Enable UV light light and optionally activate ambient light elimination. See @ref ScanLightFlags.
        [FieldOffset(8)]
        public ScanLightFlags ScanUV3Light;      ///< Enable 3rd UV light for color tinting and optionally activate ambient light elimination. See @ref ScanLightFlags.
        [FieldOffset(12)]
        public ScanLightFlags ScanVisibleLight;  ///< Enable vis light light and optionally activate ambient light elimination. See @ref ScanLightFlags.

        [FieldOffset(16)]
        public ScanResolution Resolution;        ///< Scan resolution, see ScanResolution
        [FieldOffset(20)]
        public ScanFlags ScanFlags;				 ///< See ScanFlag
    }

    /// <summary>
    /// Byte alignment 1 byte, packed.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct TPSABuzzerSettings2
    {
        [FieldOffset(0)]
        public byte Volume;		///< Relative volume [0 - 100]
        [FieldOffset(1)]
        public int Duration;	///< Duration in milliseconds [x > 0]
        [FieldOffset(5)]
        public int HighTime;	///< Buzzer high time in micro seconds [(HighTime + LowTime) <= 1 000 000]
        [FieldOffset(9)]
        public int LowTime;		///< Buzzer low time in micro seconds  [(HighTime + LowTime) <= 1 000 000]
    }

    /// <summary>
    /// Byte alignment 1 byte, packed.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    internal struct TPSAStatusLEDSettings
    {
        [FieldOffset(0), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool Enabled;

        [FieldOffset(1)]
        public LedColor Color;
        [FieldOffset(2)]
        public LedUsage Usage;

        [FieldOffset(3)]
        public uint Duration;
        [FieldOffset(7)]
        public uint HighTime;
        [FieldOffset(11)]
        public uint LowTime;
    }
    #endregion

    #region Native Interface API delegates (Events)

    /// <summary>
    /// Additional configuration parameters for @sa PSA_OnDocumentInsert event handler (i.e. callback procedure)
    /// </summary>
    internal enum WaitForDocMode
    {
        Auto = 0,
        Manual
    };

    /// <summary>
    /// The named pipe is thread safe when working with on message mode pipe. No buffer reallocation has to be done in your thread methods.<br/>
    /// Callback to deliver the signal to the PC and let them read the barcode.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void TOnBarcodePresent();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void TOnDebug(int Timestamp, [MarshalAs(UnmanagedType.LPStr)] string Thread, [MarshalAs(UnmanagedType.LPStr)] string Domain, int Level, [MarshalAs(UnmanagedType.LPStr)] string Function, [MarshalAs(UnmanagedType.LPStr)] string Message);

    /// <summary>
    /// The named pipe is thread safe when working with on message mode pipe. No buffer reallocation has to be done in your thread methods.<br/>
    /// Callback to communicate the actual multi function module connection state changes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void TOnDevicePlug([MarshalAs(UnmanagedType.I1)] bool PluggedIn);

    /// <summary>
    /// The named pipe is thread safe when working with on message mode pipe. No buffer reallocation has to be done in your thread methods.<br/>
    /// Callback to make the PC read the document.
    /// 
    /// When a waiting for document mode is set to WFDM_MANUAL the application is halted until PSA_DocIsInserted(1) or PSA_DocIsInserted(0) has been called successfully, otherwise the document will conventionally be waited for.
    /// Please note that it is not possible to recall this function until PSA_DocIsRemoved() has been called.
    /// </summary>
    /// <param name="mode">Pointer to a waiting for document mode value. It can be changed inside of this function to influence the waiting for a document behavior, when this function is leaved. This parameter may be NULL if no further config is required in the callback.</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void TOnDocumentInsert(ref int mode);

    /// <summary>
    /// The named pipe is thread safe when working with on message mode pipe. No buffer reallocation has to be done in your thread methods.<br/>
    /// Callback to keep the PC waiting until it is placed in the multi function module.
    /// 
    /// When a waiting for document mode is set to WFDM_MANUAL the application is halted until PSA_DocIsRemoved() has been called successfully, otherwise the removal of the document will conventionally be waited for.
    /// Please note that it is not possible to recall a 'wait for insertion' function until the PSA_DocIsRemoved() has been called or PSA_DocIsRemoved(0) has been called during a callback of this function.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void TOnDocumentRemove();

    /// <summary>
    /// The named pipe is thread safe when working with on message mode pipe. No buffer reallocation has to be done in your thread methods.<br/>
    /// Callback to deliver the signal to the PC and let them read a magnetic stripe channel.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void TOnMsrPresent();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void TOnOcrPresent();

    /// <summary>
    /// The named pipe is thread safe when working with on message mode pipe. No buffer reallocation has to be done in your thread methods.<br/>
    /// Callback to deliver the signal to the PC and let them read the touch information.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void TOnTouchDisplay(TouchType TouchDown, float RelativeX, float RelativeY);

    internal enum TouchType
    {
        Up = 0,
        Down = 1
    }
    #endregion
}

namespace Calrefen.PageScanNet.Corona
{
}
