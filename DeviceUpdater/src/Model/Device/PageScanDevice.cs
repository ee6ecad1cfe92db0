/*
 * Talks to a PageScan-family device through the PageScanApi wrapper and through direct native
 * calls into PageScanApi.dll. ConnectDevice first drops any old session and then connects. When
 * the device is plugged in but not yet connected, it may ask the user first. On success it calls
 * GetDeviceInfo, which fills in the version, serial and revision fields and probes display, clock
 * and SCR-mode support, overwriting flags the constructor set. Config, firmware and bootloader
 * writes run on a BackgroundWorker held in asyncWorker and report back through the Update* events.
 * The display, clock and EEPROM helpers call the native API directly and block until it returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DeviceUpdater.Controller;
using DeviceUpdater.Controller.API;
using DeviceUpdater.Utils;
using DeviceUpdater.View;
using Vcom.Devices;
using log4net;
using System.Drawing;
using Calrefen.FullPage;
using System.ComponentModel;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Device model for the PageScan device type; the capability flags it exposes are partly fixed
    /// in the constructor and partly decided at connect time.
    /// </summary>
    public class PageScanDevice : CalrefenDevice
    {
        /// <summary>
        /// One logger shared by every instance; the enter and leave traces in each method are built
        /// only when debug logging is on.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PageScanDevice));
        #region internal device functions

        /// <summary>
        /// Reads the device real-time clock into six integers; a return value of 0 is taken as
        /// success both by the clock probe in GetDeviceInfo and in SetDeviceClock.
        /// </summary>
        [DllImport("PageScanApi.dll")]
        private static extern int ExUtilsGetRealTimeClock(out int year, out int month, out int day, out int hour, out int minute, out int second);

        [DllImport("PageScanApi.dll")]
        private static extern int ExUtilsSetRealTimeClock(int year, int month, int day, int hour, int minute, int second);

        /// <summary>
        /// Reports how many bytes an EEPROM key holds; GetKeyValue calls it first so it can size
        /// the unmanaged buffer passed to ExUtilsGetEepromValue.
        /// </summary>
        [DllImport("PageScanApi.dll")]
        private static extern int ExUtilsGetEepromValueSize(int key, ref int size, byte flags);

        [DllImport("PageScanApi.dll")]
        private static extern int ExUtilsGetEepromValue(int key, IntPtr buffer, int size, byte flags);

        [DllImport("PageScanApi.dll")]
        private static extern int ExUtilsSetEepromValue(int key, String buffer, int size, byte flags);

        /// <summary>
        /// Called only by SwitchScrMode, which always passes 0 as resetTime.
        /// </summary>
        [DllImport("PageScanApi.dll")]
        private static extern int ExUtilsSetRfidOperationMode(int mode, int resetTime);

        /// <summary>
        /// GetDeviceInfo calls this only to see whether it succeeds; the mode it returns is
        /// discarded.
        /// </summary>
        [DllImport("PageScanApi.dll")]
        private static extern int ExUtilsGetRfidOperationMode(out int mode);

        #endregion

        #region events

        /// <summary>
        /// These events are raised from inside the DoWork handlers, so subscribers run on the
        /// worker thread, not on the thread that called SetConfig, SetFirmware or SetBootloader.
        /// </summary>
        public override event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;
        public override event EventHandler<UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> ConfigUpdateFinished;
        public override event EventHandler<UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> BootloaderUpdateFinished;
        #endregion

        /// <summary>
        /// These are defaults only: a successful connect replaces vid and pid with the values the
        /// device reports, and GetDeviceInfo may turn on supportsDisplay, supportsClock and
        /// supportsScrMaintenance.
        /// </summary>
        public PageScanDevice()
        {
            deviceType = CalrefenDeviceTypes.PageScanDevice;
            vid = 6850;
            pid = 15;
            supportsConfigGet = true;
            supportsConfigSet = true;
            supportsFirmware = true;
            supportsBootloader = true;
            supportsEeprom = true;
            supportsDisplay = false;
            supportsClock = false;
            supportsScrMaintenance = false;
            hasSerialNumber = true;
        }
        private UpdateProgressType progressSimulationType;


        #region connect/disconnect

        protected override bool ConnectDevice()
        {
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));

            // Any exception in the connect sequence lands in the outer catch below and yields
            // false.
            try
            {
                try
                {
                    // Closes any earlier session before connecting again; a failure here is
                    // ignored so the connect attempt still goes ahead.
                    Disconnect();
                }
                catch (Exception ex)
                {
                }

                // Reset up front so every path that does not reach a successful ConnectToDevice
                // returns false.
                connected = false;
                // Two paths: plugged but not connected may prompt the user; every other state,
                // including already connected, tries a silent connect below.
                if ((PageScanApi.IsDevicePlugged() == true) && (PageScanApi.IsDeviceConnected() == false))
                {
                    log.Debug(deviceType.ToString() + " device is plugged but not connected. Connecting device...");
                    int retCode = 0;
                    // Because || short-circuits, the Yes/No dialog appears only in normal
                    // execution mode when no update package is being handled; answering No leaves
                    // connected false.
                    if ((MainController.Instance.DeviceUpdatePackageHandlingProgress == true)
                        ||
                        (MainController.Instance.ExecutionMode != ExecModes.Normal)
                        ||
                        (MainController.Instance.GuiMessage("CALREFEN PageScan device detected.\r\n\r\nPageScan device type represents following CALREFEN devices:\r\n\r\n-PENTA\r\n-BGR05 GRSK/BPV/SBG\r\n-BGR06 BGR 50X pro\r\n-Device on boot loader\r\n\r\nConnect to device? \r\n\r\nYes = connect to device\r\nNo = continue searching devices", "PageScan device detected", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        )
                    {
                        // Only psaSuccess counts as connected; any other code is logged and, on
                        // this path, also shown to the user.
                        retCode = PageScanApi.ConnectToDevice();
                        if (retCode == PageScanApi.psaSuccess)
                        {
                            log.Debug(deviceType.ToString() + " device is connected. Receiving device information...");
                            // Device info is read before connected is set, so its fields are
                            // already filled when the caller sees true.
                            GetDeviceInfo();
                            log.Debug("Receiving PID / VID...");
                            // Overwrites the constructor's vid and pid with the ids the device
                            // reports.
                            PageScanApi.GetSystemVidPid(out vid, out pid);
                            connected = true;
                        }
                        else
                        {
                            log.Error("Connecting device " + deviceType.ToString() + " failed with error code " + retCode);
                            connected = false;
                            MainController.Instance.GuiMessage("Connecting device " + deviceType.ToString() + " failed with error code " + retCode, "Error connecting device", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        connected = false;
                    }
                }
                else
                {
                    // Reached when nothing is detected as plugged, or the device already counts as
                    // connected; a failure here is only logged, with no dialog.
                    log.Info("No device plugged. Trying to connect anyway");
                    int retCode = PageScanApi.ConnectToDevice();
                    if (retCode == PageScanApi.psaSuccess)
                    {
                        log.Debug(deviceType.ToString() + " device is connected. Receiving device information...");
                        GetDeviceInfo();
                        log.Debug("Receiving PID / VID...");
                        PageScanApi.GetSystemVidPid(out vid, out pid);
                        connected = true;
                    }
                    else
                    {
                        log.Error("Connecting device " + deviceType.ToString() + " failed with error code " + retCode);
                        connected = false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                connected = false;
            }
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), connected));
            return connected;
        }

        /// <summary>
        /// Returns true only when DisconnectFromDevice returns psaSuccess; on any other code
        /// connected stays true, and on an exception connected is left as it was.
        /// </summary>
        protected override bool DisconnectDevice()
        {
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            //ReturnCode
            bool ret = false;

            try
            {
                this.connected = (PageScanApi.psaSuccess != PageScanApi.DisconnectFromDevice());
                ret = !this.connected;
            }
            catch (System.Exception e)
            {
                log.Error(e);
                ret = false;
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), ret));

            return ret;
        }

        #endregion connect/disconnect

        #region connection commands

        /// <summary>
        /// Resets the device. Only when the reset succeeds does it drop the session through
        /// Disconnect. A failed reset, or an exception, returns false and leaves the session open.
        /// </summary>
        public override bool Reboot()
        {
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));

            bool ret = false;
            try
            {
                ret = (Calrefen.FullPage.PageScanApi.ResetDevice() == PageScanApi.psaSuccess);
                if (ret) { Disconnect(); };
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), ret));

            return ret;
        }

        #endregion connection commands

        /// <summary>
        /// Fills the version, serial and capability fields from the device. The outer catch only
        /// logs, so any fields set before a failure keep their new values.
        /// </summary>
        public override void GetDeviceInfo()
        {
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            try
            {
                TPSAAPIInfo apiInfo = new TPSAAPIInfo();
                String version;
                TPSADeviceInfo deviceInfo = new TPSADeviceInfo();
                PageScanApi.GetAPIInfo(ref apiInfo);
                PageScanApi.GetSystemInfo(ref deviceInfo);
                // Both numbers become 8-digit upper-case hex, so Version 0x1020304 gives
                // "01020304".
                this.firmwareMajorHex = String.Format("{0:X}", deviceInfo.Version).PadLeft(8, '0');
                this.firmwareMinorHex = String.Format("{0:X}", deviceInfo.Number).PadLeft(8, '0');
                // Only the top byte of Version picks the format for both numbers. Version
                // 0x00000105 gives hex "00000105", which starts with "00", so major becomes "261"
                // in decimal. Version 0x01020304 keeps major "01020304" as hex.
                if (String.Format("{0:X}", deviceInfo.Version).PadLeft(8, '0').StartsWith("00") == true)
                {
                    this.firmwareMajor = deviceInfo.Version.ToString();
                    this.firmwareMinor = deviceInfo.Number.ToString();
                }
                else
                {
                    this.firmwareMajor = this.firmwareMajorHex;
                    this.firmwareMinor = this.firmwareMinorHex;
                }
                // The compile date and time arrive as fixed-size byte arrays; trailing NUL padding
                // is trimmed before the two parts are joined with a space.
                this.firmwareCompileDateTime = Encoding.ASCII.GetString(deviceInfo.CompileDate).TrimEnd('\0') + " " + Encoding.ASCII.GetString(deviceInfo.CompileTime).TrimEnd('\0');
                this.api = "PageScanApi";
                version = PageScanApi.GetDllVersion();
                // The DLL version string wins when it has a dot and is split at the first one, so
                // "3.12.1" gives major "3" and minor "12.1". Otherwise the numbers from the API
                // info struct are used.
                if ((!string.IsNullOrEmpty(version)) && (version.Contains(".")))
                {
                    this.apiMajor = version.Substring(0, version.IndexOf("."));
                    this.apiMinor = version.Substring(version.IndexOf(".") + 1);
                }
                else
                {
                    this.apiMajor = apiInfo.Version.ToString();
                    this.apiMinor = apiInfo.Number.ToString();
                }
                this.apiCompileDateTime = Encoding.ASCII.GetString(apiInfo.CompileDate).TrimEnd('\0') + " " + Encoding.ASCII.GetString(apiInfo.CompileTime).TrimEnd('\0');

                ASCIIEncoding encoding = new ASCIIEncoding();
                //serialno
                byte[] valueBuffer = GetKeyValue(EepromKeys.SerialNo);
                this.serialNo = encoding.GetString(valueBuffer);
                //hwconf
                byte[] prodIdValueBuffer = GetKeyValue(EepromKeys.ProdId);
                this.prodId = encoding.GetString(prodIdValueBuffer);
                //pcbrev
                byte[] pcbRevValueBuffer = GetKeyValue(EepromKeys.PcbRev);
                // A PCB revision is formed only from a 3-byte value. Byte 0 is skipped and bytes 1
                // and 2 are printed in decimal, so {x, 2, 7} gives "2.7". Any other length gives
                // "".
                if (pcbRevValueBuffer.Length == 3)
                {
                    pcbRev = pcbRevValueBuffer[1].ToString();
                    pcbRev += ".";
                    pcbRev += pcbRevValueBuffer[2].ToString();
                }
                else
                {
                    pcbRev = "";
                }

                uint systemInfoFlags;
                PageScanApi.GetSystemInfoFlags(out systemInfoFlags);
                // A bit test on the flags word; font support is tied directly to display support.
                supportsDisplay = (systemInfoFlags & PageScanApi.supportGraphicalDisplay) == PageScanApi.supportGraphicalDisplay;
                this.supportsFont = supportsDisplay;

                //check if device supports clock
                int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;
                // Clock support is decided by whether a read returns 0; the time values themselves
                // are thrown away. If the call throws, it is logged as a warning and supportsClock
                // keeps its earlier value.
                try
                {
                    supportsClock = ExUtilsGetRealTimeClock(out year, out month, out day, out hour, out minute, out second) == 0;
                }
                catch (Exception ex)
                {
                    log.Warn(ex);
                }

                //check if device supports maintenance mode switch
                try
                {
                    int rfidOperationMode = -1;
                    // Unlike the clock probe, an exception here forces supportsScrMaintenance to
                    // false.
                    supportsScrMaintenance = ExUtilsGetRfidOperationMode(out rfidOperationMode) == 0;
                }
                catch (Exception ex)
                {
                    supportsScrMaintenance = false;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        #region GetConfigRequest

        /// <summary>
        /// Reading the config takes two steps: RequestPentaConfig reports the size, then
        /// GetPentaConfig fills a buffer of that size. Null is returned only when one of these
        /// steps throws.
        /// </summary>
        public override byte[] GetConfig()
        {
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            byte[] ret = null;
            try
            {
                int finalCfgSize;
                PageScanApi.RequestPentaConfig(out finalCfgSize);
                ret = new byte[finalCfgSize];
                PageScanApi.GetPentaConfig(ret);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                ret = null;
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), ret));

            return ret;
        }

        #endregion GetConfigRequest

        #region SetConfigRequest

        /// <summary>
        /// Returns at once. The result arrives later through ConfigUpdateFinished. Each call
        /// replaces asyncWorker with a new worker that receives the config bytes as its argument.
        /// </summary>
        public override void SetConfig(byte[] ConfigData)
        {
            this.asyncWorker = new BackgroundWorker();
            this.asyncWorker.DoWork += new DoWorkEventHandler(AsyncSetConfig);
            this.asyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            this.asyncWorker.RunWorkerAsync(ConfigData);
        }

        /// <summary>
        /// Same pattern as SetConfig; the outcome is reported by FirmwareUpdateFinished.
        /// </summary>
        public override void SetFirmware(byte[] FirmwareData)
        {
            this.asyncWorker = new BackgroundWorker();
            this.asyncWorker.DoWork += new DoWorkEventHandler(AsyncSetFirmware);
            this.asyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            this.asyncWorker.RunWorkerAsync(FirmwareData);
        }

        /// <summary>
        /// Same pattern as SetConfig; the outcome is reported by BootloaderUpdateFinished.
        /// </summary>
        public override void SetBootloader(byte[] BootloaderData)
        {
            this.asyncWorker = new BackgroundWorker();
            this.asyncWorker.DoWork += new DoWorkEventHandler(AsyncSetBootloader);
            this.asyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            this.asyncWorker.RunWorkerAsync(BootloaderData);
        }

        /// <summary>
        /// Runs on the worker thread. It raises one progress event with -1, performs one blocking
        /// native write, then raises ConfigUpdateFinished with the result. No intermediate progress
        /// is reported.
        /// </summary>
        private void AsyncSetConfig(object sender, DoWorkEventArgs e)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                byte[] ConfigData = (byte[])e.Argument;

                ASCIIEncoding encoding = new ASCIIEncoding();
                String configStr = encoding.GetString(ConfigData);

                if (ConfigUpdateProgressChanged != null)
                    ConfigUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(-1));

                // Success means exactly psaSuccess; the whole array length is passed as the config
                // size.
                bool updateSuccessful = PageScanApi.SetPentaConfig(ConfigData, ConfigData.Length) == PageScanApi.psaSuccess;

                if (ConfigUpdateFinished != null)
                    ConfigUpdateFinished(this, new UpdateFinishedEventArgs(updateSuccessful));

            }
            catch (Exception ex)
            {
                log.Error(ex);
                // An exception, including a failed cast of the argument, is reported to
                // subscribers as an unsuccessful update.
                if (ConfigUpdateFinished != null)
                    ConfigUpdateFinished(this, new UpdateFinishedEventArgs(false));
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Firmware counterpart of AsyncSetConfig: one progress event with -1, a blocking
        /// UpdateFirmware call, then FirmwareUpdateFinished.
        /// </summary>
        private void AsyncSetFirmware(object sender, DoWorkEventArgs e)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                byte[] FirmwareData = (byte[])e.Argument;

                int FirmwareUpgradeLines = 0;
                // Counts bytes equal to 0x3A (ASCII ':') anywhere in the data and passes that
                // count as the line count. Data containing 120 such bytes passes 120.
                foreach (byte FirmwareDataByte in FirmwareData)
                {
                    if (FirmwareDataByte == 0x3A)
                    {
                        FirmwareUpgradeLines++;
                    }
                }

                if (FirmwareUpdateProgressChanged != null)
                    FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(-1));

                // The final false is the only argument that differs from the bootloader call,
                // which passes true to the same UpdateFirmware method.
                bool updateSuccessful = PageScanApi.UpdateFirmware(FirmwareData, System.Convert.ToUInt32(FirmwareData.Length), FirmwareUpgradeLines, false) == PageScanApi.psaSuccess;

                if (FirmwareUpdateFinished != null)
                    FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(updateSuccessful));
            }
            catch (Exception ex)
            {
                log.Error(ex);
                if (FirmwareUpdateFinished != null)
                    FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(false));
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Identical to AsyncSetFirmware except that it reports through the Bootloader events and
        /// passes true as the last UpdateFirmware argument.
        /// </summary>
        private void AsyncSetBootloader(object sender, DoWorkEventArgs e)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                byte[] BootloaderData = (byte[])e.Argument;

                int BootloaderUpgradeLines = 0;
                foreach (byte BootloaderDataByte in BootloaderData)
                {
                    if (BootloaderDataByte == 0x3A)
                    {
                        BootloaderUpgradeLines++;
                    }
                }

                if (BootloaderUpdateProgressChanged != null)
                    BootloaderUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(-1));

                bool updateSuccessful = PageScanApi.UpdateFirmware(BootloaderData, System.Convert.ToUInt32(BootloaderData.Length), BootloaderUpgradeLines, true) == PageScanApi.psaSuccess;

                if (BootloaderUpdateFinished != null)
                    BootloaderUpdateFinished(this, new UpdateFinishedEventArgs(updateSuccessful));

            }
            catch (Exception ex)
            {
                log.Error(ex);
                if (BootloaderUpdateFinished != null)
                    BootloaderUpdateFinished(this, new UpdateFinishedEventArgs(false));
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Shared by all three worker kinds. It removes every possible DoWork handler, because it
        /// cannot tell which one was attached, and removing one that is not attached does nothing.
        /// It works on sender rather than asyncWorker, so it cleans up the worker that finished
        /// even if the field was replaced meanwhile.
        /// </summary>
        private void AsyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            worker.DoWork -= new DoWorkEventHandler(AsyncSetConfig);
            worker.DoWork -= new DoWorkEventHandler(AsyncSetFirmware);
            worker.DoWork -= new DoWorkEventHandler(AsyncSetBootloader);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            worker.Dispose();
        }

        #endregion

        #region display

        /// <summary>
        /// Sends a bitmap to a display slot given by page and pos. Returns true only on psaSuccess.
        /// Nothing is caught here, so exceptions reach the caller.
        /// </summary>
        public override bool StoreDisplayImage(Bitmap displayImage, int page, int pos)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("displayImage", displayImage));
                log.Debug(LogUtils.GetParamLog("page", page));
                log.Debug(LogUtils.GetParamLog("pos", pos));
            }
            bool ret = true;
            // Three bytes per pixel in R, G, B order; alpha is dropped.
            byte[] displayImageData = new byte[displayImage.Height * displayImage.Width * 3];
            for (int i = 0; i < displayImage.Height; i++)
            {
                for (int j = 0; j < displayImage.Width; j++)
                {
                    // Row-major packing: i is the row (y) and j the column (x). In a 4-pixel-wide
                    // image, pixel x=1, y=2 starts at (2*4+1)*3 = 27, so R, G and B sit at 27, 28
                    // and 29.
                    displayImageData[(i * displayImage.Width + j) * 3] = displayImage.GetPixel(j, i).R;
                    displayImageData[(i * displayImage.Width + j) * 3 + 1] = displayImage.GetPixel(j, i).G;
                    displayImageData[(i * displayImage.Width + j) * 3 + 2] = displayImage.GetPixel(j, i).B;
                }
            }
            ret = PageScanApi.StoreDisplayImage((uint)page, (uint)pos, displayImageData, (uint)displayImage.Width, (uint)displayImage.Height) == PageScanApi.psaSuccess;
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), ret));

            return ret;
        }

        /// <summary>
        /// Shows an image from a stored slot. Failure is reported only through a dialog, since the
        /// method returns nothing.
        /// </summary>
        public override void UseDisplayImage(int page, int pos)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("page", page));
                log.Debug(LogUtils.GetParamLog("pos", pos));
            }

            if (PageScanApi.ShowDisplayImage((uint)page, (uint)pos) != PageScanApi.psaSuccess)
            {
                MainController.Instance.GuiMessage("Showing image failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Unlike UseDisplayImage, this shows a dialog on success as well as on failure.
        /// </summary>
        public override void ClearDisplayImage(int page, int pos)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("page", page));
                log.Debug(LogUtils.GetParamLog("pos", pos));
            }

            if (PageScanApi.ClearDisplayImage((uint)page, (uint)pos) != PageScanApi.psaSuccess)
            {
                MainController.Instance.GuiMessage("Deleting image failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MainController.Instance.GuiMessage("Image deleted!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Sends the whole font file with its byte length. A null array throws at fontFile.Length,
        /// and this method catches nothing.
        /// </summary>
        public override bool SetFont(byte[] fontFile)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("fontFile", fontFile));
            }
            bool ret = false;

            ret = (PageScanApi.SetDisplayFont(fontFile, (uint)fontFile.Length) == PageScanApi.psaSuccess);
                        
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), ret));

            return ret;
        }

        #endregion

        /// <summary>
        /// Only writes trace output; no native teardown happens here.
        /// </summary>
        protected override void DisposeDevice()
        {
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));

            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Returns DateTime.MinValue when reading fails. The native return code is not inspected:
        /// success depends only on whether DateTime accepts the six values. Out-of-range values,
        /// such as a month of 0, make the constructor throw, and that exception is logged and shown
        /// in a dialog.
        /// </summary>
        public override DateTime GetDeviceClock()
        {
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));

            DateTime ret = DateTime.MinValue;
            int year = 0, month = 0, day = 0, hour = 0, minute = 0, second = 0;
            try
            {
                ExUtilsGetRealTimeClock(out year, out month, out day, out hour, out minute, out second);
                ret = new DateTime(year, month, day, hour, minute, second);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MainController.Instance.GuiMessage("Reading device clock failed with error:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), ret));
            return ret;
        }

        /// <summary>
        /// Passes whole seconds, so milliseconds are dropped.
        /// </summary>
        public override void SetDeviceClock(DateTime DeviceClockDateTime)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("DeviceClockDateTime", DeviceClockDateTime));
            }

            try
            {
                int retVal = ExUtilsSetRealTimeClock(DeviceClockDateTime.Year, DeviceClockDateTime.Month, DeviceClockDateTime.Day, DeviceClockDateTime.Hour, DeviceClockDateTime.Minute, DeviceClockDateTime.Second);
                // A nonzero code is turned into an exception so that it goes through the same
                // log-and-dialog path as a native call failure.
                if (retVal != 0)
                {
                    throw new Exception("Setting device clock failed with return code " + retVal);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MainController.Instance.GuiMessage("Setting device clock failed with error:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Sends mode 2 for maintenance and 3 otherwise. Nothing is caught here, so a nonzero
        /// return code reaches the caller as an exception and the leave trace is skipped.
        /// </summary>
        public override void SwitchScrMode(bool maintenance)
        {
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));

            int mode = maintenance ? 2 : 3;
            int retVal = ExUtilsSetRfidOperationMode(mode, 0);
            if (retVal != 0)
            {
                throw new Exception("Setting SCR mode failed with return code " + retVal);
            }

            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Reads one EEPROM key in four steps: ask for its size, allocate an unmanaged buffer of
        /// that size, read into it, then copy the bytes into a managed array. Every failure path
        /// returns an empty array, never null.
        /// </summary>
        public override byte[] GetKeyValue(EepromKeys key)
        {
            //Debug
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("key", key));
            }

            byte[] ret = new byte[0];
            try
            {
                int size = 0;
                IntPtr pBuffer;
                ExUtilsGetEepromValueSize((int)key, ref size, 0);
                pBuffer = Marshal.AllocHGlobal(size);
                ret = new byte[size];
                // Only psaSuccess copies data; on any other code the sized array is swapped for an
                // empty one, so callers never receive an unfilled buffer.
                if (ExUtilsGetEepromValue((int)key, pBuffer, size, 0) == PageScanApi.psaSuccess)
                {
                    Marshal.Copy(pBuffer, ret, 0, size);
                }
                else
                {
                    ret = new byte[0];
                }
                // The unmanaged buffer is freed after both the success and the failure branch of
                // the read.
                Marshal.FreeHGlobal(pBuffer);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
                                
            //Debug
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), ret));
            return ret;
        }
    }
}
