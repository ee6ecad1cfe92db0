/*
 * Sets up the DDA base for swipe readers that use path prefix SR\, with their own type, names and
 * ids, and with display and font support turned off.
 */
using Calrefen.DDA;
using log4net;
using DeviceUpdater.Utils;

namespace DeviceUpdater.Model.Device
{
    internal class DDevApiSwipeReaderDevice : DDevApiDevice
    {
        public DDevApiSwipeReaderDevice() 
            : base(@"SR\*", @"SR\")
        {
            this.deviceType = CalrefenDeviceTypes.DDevApiSwipeReaderDevice;
            this.deviceTypeNames = new string[] { "IDenty chrom", "IDenty chrom mobile", "micro OCR Gen2" };

            this.vid = 0x1ADE;
            // ConnectDevice replaces this pid with the value parsed from the device path whenever
            // a PID is found.
            this.pid = 0x0201;

            this.supportsDisplay = false;
            this.supportsFont = false;
        }
    }
}
