// Stand-in for the maker's SDK Calrefen.SwipeReaderVcomAPI (the MPR8200 swipe reader's virtual COM
// port API). Not the maker's code. It simulates the swipe reader "mpr8200" of STUB_DEVICES while it
// sits in VCOM mode (USB VID 0x0744, PID 0x001D): VComGotoVendorMode switches it to vendor mode,
// where Calrefen.SwipeReaderDevAPI reaches it. "mpr8200vendor" in STUB_DEVICES: the same reader,
// already in vendor mode. The mode is kept per process (a new process sees a freshly plugged reader).
using Calrefen.Stubs;

namespace Calrefen.SwipeReaderVcomAPI
{
    /// <summary>Receives the API's log messages (level 1 debug, 2 info, 3 error).</summary>
    public abstract class DebugHandler
    {
        protected DebugHandler() { }

        public abstract void OnEvent(int nTimestamp, string cDomain, int nLevel, string cFunction, string cTemp);
    }

    public static class MPR8200Vcom_ApiIntf
    {
        internal const string Device = "mpr8200";
        private const int VcomVid = 0x0744, VcomPid = 0x001D;

        private static DebugHandler debugHandler;
        private static int debugLevel;
        private static bool open;

        /// <summary>Sets the handler that gets the messages up to <paramref name="level"/> (0: none); null removes it.</summary>
        public static void SetupDebugHandler(DebugHandler handler, int level)
        {
            debugHandler = handler;
            debugLevel = level;
            Log(2, "SetupDebugHandler", "debug handler set, level " + level);
        }

        public static bool VComOpen(int vid, int pid)
        {
            open = vid == VcomVid && pid == VcomPid && Mode() == "vcom";
            Log(open ? 1 : 3, "VComOpen", string.Format("VID 0x{0:X4} PID 0x{1:X4}: {2}", vid, pid, open ? "port opened" : "no device in VCOM mode"));
            return open;
        }

        /// <summary>Tells the reader to re-enumerate in vendor mode; its VCOM port then is gone.</summary>
        public static bool VComGotoVendorMode()
        {
            if (!open)
            {
                Log(3, "VComGotoVendorMode", "port not open");
                return false;
            }
            StubState.Set(Device, "Mode", "vendor", false);
            Log(2, "VComGotoVendorMode", "reader switched to vendor mode");
            return true;
        }

        public static bool VComClose()
        {
            bool wasOpen = open;
            open = false;
            Log(1, "VComClose", wasOpen ? "port closed" : "port was not open");
            return wasOpen;
        }

        public static bool VComIsOpen()
        {
            return open;
        }

        private static string Mode()
        {
            if (!StubState.Plugged(Device) && !StubState.Plugged(Device + "vendor"))
                return "unplugged";
            return StubState.Get(Device, "Mode", StubState.Plugged(Device + "vendor") && System.Environment.GetEnvironmentVariable("STUB_DEVICES") != null ? "vendor" : "vcom");
        }

        private static void Log(int level, string function, string message)
        {
            DebugHandler handler = debugHandler;
            if (handler != null && level <= debugLevel)
                handler.OnEvent(System.Environment.TickCount, "VCOM", level, function, message);
        }
    }
}
