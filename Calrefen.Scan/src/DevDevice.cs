/*
 * Wraps a native scanner device, reached through the inherited Handle, and exposes its flash,
 * sensor, color, geometry, EEPROM, proximity and logging functions from CalrefenScanNative. Most
 * methods pass Handle and their arguments to one native call and hand the result to
 * Exception.AssertTrue, which throws with the native last-result message when the call reports
 * failure. Buffers given to native code are managed arrays pinned with GCHandle for the call and
 * freed in finally blocks. Variable-size results use two calls: the first reports the size, the
 * second fills a buffer of that size. Image methods convert between Bitmap and tightly packed
 * RGB24 through ExTools, and several of them use no device handle at all.
 */
namespace Calrefen.Scan
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Linq;

    public class DevDevice : Device {
        /// <summary>
        /// Integer booleans for native parameters typed as uint; FindDocumentClipping picks one of
        /// them from its isInverted flag.
        /// </summary>
        private const uint BoolTrue = 1;
        private const uint BoolFalse = 0;
        /// <summary>
        /// Each open flag uses a separate bit, so the two can be combined with bitwise OR.
        /// </summary>
        public const uint OpenWithoutCalibration = 0x00000001;
        public const uint OpenWithoutSensorInit = 0x00000002;
        /// <summary>
        /// Keys accepted by EepromGet, EepromSet, EepromRemove and the Eeprom indexer.
        /// </summary>
        public const ushort EpromKeyProductionId = 0x0000;
        public const ushort EpromKeySerialNumber = 0x0001;
        public const ushort EpromKeyPcbRevision = 0x0002;
        /// <summary>
        /// StdCall matches the calling convention the native side uses to invoke the callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnProximity(int threshold, int interval, int proximity, int lux);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnDsmLog([MarshalAs(UnmanagedType.LPStr), In] string message);

        private Eeprom _eeprom = null;
        public Eeprom Eeprom
        {
            get
            {
                // The Eeprom is created on first access and captures the value of Handle at that
                // moment; later reads return the same instance.
                if (_eeprom == null)
                    _eeprom = new Eeprom(base.Handle);

                return _eeprom;
            }
        }

        private FlashFileIndex _flashIndex;
        public FlashFileIndex FlashIndex
        {
            get { return _flashIndex; }
            set
            {
                _flashIndex = value;
            }
        }

        public DevDevice(System.String identifier)
            : base(identifier)
        {
            // The index keeps a reference to this device and reads its Handle on every call, so it
            // follows the device rather than a copied handle.
            _flashIndex = new FlashFileIndex(this);
        }

        public Bitmap ExGetClippedBitmap(SnapshotEventArgs args, ExClipping clipping)
        {
            // Works on the snapshot's own handle from the event args, not on this device's Handle;
            // the clipping enum is passed as its raw uint value.
            return NativeTools.GetClippedScan(args.Handle, (uint)clipping);
        }

        public byte[] GetFlash(int offset, int size)
        {
            // A negative size throws OverflowException here, before any native call; a size of
            // zero gives an empty array.
            byte[] ret = new byte[size];
            GCHandle retpin = GCHandle.Alloc(ret, GCHandleType.Pinned);
            IntPtr retp = retpin.AddrOfPinnedObject();

            try
            {
                // If the native read fails, AssertTrue throws inside the try block and the finally
                // block still unpins the buffer.
                Exception.AssertTrue(CalrefenScanNative.Dev_GetFlash(Handle,retp,offset,size,IntPtr.Zero));
            }
            finally {
                retpin.Free();
            }
            return ret;
        }

        /// <summary>
        /// Native code reads size bytes from the pinned start of buf, so the caller must keep size
        /// at or below buf.Length.
        /// </summary>
        public void SetFlash(byte[] buf,int offset, int size)
        {
            GCHandle retpin = GCHandle.Alloc(buf, GCHandleType.Pinned);
            IntPtr retp = retpin.AddrOfPinnedObject();

            try
            {
                Exception.AssertTrue(CalrefenScanNative.Dev_SetFlash(Handle, retp, offset, size, IntPtr.Zero));
            }
            finally
            {
                retpin.Free();
            }
        }

        public void SensorMemoryToFlash()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorMemoryToFlash(Handle));
        }

        public void SensorFlashToMemory()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorFlashToMemory(Handle));
        }

        public string SensorGetData()
        {
            int size = 0;
            // The size is queried first so the buffer in the next step matches what the device
            // will copy.
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorGetDataSize(Handle, out size));
            byte[] ret = new byte[size];
            GCHandle retpin = GCHandle.Alloc(ret, GCHandleType.Pinned);

            try
            {
                IntPtr retp = retpin.AddrOfPinnedObject();
                Exception.AssertTrue(CalrefenScanNative.Dev_SensorGetData(Handle, retp, size));
            }
            finally
            {
                retpin.Free();
            }
            // Every byte is decoded, including any zero bytes the device leaves at the end, which
            // Tools.AsciiCStrToString would have cut off.
            return System.Text.Encoding.ASCII.GetString(ret);
        }

        public void SensorSetData(string data)
        {
            // Encoding.ASCII turns characters outside ASCII into '?'. The byte count sent is the
            // encoded length, and no terminating zero is added.
            byte[] ret = System.Text.Encoding.ASCII.GetBytes(data);

            GCHandle retpin = GCHandle.Alloc(ret, GCHandleType.Pinned);

            try
            {
                IntPtr retp = retpin.AddrOfPinnedObject();
                Exception.AssertTrue(CalrefenScanNative.Dev_SensorSetData(Handle, retp, ret.Length));
            }
            finally
            {
                retpin.Free();
            }
        }

        public void SensorGetValues(Resolution resolution, Light light, out ushort redGain, out ushort green1Gain, out ushort green2Gain, out ushort blueGain, out ushort shutterWidthHi, out ushort shutterWidthLo, out ushort shutterDelay)
        {
            // The native call writes straight into the caller's out parameters; the enums travel
            // as their int values.
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorGetValues(Handle, (int)resolution, (int)light, out redGain, out green1Gain, out green2Gain, out blueGain, out shutterWidthHi, out shutterWidthLo, out shutterDelay));
        }

        public void SensorSetValues(Resolution resolution, Light light, ushort redGain, ushort green1Gain, ushort green2Gain, ushort blueGain, ushort shutterWidthHi, ushort shutterWidthLo, ushort shutterDelay)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_SensorSetValues(Handle, (int)resolution, (int)light, redGain, green1Gain, green2Gain, blueGain, shutterWidthHi, shutterWidthLo, shutterDelay));
        }

        /// <summary>
        /// This overload stores one entry chosen by resolution, light, color and config; the
        /// overload below uses the native "All" variant and takes only the format flag.
        /// </summary>
        public void ColorMemoryToFlash(Resolution res, Light light, CalibColor color, LightConfig config, bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorMemoryToFlash(Handle, (int)res, (int)light, (int)color, (int)config, newCalibFormat));
        }

        public void ColorMemoryToFlash(bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorMemoryToFlashAll(Handle, newCalibFormat));
        }
        
        public void ColorFlashToMemory(bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorFlashToMemoryAll(Handle, newCalibFormat));
        }

        public void ColorFlashToMemory(Resolution res, Light light, CalibColor color, LightConfig config, bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorFlashToMemory(Handle, (int)res, (int)light, (int)color, (int)config, newCalibFormat));
        }

        public byte[] ColorFlashToJpeg(Resolution res, Light light, CalibColor color, LightConfig config, bool newCalibFormat)
        {
            UInt32 length = 0;
            // The first call only reports the JPEG length for the chosen entry. The second call
            // takes just the handle, buffer and length, so its data depends on this preceding
            // prepare call on the same handle.
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorFlashToJpegPrepare(Handle, out length, (int)res, (int)light, (int)color, (int)config, newCalibFormat));

            byte[] ret = new byte[length];
            GCHandle pinRet = GCHandle.Alloc(ret, GCHandleType.Pinned);
            IntPtr ptrRet = pinRet.AddrOfPinnedObject();
            try
            {
                Exception.AssertTrue(CalrefenScanNative.Dev_ColorFlashToJpegGet(Handle, ptrRet, length));
            }
            finally
            {
                pinRet.Free();
            }
            return ret;
        }

        public Bitmap ColorMemoryToBitmap(Resolution res, Light light, CalibColor color, LightConfig config)
        {
            int width = 0, height = 0, length = 0;

            // Prepare reports the image size and the byte length. For a 100 by 50 image,
            // Rgb24ToBitmap reads 100 * 50 * 3 = 15000 bytes of the array.
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorMemoryToRgb24Prepare(Handle, out width, out height, out length, (int)res, (int)light, (int)color, (int)config));

            byte[] ret = new byte[length];
            GCHandle pinRet = GCHandle.Alloc(ret, GCHandleType.Pinned);
            IntPtr ptrRet = pinRet.AddrOfPinnedObject();

            Bitmap image = null;
            try
            {
                Exception.AssertTrue(CalrefenScanNative.Dev_ColorMemoryToRgb24Get(Handle, ptrRet, length));
            }
            finally
            {
                pinRet.Free();
            }

            // The bitmap is built only after the buffer is unpinned, because ExTools reads it as
            // an ordinary managed array.
            image = ExTools.Rgb24ToBitmap(ret, width, height);
            return image;
        }

        public void ColorBitmapToMemory(Bitmap image, Resolution res, Light light, CalibColor color, LightConfig config)
        {
            byte[] ret = ExTools.BitmapToRgb24(image);

            GCHandle pinRet = GCHandle.Alloc(ret, GCHandleType.Pinned);
            IntPtr ptrRet = pinRet.AddrOfPinnedObject();
            try
            {
                // Width and height come from the source Bitmap, matching the tightly packed layout
                // BitmapToRgb24 produced.
                Exception.AssertTrue(CalrefenScanNative.Dev_ColorRgb24ToMemory(Handle, ptrRet, image.Width, image.Height, (int)res, (int)light, (int)color, (int)config));
            }
            finally
            {
                pinRet.Free();
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the native search reports failure. Only
        /// Calrefen.Scan.Exception is caught, so other exceptions still propagate.
        /// </summary>
        public bool FindDocumentClipping(Bitmap image, Resolution res, bool isInverted)
        {
            byte[] ret = ExTools.BitmapToRgb24(image);

            GCHandle pinRet = GCHandle.Alloc(ret, GCHandleType.Pinned);
            IntPtr ptrRet = pinRet.AddrOfPinnedObject();
            bool result;
            try
            {
                // 39.3700787 is inches per metre, which converts DPI to pixels per metre: 300 DPI
                // gives (int)(300 * 39.3700787) = 11811.
                int ppmx = (int)(image.HorizontalResolution * 39.3700787);
                int ppmy = (int)(image.VerticalResolution * 39.3700787);

                Exception.AssertTrue(CalrefenScanNative.Dev_FindClipDocument(ptrRet, image.Width, image.Height, ppmx, ppmy, (int)res, isInverted ? BoolTrue : BoolFalse));
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                pinRet.Free();
            }
            return result;
        }

        public Bitmap ClipDocument(Bitmap image, bool findClipping)
        {
            Bitmap clippedImage = null;
            byte[] ret = ExTools.BitmapToRgb24(image);
            GCHandle pinRet = GCHandle.Alloc(ret, GCHandleType.Pinned);
            IntPtr ptrRet = pinRet.AddrOfPinnedObject();

            GCHandle pinFn = new GCHandle(); // init to null
            try
            {
                int outWidth = 0, outHeight = 0, outImageLength = 0;
                // Clipping runs entirely in native state: this call reports the output size, and
                // Dev_GetClipDocument then copies the result out.
                Exception.AssertTrue(CalrefenScanNative.Dev_PerformClipDocument(ptrRet, image.Width, image.Height, out outWidth, out outHeight, out outImageLength));

                // A zero output length makes the method return null instead of a bitmap.
                if (outImageLength != 0)
                {
                    byte[] clippedImg = new byte[outImageLength];
                    pinFn = GCHandle.Alloc(clippedImg, GCHandleType.Pinned);
                    IntPtr ptrFn = pinFn.AddrOfPinnedObject();
                    Exception.AssertTrue(CalrefenScanNative.Dev_GetClipDocument(ptrFn, outImageLength));
                    clippedImage = ExTools.Rgb24ToBitmap(clippedImg, outWidth,outHeight);
                }
                else
                {
                    clippedImage = null;
                }
            }
            finally
            {
                pinRet.Free();
                // pinFn stays unallocated when Perform throws or the length is zero, so the
                // IsAllocated check keeps Free from running on it.
                if (pinFn.IsAllocated)
                    pinFn.Free();
            }
            return clippedImage;
        }

        public string OcrOnMrz(Bitmap image, Int32 subsampling, bool isInverted, out Int32 angle, Int32 ppmx, Int32 ppmy)
        {
            byte[] inputImg = ExTools.BitmapToRgb24(image);
            GCHandle pinRet = GCHandle.Alloc(inputImg, GCHandleType.Pinned);
            // The result buffer is fixed at 512 bytes. Its capacity goes to native code as
            // clippedMrz.Count(), and the text is read up to the first zero byte. ppmx and ppmy
            // use the pixels-per-metre units that FindDocumentClipping computes.
            byte[] clippedMrz = new byte[512];
            GCHandle pinFn = GCHandle.Alloc(clippedMrz, GCHandleType.Pinned);
            IntPtr ptrRet = pinRet.AddrOfPinnedObject();
            try
            {
                Exception.AssertTrue(CalrefenScanNative.Dev_OcrOnMrz(ptrRet, image.Width, image.Height, ppmx, ppmy, subsampling, isInverted ? 1u : 0u, pinFn.AddrOfPinnedObject(), clippedMrz.Count(), out angle));
            }
            finally
            {
                pinRet.Free();
                pinFn.Free();
            }

            return Tools.AsciiCStrToString(clippedMrz);
        }

        public void ColorClearInMemory(Resolution res, Light light, CalibColor color, LightConfig config)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ColorClearInMemory(Handle, (int)res, (int)light, (int)color, (int)config));
        }

        public static string GeometryCalibrateOffline(Bitmap calibrationCard, bool NewDevice)
        {
            string str = null;
            BitmapData bmpData = null;
            try
            {
                // LockBits converts any source format to 24bpp. Native code gets Scan0 and Stride
                // directly, so unlike the ExTools path, row padding is included.
                bmpData = calibrationCard.LockBits(new Rectangle(0, 0, calibrationCard.Width, calibrationCard.Height),
                     ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                uint requiredLength = 0;

                // Static: needs no device, only the card image. Prepare reports the size of the
                // result, and the Get call below copies it out.
                Exception.AssertTrue(CalrefenScanNative.Dev_GeometryCalibrateOfflinePrepare(bmpData.Scan0, bmpData.Width, bmpData.Height, bmpData.Stride, out requiredLength, NewDevice));

                byte[] offlineCalib = new byte[requiredLength];

                GCHandle pinRet = GCHandle.Alloc(offlineCalib, GCHandleType.Pinned);
                try
                {
                    IntPtr ptrRet = pinRet.AddrOfPinnedObject();
                    Exception.AssertTrue(CalrefenScanNative.Dev_GeometryCalibrateOfflineGet(ptrRet, requiredLength));
                    // The string is read as ANSI up to the first zero byte in the buffer.
                    str = Marshal.PtrToStringAnsi(ptrRet);
                }
                finally
                {
                    pinRet.Free();
                }
            }
            finally
            {
                // bmpData stays null if LockBits threw, and then there is nothing to unlock.
                if (bmpData != null)
                {
                    calibrationCard.UnlockBits(bmpData);
                }
            }

            return str;
        }

        public static string GeometryCalibrateOfflineText(string values)
        {
            string str = null;
            uint size = 0;
            // Same two-step protocol as GeometryCalibrateOffline, but the input is text, and the
            // result comes from the same Dev_GeometryCalibrateOfflineGet call.
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometryCalibrateOfflineFromText(values, out size));
            byte[] offlineCalib = new byte[size];
            GCHandle pinRet = GCHandle.Alloc(offlineCalib, GCHandleType.Pinned);
            try
            {
                IntPtr ptrRet = pinRet.AddrOfPinnedObject();
                Exception.AssertTrue(CalrefenScanNative.Dev_GeometryCalibrateOfflineGet(ptrRet, size));
                str = Marshal.PtrToStringAnsi(ptrRet);
            }
            finally
            {
                pinRet.Free();
            }

            return str;
        }

        public string GeometryGetCalibration()
        {
            string str = null;

            uint requiredLength=0;
            // Prepare reports the length of the calibration text for this device; the buffer and
            // the length passed to Get are both sized from it.
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometryPrepareCalibration(Handle, out requiredLength));

            byte[] ret = new byte[requiredLength];
            GCHandle pinRet = GCHandle.Alloc(ret, GCHandleType.Pinned);
            try
            {
                IntPtr ptrRet = pinRet.AddrOfPinnedObject();
                Exception.AssertTrue(CalrefenScanNative.Dev_GeometryGetCalibration(Handle, ptrRet, (uint)ret.Length));
                str = Marshal.PtrToStringAnsi(ptrRet);
            }
            finally
            {
                pinRet.Free();
            }

            return str;
        }

        public void GeometryFlashToMemory(bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometryFlashToMemory(Handle, newCalibFormat));
        }

        public void GeometryMemoryToFlash(bool newCalibFormat)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometryMemoryToFlash(Handle, newCalibFormat));
        }

        public void GeometrySetCalibration(string geoVerbose)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_GeometrySetCalibration(Handle, geoVerbose));
        }

        public void CalibrateSensor(CalibrationFlag flags = CalibrationFlag.AutoSensor)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_CalibrateSensor(Handle, (uint)flags, IntPtr.Zero));
        }
    
        public void CalibrateColor(CalibrationFlag flags = CalibrationFlag.AutoColorWhite)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_CalibrateColor(Handle,(uint)flags,IntPtr.Zero));
        }

        public void CalibrateGeometry(CalibrationFlag flags = CalibrationFlag.AutoColorWhite)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_CalibrateGeometry(Handle, (uint)flags, IntPtr.Zero));
        }

        public void CalibrateFormat(bool newCalibFormat)
        {
            // The new format is requested with bit 10, so true passes 1 << 10 = 1024 and false
            // passes 0.
            Exception.AssertTrue(CalrefenScanNative.Dev_CalibrateFormat(Handle, (uint)(newCalibFormat ? 1 << 10 : 0)));
        }

        public static void ImageLogDisable()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_ImageLogDisable());
        }

        public static void ImageLogEnable(string path)
        {
            // The path is copied into an unmanaged ANSI buffer. That buffer is freed right after
            // the native call returns, whether the call succeeded or failed.
            IntPtr pathPtr = Marshal.StringToHGlobalAnsi(path);
            try
            {
                Exception.AssertTrue(CalrefenScanNative.Dev_ImageLogEnable(pathPtr));
            }
            finally
            {
                Marshal.FreeHGlobal(pathPtr);
            }
        }

        /// <summary>
        /// Start and stop act on this device's handle and are meant to be called as a pair.
        /// </summary>
        public void CalibrateSharpnessStart()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_SharpenStartStream(Handle));
        }

        public void CalibrateSharpnessStop()
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_SharpenStopStream(Handle));
        }

        public void EepromSet(ushort key, byte[] buffer)
        {
            GCHandle pinRet = GCHandle.Alloc(buffer, GCHandleType.Pinned);

            try
            {
                IntPtr ptrRet = pinRet.AddrOfPinnedObject();
                // The whole buffer is written; its length sets the size of the stored value.
                Exception.AssertTrue(CalrefenScanNative.Dev_EepromSetValue(Handle, key,ptrRet, (uint)buffer.Length));
            }
            finally
            {
                pinRet.Free();
            }
        }

        public byte[] EepromGet(ushort key)
        {
            // The size result goes straight into the array length without an AssertTrue check.
            // Zero gives an empty array, and a negative value throws OverflowException.
            int reqLength = CalrefenScanNative.Dev_EepromGetValueSize(Handle, key);
            byte[] ret = new byte[reqLength];
            GCHandle pinRet = GCHandle.Alloc(ret, GCHandleType.Pinned);

            try
            {
                IntPtr ptrRet = pinRet.AddrOfPinnedObject();
                Exception.AssertTrue(CalrefenScanNative.Dev_EepromGetValue(Handle, key, ptrRet, (uint)ret.Length));
            }
            finally
            {
                pinRet.Free();
            }

            return ret;
        }

        public void EepromRemove(ushort key)
        {
            Exception.AssertTrue(CalrefenScanNative.Dev_EepromRemoveValue(Handle, key));
        }

        public void SetLightPosition(Light light , LightPositions positions)
        {
            // The positions enum is passed as raw uint bits.
            Exception.AssertTrue(CalrefenScanNative.Dev_SnapshotSetLightPositions(Handle, (int)light, (uint)positions));
        }

        /// <summary>
        /// A delegate passed to native code can be collected once the call returns. Keeping it in
        /// this field keeps the callback reachable for as long as the device object lives; setting
        /// a new handler releases the previous one.
        /// </summary>
        private OnProximity currentHandler;
        public void SetProximityHandler(OnProximity handler)
        {
            currentHandler = handler;
            Exception.AssertTrue(CalrefenScanNative.Dev_SetProximityHandler(Handle, currentHandler));
        }

        public void SetProximity(bool active, int threshold, int interval)
        {
            // The bool is sent to native code as 1 or 0.
            Exception.AssertTrue(CalrefenScanNative.Dev_SetProximity(Handle, active? 1 : 0, threshold, interval));
        }

        private OnDsmLog currentDsmLogHandler;
        public void SetDsmLogHandler(OnDsmLog handler)
        {
            // Stored in a field for the same reason as currentHandler, so native code can keep
            // calling it.
            currentDsmLogHandler = handler;
            Exception.AssertTrue(CalrefenScanNative.Dev_SetDsmLogHandler(Handle, currentDsmLogHandler));
        }
    }
}
