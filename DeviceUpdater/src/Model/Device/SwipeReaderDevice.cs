/*
 * Drives one family of card-reader devices through a vendor device API and adapts it to the base
 * device class's connect, info, config, firmware and bootloader operations. Connecting either
 * opens the device directly, or finds it on a virtual COM port, switches it to vendor mode and
 * polls for up to 90 seconds until the vendor interface reappears. Config reads are synchronous,
 * while config, firmware and bootloader writes each run on a new BackgroundWorker and report back
 * through the progress and finished events. Firmware and bootloader updates share one update-info
 * handler, and the bootloaderUpdate flag, set just before each update call, decides which event
 * pair its callbacks are forwarded to. CompositeDeviceBgr04 reuses all of this with its own IDs
 * and a disconnect that skips the reset.
 */
using System;
using System.Linq;
using DeviceUpdater.Utils;
using Calrefen.SwipeReaderDevAPI;
using log4net;
using DeviceUpdater.Controller;
using Calrefen.SwipeReaderVcomAPI;
using System.ComponentModel;
using Ionic.Zip;
using System.Windows.Forms;
using System.Threading;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Capability flags set in the constructor decide which base operations apply, and every
    /// operation whose flag is false throws NotSupportedException.
    /// </summary>
    public class SwipeReaderDevice : CalrefenDevice
    {

        /// <summary>
        /// Raised once with -1 before a firmware write, then by forwarding from updateInfoHandler
        /// while bootloaderUpdate is false; with BackgroundWorker it fires on the worker thread.
        /// </summary>
        public override event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;

        /// <summary>
        /// Raised directly only when the firmware call returns false or throws; a successful finish
        /// reaches subscribers only through updateInfoHandler's callback.
        /// </summary>
        public override event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;

        public override event EventHandler<UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged;

        public override event EventHandler<UpdateFinishedEventArgs> ConfigUpdateFinished;

        public override event EventHandler<UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged;

        public override event EventHandler<UpdateFinishedEventArgs> BootloaderUpdateFinished;

        /// <summary>
        /// Exposes the ID that ConnectDevice passes first to VComOpen.
        /// </summary>
        public int VCOM_VID { get { return vCom_VID; } }

        /// <summary>
        /// Returns vCom_PID, the second ID passed to VComOpen.
        /// </summary>
        public int PCOM_VID { get { return vCom_PID; } }

        /// <summary>
        /// When false, ConnectDevice never calls VComOpen and only tries the vendor-mode
        /// OpenDevice.
        /// </summary>
        public bool TryVcom
        {
            get
            {
                return tryVcom;
            }
            set
            {
                tryVcom = value;
            }
        }

        /// <summary>
        /// Defaults to false, so the COM-port path is off unless a caller sets TryVcom.
        /// </summary>
        private bool tryVcom;

        /// <summary>
        /// Protected so a subclass could target another COM-port device; CompositeDeviceBgr04 keeps
        /// these values.
        /// </summary>
        protected int vCom_VID = 0x0744;
        protected int vCom_PID = 0x1D;

        /// <summary>
        /// One handler per instance serves both firmware and bootloader updates, so its events
        /// carry no hint of which kind of update is running.
        /// </summary>
        private SwipeReaderUpdateInfoHandler updateInfoHandler = new SwipeReaderUpdateInfoHandler();
        /// <summary>
        /// Written on the worker thread before each update call and read in the handler callbacks;
        /// if two updates overlapped, callbacks would follow whichever set it last.
        /// </summary>
        private bool bootloaderUpdate;

        private static readonly ILog log = LogManager.GetLogger(typeof(SwipeReaderDevice));

        /// <summary>
        /// vid and pid are the IDs used by every OpenDevice call in ConnectDevice.
        /// </summary>
        public SwipeReaderDevice()
        {
            deviceType = CalrefenDeviceTypes.SwipeReaderDevice;
            vid = 0x1AC2;
            pid = 0x0030;
            supportsConfigGet = true;
            supportsConfigSet = true;
            supportsFirmware = true;
            supportsBootloader = true;
            supportsEeprom = false;
            supportsFont = false;
            supportsDisplay = false;
            supportsClock = false;
            supportsScrMaintenance = false;
            hasSerialNumber = true;
            // Subscribed once here for the object's lifetime, so each later firmware or bootloader
            // update reuses this forwarding.
            updateInfoHandler.FirmwareUpdateProgressChanged +=
                    new EventHandler<UpdateProgressChangedEventArgs>(updateInfoHandler_FirmwareUpdateProgressChanged);
            updateInfoHandler.FirmwareUpdateFinished +=
                    new EventHandler<UpdateFinishedEventArgs>(updateInfoHandler_FirmwareUpdateFinished);
        }

        /// <summary>
        /// Sends a connect command to the device.
        /// </summary>
        /// <returns><code>true</code> on success, <code>false</code> on failure.</returns>
        protected override bool ConnectDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }

            try
            {
                // Close possibly open communication channel from previous aborted update.
                try
                {
                    // A failure to close a channel left from an aborted update is swallowed so it
                    // cannot stop the new connection attempt.
                    Disconnect();
                }
                catch (Exception)
                {
                    //ignored since we just want to close older connection
                }

                // Short-circuit evaluation means VComOpen runs only when TryVcom is true; if it
                // fails, control falls through to the direct OpenDevice branch.
                if (tryVcom && MPR8200Vcom_ApiIntf.VComOpen(vCom_VID, vCom_PID))
                {
                    log.Debug(deviceType + " device detected in VCOM mode. Switching to vendor mode...");

                    // The user is prompted only when no update package is being processed and the
                    // execution mode is Normal; otherwise the connection proceeds without asking.
                    if (MainController.Instance.DeviceUpdatePackageHandlingProgress 
                        || MainController.Instance.ExecutionMode != ExecModes.Normal || MainController.Instance.GuiMessage("NORVEX SwipeReader device detected.\r\n\r\nSwipeReader device type represents following NORVEX devices:\r\n\r\n-MPR\r\n-mini MPR\r\n-IDenty chrom\r\n-NEPTUN chrom" +
                        "\r\n-Keyboard\r\n-TabletKiosk\r\n-BGR04 GRSK/BPV/SBG\r\n\r\nConnect to device? \r\n\r\nYes = connect to device" +
                        "\r\nNo = continue searching devices", "SwipeReader device detected", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Go to vendor mode
                        MPR8200Vcom_ApiIntf.VComGotoVendorMode();

                        // Close vcom connection
                        log.Debug("Closing VCOM port");
                        // The COM port is closed after the vendor-mode command so the device can
                        // come back on its vendor interface.
                        MPR8200Vcom_ApiIntf.VComClose();

                        // Wait for re-connect to device
                        int connectIntervalMs = 1000;
                        // Each pass sleeps before trying, so with 1000 ms steps and a 90000 ms
                        // limit there are at most 90 OpenDevice attempts; success on the third
                        // attempt returns after about 3 seconds, and the calling thread is blocked
                        // throughout.
                        int connectTimeoutMs = 90000;
                        int connectNowaitMs = 0;
                        // Cleared before polling so a timeout without any successful OpenDevice
                        // returns false.
                        connected = false;
                        log.Debug("Try 90 seconds to connect to " + deviceType + " device in vendor mode");
                        while (connectNowaitMs < connectTimeoutMs)
                        {
                            // Try to connect to device
                            Thread.Sleep(connectIntervalMs);
                            connectNowaitMs += connectIntervalMs;

                            if (ApiIntf.OpenDevice(vid, pid))
                            {
                                log.Debug(deviceType + " device connected. Receiving device information...");
                                // GetDeviceInfo catches its own exceptions, so the device is
                                // marked connected even if reading version data failed.
                                GetDeviceInfo();
                                connected = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Close vcom connection
                        log.Debug("Closing VCOM port");
                        // The user declined, so only the COM port is closed and no vendor-mode
                        // switch is sent.
                        MPR8200Vcom_ApiIntf.VComClose();

                        connected = false;
                    }
                }
                else if (ApiIntf.OpenDevice(vid, pid))
                {
                    if (MainController.Instance.DeviceUpdatePackageHandlingProgress 
                        || MainController.Instance.ExecutionMode != ExecModes.Normal || MainController.Instance.GuiMessage("NORVEX SwipeReader device detected.\r\n\r\nSwipeReader device type represents following NORVEX devices:\r\n\r\n-MPR\r\n-mini MPR\r\n-IDenty chrom\r\n-NEPTUN chrom" +
                        "\r\n-Keyboard\r\n-TabletKiosk\r\n-BGR04 GRSK/BPV/SBG\r\n\r\nConnect to device? \r\n\r\nYes = connect to device" +
                        "\r\nNo = continue searching devices", "SwipeReader device detected", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        log.Debug(deviceType + " device connected. Receiving device information...");
                        GetDeviceInfo();
                        connected = true;
                    }
                    else
                    {
                        // Releases the handle that OpenDevice just acquired, because the user
                        // declined the connection.
                        ApiIntf.CloseDevice();
                        connected = false;
                    }
                }
                else
                {
                    connected = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception during detection, prompting or polling ends in a false result
                // instead of propagating.
                log.Error(ex);
                connected = false;
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), connected));
            }
            return connected;
        }

        /// <summary>
        /// Sends a disconnect command to the device.
        /// </summary>
        /// <returns><code>true</code> on success, <code>false</code> on failure.</returns>
        protected override bool DisconnectDevice()
        {
            // The COM port is checked first, so a call closes at most one channel; a second call
            // is needed if both happen to be open.
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }

            bool disconnected = false;

            try
            {
                if (MPR8200Vcom_ApiIntf.VComIsOpen())
                {
                    // If VComClose returns false, connected stays true and the method reports
                    // failure.
                    connected = !MPR8200Vcom_ApiIntf.VComClose();
                }
                else if (ApiIntf.IsDeviceOpen())
                {
                    // Reset is sent before closing and its result is ignored; only CloseDevice's
                    // result decides the outcome.
                    ApiIntf.Reset();
                    connected = !ApiIntf.CloseDevice();
                }
                // With neither channel open, connected is left unchanged, so a stale true value
                // makes this return false.
                disconnected = !connected;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                disconnected = false;
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), disconnected));
            }
            return disconnected;
        }

        /// <summary>
        /// Sends a reboot command to the device.
        /// </summary>
        /// <returns><code>true</code> on success, <code>false</code> on failure.</returns>
        public override bool Reboot()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }

            bool reset = false;

            try
            {
                // A reset is attempted only on an open vendor-mode handle; with a closed handle
                // this returns false without touching the device.
                if (ApiIntf.IsDeviceOpen())
                {
                    reset = ApiIntf.Reset();
                }
                if (reset)
                {
                    // Drops the connection after a successful reset; the return value stays true
                    // even if this disconnect fails.
                    this.Disconnect();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), reset));
            }
            return reset;
        }

        public override void GetDeviceInfo()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }

            try
            {
                bool isOK = false;
                int attempts = 0;
                TAPIInfo apiInfo = new TAPIInfo();
                TFwInfo firmwareInfo = new TFwInfo();
                // Its return value is ignored, so apiInfo may hold default values if the call
                // fails.
                ApiIntf.GetAPIVersion(apiInfo);
                isOK = ApiIntf.GetFirmwareVersion(firmwareInfo);
                // Up to 10 retries 100 ms apart, 11 calls in total; if every call fails, the
                // fields below are still filled from firmwareInfo's current values.
                while (isOK == false && attempts < 10)
                {
                    log.Error("ApiIntf.GetFirmwareVersion() failed");
                    System.Threading.Thread.Sleep(100);
                    isOK = ApiIntf.GetFirmwareVersion(firmwareInfo);
                    attempts++;
                }
                // Formatted as eight uppercase hex digits; FirmwareVersion 0x00010203 gives
                // "10203", padded to "00010203".
                firmwareMajorHex =
                    string.Format("{0:X}", firmwareInfo.FirmwareVersion).PadLeft(8, '0');
                firmwareMinorHex =
                    string.Format("{0:X}", firmwareInfo.FirmwareNumber).PadLeft(8, '0');
                // A zero top byte selects decimal text: 0x00010203 becomes major "66051", while
                // 0x12000001 keeps the hex form "12000001".
                if (string.Format("{0:X}", firmwareInfo.FirmwareVersion).PadLeft(8, '0').StartsWith("00"))
                {
                    firmwareMajor = firmwareInfo.FirmwareVersion.ToString();
                    firmwareMinor = firmwareInfo.FirmwareNumber.ToString();
                }
                else
                {
                    firmwareMajor = firmwareMajorHex;
                    firmwareMinor = firmwareMinorHex;
                }
                firmwareCompileDateTime = firmwareInfo.CompileDate + " " + firmwareInfo.CompileTime;

                // A fixed label, whatever API version is reported below.
                api = "MPR8200DevAPI";
                apiMajor = apiInfo.APIVersion.ToString();
                apiMinor = apiInfo.APINumber.ToString();
                apiCompileDateTime = apiInfo.CompileDate + " " + apiInfo.CompileTime;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sends a get config command to the device and receives the device config.
        /// </summary>
        /// <returns>Returns the device configuration data as a <code>byte[]</code>.</returns>
        public override byte[] GetConfig()
        {
            // Two-step read: RequestConfiguration reports the length, a buffer of that size is
            // allocated, and TransmitConfiguration fills it; neither call's return value is
            // checked, and a length of 0 yields an empty array.
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
            byte[] configData = null;
            try
            {
                int configLength;
                ApiIntf.RequestConfiguration(out configLength);
                configData = new byte[configLength];
                ApiIntf.TransmitConfiguration(configData);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Callers get null on any exception, never a partly filled buffer.
                configData = null;
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), configData));
            }
            return configData;
        }


        /// <summary>
        /// Sends a set config command to the device with new config data.
        /// </summary>
        /// <param name="configData"></param>
        public override void SetConfig(byte[] configData)
        {
            // Returns at once with a fresh worker stored in the inherited asyncWorker field; the
            // outcome arrives only through ConfigUpdateFinished, and the completion handler
            // disposes the worker.
            asyncWorker = new BackgroundWorker();
            asyncWorker.DoWork += new DoWorkEventHandler(AsyncSetConfig);
            asyncWorker.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            asyncWorker.RunWorkerAsync(configData);
        }

        public override void SetFirmware(byte[] firmwareData)
        {
            // Same pattern as SetConfig; the firmware outcome arrives through
            // FirmwareUpdateFinished, from here or from updateInfoHandler.
            asyncWorker = new BackgroundWorker();
            asyncWorker.DoWork += new DoWorkEventHandler(AsyncSetFirmware);
            asyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            asyncWorker.RunWorkerAsync(firmwareData);
        }

        public override void SetBootloader(byte[] bootloaderData)
        {
            // Same pattern as SetFirmware, but the worker runs the bootloader variant of the
            // update call.
            asyncWorker = new BackgroundWorker();
            asyncWorker.DoWork += new DoWorkEventHandler(AsyncSetBootloader);
            asyncWorker.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            asyncWorker.RunWorkerAsync(bootloaderData);
        }

        /// <summary>
        /// Each of the following operations matches a capability flag set to false in the
        /// constructor, and each throws instead of talking to the device.
        /// </summary>
        public override byte[] GetKeyValue(EepromKeys key)
        {
            throw new NotSupportedException();
        }

        public override DateTime GetDeviceClock()
        {
            throw new NotSupportedException();
        }

        public override void SetDeviceClock(DateTime deviceClockDateTime)
        {
            throw new NotSupportedException();
        }

        public override bool SetFont(byte[] fontData)
        {
            throw new NotSupportedException();
        }

        public override bool StoreDisplayImage(System.Drawing.Bitmap displayImage, int page, int pos)
        {
            throw new NotSupportedException();
        }

        public override void ClearDisplayImage(int page, int pos)
        {
            throw new NotSupportedException();
        }

        public override void UseDisplayImage(int page, int pos)
        {
            throw new NotSupportedException();
        }

        public override void SwitchScrMode(bool maintenance)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Asnchronous implementation to set a new device config.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AsyncSetConfig(Object sender, DoWorkEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // A null argument makes configData.Length throw below; the catch then reports
                // failure through ConfigUpdateFinished(false).
                byte[] configData = (byte[])e.Argument;

                // A single -1 progress value is raised before the blocking call, and no further
                // progress events follow for config writes.
                if (ConfigUpdateProgressChanged != null)
                {
                    ConfigUpdateProgressChanged
                        (this, new UpdateProgressChangedEventArgs(-1));
                }

                // Unlike firmware writes, the finished event is raised here for both success and
                // failure.
                bool success = ApiIntf.UpdateConfiguration(configData, configData.Length);

                if (ConfigUpdateFinished != null)
                {
                    ConfigUpdateFinished(this,
                            new UpdateFinishedEventArgs(success));
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                if (ConfigUpdateFinished != null)
                {
                    ConfigUpdateFinished(this, new UpdateFinishedEventArgs(false));
                }
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
        }

        void AsyncSetFirmware(Object sender, DoWorkEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                byte[] firmwareData = ((byte[])e.Argument);

                if (FirmwareUpdateProgressChanged != null)
                {
                    FirmwareUpdateProgressChanged
                        (this, new UpdateProgressChangedEventArgs(-1));
                }

                // Records the start time before the blocking call; the bootloader path does not
                // set it.
                LogHelper.UpdateStart = System.DateTime.Now;
                // Must be cleared before the update call so that handler callbacks reach the
                // firmware events rather than the bootloader events.
                bootloaderUpdate = false;

                // The third argument is false here and true in AsyncSetBootloader, and it is the
                // only difference between the two update calls.
                bool success = ApiIntf.UpdateFirmwareExDotNet(firmwareData, firmwareData.Length, false,
                                    updateInfoHandler, new OptionalData());

                // On success, the finished event is left to
                // updateInfoHandler_FirmwareUpdateFinished, so raising it here too would notify
                // subscribers twice.
                if (!success)
                {
                    if (FirmwareUpdateFinished != null)
                    {
                        FirmwareUpdateFinished(this,
                            new UpdateFinishedEventArgs(success));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                if (FirmwareUpdateFinished != null)
                {
                    FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(false));
                }
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
        }

        void AsyncSetBootloader(Object sender, DoWorkEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                byte[] bootloaderData = ((byte[])e.Argument);

                if (BootloaderUpdateProgressChanged != null)
                {
                    // Bootloader progress starts at 0, while firmware and config writes start at
                    // -1.
                    BootloaderUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(0));
                }

                // Set before the call so handler callbacks during the update are routed to the
                // bootloader events.
                bootloaderUpdate = true;
                bool success = ApiIntf.UpdateFirmwareExDotNet(bootloaderData, bootloaderData.Length, true,
                                    updateInfoHandler, new OptionalData());

                // As with firmware, only failure is reported here, and success arrives through the
                // handler callback.
                if (!success)
                {
                    if (BootloaderUpdateFinished != null)
                    {
                        BootloaderUpdateFinished(this,
                            new UpdateFinishedEventArgs(success));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                if (BootloaderUpdateFinished != null)
                {
                    BootloaderUpdateFinished(this, new UpdateFinishedEventArgs(false));
                }
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Only one DoWork handler was attached, but all three are removed because removing a
        /// delegate that was never added has no effect in C#; afterwards the worker is disposed.
        /// </summary>
        void AsyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            worker.DoWork -= new DoWorkEventHandler(AsyncSetConfig);
            worker.DoWork -= new DoWorkEventHandler(AsyncSetFirmware);
            worker.DoWork -= new DoWorkEventHandler(AsyncSetBootloader);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            worker.Dispose();
        }

        void updateInfoHandler_FirmwareUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            // The current flag chooses the target event, and a local copy is taken so the null
            // check and the call use the same delegate.
            EventHandler<UpdateProgressChangedEventArgs> progressChanged = bootloaderUpdate ? BootloaderUpdateProgressChanged : FirmwareUpdateProgressChanged;
            if (progressChanged != null)
            {
                progressChanged(this, e);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
        }

        void updateInfoHandler_FirmwareUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            // Routed the same way as progress, so a successful firmware or bootloader update ends
            // up on the matching finished event.
            EventHandler<UpdateFinishedEventArgs> finished = bootloaderUpdate ? BootloaderUpdateFinished : FirmwareUpdateFinished;
            if (finished != null)
            {
                finished(this, e);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Holds no device resources of its own, so apart from logging this does nothing.
        /// </summary>
        protected override void DisposeDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
        }
    }

    /// <summary>
    /// The base constructor runs first, so flags this constructor does not set, such as the font,
    /// display, clock and maintenance flags, keep the false values set there; this device
    /// additionally allows config file validation.
    /// </summary>
    public class CompositeDeviceBgr04 : SwipeReaderDevice
    {
        /// <summary>
        /// A separate logger, so only this class's override logs under the subclass type, while
        /// inherited methods keep using the base logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CompositeDeviceBgr04));

        public CompositeDeviceBgr04()
        {
            deviceType = CalrefenDeviceTypes.CompositeDeviceBgr04;
            vid = 0x1AC2;
            pid = 0x0101;
            supportsConfigGet = true;
            supportsConfigSet = true;
            supportsFirmware = true;
            supportsBootloader = true;
            supportsEeprom = false;
            canValidateConfigFile = true;
        }

        /// <summary>
        /// Matches the base DisconnectDevice except that no Reset is sent before CloseDevice.
        /// </summary>
        protected override bool DisconnectDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }

            bool disconnected = false;

            try
            {
                if (MPR8200Vcom_ApiIntf.VComIsOpen())
                {
                    connected = !MPR8200Vcom_ApiIntf.VComClose();
                }
                else if (ApiIntf.IsDeviceOpen())
                {
                    connected = !ApiIntf.CloseDevice();
                }
                disconnected = !connected;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                disconnected = false;
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), disconnected));
            }
            return disconnected;
        }
    }
}
