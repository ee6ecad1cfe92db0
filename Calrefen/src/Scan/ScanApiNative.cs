/*
 * Declares the scanner's native API as P/Invoke imports and constants, and makes sure the native
 * libraries are loaded before any import is called. The static constructor runs loadDll, which
 * picks the 64-bit or 32-bit resource set from the pointer size and uses ResourceExtractor to copy
 * each embedded library into a temp folder named by architecture and assembly version, then loads
 * it with LoadLibrary by full path. Dependencies are loaded first and the entry library last,
 * written under ENTRY_DLL_NAME, so the DllImport declarations, which give only that file name, can
 * bind to the module already in the process. License passes its device's handle, strings and
 * caller-sized buffers to these imports and checks their results.
 */
using Calrefen.Scan;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Calrefen.Scan
{
    /// <summary>
    /// All members are static, and the explicit static constructor runs before the first call into
    /// the class, so extraction and loading happen once per process before any native call goes
    /// through here.
    /// </summary>
    class ScanApiNative
    {
        /// <summary>
        /// Every import below names this file, and loadDll writes the entry library to disk under
        /// exactly this name, so the two must stay identical.
        /// </summary>
        private const string ENTRY_DLL_NAME = "deskoscan.native.dll";

        #region LoadLibrary
        /// <summary>
        /// The Unicode variant is called with a full path, so the library comes from the extraction
        /// folder rather than the normal search path; a failed load is reported as IntPtr.Zero.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(string lpLibFileName);

        [DllImport("kernel32", SetLastError = true)]
        static extern bool FreeLibrary(IntPtr hModule);
        #endregion
        #region Definions from Header
        /// <summary>
        /// Result codes are returned as UInt32 by many imports: 0 is success and each other value
        /// is a distinct failure or state. BoolFalse and BoolTrue are the 32-bit yes/no values used
        /// by imports typed UInt32 rather than bool.
        /// </summary>
        public const UInt32
            ResultSuccess = 0,                              // operation completed successfully
            ResultFail = 1,                                 // operation failed
            ResultNotImplemented = 2,                       // operation is not implemented
            ResultDeviceNotGood = 3,                        // device is not plugged or closed
            ResultTimeout = 4,                              // timeout elapsed in synchronous operation
            ResultIdle = 5,                                 // device is idle (required for some operations)
            ResultPending = 6,                              // operation is still pending
            ResultInvalidArgument = 7,                      // function called with invalid argument
            BoolFalse = 0,
            BoolTrue = 1;

        public const int
            MaxStringSize = 512;

        /// <summary>
        /// Log levels run from LogLevelOff = 0 up to LogLevelTrace = 6, the scale used by
        /// SetLogMaxLevel and by LogHandler's logLevel. The light, image format and resolution
        /// values are plain indices; each resolution step halves the pixel density, 275 to 137.5 to
        /// 68.75 px/mm. The Event values are single bits, so a filter is built with OR:
        /// EventDocument | EventMrz = 2 | 4 = 6.
        /// </summary>
        public const UInt32
            LogLevelOff = 0,                                // logging switched off
            LogLevelFatal = 1,                              // log fatal messages
            LogLevelError = 2,                              // log error messages
            LogLevelWarn = 3,                               // log warning messages
            LogLevelInfo = 4,                               // log informational messages
            LogLevelDebug = 5,                              // log debug messages
	        LogLevelTrace = 6,                              // log trace messages

            LightInfrared = 0,
            LightVisible = 1,
            LightUltraviolet = 2,

            ImageFormatRaw = 0,                             // native Calrefen image
            ImageFormatBmp = 1,                             // BMP image
            ImageFormatJpeg = 2,                            // JPEG image
            ImageFormatPpm = 3,                             // PPM image
            ImageFormatPng = 4,                             // PNG image

            ResolutionFull = 0,                             // Full resolution: 275 px/mm
            ResolutionHalf = 1,                             // Half resolution: 137.5 px/mm
            ResolutionQuarter = 2,                          // Quarter resolution 68.75 px/mm

            ScanFlagsAmbientFilter = (1 << 0),              // Thumbnail was captured with ambient light suppression
            ScanFlagsOcrOnMrz = (1 << 1),                   // OCR on MRZ was performed (available on CX-3 only)
            ScanFlagsDocumentClipping = 3,                  // Document clipping was performed

            CommStateGood = 0,                              // Communication is established and works properly
            CommStatePending = 1,                           // Scanner sent intermediate event
            CommStateUnplugged = 2,                         // Scanner is not connected
            CommStateClosed = 3,                            // Communication channel has been closed by local machine

            EventNone = 0,                                  // no event
	        EventStateChanged = (1 << 0),                   // device state has changed
	        EventDocument = (1 << 1),                       // document image is available
	        EventMrz = (1 << 2),                            // MRZ is available
	        EventSnapshot = (1 << 3),                       // snapshot image is available
	        EventProgress = (1 << 4),                       // update firmware progress information
	        EventSnapshotCompleted = (1 << 5),              // snapshot was taken, states a new snapshot request is possible
            EventMrzAutoTrigger = (1 << 6),                 // MRZ accepted (needs MRZ done and trigger sensor activation)
            EventMrzOnRequest = (1 << 7),                   // MRZ of last document is available

            EventAll = UInt32.MaxValue,                     // for use with SetEventFilter() only

            UsagePermanent = 0,                             // feedback element is on if activated
            UsagePulsed = 1;                                // feedback element lights for a defined time

        /// <summary>
        /// Typed int to match DeviceLedSetColor. The numbering is additive: yellow 3 = red 1 +
        /// green 2, and white 7 = 1 + 2 + 4.
        /// </summary>
        public const int
            ColorBlack = 0,
            ColorRed = 1,
            ColorGreen = 2,
            ColorYellow = 3,
            ColorBlue = 4,
            ColorPurple = 5,
            ColorTurquoise = 6,
            ColorWhite = 7;

        /// <summary>
        /// These bits are combined for DeviceFeedbackPerform; LED and buzzer together give 1 | 2 =
        /// 3.
        /// </summary>
        public const UInt32
            FeedbackFlagLed = (1 << 0),
            FeedbackFlagBuzzer = (1 << 1);

        /// <summary>
        /// The message arrives as a raw pointer and must be converted by the handler. A delegate
        /// given to SetLogHandler has to stay referenced as long as native code may call it,
        /// because the function pointer handed to native code does not keep the delegate alive.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LogHandler(UInt32 logLevel, IntPtr message);
        #endregion
        #region Import

        #region Aux

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void ObjectFree(IntPtr obj);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 GetLastResultValue();

        /// <summary>
        /// The message is written into an unmanaged buffer that the caller allocates and sizes with
        /// size.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern void GetLastResultMessage(IntPtr message, int size);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void SetLogHandler(LogHandler handler);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void SetLogMaxLevel(UInt32 level);

        #endregion Aux
        #region Dictionary
        
        /// <summary>
        /// Keys are raw pointers, so callers must marshal key strings into unmanaged memory and
        /// free them afterwards. A value is read in two steps: get its size, allocate that much,
        /// then call DictionaryGet with the buffer and its size.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DictionaryGetSize(IntPtr dict, IntPtr key);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DictionaryGet(IntPtr dict, IntPtr key, IntPtr value, int valueSize);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DictionaryGetInt(IntPtr dict, IntPtr key);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DictionaryIsDefined(IntPtr dict, IntPtr key);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DictionarySet(IntPtr dict, IntPtr key, IntPtr value);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DictionarySetInt(IntPtr dict, IntPtr key, int value);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DictionaryRemove(IntPtr dict, IntPtr key);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern IntPtr DictionaryNewIterator(IntPtr dict);

        /// <summary>
        /// The iterator handle is passed by ref, so native code may replace it; callers must keep
        /// using the updated value. IteratorRemoveEntry works the same way.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 IteratorIncrement(ref IntPtr it);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 IteratorIsGood(IntPtr it);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 IteratorGetKey(IntPtr it, IntPtr key, int keySize);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int IteratorGetValueSize(IntPtr it);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 IteratorGetValue(IntPtr it, IntPtr value, int valueSize);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int IteratorGetValueInt(IntPtr it);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 IteratorRemoveEntry(ref IntPtr it);

        #endregion Dictionary

        #region Scan

        [DllImport(ENTRY_DLL_NAME)]
        public static extern IntPtr GetProperties();

        #endregion Scan

        #region Device

        #region Lifecycle

        [DllImport(ENTRY_DLL_NAME)]
        public static extern IntPtr NewDevice(IntPtr identifier);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void DeviceOpen(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void DeviceClose(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceIsPlugged(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern IntPtr DeviceGetProperties(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceGetState(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void DeviceSetEventFilter(IntPtr device, UInt32 filter);

        /// <summary>
        /// Blocks for up to timeoutMs and reports through the out parameters which device raised
        /// the event and its argument object, which the EventArgs functions below read. Compare the
        /// returned code with the Result constants.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 WaitForEvent(int timeoutMs, out IntPtr device, out IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 EventArgsGetScanResult(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 EventArgsGetScanLight(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 EventArgsGetScanFormat(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void EventArgsGetScanDimensions(IntPtr args, out int width, out int height);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void EventArgsGetScanResolution(IntPtr args, out int ppmHorizontal, out int ppmVertical);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern double EventArgsGetScanMotion(IntPtr args);
        
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UvReaction EventArgsGetScanUvReaction(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UvReaction EventArgsGetScanUvReactionForTest(IntPtr args, UvReactionTestType testType);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern bool EventArgsGetScanHasInfraredInk(IntPtr args);

        /// <summary>
        /// Image data follows the same size-then-fill pattern: EventArgsGetScanDataSize tells how
        /// many bytes to allocate for EventArgsGetScanData.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern int EventArgsGetScanDataSize(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 EventArgsGetScanData(IntPtr args, IntPtr data, int size);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 EventArgsGetScanDocumentIsClipped(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void EventArgsGetClippedScanDimensions(IntPtr args, UInt32 clipping, out int width, out int height);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void EventArgsGetClippedScanMillimeters(IntPtr args, UInt32 clipping, out double width, out double height);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern DocumentShape EventArgsGetClippedScanShape(IntPtr args, Clipping clipping);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int EventArgsGetClippedScanDataSize(IntPtr args, UInt32 clipping);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 EventArgsGetClippedScanData(IntPtr args, UInt32 clipping, IntPtr data, int size);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 EventArgsGetDocumentPresent(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 EventArgsGetDeviceState(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void EventArgsGetMrz(IntPtr args, IntPtr data, int size);

        /// <summary>
        /// Barcodes are read by index from 0 to count minus 1: get each one's size, allocate a byte
        /// array of that length, then fill it with EventArgsGetBarcode, whose [Out] copies the
        /// native writes back into the managed array.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern int EventArgsGetBarcodesCount(IntPtr args);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int EventArgsGetBarcodeSize(IntPtr args, int index);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void EventArgsGetBarcode(IntPtr args, int index, [Out] byte[] data, int size);

        /// <summary>
        /// currentStep and maximumStep give progress as a fraction: for example, 3 of 12 steps is
        /// 25 percent.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern void EventArgsGetProgress(IntPtr args, out int currentStep, out int maximumStep, out UInt32 result);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern void EventArgsGetProgressMessage(IntPtr args, IntPtr data, int size);

        #endregion Lifecycle

        #region Buzzer
        /// <summary>
        /// Buzzer setters return a Result code, while getters return the value itself as an int and
        /// so cannot report failure through their return type.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceBuzzerReset(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceBuzzerSetVolume(IntPtr device, int volume);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceBuzzerGetVolume(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceBuzzerSetFrequency(IntPtr device, int frequency);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceBuzzerGetFrequency(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceBuzzerSetDuration(IntPtr device, int duration);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceBuzzerGetDuration(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceBuzzerSetHighTime(IntPtr device, int highTime);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceBuzzerGetHighTime(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceBuzzerSetLowTime(IntPtr device, int lowTime);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceBuzzerGetLowTime(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceBuzzerSetDutyCycle(IntPtr device, int dutyCycle);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceBuzzerGetDutyCycle(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceBuzzerPerform(IntPtr device);

        #endregion Buzzer

        #region Led

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceLedReset(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceLedSetColor(IntPtr device, int color);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceLedGetColor(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceLedSetDuration(IntPtr device, int duration);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceLedGetDuration(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceLedSetHighTime(IntPtr device, int highTime);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceLedGetHighTime(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceLedSetLowTime(IntPtr device, int lowTime);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceLedGetLowTime(IntPtr device);

        /// <summary>
        /// usage takes UsagePermanent or UsagePulsed.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceLedSetUsage(IntPtr device, UInt32 usage);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceLedGetUsage(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceLedPerform(IntPtr device);

        /// <summary>
        /// flags takes a combination of the FeedbackFlag bits.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceFeedbackPerform(IntPtr device, UInt32 flags);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceRequestMrz(IntPtr device);
        #endregion Led

        #region Snapshot

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotReset(IntPtr device);

        /// <summary>
        /// resolution takes a Resolution constant, light takes a Light constant and format takes an
        /// ImageFormat constant. The enable arguments take BoolTrue or BoolFalse.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetScale(IntPtr device, UInt32 resolution);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetLight(IntPtr device, UInt32 light, UInt32 enable);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetLightFlags(IntPtr device, UInt32 light, UInt32 flags);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotGetLightFlags(IntPtr device, UInt32 light);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetLightShutterWidthFactor(IntPtr device, UInt32 light, double factor);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern double DeviceSnapshotGetLightShutterWidthFactor(IntPtr device, UInt32 light);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetInfrared(IntPtr device, UInt32 enable);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetInfraredFlags(IntPtr device, UInt32 flags);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetVisible(IntPtr device, UInt32 enable);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetVisibleFlags(IntPtr device, UInt32 flags);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetUltraviolet(IntPtr device, UInt32 enable);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetUltravioletFlags(IntPtr device, UInt32 flags);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetFormat(IntPtr device, UInt32 format);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotSetJpegQuality(IntPtr device, int quality);

        /// <summary>
        /// EventSnapshot and EventSnapshotCompleted are the matching events for this request.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceSnapshotRequest(IntPtr device); 

        #endregion Snapshot

        #region Device Storage
        /// <summary>
        /// offset and size let persistent storage be transferred in slices, which must lie within
        /// the size DevicePersistentGetSize reports.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DevicePersistentGetSize(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DevicePersistentGetData(IntPtr device, [In] byte[] data, int offset, int size);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DevicePersistentSetData(IntPtr device, [Out] byte[] data, int offset, int size);
        #endregion Device Storage

        #region Firmware
        /// <summary>
        /// The firmware image is passed as an unmanaged pointer plus byte count; progress arrives
        /// as EventProgress events read with EventArgsGetProgress.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceUpdateFirmware(IntPtr device, IntPtr data, int size, IntPtr context);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceAbortLongTermOperation(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern UInt32 DeviceReboot(IntPtr device); 
        #endregion Firmware

        #region License
        /// <summary>
        /// LPStr marshals the string as a null-terminated ANSI string. A bool return is marshalled
        /// by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern bool DeviceLicenseStore(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string LicenseText);

        /// <summary>
        /// Returns the buffer size needed for DeviceLicenseRetrieve; License.Retrieve treats a
        /// value of 0 or less as failure.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceLicenseRetrieveSize(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string Guid);

        /// <summary>
        /// The StringBuilder's capacity must be at least Size, so that the native side can write up
        /// to Size characters into it.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern bool DeviceLicenseRetrieve(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string Guid, [MarshalAs(UnmanagedType.LPStr)] StringBuilder Buffer, int Size);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern bool DeviceLicenseRemove(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string Guid);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern bool DeviceLicenseExists(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string Guid);

        /// <summary>
        /// License GUIDs are enumerated by index from 0 to count minus 1, each read with a size
        /// query followed by DeviceLicenseGetGuid.
        /// </summary>
        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceLicenseGetCount(IntPtr device);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern int DeviceLicenseGetGuidSize(IntPtr device, int Index);

        [DllImport(ENTRY_DLL_NAME)]
        public static extern bool DeviceLicenseGetGuid(IntPtr device, int Index, [MarshalAs(UnmanagedType.LPStr)] StringBuilder Guid, int Size);
        #endregion License

        #endregion Device

        #endregion Import

        static ScanApiNative()
        {
            // Runs once, before any import can be reached, so a failed extraction or load surfaces
            // as a TypeInitializationException on first use of the class.
            loadDll();
        }

        /// <summary>
        /// The folder name joins architecture and assembly version, for example
        /// &lt;temp&gt;\deskoscan.x64.&lt;version&gt;, so 32-bit and 64-bit processes and different
        /// assembly versions never write into the same folder.
        /// </summary>
        static internal void loadDll()
        {
            // First check for x86/x64
            bool is64Bit = IntPtr.Size == 8;

            // Creating a temporary location
            string tempPath = Path.Combine(Path.GetTempPath(),
                "deskoscan." +
                (is64Bit ? "x64" : "x86") + "." +
                Assembly.GetExecutingAssembly().GetName().Version.ToString()
                );

            // Check if there is the temporary location for the native DLL
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            // Embedded resources are named with dots in place of folder separators, so the prefix
            // selects the x64 or x86 folder of bundled libraries.
            string resourcePrefix;
            if (is64Bit)
            {
                resourcePrefix = "Calrefen.Scan.Resources.x64.";
            }
            else
            {
                resourcePrefix = "Calrefen.Scan.Resources.x86.";
            }

            // A single extractor is shared by every library, so all of them land in the same
            // folder.
            var extractor = new ResourceExtractor(resourcePrefix, tempPath);

            // First load what we depend on
            extractor.ExtractAndLoad(string.Format("libcrypto-1_1{0}.dll", is64Bit ? "-x64" : ""));
            extractor.ExtractAndLoad(string.Format("libssl-1_1{0}.dll", is64Bit ? "-x64" : ""));            
            // Each library is loaded after the libraries named before it, so its dependencies are
            // already in the process under their file names when it loads.
            extractor.ExtractAndLoad("deskolic.dll");
            extractor.ExtractAndLoad("DSB.dll");
            extractor.ExtractAndLoad("MrzRecognition.dll");

            // Then we load the entry dll
            extractor.ExtractAndLoad("deskoscan.dll" , ScanApiNative.ENTRY_DLL_NAME);
        }

        /// <summary>
        /// Copies one embedded library to disk, guards against a mismatched existing copy, and
        /// loads it.
        /// </summary>
        private class ResourceExtractor
        {
            /// <summary>
            /// These hold the resource name prefix and the folder that receives the copies.
            /// </summary>
            public string resourcePrefix;
            public string targetDir;

            public ResourceExtractor(string resourcePrefix, string targetDir)
            {
                this.resourcePrefix = resourcePrefix;
                this.targetDir = targetDir;
            }

            /// <summary>
            /// targetname lets the disk name differ from the resource name, as loadDll uses it to
            /// write deskoscan.dll as ENTRY_DLL_NAME; when it is null, the resource's own name is
            /// used.
            /// </summary>
            public void ExtractAndLoad(string filename, string targetname = null)
            {
                if (targetname == null)
                    targetname = filename;

                string resourceName = resourcePrefix + filename;
                string targetPath = Path.Combine(targetDir, targetname);

                // Hash of the embedded library
                string resourceHash = "";
                // If the resource doesn't exist, GetManifestResourceStream returns null and the
                // BufferedStream constructor throws ArgumentNullException, so a missing library
                // stops loading here.
                using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    // The buffer size affects only how the stream is read in chunks, not the hash.
                    using (Stream buffered = new BufferedStream(resource, 120000))
                    {
                        SHA256Managed sha = new SHA256Managed();
                        byte[] hash = sha.ComputeHash(buffered);
                        // BitConverter yields uppercase hex pairs separated by dashes. Removing
                        // the dashes gives a 64-character SHA-256 string, formatted the same way
                        // as the existing file's hash so that Equals compares like with like.
                        resourceHash = BitConverter.ToString(hash).Replace("-", string.Empty);
                    }
                }

                // The first stream was read to its end and disposed during hashing, so a fresh
                // stream is opened for copying.
                using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    // File.Create overwrites any earlier copy. If it or the copy fails, for
                    // example because another process holds the file open, the catch accepts the
                    // existing file only if its hash matches.
                    try
                    {
                        // Writing the library to the temporary location
                        using (Stream target = File.Create(targetPath))
                        {
                            byte[] buffer = new byte[65536];
                            int read;
                            // Read returns 0 only at the end of the stream; each pass writes
                            // exactly the number of bytes read, so a short last chunk is copied
                            // without padding.
                            while ((read = resource.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                target.Write(buffer, 0, read);
                            }
                        }
                    }
                    catch
                    {
                        // Writing failed: the existing file must match the embedded library
                        using (FileStream existing = File.OpenRead(targetPath))
                        {
                            // If no file exists at targetPath, OpenRead throws from inside the
                            // catch, and the original write error is lost.
                            using (BufferedStream buffered = new BufferedStream(existing, 1200000))
                            {
                                SHA256Managed sha = new SHA256Managed();
                                byte[] hash = sha.ComputeHash(buffered);
                                string existingHash = BitConverter.ToString(hash).Replace("-", string.Empty);
                                // A file with a different hash is rejected here, so a copy that
                                // differs from the embedded library is never loaded.
                                if (!existingHash.Equals(resourceHash))
                                    throw new IOException("Failed loading library " + targetPath + ". Consistency check failed.");
                            }
                        }
                    }
                }

                // Loading the library
                IntPtr module = LoadLibrary(targetPath);
                // A zero handle means Windows could not load the file, for example because a
                // dependency loaded earlier is missing or the architecture does not match.
                if (module == IntPtr.Zero)
                    throw new IOException("LoadLibrary() failed on loading library " + targetPath);
            }
        }
    }
}
