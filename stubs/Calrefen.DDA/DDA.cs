// Stand-in for the maker's SDK Calrefen.DDA (device access for the DDA devices). Not the maker's
// code. It simulates, per STUB_DEVICES, the DDA swipe reader "ddasr" (path SR\VID_1ADE&PID_0201\1)
// and the QueueBuster "queuebuster" (path BGR\VID_1ADE&PID_000F\1, with a display). Each keeps its
// configuration, firmware version (from the firmware file's "FirmwareVersion=x.y" text), boot
// loader version and display font beyond each DDADevice object, and with STUB_STATE_DIR set in
// <dir>/<device>.state; display images are kept for the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Calrefen.Stubs;

namespace Calrefen.DDA
{
    public class DDAException : Exception
    {
        public DDAException(string message) : base(message) { }
    }

    /// <summary>Progress of a device data transfer.</summary>
    public delegate void DDAProgressCallback(int currentStep, int numSteps, string currentTask);

    public static class DDALib
    {
        internal static bool Initialized;

        public static string ApiVersion { get { return "1.0"; } }
        public static string ApiCompileDate { get { return "Jan  1 2020"; } }
        public static string ApiCompileTime { get { return "00:00:00"; } }

        public static void Initialize()
        {
            Initialized = true;
        }

        public static void Terminate()
        {
            Initialized = false;
        }

        internal static void CheckInitialized()
        {
            if (!Initialized)
                throw new DDAException("DDALib is not initialized");
        }
    }

    public static class DDADeviceManager
    {
        // path -> stand-in device name
        internal static readonly Dictionary<string, string> Devices = new Dictionary<string, string>
        {
            { @"SR\VID_1ADE&PID_0201\1", "ddasr" },
            { @"BGR\VID_1ADE&PID_000F\1", "queuebuster" },
        };

        private static string deviceFilter = "";
        private static Regex filter;

        /// <summary>Regular expression the listed device paths must match.</summary>
        public static string DeviceFilter
        {
            get { return deviceFilter; }
            set
            {
                deviceFilter = value ?? "";
                filter = new Regex(deviceFilter);
            }
        }

        public static string[] EnumDevices()
        {
            DDALib.CheckInitialized();
            return Devices.Where(d => StubState.Plugged(d.Value) && (filter == null || filter.IsMatch(d.Key)))
                .Select(d => d.Key).ToArray();
        }

        public static DDADevice CreateDevice(string devicePath)
        {
            DDALib.CheckInitialized();
            string name;
            if (devicePath == null || !Devices.TryGetValue(devicePath, out name))
                throw new DDAException("Unknown device " + devicePath);
            return new DDADevice(name);
        }
    }

    [Flags]
    public enum DDADeviceDataFlag
    {
        None = 0,
        Configuration = 1,
        Firmware = 2,
        Bootloader = 4,
        Font = 8,
    }

    public class DDADeviceData
    {
        public DDADeviceDataFlag Flags { get; set; }
        public byte[] Configuration { get; set; }
        public byte[] Firmware { get; set; }
        public byte[] Bootloader { get; set; }
        public byte[] Font { get; set; }
    }

    public class DDADevice : IDisposable
    {
        internal readonly string Name;
        private bool connected;

        internal DDADevice(string name)
        {
            Name = name;
        }

        public string SerialNumber { get { return Info("SerialNumber", Name == "ddasr" ? "SR0000001" : "QB0000001"); } }
        public string ProductionId { get { return Info("ProductionId", Name == "ddasr" ? "P0201" : "P000F"); } }
        public byte[] PcbRevision { get { CheckConnected(); return StubState.GetBytes(Name, "PcbRevision", "000100"); } }
        public string FirmwareVersion { get { return Info("FirmwareVersion", "1.0"); } }
        public string FirmwareCompileDate { get { return Info("FirmwareDate", "2020-01-01"); } }
        public string FirmwareCompileTime { get { return Info("FirmwareTime", "00:00:00"); } }

        public void Connect()
        {
            if (!StubState.Plugged(Name))
                throw new DDAException("Device not plugged");
            connected = true;
        }

        public bool IsConnected()
        {
            return connected && StubState.Plugged(Name);
        }

        public void Disconnect()
        {
            connected = false;
        }

        /// <summary>Restarts the device; the connection ends.</summary>
        public void Reset()
        {
            CheckConnected();
            connected = false;
        }

        public void RetrieveDeviceData(DDADeviceData data, DDAProgressCallback progress)
        {
            CheckConnected();
            if ((data.Flags & DDADeviceDataFlag.Configuration) != 0)
                data.Configuration = StubState.GetBytes(Name, "Config");
            if (progress != null)
                progress(1, 1, "Retrieving device data");
        }

