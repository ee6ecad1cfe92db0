/*
 * Unpacks native libraries stored as manifest resources of this assembly into a per-architecture,
 * per-version folder under the user's temp path, loads each one explicitly, and declares the
 * native entry points of the entry library. The static constructor runs loadDll, so the first use
 * of any Dll member extracts and loads every library before any extern method can bind. loadDll
 * builds one ResourceExtractor for the process bitness and calls ExtractAndLoad once per library,
 * ending with the entry library. For each library, ExtractAndLoad hashes the embedded resource,
 * writes it to disk, hashes the file while holding it open against writers, and only then loads
 * it. The extern declarations name the same file name the entry library was written and loaded
 * under.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Text;

namespace Calrefen.FullPage
{
    /// <summary>
    /// Groups the native entry points as internal static externs. Touching any of them first runs
    /// the static constructor, which must succeed before any call can go through.
    /// </summary>
    public class Dll
    {
        // This is the name of the main dll in charge of creating proxy dll calls
        // Resources packed in the assembly will be dynamically unpacked when the assembly loads
        // On Windows, these will be written in the user's temp folder in a subdirectory pagescanapi.[arch].[version]
        private const string ENTRY_DLL_NAME = "PageScanApi.native.dll";

        /// <summary>
        /// CharSet.Unicode binds to the wide-character LoadLibraryW, so temp paths with non-ASCII
        /// characters pass intact. It returns IntPtr.Zero on failure, which ExtractAndLoad turns
        /// into an IOException.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(string lpLibFileName);
        
        /// <summary>
        /// These internal constants are exposed to the rest of the assembly, and nothing in this
        /// class reads them.
        /// </summary>
        internal const int API_VERSION = 4;
        internal const int API_NUMBER = 0;
        internal const int API_RELEASE = 1;

        internal const int INFINITE_DURATION_STATUSLED = 0;

        /// <summary>
        /// Binds one resource-name prefix to one output folder so loadDll can name each library
        /// just once. It keeps no other state, and each ExtractAndLoad call is independent of the
        /// others.
        /// </summary>
        private class ResourceExtractor
        {
            /// <summary>
            /// Prepended verbatim to each file name, so it must end with the separator the resource
            /// names use; both prefixes in loadDll end with a dot.
            /// </summary>
            public string resourcePrefix;
            /// <summary>
            /// Folder the files are written to. loadDll creates it before constructing the
            /// extractor.
            /// </summary>
            public string targetDir;
            public ResourceExtractor(string resourcePrefix, string targetDir)
            {
                this.resourcePrefix = resourcePrefix;
                this.targetDir = targetDir;
            }
            // targetname optional, if not specified target will have filename
            public void ExtractAndLoad(string filename, string targetname = null)
            {
                // A null targetname keeps the resource's file name. loadDll passes one only for
                // the entry library, so that library lands on disk under ENTRY_DLL_NAME.
                if (targetname == null)
                {
                    targetname = filename;
                }
                // Manifest resource names are the prefix and the file name joined with nothing in
                // between, such as the x86 prefix followed directly by libssl-1_1.dll.
                string fqrname = resourcePrefix + filename;
                string fqfilename = System.IO.Path.Combine(this.targetDir, targetname);

                // Holds the uppercase hex of the resource hash. The file hash below is formatted
                // the same way, so the two strings compare equal only when the bytes match.
                string sha256sum = "";
                // First, compute the checksum of the packed resource
                using (System.IO.Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(fqrname))
                {
                    // Hashing reads the resource stream to its end, which is why a second stream
                    // is opened for the copy below. The buffer size only changes how reads are
                    // batched, not the hash.
                    using (Stream bufferedRes = new BufferedStream(resource, 120000))
                    {
                        var sha = new SHA256Managed();
                        byte[] checksum = sha.ComputeHash(bufferedRes);
                        // BitConverter writes each byte as two uppercase hex digits joined by
                        // dashes. Removing the dashes leaves 64 characters for the 32-byte hash.
                        sha256sum = BitConverter.ToString(checksum).Replace("-", String.Empty);
                    }
                }

                // A fresh stream starts at the first byte, since the one hashed above is already
                // exhausted.
                using (System.IO.Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(fqrname))
                {
                    // Any failure while creating or writing the file is swallowed, because the
                    // hash comparison afterwards decides whether the file on disk is usable. A
                    // partially written or different file therefore ends in an IOException rather
                    // than being loaded.
                    try
                    {
                        // File.Create truncates an existing file, so an earlier copy is
                        // overwritten when nothing else holds it open. When another process holds
                        // it without write sharing, the create fails and the existing file is
                        // checked as it stands.
                        using (System.IO.Stream outfile = System.IO.File.Create(fqfilename))
                        {
                            // Copies in chunks of 64 * 1024 = 65536 bytes.
                            const int sz = 64 * 1024;
                            byte[] buf = new byte[sz];
                            while (true)
                            {
                                // Read returns 0 only at the end of the stream, which ends the
                                // loop. A short read still writes exactly nRead bytes, so the file
                                // matches the resource byte for byte.
                                int nRead = resource.Read(buf, 0, sz);
                                if (nRead < 1)
                                    break;
                                outfile.Write(buf, 0, nRead);
                            }
                        }
                    } catch (Exception) {
                        // it probably exists already, maybe another program just wrote it.
                        // The checksum comparison below covers this case.
                    }
                }

                // Compare checksums while holding the file open with read-only sharing,
                // so it cannot be modified, replaced or deleted until it has been loaded.
                using (FileStream fs = new FileStream(fqfilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The file is hashed through the same handle that stays open during
                    // LoadLibrary, so the bytes checked are the bytes on disk at load time. The
                    // larger buffer again only affects read batching.
                    using (Stream bufferedFile = new BufferedStream(fs, 1200000))
                    {
                        var sha = new SHA256Managed();
                        byte[] checksum2 = sha.ComputeHash(bufferedFile);
                        string sha256sum2 = BitConverter.ToString(checksum2).Replace("-", String.Empty);

                        // Ordinal comparison of two uppercase hex strings. A truncated write, a
                        // failed write over an older build, or any changed byte all land here.
                        if (!sha256sum2.Equals(sha256sum))
                        {
                            // Because this runs inside the static constructor's call chain, the
                            // runtime surfaces it wrapped in a TypeInitializationException.
                            throw new System.IO.IOException("Failed loading library " + fqfilename + ". Consistency check failed.");
                        }

                        // Make sure to load the lib explicitly, in case LD_DIR will not be set
                        if (LoadLibrary(fqfilename) == IntPtr.Zero)
                        {
                            // The returned module handle is neither stored nor freed, so each
                            // loaded library remains in the process for its lifetime.
                            throw new System.IO.IOException("LoadLibrary() failed on loading library " + fqfilename);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the architecture from pointer size, prepares the folder, then extracts and loads
        /// every library in a fixed order. The order matters: LoadLibrary given a full path does
        /// not by default search that file's folder for its imports, so a library loaded before the
        /// libraries it imports can fail. The entry library is loaded last, after all the others.
        /// </summary>
        internal static void loadDll()
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the choice follows
            // the running process, not the OS. A 32-bit process on 64-bit Windows gets the x86
            // set.
            bool x64 = IntPtr.Size == 8;
            string arch = x64 ? "x64" : "x86";
            // For example, a 64-bit process gets the temp path plus pagescanapi.x64 plus the
            // assembly version. Keying the folder on version keeps different builds apart, and the
            // hash check still guards against stale files within one folder.
            string targetDir = Path.Combine(Path.GetTempPath(), "pagescanapi."+ arch + "." + Assembly.GetExecutingAssembly().GetName().Version.ToString());
            // CreateDirectory also succeeds when the folder already exists, so two processes
            // reaching this point together do not fail here.
            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }
            // Must agree with the arch chosen above, because it selects which embedded set of
            // resources is read.
            string filenameprefix = x64 ? "Calrefen.FullPage.Resources.x64." : "Calrefen.FullPage.Resources.x86.";

            ResourceExtractor extractor = new ResourceExtractor(filenameprefix, targetDir);

            // Only the 64-bit builds of these two carry the -x64 suffix. x64 yields
            // libcrypto-1_1-x64.dll, while x86 yields libcrypto-1_1.dll, for both the resource and
            // the file on disk.
            extractor.ExtractAndLoad(String.Format("libcrypto-1_1{0}.dll", x64 ? "-x64" : ""));
            extractor.ExtractAndLoad(String.Format("libssl-1_1{0}.dll", x64 ? "-x64" : ""));

            // These keep their resource names on disk. All of them go into the same folder after
            // the two libraries above.
            extractor.ExtractAndLoad("deskolic.dll");
            extractor.ExtractAndLoad("DSB.dll");
            extractor.ExtractAndLoad("MrzRecognition.dll");
            extractor.ExtractAndLoad("calrefen_usb.dll");
            // The list is loaded top to bottom, so a library has to stay above any entry here that
            // imports it.
            extractor.ExtractAndLoad("opencv_core340.dll");
            extractor.ExtractAndLoad("opencv_flann340.dll");
            extractor.ExtractAndLoad("opencv_imgproc340.dll");
            extractor.ExtractAndLoad("opencv_objdetect340.dll");
            extractor.ExtractAndLoad("opencv_imgcodecs340.dll");
            extractor.ExtractAndLoad("opencv_features2d340.dll");
            extractor.ExtractAndLoad("opencv_videoio340.dll");
            extractor.ExtractAndLoad("opencv_calib3d340.dll");
            extractor.ExtractAndLoad("opencv_highgui340.dll");

            // The only call with a target name: the resource pagescanapi.dll becomes
            // ENTRY_DLL_NAME on disk, the name every DllImport below refers to.
            extractor.ExtractAndLoad("pagescanapi.dll", ENTRY_DLL_NAME);
        }
        
        /// <summary>
        /// Runs once, before the first access to any Dll member, extern methods included, so no
        /// native call can bind before loadDll has finished. If it throws, every later access to
        /// Dll fails with TypeInitializationException.
        /// </summary>
        static Dll()
        {
            loadDll();
        }

        /// <summary>
        /// StdCall matches the native exports in a 32-bit process, and the 64-bit runtime ignores
        /// it. OutMessage is a pointer to memory the caller owns, with its length passed alongside,
        /// and ref lets the native side read and write the caller's Result.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void GetLastPSAError (ref Result OutError, IntPtr OutMessage, Int32 MaxMessageLength);

        /// <summary>
        /// Both text arguments go as raw pointers, so the caller marshals and frees them; no
        /// managed string is converted here.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetLastPSAError (Result Error, IntPtr Message, IntPtr Function);

        /// <summary>
        /// The delegate is turned into a native function pointer for this call. The caller must
        /// keep the delegate object referenced for as long as native code may invoke it, or the
        /// garbage collector can collect it.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetupDebug (TOnDebug OnDebug, Int32 NewDebugLevel);

        /// <summary>
        /// Calls that return Result report status only as that enum value. The marshaler does not
        /// turn a failing Result into an exception, so callers must check it.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ConnectToDevice ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result DisconnectFromDevice ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ResetDevice ();

        /// <summary>
        /// MarshalAs I1 reads the return as a single byte, matching a C/C++ bool, where the default
        /// would be a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern Boolean IsDeviceConnected ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern Boolean IsDevicePlugged ();

        /// <summary>
        /// The same one-byte marshaling is declared on the bool parameters and out bools throughout
        /// this class.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetAutoReset([MarshalAs(UnmanagedType.I1)] Boolean enabled);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetAutoReset([MarshalAs(UnmanagedType.I1)] out Boolean enabled);

        /// <summary>
        /// UIntPtr maps to a native size_t, 4 or 8 bytes depending on the process. FirmwareData is
        /// unmanaged memory the caller provides.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UpdateFirmware (IntPtr FirmwareData, UIntPtr DataSize, Int32 LineCount, [MarshalAs(UnmanagedType.I1)] Boolean UpdateBootCode);

        /// <summary>
        /// Reports a byte count through nBytes. GetPentaConfig receives only a pointer and no
        /// length, so the caller allocates and frees the unmanaged buffer it passes.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result RequestPentaConfig (ref Int32 nBytes);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetPentaConfig (IntPtr ConfigBuffer);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetPentaConfig (IntPtr ConfigBuffer, Int32 nBytes);

        /// <summary>
        /// [In] byte[] passes the array to native code without copying changes back. nBytes is
        /// passed separately and is not checked against buffer.Length here.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UpdateDevice (DeviceUpdateType updType, [In]byte[] buffer, Int32 nBytes);

        /// <summary>
        /// Returns a raw pointer, and the marshaler neither reads nor frees what it points to.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr GetDllVersion ();

        /// <summary>
        /// ref passes the address of the caller's struct, whose layout must match the native struct
        /// field for field.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetAPIInfo (ref TPSAAPIInfo APIInfo);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetSystemInfo (ref TPSADeviceInfo DeviceInfo);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetSystemInfoFlags (out DeviceInfoFlags DeviceInfoFlags);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetSystemVidPid (out Int32 Vid, out Int32 Pid);

        /// <summary>
        /// Returns the enum directly rather than a Result, so no status code comes with it.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern DeviceType GetDeviceType ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetResolutionInfo (ScanResolution Resolution, out Int32 ImageWidth, out Int32 ImageHeight, out Int32 PixelPerMeterX, out Int32 PixelPerMeterY);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetBatteryChargeLevel (out Int32 Level);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetRealTimeClock (out Int32 year, out Int32 month, out Int32 day, out Int32 hour, out Int32 minute, out Int32 second);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetRealTimeClock (Int32 year, Int32 month, Int32 day, Int32 hour, Int32 minute, Int32 second);

        /// <summary>
        /// Has* calls return a bool directly rather than a Result.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern Boolean HasPropertyString (PropertyKey Key);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetPropertyStringSize (PropertyKey Key, out Int32 BufferSize);

        /// <summary>
        /// Buffer is caller-owned unmanaged memory with BufferSize passed alongside, so the caller
        /// allocates it and frees it after reading.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetPropertyString (PropertyKey Key, IntPtr Buffer, Int32 BufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern Boolean HasPropertyInt (PropertyKey Key);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetPropertyInt (PropertyKey Key, out Int32 Value);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern Boolean HasPropertyUInt (PropertyKey Key);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetPropertyUInt (PropertyKey Key, out UInt32 Value);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern Boolean HasPropertyDouble (PropertyKey Key);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetPropertyDouble (PropertyKey Key, out Double Value);


        /// <summary>
        /// The settings struct is passed by value here and returned through out by the Get variant,
        /// so its layout must match the native parameter in both directions.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetStatusLEDSettings ([MarshalAs(UnmanagedType.I1)] Boolean ActiveState, TPSAStatusLEDSettings StatusLEDSetting);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetStatusLEDSettings ([MarshalAs(UnmanagedType.I1)] Boolean ActiveState, out TPSAStatusLEDSettings StatusLEDSetting);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UseStatusLED([MarshalAs(UnmanagedType.I1)] Boolean Enabled);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetExtStatusLED(LedColor color);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UseExtStatusLED([MarshalAs(UnmanagedType.I1)] Boolean Enabled, [MarshalAs(UnmanagedType.I1)] Boolean UseGreen, Int32 Duration);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetBuzzerSettings2 (TPSABuzzerSettings2 BuzzerSettings);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetBuzzerSettings2 (out TPSABuzzerSettings2 BuzzerSettings);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UseBuzzer ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UseExtBuzzer ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetMode (WaitForDocMode WaitForDocMode);

        /// <summary>
        /// Like GetDeviceType, this returns the enum itself with no Result.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern WaitForDocMode GetMode ();

        /// <summary>
        /// Same lifetime rule as SetupDebug: keep the delegate referenced while native code may
        /// call it. This applies to every callback setup call below.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetupOnDevicePlugCallback (TOnDevicePlug OnPresent);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetupOnDocumentCallback (TOnDocumentInsert OnPresent);


        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetupOnDocumentRemoveCallback (TOnDocumentRemove OnRemove);


        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetupOnOcrCallback (TOnOcrPresent OnPresent);

        /// <summary>
        /// The size comes back as a native size_t. GetOcrOutputDevice then takes a caller pointer
        /// together with a size, so the caller owns that memory between the two calls.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ReadOcrDevice (out RecognitionResult OcrResult, out UIntPtr MrzBufferSize);


        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetOcrOutputDevice (IntPtr MrzBuffer, UIntPtr MrzBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetupOnBarcodeCallback (TOnBarcodePresent OnPresent);


        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetupOnMsrCallback (TOnMsrPresent OnPresent);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetupOnTouchDisplayCallback (TOnTouchDisplay OnTouchDisplay);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result Scan ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ResetScan ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result IsDocumentPresent([MarshalAs(UnmanagedType.I1)] out Boolean DocInPlace);


        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ScanAndCheck([MarshalAs(UnmanagedType.I1)] out Boolean DocInPlace);
        
        
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result EstimateDocumentMotion (LightSource LightSource, out Double Delta);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result CheckUvDullness ([MarshalAs(UnmanagedType.I1)]out Boolean IsDull);


        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UvDullnessTestSetEnabled (UvDullTestType Test, [MarshalAs(UnmanagedType.I1)] Boolean Enabled);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UvDullnessTestGetEnabled (UvDullTestType Test,[MarshalAs(UnmanagedType.I1)] out Boolean Enabled);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UvDullnessTestPerform ();

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UvDullnessTestGetResult (UvDullTestType Test, out UvDullTestResult TestResult);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result UvDullnessTestGetOverallResult (out UvDullTestResult TestResult);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result CheckB900Ink ([MarshalAs(UnmanagedType.I1)] out Boolean InkDetected);



        /// <summary>
        /// Passed in by value and read back through out, so TPSAScanSettingsEx must keep the native
        /// field order and sizes.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetScanSettingsEx(TPSAScanSettingsEx ScanSettings);


        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetScanSettingsEx(out TPSAScanSettingsEx ScanSettings);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetExposureFactor(LightSource LightSource, Double Factor);
        
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetCurrentPixelDensity (out Int32 PixelPerMeterX, out Int32 PixelPerMeterY);

        /// <summary>
        /// The Prepare calls report dimensions and a buffer size but take no buffer; GetRawImage
        /// then takes a caller pointer and a size. The four Prepare variants share this signature
        /// and differ only in name.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareRawImage (LightSource LightSource, ImageOptimize ImageOptimize, out Int32 ImageWidth, out Int32 ImageHeight, out Int32 BitsPerPixel, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareRawFacialImage (LightSource LightSource, ImageOptimize ImageOptimize, out Int32 ImageWidth, out Int32 ImageHeight, out Int32 BitsPerPixel, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareRawClippedDocumentImage (LightSource LightSource, ImageOptimize ImageOptimize, out Int32 ImageWidth, out Int32 ImageHeight, out Int32 BitsPerPixel, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareRawClippedMrzImage (LightSource LightSource, ImageOptimize ImageOptimize, out Int32 ImageWidth, out Int32 ImageHeight, out Int32 BitsPerPixel, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetRawImage (IntPtr ImageBuffer, UIntPtr ImageBufferSize);

        /// <summary>
        /// The same two-step shape is used for BMP, except that only the encoded byte size is
        /// reported.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareBmpImage (LightSource LightSource, ImageOptimize ImageOptimize, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareBmpFacialImage (LightSource LightSource, ImageOptimize ImageOptimize, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareBmpClippedDocumentImage (LightSource LightSource, ImageOptimize ImageOptimize, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareBmpClippedMrzImage (LightSource LightSource, ImageOptimize ImageOptimize, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetBmpImage (IntPtr ImageBuffer, UIntPtr ImageBufferSize);

        /// <summary>
        /// JpegQuality is an Int16 on the native side, so a wider value must be narrowed by the
        /// caller.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareJpegImage (LightSource LightSource, ImageOptimize ImageOptimize, Int16 JpegQuality, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareJpegFacialImage (LightSource LightSource, ImageOptimize ImageOptimize, Int16 JpegQuality, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareJpegClippedDocumentImage (LightSource LightSource, ImageOptimize ImageOptimize, Int16 JpegQuality, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PrepareJpegClippedMrzImage (LightSource LightSource, ImageOptimize ImageOptimize, Int16 JpegQuality, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetJpegImage (IntPtr ImageBuffer, UIntPtr ImageBufferSize);

        /// <summary>
        /// CompressionLevel is likewise passed as an Int16.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PreparePngImage (LightSource LightSource, ImageOptimize ImageOptimize, Int16 CompressionLevel, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PreparePngFacialImage (LightSource LightSource, ImageOptimize ImageOptimize, Int16 CompressionLevel, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PreparePngClippedDocumentImage (LightSource LightSource, ImageOptimize ImageOptimize, Int16 CompressionLevel, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result PreparePngClippedMrzImage (LightSource LightSource, ImageOptimize ImageOptimize, Int16 CompressionLevel, out UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetPngImage (IntPtr ImageBuffer, UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetClippedDocumentShape(out DocumentShape Shape);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetClippedDocumentSizeMillimeters(out Double WidthMm, out Double HeightMm);


        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result AmbientLightAnalyze (ScanResolution Resolution, LightSource LightSource);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result AmbientLightEstimateArtifacts (out Double Proportion);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ThumbnailSetExposureFactor (Double Factor);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ThumbnailRequest (out Int32 Width, out Int32 Height, out UIntPtr ImageBufferSize);

        /// <summary>
        /// Unlike the IntPtr getters above, this takes a managed byte[] marked [Out], so native
        /// writes are visible in the array afterwards. ImageBufferSize is not checked against the
        /// array length here.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ThumbnailGetImage ([Out]byte[] ImageBuffer, UIntPtr ImageBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ThumbnailAmbientEstimateArtifacts (out Double Proportion);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ThumbnailGetResolutionInfo (out Int32 ImageWidth, out Int32 ImageHeight, out Int32 PixelPerMeterX, out Int32 PixelPerMeterY);

        /// <summary>
        /// ReadOcr also reports MrzLength separately from MrzBufferSize, while the Pc and Device
        /// variants report only the size.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ReadOcr (out RecognitionResult OcrResult, out Int32 MrzLength, out UIntPtr MrzBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ReadOcrPc (out RecognitionResult OcrResult, out UIntPtr MrzBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetOcrOutputPc (IntPtr MrzBuffer, UIntPtr MrzBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetOcrOutput (IntPtr MrzBuffer, UIntPtr MrzBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ReadBarcodePc ([MarshalAs(UnmanagedType.I1)] out Boolean BarcodeFound, out UIntPtr BarcodeBufferSize);

        /// <summary>
        /// Uses an [Out] managed array, while GetBarcodeOutput below takes a raw pointer, so the
        /// two need different buffer handling.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetBarcodeOutputPc ([Out]byte[] BarcodeBuffer, UIntPtr BarcodeBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ReadBarcode ([MarshalAs(UnmanagedType.I1)] out Boolean BarcodeFound, out Int32 BarcodeLength, out UIntPtr BarcodeBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetBarcodeOutput (IntPtr BarcodeBuffer, UIntPtr BarcodeBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetBarcodeQueueSize (Int32 QueueSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ReadMsr ([MarshalAs(UnmanagedType.I1)] out Boolean MsrFound, out Int32 MsrLength, out UIntPtr MsrBufferSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetMsrOutput (IntPtr MsrBuffer, UIntPtr MsrBufferSize);

        /// <summary>
        /// LPStr marshals the string as a null-terminated ANSI string in the system code page.
        /// Characters that code page cannot represent do not survive the conversion.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetDisplayText([MarshalAs(UnmanagedType.LPStr)] string DisplayText);

        /// <summary>
        /// The image bytes go in only, with Width and Height passed separately and not checked
        /// against the array length here.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result StoreDisplayImage([In]UInt32 Page, UInt32 Position, [In]byte[] ImageBuffer, UInt32 Width, UInt32 Height);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ClearDisplayImage(UInt32 Page, UInt32 Position);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ShowDisplayImage(UInt32 Page, UInt32 Position);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ShowDisplayImageNoStore([In]byte[] ImageBuffer, UInt32 Width, UInt32 Height);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result GetDisplayDimensions(out UInt32 DisplayWidth, out UInt32 DisplayHeight);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ShowDisplayImageAndText(UInt32 Page, UInt32 Position, [MarshalAs(UnmanagedType.LPStr)] string Text);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result ShowDisplayImageNoStoreAndText([In]byte[] ImageBuffer, UInt32 Width, UInt32 Height, [MarshalAs(UnmanagedType.LPStr)] string Text);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result SetDisplayFont([In]byte[] FontData, UInt32 DataSize);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result CheckDocumentPresentPc (LightSource Light, [MarshalAs(UnmanagedType.I1)] out Boolean DocInPlace);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result LicenseStore([MarshalAs(UnmanagedType.LPStr)] string LicenseText);

        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result LicenseRetrieveSize([MarshalAs(UnmanagedType.LPStr)] string SerialNumber, out Int32 Size);
        
        /// <summary>
        /// A StringBuilder marshaled as LPStr becomes a writable ANSI buffer that is copied back
        /// after the call, and its capacity must cover Size.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result LicenseRetrieve([MarshalAs(UnmanagedType.LPStr)] string SerialNumber, [MarshalAs(UnmanagedType.LPStr)] StringBuilder Buffer, Int32 Size);
        
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result LicenseRemove([MarshalAs(UnmanagedType.LPStr)] string SerialNumber);
        
        /// <summary>
        /// Unlike the other bool outs, this one has no I1 marshaling, so it is read as a four-byte
        /// Win32 BOOL.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result LicenseExists([MarshalAs(UnmanagedType.LPStr)] string SerialNumber, out Boolean Exists);
        
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result LicenseGetCount(out Int32 Count);
        
        /// <summary>
        /// Index is passed through unchecked; nothing here compares it with the count from
        /// LicenseGetCount.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result LicenseGetGuidSize(Int32 Index, out Int32 Size);
        
        /// <summary>
        /// Same StringBuilder rule as LicenseRetrieve: its capacity must cover Size.
        /// </summary>
        [DllImport("PageScanApi.native.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern Result LicenseGetGuid(Int32 Index, [MarshalAs(UnmanagedType.LPStr)] StringBuilder SerialNumber, Int32 Size);
    }
}
