/*
 * Serves as the abstract base for an attached device. Subclasses implement the device-level
 * connect, disconnect, info, config, firmware, display, clock and EEPROM operations and fill the
 * protected version, identity and capability fields that the read-only properties return. Connect
 * opens the device first and only on success asks RfidReaderFactory for a reader matching vid and
 * pid; Disconnect follows the same order. SetRfidConfig runs on a BackgroundWorker: it sends each
 * APDU listed in an XML document to the reader and raises progress and finished events from the
 * worker thread. Dispose releases the reader before the device.
 */
using System;
using System.Drawing;
using DeviceUpdater.Utils;
using DeviceUpdater.Utils.Config;
using System.Reflection;
using System.ComponentModel;
using log4net;
using System.Xml.Linq;
using System.Linq;

namespace DeviceUpdater.Model.Device
{
    public abstract class CalrefenDevice : ICalrefenDevice, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CalrefenDevice));

        public abstract event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        public abstract event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;
        public abstract event EventHandler<UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged;
        public abstract event EventHandler<UpdateFinishedEventArgs> ConfigUpdateFinished;
        public abstract event EventHandler<UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged;
        public abstract event EventHandler<UpdateFinishedEventArgs> BootloaderUpdateFinished;

        public event EventHandler<UpdateProgressChangedEventArgs> RfidConfigUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> RfidConfigUpdateFinished;

        #region properties

        /// <summary>
        /// These identity and version strings start empty rather than null, so the properties
        /// return "" until a subclass assigns them.
        /// </summary>
        protected string firmwareMajorHex = "";
        protected string firmwareMinorHex = "";
        protected string firmwareMajor = "";
        protected string firmwareMinor = "";
        protected string firmwareCompileDateTime = "";
        protected string api = "";
        protected string apiMajor = "";
        protected string apiMinor = "";
        protected string apiCompileDateTime = "";
        protected string serialNo = "";
        protected string prodId = "";
        protected string pcbRev = "";

        /// <summary>
        /// These defaults apply unless a subclass changes them in its own setup.
        /// </summary>
        protected bool hasSerialNumber = true;
        protected bool canValidateConfigFile = true;
        protected string firmwareFileExtension = "ldr";
        protected string configFileExtension = "xml";

        /// <summary>
        /// ConnectRfidReader passes vid and pid to RfidReaderFactory to choose the matching reader.
        /// </summary>
        protected int vid;
        protected int pid;

        protected bool connected;

        protected CalrefenDeviceTypes deviceType;

        public bool CanValidateConfigurationFile
        {
            get { return canValidateConfigFile; }
        }

        public string FirmwareFileExtension
        {
            get { return firmwareFileExtension; }
        }

        public string ConfigurationFileExtension
        {
            get { return configFileExtension; }
        }

        public string FirmwareMajorHex
        {
            get { return firmwareMajorHex; }
        }

        public string FirmwareMinorHex
        {
            get { return firmwareMinorHex; }
        }

        public string FirmwareMajor
        {
            get { return firmwareMajor; }
        }

        public string FirmwareMinor
        {
            get { return firmwareMinor; }
        }

        public string ApiCompileDateTime
        {
            get { return apiCompileDateTime; }
        }

        public string Api
        {
            get { return api; }
        }

        public string ApiMajor
        {
            get { return apiMajor; }
        }

        public string ApiMinor
        {
            get { return apiMinor; }
        }

        public string FirmwareCompileDateTime
        {
            // A single Replace pass turns each pair of spaces into one, so "a  b" becomes "a b"
            // but three spaces still leave two.
            get { return firmwareCompileDateTime.Replace("  ", " "); }
        }

        public string SerialNo
        {
            get { return serialNo; }
        }

        public string ProdId
        {
            get { return prodId; }
        }

        public string PcbRev
        {
            get { return pcbRev; }
        }

        public int Vid
        {
            get { return vid; }
        }

        public int Pid
        {
            get { return pid; }
        }

        public bool Connected
        {
            get { return connected; }
        }

        public CalrefenDeviceTypes DeviceType
        {
            get { return deviceType; }
        }

        /// <summary>
        /// Holds the worker most recently created by SetRfidConfig; each call overwrites this
        /// reference with a new worker.
        /// </summary>
        protected BackgroundWorker asyncWorker = null;

        /// <summary>
        /// Every capability flag starts false, and subclasses set the ones their device offers.
        /// </summary>
        protected bool supportsConfigGet = false;
        protected bool supportsConfigSet = false;
        protected bool supportsFirmware = false;
        protected bool supportsBootloader = false;
        protected bool supportsEeprom = false;
        protected bool supportsDisplay = false;
        protected bool supportsFont = false;
        protected bool supportsClock = false;
        protected bool supportsScrMaintenance = false;

        public bool SupportsConfigGet
        {
            get { return supportsConfigGet; }
        }

        public bool SupportsConfigSet
        {
            get { return supportsConfigSet; }
        }

        public bool SupportsFirmware
        {
            get { return supportsFirmware; }
        }

        public bool SupportsBootloader
        {
            get { return supportsBootloader; }
        }

        #endregion

        #region fields

        /// <summary>
        /// Null means no reader was found. Only ConnectRfidReader assigns it, and HasRfidReader
        /// reports it.
        /// </summary>
        protected RfidReader rfidReader;

        #endregion

        #region abstract methods

        protected abstract bool ConnectDevice();
        protected abstract bool DisconnectDevice();
        public abstract bool Reboot();
        public abstract void GetDeviceInfo();
        public abstract byte[] GetConfig();
        public abstract void SetConfig(byte[] configData);
        public abstract void SetFirmware(byte[] firmwareData);
        public abstract void SetBootloader(byte[] bootloaderData);
        public abstract bool StoreDisplayImage(Bitmap displayImage, int page, int pos);
        public abstract void UseDisplayImage(int page, int pos);
        public abstract void ClearDisplayImage(int page, int pos);
        public abstract bool SetFont(byte[] fontData);
        public abstract DateTime GetDeviceClock();
        public abstract void SetDeviceClock(DateTime deviceClockDateTime);
        public abstract void SwitchScrMode(bool maintenance);
        public abstract byte[] GetKeyValue(EepromKeys key);
        protected abstract void DisposeDevice();

        #endregion

        #region methods

        public bool HasRfidReader
        {
            get { return (rfidReader != null); }
        }

        /// <summary>
        /// Returns true whenever the factory produced a reader, even before Connect runs. If
        /// Connect throws, the error is logged and false is returned, but rfidReader stays
        /// assigned, so HasRfidReader still reports true.
        /// </summary>
        private bool ConnectRfidReader()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }
            bool retValue = false;
            try
            {
                rfidReader = RfidReaderFactory.CreateRfidReader(vid, pid);
                retValue = rfidReader != null;
                if (rfidReader != null)
                {
                    rfidReader.Connect();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                retValue = false;
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod(), retValue));
            }
            return retValue;
        }
        /// <summary>
        /// The result comes from ConnectDevice alone, and the outcome of ConnectRfidReader is
        /// ignored, so a device without a reader still connects successfully.
        /// </summary>
        public bool Connect()
        {
            bool retValue = ConnectDevice();
            if (retValue)
            {
                ConnectRfidReader();
            }
            return retValue;
        }

        public bool HasSerialNumber
        {
            get
            {
                return hasSerialNumber;
            }
        }

        /// <summary>
        /// Starts at true, so the result is also true when there is no reader or it is already
        /// disconnected; it is false only when Disconnect throws.
        /// </summary>
        private bool DisconnectRfidReader()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }
            bool retValue = true;
            try
            {
                if ((rfidReader != null) && rfidReader.IsConnected())
                {
                    rfidReader.Disconnect();
                    retValue = true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                retValue = false;
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod(), retValue));
            }
            return retValue;
        }

        /// <summary>
        /// The reader is disconnected only after DisconnectDevice succeeds. The rfidReader
        /// reference is kept, so a later Connect replaces it through the factory, while
        /// AsyncSetRfidConfig can reconnect the existing one.
        /// </summary>
        public bool Disconnect()
        {
            bool retValue = DisconnectDevice();
            if (retValue)
            {
                DisconnectRfidReader();
            }
            return retValue;
        }

        public bool SupportsEeprom
        {
            get { return supportsEeprom; }
        }

        public bool SupportsDisplay
        {
            get { return supportsDisplay; }
        }

        public bool SupportsFont
        {
            get { return supportsFont; }
        }

        public bool SupportsClock
        {
            get { return supportsClock; }
        }

        public bool SupportsScrMaintenance
        {
            get
            {
                return supportsScrMaintenance;
            }
        }

        /// <summary>
        /// Returns at once, with the XDocument handed to the worker as its argument. The outcome
        /// arrives through RfidConfigUpdateFinished, not as a return value.
        /// </summary>
        public void SetRfidConfig(XDocument rfidConfig)
        {
            asyncWorker = new BackgroundWorker();
            asyncWorker.DoWork += new DoWorkEventHandler(AsyncSetRfidConfig);
            asyncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            asyncWorker.RunWorkerAsync(rfidConfig);
        }

        /// <summary>
        /// Runs on the worker thread. It expects a root RfidConfig holding an Apdus element with
        /// Apdu children, each having Name and CommandBytes. With no reader, nothing is sent, yet
        /// the finished event still reports true.
        /// </summary>
        private void AsyncSetRfidConfig(object sender, DoWorkEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
                
            }
            bool retValue = true;
            try
            {
                XDocument rfidConfig = (XDocument)e.Argument;
                if (rfidReader != null)
                {
                    // The reader may have been disconnected by Disconnect or never connected, so
                    // it is reconnected here before any APDU is sent.
                    if (!rfidReader.IsConnected())
                    {
                        rfidReader.Connect();
                    }

                    // If RfidConfig, Apdus or CommandBytes is missing, the chained Element calls
                    // throw NullReferenceException, which the catch below turns into a false
                    // result.
                    XElement apdusElement = rfidConfig.Element("RfidConfig").Element("Apdus");

                    int i = 0;
                    foreach (XElement ApduElement in apdusElement.Elements("Apdu"))
                    {
                        i++;
                        log.Info("Sending APDU command to rfid reader \"" + rfidReader.ReaderName + "\": " + ApduElement.Element("Name"));

                        string apduString = ApduElement.Element("CommandBytes").Value;
                        // Takes the even indexes and parses each two-character slice as base 16,
                        // so "00A4" yields indexes 0 and 2, giving bytes 0x00 and 0xA4. An
                        // odd-length string makes the last Substring throw, which stops the loop.
                        byte[] apduBytes = Enumerable.Range(0, apduString.Length)
                            .Where(x => x % 2 == 0)
                            .Select(x => Convert.ToByte(apduString.Substring(x, 2), 16))
                            .ToArray();

                        // A throwing send ends the loop; APDUs sent before it are not undone, and
                        // the finished event reports false.
                        rfidReader.SendApdu(apduBytes);

                        if (RfidConfigUpdateProgressChanged != null)
                        {
                            // Progress is i divided by the APDU count, times 100, truncated to
                            // int; with three APDUs the events carry 33, 66 and 100. The count is
                            // recomputed from the XML on every iteration.
                            RfidConfigUpdateProgressChanged(this, new UpdateProgressChangedEventArgs((int)(Convert.ToSingle(i) / Convert.ToSingle(apdusElement.Elements("Apdu").Count()) * 100f)));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                retValue = false;
            }

            // This is raised after the try/catch on both success and failure, and it runs on the
            // worker thread, not the caller's.
            if (RfidConfigUpdateFinished != null)
            {
                RfidConfigUpdateFinished(this, new UpdateFinishedEventArgs(retValue));
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Runs after DoWork returns. It detaches both handlers and disposes the worker, so nothing
        /// from this worker stays subscribed to the device.
        /// </summary>
        private void AsyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            worker.DoWork -= new DoWorkEventHandler(AsyncSetRfidConfig);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            worker.Dispose();
        }

        /// <summary>
        /// The field is not cleared after disposal, so HasRfidReader still reports true afterwards.
        /// </summary>
        private void DisposeRfidReader()
        {
            if (rfidReader != null)
            {
                rfidReader.Dispose();
            }

        }

        /// <summary>
        /// The reader is released before the device, and neither is disconnected here first; any
        /// disconnect step is left to DisposeDevice and the reader's own Dispose.
        /// </summary>
        public void Dispose()
        {
            DisposeRfidReader();
            DisposeDevice();
        }

        #endregion
    }
}
