/*
 * Drives one scan device through the Calrefen.Scan library: connecting, disconnecting, rebooting,
 * reading identity data and updating firmware, while the other operations throw
 * NotSupportedException. A static DevDevice is shared by every instance, and each constructor adds
 * IconStateChanged and IconProgress to its callbacks and starts a background thread that pumps the
 * library's events. Connecting and disconnecting block on static monitors that IconStateChanged
 * pulses as the communication state changes. Firmware updates report through IconProgress, which
 * turns library steps into percentages and firmware events, steered by the deviceProgressType that
 * SetFirmware sets.
 */
using Calrefen.Scan;
using DeviceUpdater.Controller;
using DeviceUpdater.Utils;
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace DeviceUpdater.Model.Device
{
    class IconDevice : CalrefenDevice
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(IconDevice));

        /// <summary>
        /// Static, so one library device object and its open state are shared by all IconDevice
        /// instances, as are the static monitors below.
        /// </summary>
        private static 
            Calrefen.Scan.DevDevice device = new Calrefen.Scan.DevDevice(null);

        /// <summary>
        /// Loop flag for PerformDeviceEvents; DisposeDevice clears it to let the pump thread
        /// finish.
        /// </summary>
        private bool performDeviceEvents = true;
        private Thread deviceThread;
        /// <summary>
        /// Both dictionaries are assigned only in GetDeviceInfo, from the device and from the
        /// runtime respectively.
        /// </summary>
        private Calrefen.Scan.Dictionary deviceProperties;
        private Calrefen.Scan.Dictionary apiProperties;

        private enum IconProgressTypes { None, FirmwareUpdate, BootloaderUpdate}
        /// <summary>
        /// Selects which events IconProgress raises: SetFirmware sets it to FirmwareUpdate, and it
        /// goes back to None once the library reports a non-pending result, so later progress
        /// callbacks raise nothing.
        /// </summary>
        private IconProgressTypes deviceProgressType = IconProgressTypes.None;

        /// <summary>
        /// Of these six events, only the two firmware ones are raised within this class.
        /// </summary>
        public override event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;
        public override event EventHandler<UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> ConfigUpdateFinished;
        public override event EventHandler<UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> BootloaderUpdateFinished;

        /// <summary>
        /// Wait/pulse handshakes between the connect and disconnect calls and IconStateChanged:
        /// PluggedMutex signals leaving Unplugged or Closed, ConnectMutex signals Good, and
        /// DisconnectMutex signals Unplugged. A Pulse with no waiter is lost, so callers take the
        /// lock before triggering the state change.
        /// </summary>
        private static Object PluggedMutex = new Object();
        private static Object ConnectMutex = new Object();
        private static Object DisconnectMutex = new Object();

        /// <summary>
        /// Previous state seen by IconStateChanged, used to detect leaving Unplugged or Closed; it
        /// starts as Unplugged, so the first other state after construction counts as plugged.
        /// </summary>
        private CommState LastConnectionState = CommState.Unplugged;

        public IconDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            try
            {
                // Capability flags and ids inherited from CalrefenDevice: firmware, bootloader,
                // EEPROM and serial number are marked supported, the rest not.
                deviceType = CalrefenDeviceTypes.IconDevice;

                vid = 6850;
                pid = 512;
                supportsConfigGet = false;
                supportsConfigSet = false;
                supportsFirmware = true;
                supportsBootloader = true;
                supportsEeprom = true;
                supportsDisplay = false;
                supportsFont = false;
                supportsClock = false;
                supportsScrMaintenance = false;
                hasSerialNumber = true;

                // Delegate.Combine appends to any handlers already on the shared device, so each
                // constructed instance adds its own IconStateChanged and IconProgress rather than
                // replacing earlier ones.
                device.OnStateChanged = (Calrefen.Scan.StateChangedHandler)
                                        System.Delegate.Combine(device.OnStateChanged,
                                        new Calrefen.Scan.StateChangedHandler(IconStateChanged));
                device.OnProgress = (Calrefen.Scan.ProgressHandler)
                                    System.Delegate.Combine(device.OnProgress,
                                    new Calrefen.Scan.ProgressHandler(IconProgress));

                // The pump runs on its own named thread; if anything above throws, the error is
                // only logged and the thread is never started.
                deviceThread = new Thread(PerformDeviceEvents);
                deviceThread.Name = "IconDeviceEventThread";
                deviceThread.Start();
            } 
            catch (Exception exception)
            {
                log.Error(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Loops calling Calrefen.Scan.Runtime.HandleNextEvent until performDeviceEvents is false;
        /// the flag is only checked between calls, so the thread ends after the call in progress
        /// returns, and any exception ends the loop and is logged.
        /// </summary>
        private void PerformDeviceEvents()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            try
            {
                while (performDeviceEvents)
                {
                    Calrefen.Scan.Runtime.HandleNextEvent(0);
                }
            } 
            catch(Exception exception)
            {
                log.Error(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Library progress callback: it turns CurrentStep/MaximumStep into a whole percent and,
        /// while a firmware update is active, raises FirmwareUpdateProgressChanged; any Result
        /// other than Pending ends the operation.
        /// </summary>
        private void IconProgress(Int32 CurrentStep, Int32 MaximumStep, Calrefen.Scan.Result Result)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("CurrentStep", CurrentStep));
                log.Debug(LogUtils.GetParamLog("MaximumStep", MaximumStep));
                log.Debug(LogUtils.GetParamLog("Result", Result));
            }

            bool updateSuccess = false;
            int progress = 0;

            try
            {
                updateSuccess = (Result == Calrefen.Scan.Result.Success);
                // Float division then truncation toward zero: step 25 of 200 gives 0.125 * 100 =
                // 12.5, reported as 12; step 200 of 200 gives 100.
                progress = (int)(((float)CurrentStep / (float)MaximumStep) * 100.0f);

                switch (deviceProgressType)
                {
                    case IconProgressTypes.FirmwareUpdate:
                        if (FirmwareUpdateProgressChanged != null)
                        {
                            FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(progress));
                        }
                        break;
                }

                // A final result raises FirmwareUpdateFinished, successful only for
                // Result.Success, then clears deviceProgressType so the update is not reported
                // twice.
                if (Result != Calrefen.Scan.Result.Pending)
                {
                    switch (deviceProgressType)
                    {
                        case IconProgressTypes.FirmwareUpdate:
                            if (FirmwareUpdateFinished != null)
                            {
                                FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(updateSuccess));
                            }
                            break;
                    }
                    deviceProgressType = IconProgressTypes.None;
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Library state callback that wakes the waits in ConnectDevice and DisconnectDevice; each
        /// Pulse is taken under its lock, so it cannot land while the waiting method still holds
        /// that lock before reaching Monitor.Wait.
        /// </summary>
        private void IconStateChanged(Calrefen.Scan.CommState State)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("State", State));
            }

            try
            {
                // Pulses PluggedMutex only on the move from Unplugged or Closed to any other
                // state, e.g. Closed then Pending, which is what the 5000 ms wait after Open
                // listens for.
                if (LastConnectionState == CommState.Unplugged || LastConnectionState == CommState.Closed)
                {
                    if (State != CommState.Closed && State != CommState.Unplugged)
                    {
                        lock (PluggedMutex)
                        {
                            Monitor.Pulse(PluggedMutex);
                        }
                    }
                }
                // Unplugged wakes DisconnectDevice and Good wakes the second wait in
                // ConnectDevice; other states only update LastConnectionState.
                switch (State)
                {
                    case CommState.Unplugged:
                        {
                            lock (DisconnectMutex)
                            {
                                Monitor.Pulse(DisconnectMutex);
                            }
                            break;
                        }
                    case CommState.Good:
                        {
                            lock (ConnectMutex)
                            {
                                Monitor.Pulse(ConnectMutex);
                            }
                            break;
                        }
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }
            finally
            {
                // Set in finally so the transition check stays correct even if a pulse throws.
                LastConnectionState = State;
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Opens the shared device and waits in two stages: up to 5000 ms for IconStateChanged to
        /// report it has left Unplugged or Closed, then, after the optional user prompt, up to
        /// 30000 ms for Good. After a fresh connect it reads device info and applies InitDevice; an
        /// already Good device only has its info refreshed. Returns the outcome of these waits.
        /// </summary>
        protected override bool ConnectDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            bool waitSuccessful = false;

            try
            {
                    if (device.State != CommState.Good)
                    {
                        // ConnectMutex is held from before Open until Monitor.Wait, so an early
                        // Good pulse blocks on the lock instead of being lost; the state is
                        // checked again inside the lock because it may have changed meanwhile.
                        lock (ConnectMutex)
                        {
                            if (device.State != CommState.Good && device.State != CommState.Pending)
                            {
                                lock (PluggedMutex)
                                {
                                    // Convert.ToString(0x03, 16) yields the hex string "3" for the
                                    // open flags.
                                    device.Properties["Settings.OpenFlags"] = Convert.ToString(0x03, 16);
                                    device.Open();
                                    // Monitor.Wait releases PluggedMutex so IconStateChanged can
                                    // take it and pulse; false means no plugged transition arrived
                                    // within 5000 ms.
                                    waitSuccessful = Monitor.Wait(PluggedMutex, 5000);
                                }
                            }
                            else
                            {
                                // A device already Pending skips Open and goes straight on to
                                // waiting for Good.
                                waitSuccessful = true;
                            }
                            if (waitSuccessful)
                            {
                                // The prompt is skipped while an update package is being handled
                                // or outside Normal execution mode; otherwise answering No closes
                                // the device and the method returns false.
                                if (MainController.Instance.DeviceUpdatePackageHandlingProgress || 
                                    MainController.Instance.ExecutionMode != ExecModes.Normal || 
                                    MainController.Instance.GuiMessage("CALREFEN Icon device detected.\r\n\r\nIcon device type represents following CALREFEN devices:\r\n\r\n-ICON Scanner\r\n\r\nConnect to device? \r\n\r\nYes = connect to device\r\nNo = continue searching devices", "Icon device detected",
                                        System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                                {
                                    // Releases ConnectMutex while waiting up to 30000 ms for
                                    // IconStateChanged to report Good.
                                    waitSuccessful = Monitor.Wait(ConnectMutex, 30000);

                                    if (waitSuccessful)
                                    {
                                        log.Debug(deviceType.ToString() + " device connected. Receiving device information...");
                                        // Reads identity data, then applies the settings in
                                        // InitDevice; connected is only set after both.
                                        GetDeviceInfo();
                                        InitDevice();
                                        connected = true;
                                    }
                                }
                                else
                                {
                                    waitSuccessful = false;
                                    device.Close();
                                    connected = false;
                                }
                            }
                            else
                            {
                                log.Error("Timeout on connecting device " + deviceType.ToString());
                                connected = false;
                            }
                        }
                    }
                    else
                    {
                        // Already Good: only the info is refreshed and InitDevice is not applied
                        // again.
                        GetDeviceInfo();
                        connected = true;
                        waitSuccessful = true;
                    }                
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), waitSuccessful));
            }

            return waitSuccessful;
        }

        /// <summary>
        /// Closes the device and waits up to 10000 ms for IconStateChanged to report Unplugged; an
        /// already Unplugged device counts as disconnected at once.
        /// </summary>
        protected override bool DisconnectDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            bool disconnectSuccessful = false;

            try
            {
                if (device.State == CommState.Unplugged)
                {
                    disconnectSuccessful = true;
                }
                else
                {
                    // DisconnectMutex is taken before Close so the Unplugged pulse cannot arrive
                    // before Monitor.Wait starts listening.
                    lock (DisconnectMutex)
                    {
                        device.Close();
                        disconnectSuccessful = Monitor.Wait(DisconnectMutex, 10000);
                    }

                    if (!disconnectSuccessful)
                    {
                        log.Error("Timeout on disconnecting device " + deviceType.ToString());
                    }
                }
                // After a timeout connected stays true, since the device was not seen to unplug.
                connected = !disconnectSuccessful;
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), disconnectSuccessful));
            }

            return disconnectSuccessful;
        }

        /// <summary>
        /// Returns true as soon as device.Reboot returns without throwing; it does not wait for the
        /// device to come back or for any state change.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodBase,System.Boolean)")]
        public override bool Reboot()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            bool rebootSuccessful = false;

            try
            {
                device.Reboot();
                rebootSuccessful = true;
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), rebootSuccessful));
            }

            return rebootSuccessful;
        }

        /// <summary>
        /// Fills the base-class identity fields from the device and runtime property dictionaries
        /// and from EEPROM keys. Any exception, such as a version string without a dot, is logged
        /// and leaves the fields set so far in place.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodBase,System.Object)")]
        public override void GetDeviceInfo()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            try
            {

                apiProperties = Calrefen.Scan.Runtime.Properties;

                deviceProperties = device.Properties;

                string firmwareCompileDate = deviceProperties.GetValue("Firmware.CompileDate");
                string firmwareCompileTime = deviceProperties.GetValue("Firmware.CompileTime");
                string firmwareVersion = deviceProperties.GetValue("Firmware.FirmwareVersion");
                // Splits at the first dot: "3.14" gives major "3" and minor "14", and any later
                // dot stays in the minor part, so "1.2.3" gives minor "2.3".
                firmwareMajor = firmwareVersion.Substring(0, firmwareVersion.IndexOf("."));
                firmwareMinor = firmwareVersion.Substring(firmwareVersion.IndexOf(".") + 1);
                firmwareMajorHex = firmwareMajor;      // ICON returns only decimal number
                firmwareMinorHex = firmwareMinor;      // ICON returns only decimal number
                firmwareCompileDateTime = firmwareCompileDate + " " + firmwareCompileTime;

                string apiCompileDate = apiProperties.GetValue("Module.CompileDate");
                string apiCompileTime = apiProperties.GetValue("Module.CompileTime");
                string apiVersion = apiProperties.GetValue("Module.FileVersion");
                // The API name is fixed; only its version and build time come from the runtime
                // properties.
                api = "CalrefenScanApi";
                apiMajor = apiVersion.Substring(0, apiVersion.IndexOf("."));
                apiMinor = apiVersion.Substring(apiVersion.IndexOf(".") + 1);
                apiCompileDateTime = apiCompileDate + " " + apiCompileTime;

                ASCIIEncoding encoding = new ASCIIEncoding();

                // Bytes are decoded as ASCII; an empty array from a failed GetKeyValue yields an
                // empty string.
                byte[] keyValue = GetKeyValue(EepromKeys.SerialNo);
                serialNo = encoding.GetString(keyValue);

                keyValue = GetKeyValue(EepromKeys.ProdId);
                prodId = encoding.GetString(keyValue);

                keyValue = GetKeyValue(EepromKeys.PcbRev);
                // Only a three-byte value is accepted: byte 0 is skipped and bytes 1 and 2 print
                // as decimal, so { x, 2, 5 } gives "2.5".
                if (keyValue.Length == 3)
                {
                    pcbRev = keyValue[1].ToString();
                    pcbRev += ".";
                    pcbRev += keyValue[2].ToString();
                }
                else
                {
                    pcbRev = "";
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Called by ConnectDevice after a fresh connect and before connected is set; a failure is
        /// only logged.
        /// </summary>
        protected void InitDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            try
            {
                device.Properties.SetValue("Settings.NoInitTimeout", "0"); // deactivate restart timeout (30 seconds) while updating firmware or bootloader. 
                device.Properties.SetValue("Settings.Stream.Enabled", "0"); // deactivate hid imaging data stream for higher thoughput
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Config, bootloader, clock, font, display and SCR operations are not offered by this
        /// device and throw NotSupportedException.
        /// </summary>
        public override byte[] GetConfig()
        {
            throw new NotSupportedException();
        }

        public override void SetConfig(byte[] configData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Starts a firmware update whose progress and completion are reported through
        /// IconProgress; deviceProgressType must be set before UpdateFirmware so those callbacks
        /// reach the firmware events.
        /// </summary>
        public override void SetFirmware(byte[] firmwareData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("FirmwareData", firmwareData));
            }

            try
            {
                deviceProgressType = IconProgressTypes.FirmwareUpdate;

                if (FirmwareUpdateProgressChanged != null)
                {
                    // Reports 0% before handing the data to the library.
                    FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(0));
                }

                device.UpdateFirmware(firmwareData);
            }
            catch (Exception exception)
            {
                log.Error(exception);
                // A failure thrown here is reported as an unsuccessful finish, so listeners
                // waiting on FirmwareUpdateFinished still get a result.
                if (FirmwareUpdateFinished != null)
                {
                    FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(false));
                }
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        public override void SetBootloader(byte[] bootloaderData)
        {
            throw new NotSupportedException();
        }

        public override void SetDeviceClock(DateTime deviceClockDateTime)
        {
            throw new NotSupportedException();
        }

        public override DateTime GetDeviceClock()
        {
            throw new NotSupportedException();
        }

        public override bool SetFont(byte[] fontData)
        {
            throw new NotSupportedException();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:Review unused parameters", MessageId = "pos")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:Review unused parameters", MessageId = "page")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:Review unused parameters", MessageId = "displayImage")]
        public override bool StoreDisplayImage(System.Drawing.Bitmap displayImage, int page, int pos)
        {
            throw new NotSupportedException();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:Review unused parameters", MessageId = "pos")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:Review unused parameters", MessageId = "page")]
        public override void UseDisplayImage(int page, int pos)
        {
            throw new NotSupportedException();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:Review unused parameters", MessageId = "pos")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:Review unused parameters", MessageId = "page")]
        public override void ClearDisplayImage(int page, int pos)
        {
            throw new NotSupportedException();
        }

        public override void SwitchScrMode(bool maintenance)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Clears the pump flag and closes the shared device, which, being static, is closed for
        /// every instance. The pump thread is not joined and ends after its current HandleNextEvent
        /// call returns.
        /// </summary>
        protected override void DisposeDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            }

            // stop device thread
            performDeviceEvents = false;
            device.Close();

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Reads one EEPROM entry by casting the key to UInt16; on any exception it logs a warning
        /// and returns an empty array instead of throwing, so callers must handle zero-length
        /// results.
        /// </summary>
        public override byte[] GetKeyValue(EepromKeys key)
        {

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("key", key));
            }

            byte[] keyValue = new byte[] { };

            try
            {
                keyValue = device.EepromGet((UInt16)key);
            }
            catch (Exception exception)
            {
                log.Warn(exception);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), keyValue));
            }

            return keyValue;
        }
    }
}
