/*
 * Drives one DDA device through the updater's device interface. ConnectDevice picks the first
 * enumerated path that starts with startOfDevicePath, parses a PID from it and creates the device
 * once. It then connects, asking the user first only in normal interactive mode, and fills the
 * info fields through GetDeviceInfo. Config, firmware and bootloader writes run on a named worker
 * thread. Each raises a 0% progress event, forwards library step callbacks as percentages and ends
 * with a finished event that carries the success flag. Display calls address images as page << 8
 * plus pos. DisposeDevice drops the device so the next connect creates it again.
 */
using Calrefen.DDA;
using DeviceUpdater.Controller;
using DeviceUpdater.Utils;
using log4net;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DeviceUpdater.Model.Device
{
    internal abstract class DDevApiDevice : CalrefenDevice
    {
        /// <summary>
        /// The logger is obtained for the base type CalrefenDevice, so entries from this class
        /// appear under that logger's name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CalrefenDevice));

        /// <summary>
        /// These statics are shared by every instance. GetDeviceInfo copies their values at call
        /// time into each device's API fields, so they are reported only if set before it runs.
        /// </summary>
        public static string apiName = "";
        public static string apiVersionMajor = "";
        public static string apiVersionMinor = "";
        public static string apiCompileTimestamp = "";


        #region - Events -

        #region FirmwareUpdateProgressChanged

        /// <summary>
        /// Each overridden event keeps its handlers in a private delegate field like this one. The
        /// worker threads and progress callbacks below test that field for null and invoke it
        /// directly.
        /// </summary>
        private EventHandler<UpdateProgressChangedEventArgs> firmwareUpdateProgressChanged;
        public override event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged
        {
            add { firmwareUpdateProgressChanged += value; }
            remove { firmwareUpdateProgressChanged -= value; }
        }

        #endregion

        #region FirmwareUpdateFinished

        private EventHandler<UpdateFinishedEventArgs> firmwareUpdateFinished;
        public override event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished
        {
            add { firmwareUpdateFinished += value; }
            remove { firmwareUpdateFinished -= value; }
        }

        #endregion

        #region ConfigUpdateProgressChanged

        private EventHandler<UpdateProgressChangedEventArgs> cfgUpdateProgressChanged;
        public override event EventHandler<UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged
        {
            add { cfgUpdateProgressChanged += value; }
            remove { cfgUpdateProgressChanged -= value; }
        }

        #endregion

        #region ConfigUpdateFinished

        private EventHandler<UpdateFinishedEventArgs> cfgUpdateFinished;
        public override event EventHandler<UpdateFinishedEventArgs> ConfigUpdateFinished
        {
            add { cfgUpdateFinished += value; }
            remove { cfgUpdateFinished -= value; }
        }

        #endregion

        #region BootloaderUpdateProgressChanged

        private EventHandler<UpdateProgressChangedEventArgs> bootloaderUpdateProgressChanged;
        public override event EventHandler<UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged
        {
            add { bootloaderUpdateProgressChanged += value; }
            remove { bootloaderUpdateProgressChanged -= value; }
        }

        #endregion

        #region BootloaderUpdateFinished

        private EventHandler<UpdateFinishedEventArgs> bootloaderUpdateFinished;
        public override event EventHandler<UpdateFinishedEventArgs> BootloaderUpdateFinished
        {
            add { bootloaderUpdateFinished += value; }
            remove { bootloaderUpdateFinished -= value; }
        }

        #endregion

        #endregion

        #region - Private Fields -

        #region DDA

        /// <summary>
        /// ConnectDevice overwrites this with the first enumerated path that matches
        /// startOfDevicePath. FirstOrDefault gives null when nothing matches.
        /// </summary>
        protected string devicePath = "*";
        /// <summary>
        /// This prefix selects the path in ConnectDevice and is passed to IsPlugged, so plug
        /// detection is by prefix rather than by the exact stored path.
        /// </summary>
        protected string startOfDevicePath = string.Empty;
        /// <summary>
        /// These names are joined into the connect prompt; the list stays empty unless a subclass
        /// fills it.
        /// </summary>
        protected string[] deviceTypeNames = new string[] {};
        /// <summary>
        /// The device is null until ConnectDevice finds a matching path, and it is reset to null by
        /// DisposeDevice.
        /// </summary>
        private DDADevice device;

        # endregion

        #endregion

        #region - Constructors / Destructors -

        #region public DDevApiDevice(string devicePath, string startOfDevicePath)

        public DDevApiDevice(string devicePath, string startOfDevicePath)
        {
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
            // Major version 5 and below is refused. The check sits outside the try, so the
            // exception reaches the caller and no instance is created.
            if (Environment.OSVersion.Version.Major <= 5)  // XP
                throw new Exception("Cannot create DDevApiDevice under Windows XP and older!");

            try
            {
                // Subclass constructors run after this and may overwrite deviceType and any
                // capability flag set here.
                this.deviceType = CalrefenDeviceTypes.QueueBusterDevice;

                this.devicePath = devicePath;
                this.startOfDevicePath = startOfDevicePath;

                this.supportsConfigGet = true;
                this.supportsConfigSet = true;
                this.supportsFirmware = true;
                this.supportsBootloader = true;
                this.supportsEeprom = true;
                this.supportsDisplay = true;
                this.supportsFont = true;
                this.supportsClock = false;
                this.supportsScrMaintenance = false;
                this.hasSerialNumber = true;
            }
            catch (Exception exc)
            {
                log.Error(exc);
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #endregion

        #region - Public Methods -

        #region Device Handling

        #region protected override bool ConnectDevice()

        protected override bool ConnectDevice()
        {
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));

            try
            {
                // Enumeration, PID parsing and creation happen only while no device exists; later
                // calls reuse the same device and path.
                if (this.device == null) 
                {
                    string[] devices = DDADeviceManager.EnumDevices();
                    this.devicePath = devices.FirstOrDefault(d => d.StartsWith(this.startOfDevicePath));

                    if (!string.IsNullOrEmpty(this.devicePath))
                    {
                        // pid_000F

                        Match m = Regex.Match(this.devicePath, @"[pP][iI][dD]_.{4}");
                        // The pattern matches "pid_" in any letter case plus the next four
                        // characters, and Substring(4) keeps those four for hex parsing, e.g.
                        // "PID_0201" gives pid 513. Non-hex characters make Int32.Parse throw, the
                        // outer catch logs it and the method returns false.
                        if (m.Captures.Count > 0)
                        {
                            var pidHex = m.Captures[0].Value.Substring(4);

                            pid = Int32.Parse(pidHex, System.Globalization.NumberStyles.HexNumber);
                        }

                        // The device is created only for a non-empty path, so with no matching
                        // path the device stays null and the method returns false.
                        this.device = DDADeviceManager.CreateDevice(this.devicePath);
                    }
                }

                try
                {
                    // Any exception from this disconnect is ignored so that the connection attempt
                    // still goes ahead.
                    this.Disconnect();
                }
                catch (Exception) 
                {
                }

                // The flag is cleared here so that every branch below that does not connect leaves
                // the result false.
                this.connected = false;

                if (this.device != null)
                {
                    // IsPlugged re-enumerates devices by prefix, so a device that has been
                    // unplugged since creation is reported as not plugged.
                    if (device.IsPlugged(this.startOfDevicePath) && !this.device.IsConnected())
                    {
                        log.Debug(this.deviceType + " device is plugged but not connected. Connecting device...");
                        // || short-circuits, so the Yes/No dialog appears only when no package is
                        // being handled and the execution mode is Normal; in the other cases the
                        // connection proceeds without asking.
                        if (MainController.Instance.DeviceUpdatePackageHandlingProgress || MainController.Instance.ExecutionMode != ExecModes.Normal ||
                            MainController.Instance.GuiMessage("NORVEX DDA device detected.\r\n\r\nDDA device type represents following NORVEX devices:\r\n\r\n-" + string.Join("\r\n-", deviceTypeNames) + "\r\n\r\nConnect to device? \r\n\r\nYes = connect to device\r\nNo = continue searching devices", "PageScan device detected", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // Only DDAException from Connect is caught here and logged as a
                            // warning; IsConnected then decides the outcome. Other exception types
                            // go to the outer catch.
                            try
                            {
                                this.device.Connect();
                            }
                            catch (DDAException ddaExc)
                            {
                                log.Warn(ddaExc);
                            }
                            if (this.device.IsConnected())
                            {
                                log.Debug(this.deviceType + " device is connected. Receiving device information...");

                                // Device info is read before connected is set, so a failure inside
                                // GetDeviceInfo is logged there and does not stop the connection
                                // from counting as successful.
                                GetDeviceInfo();

                                this.connected = true;
                            }
                            else
                            {
                                log.Error("Connecting device " + this.deviceType + " failed");
                                this.connected = false;

                                // This error dialog is shown in every execution mode, unlike the
                                // connect prompt above.
                                MainController.Instance.GuiMessage("Connecting device " + this.deviceType + " failed", "Error connecting device", MessageBoxButtons.OK, MessageBoxIcon.Error);                        
                            }
                        }
                        else
                        {
                            this.connected = false;
                        }
                    }
                    else
                    {
                        log.Info("No device plugged.");
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception raised along the way, including a PID parse failure or a creation
                // error, ends in a false result.
                log.Error(exc);

                this.connected = false;
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), this.connected));

            return connected;
        }

        #endregion

        #region protected override bool DisconnectDevice()

        /// <summary>
        /// The method returns true only when a device exists and reports itself not connected after
        /// Disconnect. With no device, or when an exception is thrown, it returns false. connected
        /// mirrors the state the device reports.
        /// </summary>
        protected override bool DisconnectDevice()
        {
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));

            bool status = false;
            try
            {
                if (this.device != null)
                {
                    device.Disconnect();
                    this.connected = device.IsConnected();

                    status = !this.connected;
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);

                status = false;
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), status));

            return status;
        }

        #endregion

        #region public override bool Reboot()

        /// <summary>
        /// Reset is sent to the device first and the local Disconnect follows. The result is true
        /// whenever a device exists and neither call throws, and false when there is no device.
        /// </summary>
        public override bool Reboot()
        {
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));

            bool status = false;
            try
            {
                if (this.device != null)
                {
                    this.device.Reset();
                    this.Disconnect();

                    status = true;
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);

                status = false;
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), status));

            return status;
        }

        #endregion

        #region public override void GetDeviceInfo()

        /// <summary>
        /// Copies identification and version data from the connected device into the base fields. A
        /// failure part-way is logged and leaves the fields assigned before it in place.
        /// </summary>
        public override void GetDeviceInfo()
        {
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));

            try
            {
                if(this.device != null)
                {
                    this.serialNo = this.device.SerialNumber;
                    this.prodId = device.ProductionId;

                    byte[] pcb = this.device.PcbRevision;

                    // PcbRevision is expected as three bytes. The first byte is skipped and the
                    // last two form "x.y", e.g. {0, 2, 5} gives "2.5"; any other length gives an
                    // empty string.
                    if (pcb.Length == 3)
                    {
                        this.pcbRev = pcb[1].ToString();
                        this.pcbRev += ".";
                        this.pcbRev += pcb[2].ToString();
                    }
                    else
                    {
                        this.pcbRev = "";
                    }

                    // FirmwareVersion is split at its first dot, each side is parsed as a decimal
                    // number and written as uppercase hex padded to eight digits, e.g. "10.3"
                    // gives "0000000A" and "00000003". Without a dot IndexOf returns -1, Substring
                    // throws and the catch logs it.
                    this.firmwareMajorHex = string.Format("{0:X}", Convert.ToInt32(this.device.FirmwareVersion.Substring(0, this.device.FirmwareVersion.IndexOf(".")))).PadLeft(8, '0');
                    this.firmwareMinorHex = string.Format("{0:X}", Convert.ToInt32(this.device.FirmwareVersion.Substring(this.device.FirmwareVersion.IndexOf(".") + 1))).PadLeft(8, '0');

                    // The decimal parts are kept as the original text, so "10.3" stores "10" and
                    // "3".
                    this.firmwareMajor = this.device.FirmwareVersion.Substring(0, this.device.FirmwareVersion.IndexOf("."));
                    this.firmwareMinor = this.device.FirmwareVersion.Substring(this.device.FirmwareVersion.IndexOf(".") + 1);
                    this.firmwareCompileDateTime = this.device.FirmwareCompileDate + " " + this.device.FirmwareCompileTime;

                    // The API fields come from the shared statics and not from the device.
                    this.api = DDevApiDevice.apiName;
                    this.apiMajor = DDevApiDevice.apiVersionMajor;
                    this.apiMinor = DDevApiDevice.apiVersionMinor;
                    this.apiCompileDateTime = DDevApiDevice.apiCompileTimestamp;
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #endregion

        #region Device Data Handling

        #region public override byte[] GetConfig()

        /// <summary>
        /// Only the configuration flag is requested. RetrieveDeviceData fills the passed object and
        /// gets no progress callback. The result is null when there is no device or when the call
        /// throws.
        /// </summary>
        public override byte[] GetConfig()
        {
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));

            byte[] configData = null;
            try
            {
                if (this.device != null)
                {
                    DDADeviceData data = new DDADeviceData();
                    data.Flags = DDADeviceDataFlag.Configuration;
                    this.device.RetrieveDeviceData(data, null);

                    configData = data.Configuration;
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);

                configData = null;
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), configData));

            return configData;
        }

        #endregion

        #region public override void SetConfig(byte[] configData)

        /// <summary>
        /// Returns as soon as the worker thread has started, and the result arrives only through
        /// ConfigUpdateFinished. Events are raised on that worker thread, so subscribers that touch
        /// WinForms controls need to marshal to the UI thread. The thread is not set as a
        /// background thread, so it keeps the process alive until the update ends.
        /// </summary>
        public override void SetConfig(byte[] configData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("configData", configData));
            }

            Thread thread = new Thread(
            delegate()
            {
                try
                {
                    if (this.cfgUpdateProgressChanged != null)
                        this.cfgUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(0));

                    // With a null device this throws inside the try, so subscribers still receive
                    // a finished event with false. Library progress is turned into percentages by
                    // OnConfigProgress.
                    this.device.UpdateDeviceData(new DDADeviceData { Configuration = configData, Flags = DDADeviceDataFlag.Configuration }, this.OnConfigProgress);

                    if (this.cfgUpdateFinished != null)
                        this.cfgUpdateFinished(this, new UpdateFinishedEventArgs(true));
                }
                catch (Exception exc)
                {
                    log.Error(exc);

                    if (this.cfgUpdateFinished != null)
                        this.cfgUpdateFinished(this, new UpdateFinishedEventArgs(false));
                }
            });
            thread.Name = "ConfigUpdateThread";
            thread.Start();

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #region public override void SetFirmware(byte[] firmwareData)

        /// <summary>
        /// Same threading and event pattern as SetConfig, applied to firmware: 0% progress, library
        /// callbacks through OnFirmwareProgress, then a finished event with the success flag.
        /// </summary>
        public override void SetFirmware(byte[] firmwareData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("firmwareData", firmwareData));
            }

            Thread thread = new Thread(
            delegate()
            {
                try
                {
                    if (this.firmwareUpdateProgressChanged != null)
                        this.firmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(0));

                    this.device.UpdateDeviceData(new DDADeviceData { Firmware = firmwareData, Flags = DDADeviceDataFlag.Firmware }, this.OnFirmwareProgress);

                    if (this.firmwareUpdateFinished != null)
                        this.firmwareUpdateFinished(this, new UpdateFinishedEventArgs(true));
                }
                catch (Exception exc)
                {
                    log.Error(exc);

                    if (this.firmwareUpdateFinished != null)
                        this.firmwareUpdateFinished(this, new UpdateFinishedEventArgs(false));
                }
            });
            thread.Name = "FirmwareUpdateThread";
            thread.Start();

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #region public override void SetBootloader(byte[] bootloaderData)

        /// <summary>
        /// Same pattern as SetConfig for bootloader data, reporting through the bootloader progress
        /// and finished events.
        /// </summary>
        public override void SetBootloader(byte[] bootloaderData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("bootloaderData", bootloaderData));
            }

            Thread thread = new Thread(
            delegate()
            {
                try
                {
                    if (this.bootloaderUpdateProgressChanged != null)
                        this.bootloaderUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(0));

                    this.device.UpdateDeviceData(new DDADeviceData { Bootloader = bootloaderData, Flags = DDADeviceDataFlag.Bootloader }, this.OnBootloaderProgress);

                    if (this.bootloaderUpdateFinished != null)
                        this.bootloaderUpdateFinished(this, new UpdateFinishedEventArgs(true));
                }
                catch (Exception exc)
                {
                    log.Error(exc);

                    if (this.bootloaderUpdateFinished != null)
                        this.bootloaderUpdateFinished(this, new UpdateFinishedEventArgs(false));
                }
            });
            thread.Name = "BootloaderUpdateThread";
            thread.Start();

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #endregion

        #region Display Handling

        #region public override bool StoreDisplayImage(Bitmap displayImage, int page, int pos)

        /// <summary>
        /// Converts the bitmap to raw RGB bytes and stores it at the address built from page and
        /// pos. The result is true only when a device exists and the store call does not throw. A
        /// null bitmap throws outside the try and reaches the caller.
        /// </summary>
        public override bool StoreDisplayImage(Bitmap displayImage, int page, int pos)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("displayImage", displayImage));
                log.Debug(LogUtils.GetParamLog("page", page));
                log.Debug(LogUtils.GetParamLog("pos", pos));
            }

            bool status = false;
            if (this.device != null)
            {
                DDADisplay display = new DDADisplay(this.device, 0);
                if (display != null)
                {
                    // page goes above the low byte and pos into the low byte, e.g. page 2 and pos
                    // 5 give 0x205 (517). A pos above 255 would add into the page bits.
                    var displayImageAddress = (page << 8) + pos;

                    // Pixels are packed row by row as three bytes, R then G then B, with no
                    // padding and no alpha. A 10×4 image gives 120 bytes, and pixel (x, y) starts
                    // at (y * width + x) * 3.
                    byte[] displayImageData = new byte[displayImage.Height * displayImage.Width * 3];
                    for (int hIndex = 0; hIndex < displayImage.Height; hIndex++)
                    {
                        for (int wIndex = 0; wIndex < displayImage.Width; wIndex++)
                        {
                            displayImageData[(hIndex * displayImage.Width + wIndex) * 3] = displayImage.GetPixel(wIndex, hIndex).R;
                            displayImageData[(hIndex * displayImage.Width + wIndex) * 3 + 1] = displayImage.GetPixel(wIndex, hIndex).G;
                            displayImageData[(hIndex * displayImage.Width + wIndex) * 3 + 2] = displayImage.GetPixel(wIndex, hIndex).B;
                        }
                    }

                    try
                    {
                        display.StoreDisplayImage(new DDADisplayImage(displayImageAddress, displayImageData));

                        status = true;
                    }
                    catch (Exception exc)
                    {
                        log.Warn(exc);

                        status = false;
                    }
                }
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), status));

            return status;
        }

        #endregion

        #region public override void ClearDisplayImage(int page, int pos)

        /// <summary>
        /// Sets the address on the display and also passes it inside the image object before
        /// clearing. Failures are only logged as warnings, and the caller gets no status.
        /// </summary>
        public override void ClearDisplayImage(int page, int pos)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("page", page));
                log.Debug(LogUtils.GetParamLog("pos", pos));
            }

            DDADisplay display = new DDADisplay(this.device, 0);
            if (display != null)
            {
                var displayImageAddress = (page << 8) + pos;

                try
                {
                    display.ImageAddress = displayImageAddress;
                    display.ClearDisplayImage(new DDADisplayImage(displayImageAddress));
                }
                catch (Exception exc)
                {
                    log.Warn(exc);
                }
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #region public override void UseDisplayImage(int page, int pos)

        /// <summary>
        /// Selects the image at page &lt;&lt; 8 plus pos, with the ImageAddressOnly show flag set
        /// before UseDisplay. Exceptions are logged as warnings and not reported back.
        /// </summary>
        public override void UseDisplayImage(int page, int pos)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("page", page));
                log.Debug(LogUtils.GetParamLog("pos", pos));
            }

            DDADisplay display = new DDADisplay(this.device, 0);
            if (display != null)
            {
                var displayImageAddress = (page << 8) + pos;

                try
                {
                    display.ImageAddress = displayImageAddress;
                    display.ShowFlags = DDADisplayShowFlag.ImageAddressOnly;
                    display.UseDisplay();
                }
                catch (Exception exc)
                {
                    log.Warn(exc);
                }
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #endregion

        #region public override bool SetFont(byte[] fontData)

        /// <summary>
        /// Unlike the other writes, the font update runs synchronously on the caller's thread with
        /// no progress callback. The result is true when UpdateDeviceData does not throw, and false
        /// after logging otherwise.
        /// </summary>
        public override bool SetFont(byte[] fontData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("fontData", fontData));
            }

            bool status = false;
            try
            {
                this.device.UpdateDeviceData(new DDADeviceData { Font = fontData, Flags = DDADeviceDataFlag.Font }, null);
                status = true;
            }
            catch (Exception exc)
            {
                log.Error(exc);
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod(), status));

            return status;
        }

        #endregion

        #region Not supported

        /// <summary>
        /// The clock and maintenance-mode calls throw, matching supportsClock and
        /// supportsScrMaintenance being false in the constructor.
        /// </summary>
        public override DateTime GetDeviceClock()
        {
            throw new NotSupportedException();
        }

        public override void SetDeviceClock(DateTime deviceClockDateTime)
        {
            throw new NotSupportedException();
        }

        public override void SwitchScrMode(bool maintenance)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region public override byte[] GetKeyValue(EepromKeys key)

        /// <summary>
        /// The serial number and production id are returned as ASCII bytes. Every other key returns
        /// the raw PcbRevision bytes.
        /// </summary>
        public override byte[] GetKeyValue(EepromKeys key)
        {
            switch (key)
            {
                case EepromKeys.SerialNo:
                    return System.Text.Encoding.ASCII.GetBytes(this.device.SerialNumber);
                case EepromKeys.ProdId:
                    return System.Text.Encoding.ASCII.GetBytes(this.device.ProductionId);
                default:
                    return this.device.PcbRevision;
            }
        }

        #endregion

        #region Helper

        #region protected override void DisposeDevice()

        /// <summary>
        /// Setting the field to null makes the next ConnectDevice enumerate, parse the PID and
        /// create the device again.
        /// </summary>
        protected override void DisposeDevice()
        {
            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));

            if (this.device != null)
            {
                this.device.Dispose();
                this.device = null;
            }

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #endregion

        #endregion

        #region - Private Methods -

        #region EventHandler

        /// <summary>
        /// Converts the library's step count into a truncated percentage, e.g. step 3 of 8 gives
        /// 37. When numSteps is zero or less nothing is raised, which avoids dividing by zero. This
        /// is the callback that SetFirmware passes to UpdateDeviceData.
        /// </summary>
        private void OnFirmwareProgress(int currentStep, int numSteps, string currentTask)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("currentStep", currentStep));
                log.Debug(LogUtils.GetParamLog("numSteps", numSteps));
                log.Debug(LogUtils.GetParamLog("currentTask", currentTask));
            }

            if (this.firmwareUpdateProgressChanged != null)
                if (numSteps > 0)
                    this.firmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs((int)(((float)currentStep / (float)numSteps) * 100)));

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Same percentage conversion as OnFirmwareProgress, passed as the callback by SetConfig
        /// and raised on the config progress event.
        /// </summary>
        private void OnConfigProgress(int currentStep, int numSteps, string currentTask)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("currentStep", currentStep));
                log.Debug(LogUtils.GetParamLog("numSteps", numSteps));
                log.Debug(LogUtils.GetParamLog("currentTask", currentTask));
            }

            if (this.cfgUpdateProgressChanged != null)
                if (numSteps > 0)
                    this.cfgUpdateProgressChanged(this, new UpdateProgressChangedEventArgs((int)(((float)currentStep / (float)numSteps) * 100)));

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Same percentage conversion, passed as the callback by SetBootloader and raised on the
        /// bootloader progress event.
        /// </summary>
        private void OnBootloaderProgress(int currentStep, int numSteps, string currentTask)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("currentStep", currentStep));
                log.Debug(LogUtils.GetParamLog("numSteps", numSteps));
                log.Debug(LogUtils.GetParamLog("currentTask", currentTask));
            }

            if (this.bootloaderUpdateProgressChanged != null)
                if (numSteps > 0)
                    this.bootloaderUpdateProgressChanged(this, new UpdateProgressChangedEventArgs((int)(((float)currentStep / (float)numSteps) * 100)));

            if (log.IsDebugEnabled)
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
        }

        #endregion

        #endregion
    }
}
