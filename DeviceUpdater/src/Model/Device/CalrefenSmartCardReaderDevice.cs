/*
 * Drives a smart card reader over two channels: PC/SC control commands through the WinSCard
 * wrapper, used to connect and to read version and EEPROM data, and a USB mass-storage drive that
 * the reader exposes after a maintenance command, used for firmware and configuration updates.
 * ConnectDevice opens the context and reader handle and then fills the device info through
 * SendAndReceive, which splits each reply into data and a two-byte status word and throws unless
 * that word is 9000. SetFirmware and SetConfig start a BackgroundWorker whose handler sends the
 * maintenance command and waits for the drive labelled CALREFEN_SC_R. It then replaces the image
 * file on that drive, waits for the drive to come back, and checks a status file and that the
 * image is still present. Progress and outcome are reported only through the update events, and
 * the connection field records which channel is active, so the PC/SC steps run only while it is
 * Pcsc.
 */
using DeviceUpdater.Controller;
using System;
using DeviceUpdater.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace DeviceUpdater.Model.Device
{
  internal class CalrefenSmartCardReaderDevice : CalrefenDevice
  {
    /// <summary>
    /// Static builders for the command byte arrays sent through WinSCard.Control. Each call returns
    /// a new array, so a caller that changes the bytes it gets cannot affect later commands.
    /// </summary>
    internal static class CalrefenApdu
        {
            internal static byte[] GoToMaintenanceMode()
            {
                return new byte[] { 0xFF, 0x68, 0x00, 0x02, 0x01, 0x00, 0x01 };
            }

            internal static byte[] GetFirmwareVersion()
            {
                return new byte[] { 0xFF, 0x68, 0x00, 0x01, 0x01, 0x00, 0x01 };
            }

            internal static byte[] GetFirmwareCompileDate()
            {
                return new byte[] { 0xFF, 0x68, 0x00, 0x10, 0x01, 0x00, 0x01 };
            }

            internal static byte[] GetFirmwareCompileTime()
            {
                return new byte[] { 0xFF, 0x68, 0x00, 0x11, 0x01, 0x00, 0x01 };
            }

            internal static byte[] RfFieldReset()
            {
                return new byte[] { 0xFF, 0x68, 0x00, 0x19, 0x01, 0x00, 0x01 };
            }

            internal static byte[] ActivateAllAntennas()
            {
                return new byte[] { 0xFF, 0x68, 0x00, 0x08, 0x01, 0x03, 0x01 };
            }

            /// <summary>
            /// The result is the five fixed bytes, then the key's int value as four bytes in
            /// machine byte order from BitConverter, then a trailing 0x01, for ten bytes in all.
            /// The instance GetKeyValue below builds the same ten bytes inline.
            /// </summary>
            internal static byte[] GetKeyValue(EepromKeys key)
            {
                List<byte> res = new List<byte>();
                res.AddRange(new byte[] { 0xFF, 0x68, 0x00, 0x13, 0x02 });
                res.AddRange(BitConverter.GetBytes((int)key));
                res.Add(0x01);
                return res.ToArray();
            }

            /// <summary>
            /// The layout is four fixed bytes, the value length as four bytes, the key as four
            /// bytes, the raw value, then 0x01. For a 3-byte value that gives 4 + 4 + 4 + 3 + 1 =
            /// 16 bytes. Both ints use BitConverter's machine byte order.
            /// </summary>
            internal static byte[] SetKeyValue(EepromKeys key, byte[] value)
            {
                List<byte> res = new List<byte>();
                res.AddRange(new byte[] { 0xFF, 0x68, 0x00, 0x14 });
                res.AddRange(BitConverter.GetBytes(value.Length));
                res.AddRange(BitConverter.GetBytes((int)key));
                res.AddRange(value);
                res.Add(0x01);
                return res.ToArray();
            }
        }

        /// <summary>
        /// Records which channel the instance currently talks through. Disconnected is 0, so a new
        /// instance starts disconnected until ConnectDevice or SwitchToUsbDriveMode sets it.
        /// </summary>
        internal enum ConnectionTypes
        {
            Disconnected = 0,
            Pcsc = 1,
            UsbDrive = 2
        }

        /// <summary>
        /// ThrowOnError compares the upper-case hex text of the two trailing response bytes against
        /// this value, so 0x90 0x00 passes and any other pair fails.
        /// </summary>
        private const string PCSC_SW_SUCCESS = "9000";

        /// <summary>
        /// Volume label that DetectUsbDrive and GetUsbDriveLetter look for once the reader has
        /// switched to USB drive mode.
        /// </summary>
        private const string UsbDriveName = "CALREFEN_SC_R";
        private const string UsbDriveFirmwareFileName = "CRP_00.BIN";
        /// <summary>
        /// Status file names are matched by these 7-character prefixes, and the character right
        /// after the prefix is read as the update status digit.
        /// </summary>
        private const string UsbDriveFirmwareStatusFilePrefix = "CRPSTA_";
        private const string UsbDriveConfigurationFileName = "DRP_00.DAT";
        private const string UsbDriveConfigurationStatusFilePrefix = "DRPSTA_";

        public override event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;
        public override event EventHandler<UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> ConfigUpdateFinished;
        public override event EventHandler<UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged;
        public override event EventHandler<UpdateFinishedEventArgs> BootloaderUpdateFinished;

        /// <summary>
        /// Instance logger.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(CalrefenSmartCardReaderDevice));

        /// <summary>
        /// Must equal exactly one of the names returned by WinSCard.ListReaders, or ConnectDevice
        /// never connects.
        /// </summary>
        private String readerName = "CALREFEN GmbH SmartCard Reader 0";

        /// <summary>
        /// IntPtr.Zero means no PC/SC context exists yet. ConnectDevice creates the context once
        /// and reuses it on later calls.
        /// </summary>
        private IntPtr contextHandle;

        /// <summary>
        /// Handle returned by WinSCard.Connect. Every SendAndReceive call goes through it, and
        /// DisconnectDevice resets it to IntPtr.Zero.
        /// </summary>
        private IntPtr readerHandle;

        private ConnectionTypes connection;

        /// <summary>
        /// Root path of the reader's drive, such as "E:\", set by SwitchToUsbDriveMode. It stays
        /// null until the first switch to USB drive mode.
        /// </summary>
        private String usbDriveLetter;

        public CalrefenSmartCardReaderDevice()
          : base()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }

            try
            {
                // overwrite settings which may differ per device type
                deviceType = CalrefenDeviceTypes.CalrefenSmartCardReaderDevice;
                // Each capability set to false here matches an override below that throws
                // NotImplementedException: config get, bootloader, display, font and clock.
                vid = 0x1AC2;
                pid = 0x300;
                supportsConfigGet = false;
                supportsConfigSet = true;
                supportsFirmware = true;
                supportsBootloader = false;
                supportsEeprom = true;
                supportsDisplay = false;
                supportsFont = false;
                supportsClock = false;
                hasSerialNumber = false;
                canValidateConfigFile = false;
                firmwareFileExtension = "bin";
                configFileExtension = "bin";
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
        }

        protected override bool ConnectDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
            bool isConnected = false;
            try
            {
                // The context is created only on the first attempt and kept across calls,
                // including after DisconnectDevice.
                if (contextHandle == IntPtr.Zero)
                {
                    contextHandle = WinSCard.EstablishContext();
                }
                String[] readers = WinSCard.ListReaders(contextHandle);
                // The list is searched for an exact match of readerName, so a reader that reports
                // any other name leaves connected unchanged and the method returns false.
                if (readers.Contains(readerName))
                {
                    // While a package is being processed, or outside normal execution mode, the
                    // reader is connected without asking. Otherwise the user chooses, and
                    // answering No lets the device search move on to other devices.
                    if (MainController.Instance.DeviceUpdatePackageHandlingProgress || MainController.Instance.ExecutionMode != ExecModes.Normal)
                    {
                        readerHandle = WinSCard.Connect(contextHandle, readerName);
                        connection = ConnectionTypes.Pcsc;

                        // GetDeviceInfo catches its own errors, so a failed version or EEPROM read
                        // still leaves the device marked as connected. It must run after
                        // connection is set to Pcsc, because it does nothing in any other mode.
                        GetDeviceInfo();

                        connected = true;
                    }
                    else
                    {
                        if (MainController.Instance.GuiMessage("CALREFEN SmartCard reader device detected.\r\n\r\nSmartCard reader device type represents following CALREFEN devices:\r\n\r\n-Contact SmartCard reader\r\n-Contactless Smartcard reader\r\n\r\nConnect to device? \r\n\r\nYes = connect to device\r\nNo = continue searching devices", "SmartCard reader device detected", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            readerHandle = WinSCard.Connect(contextHandle, readerName);
                            connection = ConnectionTypes.Pcsc;

                            GetDeviceInfo();

                            connected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            // This returns the shared connected field rather than a local result, so a call that
            // throws before connecting reports whatever state earlier calls left.
            isConnected = connected;
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), isConnected));
            }
            return isConnected;
        }

        protected override bool DisconnectDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
            bool isDisconnected = false;
            try
            {
                // Only the card handle is released; contextHandle is kept for the next
                // ConnectDevice. The connection mode is reset to Disconnected even when the reader
                // was in USB drive mode.
                WinSCard.Disconnect(readerHandle);
                readerHandle = IntPtr.Zero;
                connected = false;
                connection = ConnectionTypes.Disconnected;
                isDisconnected = !connected;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), isDisconnected));
            }
            return isDisconnected;
        }

        public override bool Reboot()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
            bool success = true;
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), success));
            }
            return success;
        }

        public override void GetDeviceInfo()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
            try
            {
                // Version, compile date and time, and the EEPROM values can only be read over
                // PC/SC, so in Disconnected or UsbDrive mode the existing fields stay unchanged.
                if (connection == ConnectionTypes.Pcsc)
                {
                    String firmwareCompileDate = "";
                    String firmwareCompileTime = "";
                    String firmwareVersion = "";

                    byte[] recvDataBuffer;

                    #region firmware

                    // get firmware version from reader device
                    SendAndReceive(CalrefenApdu.GetFirmwareVersion(), out recvDataBuffer);
                    // Each reply is decoded as ASCII with NUL characters removed, so a zero-padded
                    // buffer such as "1.23\0\0" becomes "1.23".
                    firmwareVersion = new ASCIIEncoding().GetString(recvDataBuffer).Replace("\0", "");

                    // get firmware compile date from reader device
                    SendAndReceive(CalrefenApdu.GetFirmwareCompileDate(), out recvDataBuffer);
                    firmwareCompileDate = new ASCIIEncoding().GetString(recvDataBuffer).Replace("\0", "");

                    // get firmware compile time from reader device
                    SendAndReceive(CalrefenApdu.GetFirmwareCompileTime(), out recvDataBuffer);
                    firmwareCompileTime = new ASCIIEncoding().GetString(recvDataBuffer).Replace("\0", "");

                    // The version is split at the first dot: "1.23" gives major "1" and minor
                    // "23". A version with no dot makes IndexOf return -1, and Substring then
                    // throws. The catch below logs it and skips the rest, so the api and EEPROM
                    // fields are not updated on that call.
                    firmwareMajor = firmwareVersion.Substring(0, firmwareVersion.IndexOf("."));
                    firmwareMinor = firmwareVersion.Substring(firmwareVersion.IndexOf(".") + 1);
                    // Major and minor are stored unchanged as the hex variants; no number
                    // conversion is done.
                    firmwareMajorHex = firmwareMajor;
                    firmwareMinorHex = firmwareMinor;

                    firmwareCompileDateTime = firmwareCompileDate + " " + firmwareCompileTime;

                    #endregion

                    #region api

                    // no api for SmartCard reader device
                    api = "";

                    // no api for SmartCard reader device
                    apiMajor = "";

                    // no api for SmartCard reader device
                    apiMinor = "";

                    // no api for SmartCard reader device
                    apiCompileDateTime = "";

                    #endregion

                    #region read eeprom

                    ASCIIEncoding enc = new ASCIIEncoding();

                    // The instance GetKeyValue swallows its errors and returns an array, so a
                    // failed read gives an empty or partial string here instead of an exception.
                    // Unlike the firmware strings, these values keep any NUL bytes.
                    byte[] serialNoBuffer = this.GetKeyValue(EepromKeys.SerialNo);
                    serialNo = enc.GetString(serialNoBuffer);

                    byte[] prodIdBuffer = this.GetKeyValue(EepromKeys.ProdId);
                    prodId = enc.GetString(prodIdBuffer);

                    byte[] pcbRevBuffer = this.GetKeyValue(EepromKeys.PcbRev);
                    // Only a reply of exactly three bytes is accepted, and its first byte is
                    // ignored. For example {x, 2, 1} gives pcbRev "2.1", and any other length
                    // gives an empty string.
                    if (pcbRevBuffer.Length == 3)
                    {
                        pcbRev = pcbRevBuffer[1].ToString();
                        pcbRev += ".";
                        pcbRev += pcbRevBuffer[2].ToString();
                    }
                    else
                    {
                        pcbRev = "";
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Get complete device configuration.
        /// </summary>
        /// <returns>Device configuration.</returns>
        public override byte[] GetConfig()
        {
            // This reader cannot report its configuration, which matches supportsConfigGet being
            // false; SetConfig is the only configuration path.
            throw new NotImplementedException();
        }

        public override void SetConfig(byte[] configData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("configData", configData));
            }
            // Each call replaces asyncWorker with a new worker and returns at once. The outcome
            // arrives later through ConfigUpdateProgressChanged and ConfigUpdateFinished, raised
            // from the worker's background thread. The completed handler unhooks and disposes the
            // worker.
            asyncWorker = new System.ComponentModel.BackgroundWorker();
            asyncWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(AsyncSetConfig);
            asyncWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            asyncWorker.RunWorkerAsync(configData);
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
        }

        public override void SetFirmware(byte[] firmwareData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("firmwareData", firmwareData));
            }
            // Uses the same pattern as SetConfig: the work runs in AsyncSetFirmware on a
            // background thread, and results come only through the firmware update events, never
            // through a return value.
            asyncWorker = new System.ComponentModel.BackgroundWorker();
            asyncWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(AsyncSetFirmware);
            asyncWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            asyncWorker.RunWorkerAsync(firmwareData);
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
        }

        public override void SetBootloader(byte[] bootloaderData)
        {
            throw new NotImplementedException();
        }

        public override void SetDeviceClock(DateTime deviceClockDateTime)
        {
            throw new NotImplementedException();
        }

        public override DateTime GetDeviceClock()
        {
            throw new NotImplementedException();
        }

        public override bool SetFont(byte[] fontData)
        {
            throw new NotImplementedException();
        }

        public override bool StoreDisplayImage(System.Drawing.Bitmap displayImage, int page, int pos)
        {
            throw new NotImplementedException();
        }

        public override void UseDisplayImage(int page, int pos)
        {
            throw new NotImplementedException();
        }

        public override void ClearDisplayImage(int page, int pos)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// As with the other overrides that throw, this device type has no such operation; its only
        /// mode switch is the internal SwitchToUsbDriveMode used during updates.
        /// </summary>
        public override void SwitchScrMode(bool maintenance)
        {
            throw new NotImplementedException();
        }

        protected override void DisposeDevice()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Builds the same ten-byte read command as CalrefenApdu.GetKeyValue and sends it through
        /// SendAndReceive.
        /// </summary>
        public override byte[] GetKeyValue(EepromKeys key)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("key", key));
            }
            // Starts as an empty array so that a failure inside WinSCard.Control still returns an
            // array rather than null.
            byte[] data = new byte[0];
            try
            {
                List<byte> entireCmdApdu = new List<byte>();
                entireCmdApdu.AddRange(new byte[] { 0xFF, 0x68, 0x00, 0x13, 0x02 });
                entireCmdApdu.AddRange(BitConverter.GetBytes((int)key));
                entireCmdApdu.Add(0x01);

                SendAndReceive(entireCmdApdu.ToArray(), out data);
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and not rethrown, so GetDeviceInfo continues
                // through the remaining EEPROM keys after one read fails.
                log.Warn(ex);
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), data));
            }
            return data;
        }

        /// <summary>
        /// Sends a command over the reader handle and returns the reply without its status word. It
        /// throws when the status is not 9000, so callers need no status check of their own. For a
        /// reply {0x41, 0x42, 0x90, 0x00}, responseData is {0x41, 0x42} and the check passes.
        /// </summary>
        protected void SendAndReceive(byte[] commandApdu, out byte[] responseData)
        {
            byte[] recvDataBuffer = WinSCard.Control(readerHandle, commandApdu);
            responseData = new byte[0];
            byte[] statusWord = new byte[0];

            // The parse result is not checked. A reply shorter than two bytes leaves statusWord
            // empty, its hex text is "", and ThrowOnError then throws because "" differs from
            // "9000".
            TryParseResponse(
                recvDataBuffer,
                out responseData,
                out statusWord);

            // BitConverter.ToString gives "90-00"; removing the dashes yields "90000"-style text
            // with no separators, here "9000", the form PCSC_SW_SUCCESS uses.
            ThrowOnError(BitConverter.ToString(statusWord).Replace("-", ""));
        }

        /// <summary>
        /// Used when the reply data is not needed. A bad status word still throws.
        /// </summary>
        protected void SendOnly(byte[] commandApdu)
        {
            byte[] responseData = new byte[0];
            SendAndReceive(commandApdu, out responseData);
        }

        /// <summary>
        /// Treats the last two bytes as the status word and everything before them as data. A reply
        /// of exactly two bytes gives empty data and a status word, while one or zero bytes leaves
        /// both arrays empty and returns false.
        /// </summary>
        protected bool TryParseResponse(byte[] responseApdu, out byte[] data, out byte[] statusWord)
        {
            bool tryParseSuccessful = false;

            data = new byte[0];
            statusWord = new byte[0];

            if (responseApdu.Length >= 2)
            {
                data = new byte[responseApdu.Length - 2];
                statusWord = new byte[2];

                Array.Copy(responseApdu, 0, data, 0, responseApdu.Length - 2);
                Array.Copy(responseApdu, responseApdu.Length - 2, statusWord, 0, 2);
                tryParseSuccessful = true;
            }
            return tryParseSuccessful;
        }

        /// <summary>
        /// Any status other than "9000" throws. For example "6F00" produces "Bad PCSC response
        /// (StatusWord = 6F00)" with the resolved text appended on a new line when it is not empty.
        /// </summary>
        protected void ThrowOnError(String statusWord)
        {
            if (statusWord != PCSC_SW_SUCCESS)
            {
                String errorMessage = ResolveErrorCode(statusWord);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    throw (new Exception("Bad PCSC response (StatusWord = " + statusWord + ")" + "\n" + errorMessage));
                }
                else
                {
                    throw (new Exception("Bad PCSC response (StatusWord = " + statusWord + ")"));
                }
            }
        }

        /// <summary>
        /// Returns an empty string for every code, so ThrowOnError always takes its branch without
        /// extra text.
        /// </summary>
        protected String ResolveErrorCode(String statusWord)
        {
            return "";
        }

        /// <summary>
        /// Polls the ready drives every 100 ms until a volume label matches or the timeout in
        /// milliseconds runs out. Because the loop runs while t &lt;= timeout, a 30000 ms timeout
        /// allows up to 301 checks, roughly 30 s plus enumeration time. Errors while enumerating
        /// drives, for example a drive that is not ready yet, are ignored and count as not found.
        /// </summary>
        private Boolean DetectUsbDrive(string driveName, int timeout)
        {
            Boolean isDetected = false;
            int t = 0;
            int s = 100;
            while (t <= timeout)
            {
                try
                {
                    DriveInfo[] drives = DriveInfo.GetDrives();
                    isDetected = drives.Any(d => d.IsReady && Path.GetFileName(d.VolumeLabel) == driveName);
                }
                catch (Exception)
                {
                    // do nothing
                }
                if (isDetected)
                {
                    // device detected
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(s);
                    t += s;
                }
            }
            return isDetected;
        }

        /// <summary>
        /// Returns DriveInfo.Name of the first ready drive whose label matches, such as "E:\", or
        /// null when none matches or enumeration throws.
        /// </summary>
        private string GetUsbDriveLetter(string driveName)
        {
            DriveInfo deviceDrive = null;
            try
            {
                DriveInfo[] drives = DriveInfo.GetDrives();
                deviceDrive = drives.FirstOrDefault(d => d.IsReady && Path.GetFileName(d.VolumeLabel) == driveName);
            }
            catch (Exception)
            {
                // do nothing
            }
            if (deviceDrive != null)
            {
                return deviceDrive.Name;
            }
            return null;
        }

        private void SwitchToUsbDriveMode()
        {
            // Runs only from PC/SC mode. When the reader is already in UsbDrive mode, nothing is
            // sent and the usbDriveLetter from the earlier switch is reused.
            if (connection == ConnectionTypes.Pcsc)
            {
                //FF 68 00 02 01 00 01
                SendOnly(CalrefenApdu.GoToMaintenanceMode());

                // wait for reboot to MSC
                if (!DetectUsbDrive(UsbDriveName, 30000))
                {
                    // Thrown when the drive has not appeared within 30 s; the update worker that
                    // called this catches it and reports a failed update.
                    throw new Exception("CALREFEN SmartCard reader USB drive not detected!");
                }

                // get device drive letter
                this.usbDriveLetter = GetUsbDriveLetter(UsbDriveName);

                // establish USB drive connection
                connection = ConnectionTypes.UsbDrive;

                log.Debug("USB drive letter: " + this.usbDriveLetter);
            }
        }

        /// <summary>
        /// Asynchronous worker executed within background thread. Writes config data to the device's USB drive.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void AsyncSetConfig(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }
            try
            {
                // The byte array passed to RunWorkerAsync by SetConfig.
                byte[] configData = (byte[])e.Argument;

                if (ConfigUpdateProgressChanged != null)
                {
                    // Progress runs 0, 10, 20, 80 and 100 in that order. Handlers are called on
                    // the worker thread, so any UI they touch must be updated through the UI
                    // thread.
                    ConfigUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(0));
                }
                log.Debug("Switching to USB drive mode");
                SwitchToUsbDriveMode();
                log.Debug("Successfully switched to USB drive mode");

                if (ConfigUpdateProgressChanged != null)
                {
                    ConfigUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(10));
                }

                // delete existing configuration file
                String configFilePath = Path.Combine(this.usbDriveLetter, UsbDriveConfigurationFileName);
                log.Debug("Configuration file path: " + configFilePath);
                log.Debug("Deleting configuration file");
                File.Delete(configFilePath);
                log.Debug("Deleted configuration successful");

                if (ConfigUpdateProgressChanged != null)
                {
                    ConfigUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(20));
                }
                
                // give file system chance to catch up
                System.Threading.Thread.Sleep(10 * 1000);
                log.Debug("Waited 10000");

                log.Debug("Writing new configuration file");
                File.WriteAllBytes(configFilePath, configData);
                log.Debug("Successfully wrote new firmware file.");

                if (ConfigUpdateProgressChanged != null)
                {
                    ConfigUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(80));
                }

                // give the configuration update some time to take effect
                System.Threading.Thread.Sleep(10 * 1000);
                log.Debug("Waited 10000");

                // wait for reboot to MSC
                if (DetectUsbDrive(UsbDriveName, 30000))
                {
                    log.Debug("Detected USB drive again");

                    // flagged as bad update if DRPSTA_xx is not 0
                    string configFileStatusPath = Directory.GetFiles(Path.GetDirectoryName(configFilePath)).FirstOrDefault(f => Path.GetFileName(f).StartsWith(UsbDriveConfigurationStatusFilePrefix));
                    // The name must have at least eight characters so that index 7, the first
                    // character after the prefix, exists. A name such as DRPSTA_0 passes, while
                    // DRPSTA_3 throws with status 3. A non-digit there makes Convert.ToInt32
                    // throw, which also fails the update. With no status file, only the existence
                    // check below applies.
                    if (!string.IsNullOrEmpty(configFileStatusPath) && Path.GetFileName(configFileStatusPath).Length >= 8)
                    {
                        // check update status code
                        int updateStatusCode = Convert.ToInt32(Path.GetFileName(configFileStatusPath).Substring(7, 1));
                        log.Debug("Status = " + updateStatusCode);
                        if (updateStatusCode != 0)
                        {
                            // failure
                            throw new Exception("Wrong config status after udpate: " + updateStatusCode);
                        }
                    }
                    // check configuration file existence
                    bool configFileExists = File.Exists(configFilePath);
                    log.Debug("Configuration file exists after update = " + configFileExists);
                    if (!configFileExists)
                    {
                        throw new Exception("Configuration file does not exist after update");
                    }

                }
                else
                {
                    throw new Exception("USB drive reconnect failed");
                }

                // Both 100 % progress and a successful Finished event are reached only when every
                // step above succeeded; any exception skips straight to the catch.
                if (ConfigUpdateProgressChanged != null)
                {
                    ConfigUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(100));
                }
                if (ConfigUpdateFinished != null)
                {
                    ConfigUpdateFinished(this, new UpdateFinishedEventArgs(true));
                }
            }
            catch (Exception ex)
            {
                // Every failure, from the mode switch through the final checks, is reported as a
                // single Finished event with false. The exception itself is only logged.
                log.Error(ex);
                if (ConfigUpdateFinished != null)
                {
                    ConfigUpdateFinished(this, new UpdateFinishedEventArgs(false));
                }
            }
            // The power-cycle note is shown after success and failure alike, but only in
            // interactive use, meaning no package handling and normal execution mode. The reader
            // remains a USB drive, and connection remains UsbDrive, until it restarts.
            if (!MainController.Instance.DeviceUpdatePackageHandlingProgress && MainController.Instance.ExecutionMode == ExecModes.Normal)
            {
                MainController.Instance.GuiMessage("Please note: To connect the SmartCard reader device again with the DeviceUpdater, please turn the device off an on again first.", 
                    "Note", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Follows the same sequence and timing as AsyncSetConfig, but with CRP_00.BIN, the CRPSTA_
        /// status prefix and the firmware events. The note shown at the end asks for unplugging and
        /// replugging the device rather than a power cycle.
        /// </summary>
        private void AsyncSetFirmware(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }
            try
            {
                byte[] firmwareData = (byte[])e.Argument;

                if (FirmwareUpdateProgressChanged != null)
                {
                    FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(0));
                }
                log.Debug("Switching to USB drive mode");
                SwitchToUsbDriveMode();
                log.Debug("Successfully switched to USB drive mode");

                if (FirmwareUpdateProgressChanged != null)
                {
                    FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(10));
                }

                // delete existing firmware file
                String firmwareFilePath = Path.Combine(this.usbDriveLetter, UsbDriveFirmwareFileName);
                log.Debug("Firmware file path: " + firmwareFilePath);
                log.Debug("Deleting firmware file");
                File.Delete(firmwareFilePath);
                log.Debug("Deleted firmware successful");

                if (FirmwareUpdateProgressChanged != null)
                {
                    FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(20));
                }

                // give file system chance to catch up
                System.Threading.Thread.Sleep(10 * 1000);
                log.Debug("Waited 10000");

                log.Debug("Writing new firmware file");
                // After this write, the 80 % progress step is reported before the 10 s wait and
                // the reconnect poll.
                File.WriteAllBytes(firmwareFilePath, firmwareData);
                log.Debug("Successfully wrote new firmware file.");

                if (FirmwareUpdateProgressChanged != null)
                {
                    FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(80));
                }

                // give the firmware update some time to take effect
                System.Threading.Thread.Sleep(10 * 1000);
                log.Debug("Waited 10000");

                // wait for reboot to MSC
                if (DetectUsbDrive(UsbDriveName, 30000))
                {
                    log.Debug("Detected USB drive again");

                    // flagged as bad update if CRPSTA_xx is not 0
                    string firmwareFileStatusPath = Directory.GetFiles(Path.GetDirectoryName(firmwareFilePath)).FirstOrDefault(f => Path.GetFileName(f).StartsWith(UsbDriveFirmwareStatusFilePrefix));
                    if (!string.IsNullOrEmpty(firmwareFileStatusPath) && Path.GetFileName(firmwareFileStatusPath).Length >= 8)
                    {
                        // check update status code
                        int updateStatusCode = Convert.ToInt32(Path.GetFileName(firmwareFileStatusPath).Substring(7, 1));
                        log.Debug("Status = " + updateStatusCode);
                        if (updateStatusCode != 0)
                        {
                            // failure
                            throw new Exception("Wrong firmware status after udpate: " + updateStatusCode);
                        }
                    }
                    // check firmware file existence
                    bool firmwareFileExists = File.Exists(firmwareFilePath);
                    log.Debug("Firmware file exists after update = " + firmwareFileExists);
                    if (!firmwareFileExists)
                    {
                        throw new Exception("Firmware file does not exist after update");
                    }

                }
                else
                {
                    throw new Exception("USB drive reconnect failed");
                }

                if (FirmwareUpdateProgressChanged != null)
                {
                    FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(100));
                }
                if (FirmwareUpdateFinished != null)
                {
                    FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(true));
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
            // Shown after both success and failure, and only in interactive use, because the
            // reader stays in USB drive mode after the update.
            if (!MainController.Instance.DeviceUpdatePackageHandlingProgress && MainController.Instance.ExecutionMode == ExecModes.Normal)
            {
                MainController.Instance.GuiMessage("Please note: To connect the SmartCard reader device again with the DeviceUpdater, please unplugg and re-plugg the device first.",
                    "Note", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Asynchronous worker completed runner.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Run worker completed event arguments.</param>
        private void AsyncWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Removes both possible DoWork handlers, since one completion handler serves the
            // config and firmware workers alike. Removing a handler that was never added has no
            // effect. The worker is then disposed, so the next SetConfig or SetFirmware call
            // creates a new one.
            System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker)sender;
            worker.DoWork -= new System.ComponentModel.DoWorkEventHandler(AsyncSetConfig);
            worker.DoWork -= new System.ComponentModel.DoWorkEventHandler(AsyncSetFirmware);
            worker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            worker.Dispose();
        }
  }
}