        public void UpdateDeviceData(DDADeviceData data, DDAProgressCallback progress)
        {
            CheckConnected();
            if ((data.Flags & DDADeviceDataFlag.Configuration) != 0)
            {
                if (data.Configuration == null || data.Configuration.Length == 0)
                    throw new DDAException("No configuration data");
                Transfer(progress, "Writing configuration");
                StubState.SetBytes(Name, "Config", data.Configuration);
            }
            if ((data.Flags & DDADeviceDataFlag.Firmware) != 0)
            {
                string version = data.Firmware == null ? null : StubState.FindValue(data.Firmware, "FirmwareVersion");
                if (version == null || version.IndexOf('.') < 1)
                    throw new DDAException("Invalid firmware file");
                Transfer(progress, "Writing firmware");
                StubState.Set(Name, "FirmwareVersion", version);
                StubState.Set(Name, "FirmwareDate", StubState.FindValue(data.Firmware, "CompileDate") ?? DateTime.Now.ToString("yyyy-MM-dd"));
                StubState.Set(Name, "FirmwareTime", StubState.FindValue(data.Firmware, "CompileTime") ?? DateTime.Now.ToString("HH:mm:ss"));
            }
            if ((data.Flags & DDADeviceDataFlag.Bootloader) != 0)
            {
                string version = data.Bootloader == null ? null : StubState.FindValue(data.Bootloader, "BootloaderVersion");
                if (version == null)
                    throw new DDAException("Invalid boot loader file");
                Transfer(progress, "Writing boot loader");
                StubState.Set(Name, "BootloaderVersion", version);
            }
            if ((data.Flags & DDADeviceDataFlag.Font) != 0)
            {
                if (data.Font == null || data.Font.Length == 0)
                    throw new DDAException("No font data");
                if (Name != "queuebuster")
                    throw new DDAException("Device has no display");
                Transfer(progress, "Writing font");
                StubState.SetBytes(Name, "Font", data.Font);
            }
        }

        public void Dispose()
        {
            connected = false;
        }

        internal void CheckConnected()
        {
            if (!IsConnected())
                throw new DDAException("Device not connected");
        }

        private string Info(string key, string fallback)
        {
            CheckConnected();
            return StubState.Get(Name, key, fallback);
        }

        private static void Transfer(DDAProgressCallback progress, string task)
        {
            for (int step = 1; step <= 10; step++)
            {
                Thread.Sleep(20);
                if (progress != null)
                    progress(step, 10, task);
            }
        }
    }

    public enum DDADisplayShowFlag
    {
        ImageAddressOnly = 1,
    }

    public class DDADisplayImage
    {
        public DDADisplayImage(int address) : this(address, null) { }

        public DDADisplayImage(int address, byte[] data)
        {
            Address = address;
            Data = data;
        }

        public int Address { get; private set; }
        public byte[] Data { get; private set; }
    }

    /// <summary>A device's display; the images stored in it are kept for the process.</summary>
    public class DDADisplay
    {
        // device name -> (image address -> RGB data)
        private static readonly Dictionary<string, Dictionary<int, byte[]>> images = new Dictionary<string, Dictionary<int, byte[]>>();
        private readonly DDADevice device;

        public DDADisplay(DDADevice device, int displayIndex)
        {
            this.device = device;
        }

        public int ImageAddress { get; set; }
        public DDADisplayShowFlag ShowFlags { get; set; }

        public void StoreDisplayImage(DDADisplayImage image)
        {
            if (image.Data == null || image.Data.Length == 0)
                throw new DDAException("No image data");
            lock (images)
                Images()[image.Address] = image.Data;
        }

        public void ClearDisplayImage(DDADisplayImage image)
        {
            lock (images)
                Images().Remove(image.Address);
        }

        /// <summary>Shows the stored image at ImageAddress.</summary>
        public void UseDisplay()
        {
            lock (images)
                if (!Images().ContainsKey(ImageAddress))
                    throw new DDAException(string.Format("No image at address 0x{0:X4}", ImageAddress));
            StubState.Set(device.Name, "ShownImage", ImageAddress.ToString(), false);
        }

        private Dictionary<int, byte[]> Images()
        {
            if (device == null)
                throw new DDAException("No device");
            device.CheckConnected();
            if (device.Name != "queuebuster")
                throw new DDAException("Device has no display");
            Dictionary<int, byte[]> list;
            if (!images.TryGetValue(device.Name, out list))
                images[device.Name] = list = new Dictionary<int, byte[]>();
            return list;
        }
    }
}
