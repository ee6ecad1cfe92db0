// Stand-in for the maker's SDK Calrefen.SwipeReaderDevAPI (the MPR8200 swipe reader's vendor-mode
// device API). Not the maker's code. It simulates, per STUB_DEVICES, the swipe reader "mpr8200"
// (USB VID 0x1AC2, PID 0x0030; reachable here only once Calrefen.SwipeReaderVcomAPI switched it to
// vendor mode, or when "mpr8200vendor" is listed) and the composite device "bgr04" (PID 0x0101).
// Each keeps its configuration and firmware version (from the firmware file's "FirmwareVersion=x.y"
// text) for the process, and with STUB_STATE_DIR set in <dir>/<device>.state.
using System;
using System.Linq;
using System.Threading;
using Calrefen.Stubs;

namespace Calrefen.SwipeReaderDevAPI
{
    /// <summary>Receives the API's log messages (level 1 debug, 2 info, 3 error).</summary>
    public abstract class DebugHandler
    {
        protected DebugHandler() { }

        public abstract void OnEvent(int nTimestamp, string cDomain, int nLevel, string cFunction, string cTemp);
    }

    /// <summary>Gets the progress and the end of UpdateFirmwareExDotNet.</summary>
    public abstract class UpdateInfoHandler
    {
        protected UpdateInfoHandler() { }

        /// <summary>Update progress in percent (0..100).</summary>
        public abstract void OnProgress(int percent);

        /// <summary>The update has ended (called only when UpdateFirmwareExDotNet returns true).</summary>
        public abstract void OnFinished(bool success, string statusText);
    }

    public class OptionalData
    {
    }

    public class TAPIInfo
    {
        public int APIVersion { get; set; }
        public int APINumber { get; set; }
        public string CompileDate { get; set; }
        public string CompileTime { get; set; }
    }

    public class TFwInfo
    {
        public int FirmwareVersion { get; set; }
        public int FirmwareNumber { get; set; }
        public string CompileDate { get; set; }
        public string CompileTime { get; set; }
    }

    public static class ApiIntf
    {
        private const int Vid = 0x1AC2;
        private static DebugHandler debugHandler;
        private static int debugLevel;
        private static string openDevice;   // device name behind the open handle, null: closed

        public static void SetupDebugHandler(DebugHandler handler, int level)
        {
            debugHandler = handler;
            debugLevel = level;
            Log(2, "SetupDebugHandler", "debug handler set, level " + level);
        }

        public static bool OpenDevice(int vid, int pid)
        {
            string device = vid != Vid ? null : pid == 0x0030 ? "mpr8200" : pid == 0x0101 ? "bgr04" : null;
            openDevice = device != null && InVendorMode(device) ? device : null;
            Log(openDevice != null ? 1 : 3, "OpenDevice", string.Format("VID 0x{0:X4} PID 0x{1:X4}: {2}", vid, pid, openDevice != null ? "opened" : "no device in vendor mode"));
            return openDevice != null;
        }

        public static bool CloseDevice()
        {
            bool wasOpen = openDevice != null;
            openDevice = null;
            Log(1, "CloseDevice", wasOpen ? "closed" : "not open");
            return wasOpen;
        }

        public static bool IsDeviceOpen()
        {
            return openDevice != null;
        }

        /// <summary>Restarts the device: the swipe reader comes back in VCOM mode. The handle stays open until CloseDevice.</summary>
        public static bool Reset()
        {
            if (!Ready("Reset"))
                return false;
            if (openDevice == "mpr8200")
                StubState.Set(openDevice, "Mode", "vcom", false);
            Log(2, "Reset", openDevice + " restarted");
            return true;
        }

        public static bool GetAPIVersion(TAPIInfo info)
        {
            info.APIVersion = 1;
            info.APINumber = 0;
            info.CompileDate = "Jan  1 2020";
            info.CompileTime = "00:00:00";
            return true;
        }

        public static bool GetFirmwareVersion(TFwInfo info)
        {
            if (!Ready("GetFirmwareVersion"))
                return false;
            string[] version = StubState.Get(openDevice, "FirmwareVersion", "1.0").Split('.');
            info.FirmwareVersion = ParseNumber(version[0]);
            info.FirmwareNumber = version.Length > 1 ? ParseNumber(version[1]) : 0;
            info.CompileDate = StubState.Get(openDevice, "FirmwareDate", "2020-01-01");
            info.CompileTime = StubState.Get(openDevice, "FirmwareTime", "00:00:00");
            return true;
        }

