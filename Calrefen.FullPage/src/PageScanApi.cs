/*
 * Exposes a native page-scanning device library as static methods that return integer result
 * codes, with psaSuccess marking success, and connects its logging to a managed DebugHandler. Most
 * methods forward one call to Dll and cast the result to int, so callers check each code instead
 * of catching exceptions. Byte-array methods pin the array for the length of the native call.
 * SetupDebugHandler stores the handler and a shared callback delegate in static fields; the native
 * library then calls OnDebug, which translates its log level before passing the message on.
 */
using System;
using System.Runtime.InteropServices;

namespace Calrefen.FullPage
{
    /// <summary>
    /// Receives the log messages of the native API (see <see cref="PageScanApi.SetupDebugHandler"/>).
    /// </summary>
    public abstract class DebugHandler
    {
        /// <param name="Level">One of PageScanApi.debugNotice, debugSystem, debugError.</param>
        public abstract void OnEvent(int Timestamp, string Thread, string Domain, int Level, string Function, string Message);
    }

    /// <summary>
    /// Flat interface over the native API that returns its result codes instead of throwing.
    /// </summary>
    public static class PageScanApi
    {
        public const int psaSuccess = (int)Result.Success;

        public const int debugNone = (int)DebugLevel.None;
        public const int debugNotice = (int)DebugLevel.Notice;
        public const int debugSystem = (int)DebugLevel.System;
        public const int debugError = (int)DebugLevel.Error;

        public const uint supportGraphicalDisplay = (uint)DeviceInfoFlags.GraphicalDisplay;

        static DebugHandler debugHandler;
        /// <summary>
        /// Kept in a static field so the delegate handed to the native library stays reachable and
        /// is not garbage-collected while native code can still call it; it is created once and
        /// reused on later setups.
        /// </summary>
        static TOnDebug debugProxy;

        // The native levels are LogLevel values: errors map to debugError, warnings and
        // information to debugSystem, debug and trace output to debugNotice.
        private static void OnDebug(int Timestamp, string Thread, string Domain, int Level, string Function, string Message)
        {
            // Reads the field into a local once, so a concurrent SetupDebugHandler(null) between
            // the null check and the call cannot cause a null dereference.
            DebugHandler handler = debugHandler;
            if (handler == null)
                return;
            int level = Level <= (int)LogLevel.Error ? debugError : Level <= (int)LogLevel.Info ? debugSystem : debugNotice;
            handler.OnEvent(Timestamp, Thread, Domain, level, Function, Message);
        }

        public static void SetupDebugHandler(DebugHandler handler, int level)
        {
            debugHandler = handler;
            // A null handler, or a level of debugNone or lower, switches native logging off; the
            // field is still updated first, so OnDebug also drops any message that arrives late.
            if (handler == null || level <= debugNone)
            {
                Dll.SetupDebug(null, (int)LogLevel.Off);
                return;
            }
            if (debugProxy == null)
                debugProxy = new TOnDebug(OnDebug);
            // Sets the most verbose native level to forward: debugNotice allows everything up to
            // Trace, debugSystem up to Info, and any other positive level only errors.
            LogLevel maxLevel = level == debugNotice ? LogLevel.Trace : level == debugSystem ? LogLevel.Info : LogLevel.Error;
            Dll.SetupDebug(debugProxy, (int)maxLevel);
        }

        public static bool IsDevicePlugged() { return Dll.IsDevicePlugged(); }

        public static bool IsDeviceConnected() { return Dll.IsDeviceConnected(); }

        public static int ConnectToDevice() { return (int)Dll.ConnectToDevice(); }

        public static int DisconnectFromDevice() { return (int)Dll.DisconnectFromDevice(); }

        public static int ResetDevice() { return (int)Dll.ResetDevice(); }

        public static int GetSystemVidPid(out int vid, out int pid) { return (int)Dll.GetSystemVidPid(out vid, out pid); }

        public static int GetAPIInfo(ref TPSAAPIInfo info) { return (int)Dll.GetAPIInfo(ref info); }

        public static int GetSystemInfo(ref TPSADeviceInfo info) { return (int)Dll.GetSystemInfo(ref info); }

        /// <summary>
        /// Marshal.PtrToStringAnsi returns null when the native pointer is zero.
        /// </summary>
        public static string GetDllVersion() { return Marshal.PtrToStringAnsi(Dll.GetDllVersion()); }

        public static int GetSystemInfoFlags(out uint flags)
        {
            DeviceInfoFlags value;
            // flags receives whatever the native call wrote, even when the result is not
            // psaSuccess.
            int result = (int)Dll.GetSystemInfoFlags(out value);
            flags = (uint)value;
            return result;
        }

        public static int RequestPentaConfig(out int size)
        {
            // size must be assigned because it is an out parameter, and it is then passed by ref,
            // so the native side starts from zero.
            size = 0;
            return (int)Dll.RequestPentaConfig(ref size);
        }

        public static int GetPentaConfig(byte[] buffer)
        {
            // Pinning keeps the array from moving while native code holds its address; the finally
            // frees the handle even when the call throws.
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try { return (int)Dll.GetPentaConfig(handle.AddrOfPinnedObject()); }
            finally { handle.Free(); }
        }

        public static int SetPentaConfig(byte[] buffer, int size)
        {
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try { return (int)Dll.SetPentaConfig(handle.AddrOfPinnedObject(), size); }
            finally { handle.Free(); }
        }

        public static int UpdateFirmware(byte[] data, uint size, int lineCount, bool updateBootCode)
        {
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            // The uint size is widened to UIntPtr to match the native size type.
            try { return (int)Dll.UpdateFirmware(handle.AddrOfPinnedObject(), (UIntPtr)size, lineCount, updateBootCode); }
            finally { handle.Free(); }
        }

        public static int StoreDisplayImage(uint page, uint position, byte[] image, uint width, uint height)
        {
            return (int)Dll.StoreDisplayImage(page, position, image, width, height);
        }

        public static int ShowDisplayImage(uint page, uint position) { return (int)Dll.ShowDisplayImage(page, position); }

        public static int ClearDisplayImage(uint page, uint position) { return (int)Dll.ClearDisplayImage(page, position); }

        public static int SetDisplayFont(byte[] font, uint size) { return (int)Dll.SetDisplayFont(font, size); }
    }
}