        /// <summary>Reads the device configuration into the API; gives its length.</summary>
        public static bool RequestConfiguration(out int length)
        {
            length = 0;
            if (!Ready("RequestConfiguration"))
                return false;
            length = StubState.GetBytes(openDevice, "Config").Length;
            Log(1, "RequestConfiguration", length + " bytes");
            return true;
        }

        /// <summary>Copies the configuration read by RequestConfiguration into <paramref name="buffer"/>.</summary>
        public static bool TransmitConfiguration(byte[] buffer)
        {
            if (!Ready("TransmitConfiguration"))
                return false;
            byte[] config = StubState.GetBytes(openDevice, "Config");
            Array.Copy(config, buffer, Math.Min(config.Length, buffer.Length));
            return true;
        }

        public static bool UpdateConfiguration(byte[] data, int length)
        {
            if (!Ready("UpdateConfiguration"))
                return false;
            if (data == null || length <= 0 || length > data.Length)
            {
                Log(3, "UpdateConfiguration", "no configuration data");
                return false;
            }
            StubState.SetBytes(openDevice, "Config", data.Take(length).ToArray());
            Log(2, "UpdateConfiguration", length + " bytes stored");
            return true;
        }

        /// <summary>
        /// Sends a firmware (or, with <paramref name="bootloader"/>, a boot loader) file. Returns false
        /// when the update could not start; otherwise the handler gets the progress and the end.
        /// </summary>
        public static bool UpdateFirmwareExDotNet(byte[] data, int length, bool bootloader, UpdateInfoHandler handler, OptionalData optionalData)
        {
            if (!Ready("UpdateFirmwareExDotNet"))
                return false;
            string key = bootloader ? "BootloaderVersion" : "FirmwareVersion";
            string version = data == null ? null : StubState.FindValue(data.Take(length).ToArray(), key);
            if (version == null)
            {
                Log(3, "UpdateFirmwareExDotNet", "no " + key + "= in the file: rejected");
                return false;
            }
            for (int percent = 0; percent <= 100; percent += 10)
            {
                if (handler != null)
                    handler.OnProgress(percent);
                Thread.Sleep(20);
            }
            StubState.Set(openDevice, key, version);
            if (!bootloader)
            {
                byte[] file = data.Take(length).ToArray();
                StubState.Set(openDevice, "FirmwareDate", StubState.FindValue(file, "CompileDate") ?? DateTime.Now.ToString("yyyy-MM-dd"));
                StubState.Set(openDevice, "FirmwareTime", StubState.FindValue(file, "CompileTime") ?? DateTime.Now.ToString("HH:mm:ss"));
            }
            Log(2, "UpdateFirmwareExDotNet", key + " " + version + " written");
            if (handler != null)
                handler.OnFinished(true, (bootloader ? "Boot loader " : "Firmware ") + version + " written");
            return true;
        }

        private static bool InVendorMode(string device)
        {
            if (device == "bgr04")
                return StubState.Plugged(device);
            if (!StubState.Plugged(device) && !StubState.Plugged(device + "vendor"))
                return false;
            string start = StubState.Plugged(device + "vendor") && Environment.GetEnvironmentVariable("STUB_DEVICES") != null ? "vendor" : "vcom";
            return StubState.Get(device, "Mode", start) == "vendor";
        }

        private static bool Ready(string function)
        {
            if (openDevice != null && InVendorMode(openDevice))
                return true;
            Log(3, function, openDevice == null ? "device not open" : "device not responding");
            return false;
        }

        private static int ParseNumber(string text)
        {
            int value;
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? Convert.ToInt32(text.Substring(2), 16)
                : int.TryParse(text, out value) ? value : 0;
        }

        private static void Log(int level, string function, string message)
        {
            DebugHandler handler = debugHandler;
            if (handler != null && level <= debugLevel)
                handler.OnEvent(Environment.TickCount, "DEVAPI", level, function, message);
        }
    }
}
