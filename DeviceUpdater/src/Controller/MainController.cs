/*
 * Drives the updater's device work from one controller: it finds and connects a device on a
 * BackgroundWorker, relays the device's update progress and finished events through its own
 * events, and pushes firmware, configuration, bootloader, display font, display image and RFID
 * configuration data to it. The command line picks one of three modes: interactive use, a .dup
 * package run or a /dump inventory run. A package is unzipped to a temp folder and then worked off
 * by a one-second System.Timers.Timer whose handler runs one step of a Connect, Update, Reconnect,
 * Finish or Error state machine per tick, keeping its progress in instance fields. Callers that
 * need a scan result lock Sync.ScanAndConnectFinishMutex, start a scan and Monitor.Wait on it
 * until the worker's completion handler pulses it, then read the shared device field to see what
 * was found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DeviceUpdater.Utils;

namespace DeviceUpdater.Controller
{
    /// <summary>
    /// Holds one connected device at a time in the device field; the scan worker, the disconnect
    /// threads, the package steps and the dump thread all read and replace that field, so a check
    /// of device and device.Connected is how each path learns the outcome of a scan or disconnect.
    /// </summary>
    internal class MainController
    {
        #region Events

        /// <summary>
        /// Raised with true only when a scan ends with a connected device, and with false after a
        /// failed scan, a successful Disconnect, or a package run that finishes or fails; scan
        /// results are raised on the BackgroundWorker thread, so UI handlers must marshal to the
        /// form themselves.
        /// </summary>
        public event EventHandler<DeviceConnectionEventArgs> DeviceConnectionChanged;
        public event EventHandler<Model.Device.UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        public event EventHandler<Model.Device.UpdateFinishedEventArgs> FirmwareUpdateFinished;
        public event EventHandler<Model.Device.UpdateProgressChangedEventArgs> ConfigUpdateProgressChanged;
        public event EventHandler<Model.Device.UpdateFinishedEventArgs> ConfigUpdateFinished;
        public event EventHandler<Model.Device.UpdateProgressChangedEventArgs> BootloaderUpdateProgressChanged;
        public event EventHandler<Model.Device.UpdateFinishedEventArgs> BootloaderUpdateFinished;
        public event EventHandler<Model.Device.UpdateProgressChangedEventArgs> RfidConfigUpdateProgressChanged;
        public event EventHandler<Model.Device.UpdateFinishedEventArgs> RfidConfigUpdateFinished;
        /// <summary>
        /// Raised with false when a package step throws or DupError runs in an attended mode, and
        /// with true from DupFinish in an attended mode; Silent and Unattended runs exit the
        /// application instead of raising it.
        /// </summary>
        public event EventHandler<Model.Device.UpdateFinishedEventArgs> UpdatePackageFinished;
        #endregion

        #region Properties
        /// <summary>
        /// Static so that code holding no controller reference can reach the form; the constructor
        /// overwrites it with the form it is given, and Instance uses whatever value is stored here
        /// when it first builds the controller.
        /// </summary>
        public static Main MainForm
        {
            get { return MainController.mainForm; }
            set { MainController.mainForm = value; }
        }
        /// <summary>
        /// Every assignment is logged, so the log shows which of Normal, Dup or Dump mode
        /// Initialize chose from the start arguments.
        /// </summary>
        public static CallMode CallMode
        {
            get { return MainController._callMode; }
            set { MainController._callMode = value; log.Info("Call mode is " + MainController._callMode.ToString()); }
        }
        /// <summary>
        /// Read-only outside the class; the package steps overwrite it as they go, so its value
        /// when the application exits is the outcome of the last step that set it.
        /// </summary>
        public static DupReturnCodes DupExitCode
        {
            get { return MainController.dupExitCode; }
        }
        /// <summary>
        /// Starts as DumpError and becomes DumpSuccess only after the dump thread has written every
        /// found device and closed the file.
        /// </summary>
        public static DumpReturnCodes DumpExitCode
        {
            get { return dumpExitCode; }
        }
        /// <summary>
        /// Builds the controller lazily on first access, passing the static form field, and stores
        /// it in the static field that GuiMessage reads; a controller made directly with new is not
        /// stored there.
        /// </summary>
        public static MainController Instance
        {
            get
            {
                // The null check and the assignment are two separate steps, so the first access
                // decides which form the single stored controller gets.
                if (MainController.mainController == null)
                {
                    MainController.mainController = new MainController(mainForm);
                }
                return MainController.mainController;
            }
        }
        /// <summary>
        /// Setting the mode also shows or hides the main form; Silent hides it from screen and
        /// taskbar, while Normal, Unattended and any other mode keep it visible.
        /// </summary>
        public ExecModes ExecutionMode
        {
            get { return execMode; }
            set
            {
                execMode = value;
                if (mainForm != null)
                {
                    // Skipped while no form has been set, so the mode can be stored before the
                    // form exists without touching the UI.
                    mainForm.Visible = (execMode != ExecModes.Silent);
                    mainForm.ShowInTaskbar = (execMode != ExecModes.Silent);
                    mainForm.VisibleEx = (execMode != ExecModes.Silent);
                }
            }
        }
        /// <summary>
        /// Other code reports an asynchronous failure by setting this to a non-empty text;
        /// ExecDupStep checks it at the start of every tick and switches the package run to its
        /// Error step when it is not empty.
        /// </summary>
        public string AsyncDupHandlingErrorMessage
        {
            get { return asyncDupHandlingErrorMessage; }
            set { asyncDupHandlingErrorMessage = value; }
        }
        /// <summary>
        /// True from the moment a package starts its timer until DupFinish or DupError clears it;
        /// while true, ExecDupStep restarts the timer after each tick.
        /// </summary>
        public bool DeviceUpdatePackageHandlingProgress
        {
            get { return dupHandlingInProgress; }
        }
        public Model.Device.CalrefenDevice Device
        {
            get { return device; }
        }
        #endregion

        #region PrivateVars

        /// <summary>
        /// Created by ExecDup from the package's defaults_config.xml; supplies the execution mode,
        /// the scheduled update steps, the no-device message texts, the update log file and the
        /// extraction folder deleted at the end.
        /// </summary>
        private DeviceUpdatePackageHandler deviceUpdatePackageHandler;
        private Model.Device.CalrefenDevice device;
        /// <summary>
        /// Replaced by every ScanAndConnect call, so only the latest scan's worker is held here;
        /// its completion handler unhooks and disposes that same instance.
        /// </summary>
        private BackgroundWorker AsyncWorker;
        private System.Timers.Timer reconnectTimer;
        /// <summary>
        /// Ticks once per second; ExecDupStep stops it on entry and restarts it on exit, so one
        /// step never runs while another is still running.
        /// </summary>
        private System.Timers.Timer DupTimer;
        private bool dupHandlingInProgress;
        /// <summary>
        /// Remembers the type of the device being updated so that DupReconnect can scan for that
        /// type alone after a reboot.
        /// </summary>
        private Model.Device.CalrefenDeviceTypes currentDupDeviceType;
        /// <summary>
        /// Device types already connected during this package run; DupConnect passes them as the
        /// exclusion list, so each type is updated once and a failed search after at least one
        /// success ends the run with Finish.
        /// </summary>
        private List<Model.Device.CalrefenDeviceTypes> processedDupDeviceTypes;
        /// <summary>
        /// Index of the next entry in DeviceUpdateSteps to run; DupConnect resets it to 0 for each
        /// newly connected device and DupUpdate increments it before handling an entry.
        /// </summary>
        private int dupUpdateIndex;
        /// <summary>
        /// The step ExecDupStep runs on the next tick; every step method leaves the following one
        /// here, and an exception or an asynchronous error message forces it to Error.
        /// </summary>
        private DeviceUpdatePackageHandlingSteps nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Connect;
        private ExecModes execMode;
        /// <summary>
        /// Message, title and icon shown by DupError; they are filled by whichever step first
        /// decides that the run failed.
        /// </summary>
        private string DupHandlingErrorMessage = "";
        private string DupHandlingErrorTitle = "";
        private MessageBoxIcon DupHandlingErrorIcon = MessageBoxIcon.Error;
        private string asyncDupHandlingErrorMessage = "";
        
        /// <summary>
        /// One logger named after the declaring type, shared by all static and instance code of the
        /// controller.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static MainController mainController = null;
        private static Main mainForm = null;
        /// <summary>
        /// Stays NO_DUP when no package is run; ExecDup sets DUP_ERROR as soon as a package is
        /// requested, and later steps refine it.
        /// </summary>
        private static DupReturnCodes dupExitCode = DupReturnCodes.NO_DUP;
        private static DumpReturnCodes dumpExitCode = DumpReturnCodes.DumpError;
        private static CallMode _callMode = DeviceUpdater.CallMode.Normal;
          
        #endregion

        /// <summary>
        /// Win32 call from mpr.dll that, for a local drive name such as "Z:", writes the remote
        /// name of the mapped network resource into the buffer and returns 0 on success; length is
        /// the buffer capacity in characters and may be updated by the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mpr.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection(
           [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
             string localName,
           [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
             System.Text.StringBuilder remoteName,
           ref int length);

        /// <summary>
        /// Keys and values are the first and second semicolon-separated fields of each line of the
        /// RfidConfig resource, filled once in the constructor.
        /// </summary>
        internal System.Collections.Hashtable rfidConfigTable = new System.Collections.Hashtable();

        /// <summary>
        /// default CTOR
        /// </summary>
        /// <param name="form"></param>
        public MainController(Main form)
        {
            // Sets the static form field, which GuiMessage, the step methods and Instance all use,
            // even when this controller is not the stored singleton.
            mainForm = form;

            // attach log4net to native code log cabbacks
            PageScanApiLogAdaptor.Initialize();
            // Each adaptor hooks a native library's log callbacks into log4net; they run before
            // any device is created so early native messages are not lost.
            MPR8200DevApiLogAdaptor.Initialize();
            MPR8200VComApiLogAdaptor.Initialize();
            CalrefenScanApiLogAdaptor.Initialize();

            // A major version above 5 means the system is newer than the Windows XP line, which
            // reports 5.x; only then is the DDA library initialized and its pluggable devices
            // filtered to identifiers that start with BGR\ or SR\.
            if (Environment.OSVersion.Version.Major > 5)
            {
                // init DDA for this application
                Calrefen.DDA.DDALib.Initialize();
                // filter plugable devices
                Calrefen.DDA.DDADeviceManager.DeviceFilter = @"^(BGR|SR)\\";

                Model.Device.DDevApiDevice.apiName = "CalrefenDeviceApi";
                // Splits the API version at its first dot: "3.12" gives major "3" and minor "12";
                // a version string without a dot makes IndexOf return -1 and Substring throw,
                // which aborts the constructor.
                Model.Device.DDevApiDevice.apiVersionMajor = Calrefen.DDA.DDALib.ApiVersion.Substring(0, Calrefen.DDA.DDALib.ApiVersion.IndexOf("."));
                Model.Device.DDevApiDevice.apiVersionMinor = Calrefen.DDA.DDALib.ApiVersion.Substring(Calrefen.DDA.DDALib.ApiVersion.IndexOf(".") + 1);
                Model.Device.DDevApiDevice.apiCompileTimestamp = Calrefen.DDA.DDALib.ApiCompileDate + " " + Calrefen.DDA.DDALib.ApiCompileTime;
            }
            else
            {
                // On older systems the DDA fields stay unset, yet Dispose still calls
                // DDALib.Terminate later.
                log.Warn("Cannot run DDevAPI on Windows XP or older!");
            }

            // Only CRLF separates lines and empty lines are dropped, so a resource saved with bare
            // LF line ends becomes one single line.
            string[] RfidConfigLines = DeviceUpdater.Properties.Resources.RfidConfig.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in RfidConfigLines)
            {
                string[] configData = line.Split(';');
                // A line without a semicolon throws IndexOutOfRangeException, and a key seen twice
                // throws from Hashtable.Add; either exception leaves the constructor.
                rfidConfigTable.Add(configData[0], configData[1]);
            }
        }

        /// <summary>
        /// Shows a modal message box on the UI thread only in Normal execution mode and returns its
        /// result; in any other mode nothing is shown and DialogResult.None comes back, so callers
        /// must not depend on a user answer in silent or unattended runs.
        /// </summary>
        public DialogResult GuiMessage(string MessageText, string MessageTitle, MessageBoxButtons MessageButtons, MessageBoxIcon MessageIcon)
        {
            DialogResult MessageBoxResult = DialogResult.None;
            // Reads the mode from the static singleton, not from this instance, so the singleton
            // must already exist when this is called.
            if (mainController.ExecutionMode == ExecModes.Normal)
            {
                // The box is shown through the form's UIThread helper because package steps call
                // this from timer threads; the result variable is captured by the delegate and
                // read after UIThread returns.
                mainForm.UIThread(delegate 
                { 
                    MessageBoxResult = MessageBox.Show(mainForm, MessageText, MessageTitle ,MessageButtons, MessageIcon); 
                });
            }
            return MessageBoxResult;
        }

        /// <summary>
        /// Opens and at once closes a swipe reader with TryVcom turned off; the package's Finish
        /// and Error steps call this so swipe readers end in VCOM mode after an update.
        /// </summary>
        public void ForceSwipeReaderDevicesReplapseToVComMode()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            try
            {
                //force mpr device to relapse to VCOM mode
                Model.Device.SwipeReaderDevice innerDevice = new Model.Device.SwipeReaderDevice();
                // TryVcom false makes this connect differ from the scan worker, which sets TryVcom
                // true on the first swipe reader candidate it tries.
                innerDevice.TryVcom = false;
                // Disconnect runs only when Connect succeeded; failures and exceptions are logged
                // and never reach the caller.
                if (innerDevice.Connect())
                    innerDevice.Disconnect();
                innerDevice = null;
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Starts an asynchronous scan over every device type except the given ones; the worker
        /// receives an object array of the connect method and the exclusion array, and the result
        /// appears later in the device field and through DeviceConnectionChanged.
        /// </summary>
        public void ScanAndConnect(Model.Device.CalrefenDeviceTypes[] ExcludingDeviceTypes)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("excludingDeviceTypes", ExcludingDeviceTypes));
            }
            // A new worker replaces the field on every call; starting a second scan before the
            // first completes leaves the first worker's completion handler unhooking and disposing
            // the newer instance.
            this.AsyncWorker = new BackgroundWorker();
            this.AsyncWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(AsyncScanAndConnect);
            this.AsyncWorker.RunWorkerCompleted += 
                new System.ComponentModel.RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            // Element 0 of the argument array selects the branch in AsyncScanAndConnect and
            // element 1 carries that branch's parameter.
            this.AsyncWorker.RunWorkerAsync
                  (new object[] { ConnectMethods.ExcludingDeviceTypes, ExcludingDeviceTypes });
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Starts an asynchronous scan that creates and tries only the given device type;
        /// DupReconnect uses it to find the rebooted device again.
        /// </summary>
        public void ScanAndConnect(Model.Device.CalrefenDeviceTypes SpecificDeviceType)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("specificDeviceType", SpecificDeviceType));
            }
            this.AsyncWorker = new BackgroundWorker();
            this.AsyncWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(AsyncScanAndConnect);
            this.AsyncWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            this.AsyncWorker.RunWorkerAsync
                  (new object[] { ConnectMethods.SpecificDeviceType, SpecificDeviceType });
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Starts an asynchronous scan that tries all device types in enum order and keeps the
        /// first one that connects; only the connect method is passed, since the Search branch
        /// reads no second element.
        /// </summary>
        public void ScanAndConnect()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            this.AsyncWorker = new BackgroundWorker();
            this.AsyncWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(AsyncScanAndConnect);
            this.AsyncWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            this.AsyncWorker.RunWorkerAsync((new object[] { ConnectMethods.Search }));
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Runs when the scan worker ends, logs the outcome, releases the worker and wakes the
        /// thread waiting on ScanAndConnectFinishMutex so it can read the device field.
        /// </summary>
        void AsyncWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The worker never checks CancellationPending, so this branch runs only if a
            // cancellation flag is set by CancelAsync; the normal path logs "done".
            if (e.Cancelled)
            {
                log.Error("AsyncScanAndConnect failed", e.Error);
            }
            else
            {
                log.Info("AsyncScanAndConnect done");
            }
            // Unhooking works with new delegate instances because delegate removal matches on
            // target and method, not on object identity.
            this.AsyncWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(AsyncScanAndConnect);
            this.AsyncWorker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(AsyncWorker_RunWorkerCompleted);
            this.AsyncWorker.Dispose();

            // Pulse needs the lock; the waiting caller took the lock before starting the scan and
            // released it inside Monitor.Wait, so the pulse cannot arrive before the waiter is in
            // Wait. If no thread is waiting, the pulse is lost, and interactive callers never
            // wait.
            lock (DeviceUpdater.Utils.Sync.ScanAndConnectFinishMutex)
            {
                System.Threading.Monitor.Pulse(DeviceUpdater.Utils.Sync.ScanAndConnectFinishMutex);
            }
        }
      
        /// <summary>async scanandconnect abort, requests cancellation of the worker</summary>
        private void AbortAsyncScanAndConnect()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            try
            {
                // Only sets the cancellation request; AsyncScanAndConnect does not read it, so a
                // running scan goes on until its loop ends.
                this.AsyncWorker.CancelAsync();
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// DoWork body that turns the argument array into connection attempts: it creates each
        /// candidate device type, connects it, and on the first success stores it in the device
        /// field and subscribes the eight update handlers; failed candidates are disposed. It ends
        /// by raising DeviceConnectionChanged, and any exception is logged instead of raised.
        /// </summary>
        private void AsyncScanAndConnect(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            #region PrivVars
            // Lets only the first swipe-reader-type candidate of one scan be told to try VCOM;
            // after that candidate is tried the flag turns false for the rest of the scan.
            bool useVcom = true;
            // The argument array from ScanAndConnect; its first element picks Search,
            // SpecificDeviceType or ExcludingDeviceTypes.
            ConnectMethods cm = (ConnectMethods)((object[])e.Argument)[0];
            #endregion
            #region FancyLog

            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("sender", sender));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("e", e));

            }
            #endregion
            try
            {
                #region TempDevice
                Model.Device.CalrefenDevice tempDevice = null;
                #endregion
                #region switch connect method
                // All three branches use the same pattern: create, try to connect, subscribe on
                // success, then clear useVcom if the candidate derives from SwipeReaderDevice;
                // they differ only in which types they try.
                switch (cm)
                {
                    case ConnectMethods.Search:
                        #region ConnectMethods.Search
                        // Enum.GetValues yields the values sorted by their numeric value, which
                        // fixes the order in which device types are tried.
                        foreach (Model.Device.CalrefenDeviceTypes deviceType in
                            Enum.GetValues(typeof(Model.Device.CalrefenDeviceTypes)))
                        {
                            try
                            {
                                // Types without a case, such as an Unknown value, fall to default
                                // and leave tempDevice null, because every earlier failed
                                // candidate was reset to null.
                                switch (deviceType)
                                {
                                    case Model.Device.CalrefenDeviceTypes.SwipeReaderDevice:
                                        tempDevice = new Model.Device.SwipeReaderDevice();
                                        break;
                                    case Model.Device.CalrefenDeviceTypes.CompositeDeviceBgr04:
                                        tempDevice = new Model.Device.CompositeDeviceBgr04();
                                        break;
                                    case Model.Device.CalrefenDeviceTypes.PageScanDevice:
                                        tempDevice = new Model.Device.PageScanDevice();
                                        break;
                                    case Model.Device.CalrefenDeviceTypes.QueueBusterDevice:
                                        tempDevice = new Model.Device.QueueBusterDevice();
                                        break;
                                    case Model.Device.CalrefenDeviceTypes.IconDevice:
                                        tempDevice = new Model.Device.IconDevice();
                                        break;
                                    case Model.Device.CalrefenDeviceTypes.CalrefenSmartCardReaderDevice:
                                        tempDevice = new Model.Device.CalrefenSmartCardReaderDevice();
                                        break;
                                    case Model.Device.CalrefenDeviceTypes.DDevApiSwipeReaderDevice:
                                        tempDevice = new Model.Device.DDevApiSwipeReaderDevice();
                                        break;
                                    default:
                                        break;
                                }
                            }
                            catch (Exception eException)
                            {
                                // A constructor that throws only skips that type; the scan goes on
                                // with the next one.
                                log.Warn("Cannot create " + deviceType, eException);
                                tempDevice = null;
                            }
                            if (tempDevice != null)
                            {
                                
                                if (log.IsDebugEnabled) log.Debug("Try to connect to " + tempDevice.GetType().ToString());
                                // IsAssignableFrom also matches subclasses of SwipeReaderDevice,
                                // so every derived swipe reader type counts.
                                if (typeof(Model.Device.SwipeReaderDevice).IsAssignableFrom(tempDevice.GetType()))
                                {
                                    if (useVcom)
                                    {
                                        ((Model.Device.SwipeReaderDevice)tempDevice).TryVcom = useVcom;
                                    }
                                }
                              
                                // Only a successful Connect puts the candidate into the shared
                                // field and wires its events; the handlers are removed again only
                                // by Disconnect.
                                if (tempDevice.Connect())
                                {
                                    device = tempDevice;
                                    device.ConfigUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_ConfigUpdateFinished);
                                    device.FirmwareUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_FirmwareUpdateFinished);
                                    device.BootloaderUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_BootloaderUpdateFinished);
                                    device.RfidConfigUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(device_RfidConfigUpdateFinished);
                                    device.ConfigUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_ConfigUpdateProgressChanged);
                                    device.FirmwareUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_FirmwareUpdateProgressChanged);
                                    device.BootloaderUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_BootloaderUpdateProgressChanged);
                                    device.RfidConfigUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(device_RfidConfigUpdateProgressChanged);
                                }
                                // useVcom is cleared whether or not the connect worked, so at most
                                // one swipe reader candidate per scan is tried with TryVcom set.
                                if (typeof(Model.Device.SwipeReaderDevice).IsAssignableFrom(tempDevice.GetType()))
                                {
                                    if (useVcom)
                                    {
                                        useVcom = false;
                                    }
                                }
                                // The test reads the shared device field, so the loop stops as
                                // soon as it is non-null; otherwise the failed candidate is
                                // disposed before the next type is created.
                                if (device != null)
                                {
                                    break;
                                }
                                else
                                {
                                    tempDevice.Dispose();
                                    tempDevice = null;
                                }
                            }
                        }
                        #endregion
                        break;
                    // Single attempt with the type from element 1 of the argument array; no loop
                    // and no retry, which DupReconnect supplies by calling it repeatedly.
                    case ConnectMethods.SpecificDeviceType:

                        #region ConnectMethods.SpecificDeviceType
                        Model.Device.CalrefenDeviceTypes deviceToGet =
                            (Model.Device.CalrefenDeviceTypes)((object[])e.Argument)[1];
                        try
                        {
                            switch (deviceToGet)
                            {
                                case Model.Device.CalrefenDeviceTypes.SwipeReaderDevice:
                                    tempDevice = new Model.Device.SwipeReaderDevice();
                                    break;
                                case Model.Device.CalrefenDeviceTypes.CompositeDeviceBgr04:
                                    tempDevice = new Model.Device.CompositeDeviceBgr04();
                                    break;
                                case Model.Device.CalrefenDeviceTypes.PageScanDevice:
                                    tempDevice = new Model.Device.PageScanDevice();
                                    break;
                                case Model.Device.CalrefenDeviceTypes.QueueBusterDevice:
                                    tempDevice = new Model.Device.QueueBusterDevice();
                                    break;
                                case Model.Device.CalrefenDeviceTypes.IconDevice:
                                    tempDevice = new Model.Device.IconDevice();
                                    break;
                                case Model.Device.CalrefenDeviceTypes.CalrefenSmartCardReaderDevice:
                                    tempDevice = new Model.Device.CalrefenSmartCardReaderDevice();
                                    break;
                                case Model.Device.CalrefenDeviceTypes.DDevApiSwipeReaderDevice:
                                    tempDevice = new Model.Device.DDevApiSwipeReaderDevice();
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch (Exception exception)
                        {
                            log.Warn("Cannot create " + deviceToGet, exception);
                            tempDevice = null;
                        }
                        // A null candidate, from a failed constructor or an unhandled type, means
                        // no attempt at all and the scan reports a false connection.
                        if (tempDevice != null)
                        {
                            
                            if (log.IsDebugEnabled) log.Debug("Try to connect to " + tempDevice.GetType().ToString());

                            if (typeof(Model.Device.SwipeReaderDevice).IsAssignableFrom(tempDevice.GetType()))
                            {
                                if (useVcom)
                                {
                                    ((Model.Device.SwipeReaderDevice)tempDevice).TryVcom = useVcom;
                                }
                            }

                            if (tempDevice.Connect())
                            {
                                device = tempDevice;
                                device.ConfigUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_ConfigUpdateFinished);
                                device.FirmwareUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_FirmwareUpdateFinished);
                                device.BootloaderUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_BootloaderUpdateFinished);
                                device.RfidConfigUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(device_RfidConfigUpdateFinished);
                                device.ConfigUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_ConfigUpdateProgressChanged);
                                device.FirmwareUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_FirmwareUpdateProgressChanged);
                                device.BootloaderUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_BootloaderUpdateProgressChanged);
                                device.RfidConfigUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(device_RfidConfigUpdateProgressChanged);
                            }
                            if (typeof(Model.Device.SwipeReaderDevice).IsAssignableFrom(tempDevice.GetType()))
                            {
                                if (useVcom)
                                {
                                    useVcom = false;
                                }
                            }

                            if (device == null)
                            {
                                tempDevice.Dispose();
                                tempDevice = null;
                            }
                        }
                        #endregion
                        break;

                    // Same loop as Search, but each type is first checked against the exclusion
                    // array; DupConnect and the dump thread pass the types already handled, so
                    // each pass reaches a new type.
                    case ConnectMethods.ExcludingDeviceTypes:

                        #region ConnectMethods.ExcludingDeviceTypes

                        // Reset for every type before the inner scan of the exclusion list; an
                        // empty exclusion array lets every type through.
                        bool isExcludingDeviceType = false;
                        Model.Device.CalrefenDeviceTypes[] excludingDeviceTypes =
                            (Model.Device.CalrefenDeviceTypes[])((object[])e.Argument)[1];

                        foreach (Model.Device.CalrefenDeviceTypes deviceType in Enum.GetValues(typeof(Model.Device.CalrefenDeviceTypes)))
                        {
                            isExcludingDeviceType = false;

                            // A null exclusion array throws here; the outer catch logs it and
                            // DeviceConnectionChanged is not raised for this scan.
                            foreach (Model.Device.CalrefenDeviceTypes excludingDeviceType in excludingDeviceTypes)
                            {
                                if (excludingDeviceType == deviceType)
                                {
                                    isExcludingDeviceType = true;
                                    break;
                                }
                            }

                            if (!isExcludingDeviceType)
                            {
                                try
                                {
                                    switch (deviceType)
                                    {
                                        case Model.Device.CalrefenDeviceTypes.SwipeReaderDevice:
                                            tempDevice = new Model.Device.SwipeReaderDevice();
                                            break;
                                        case Model.Device.CalrefenDeviceTypes.CompositeDeviceBgr04:
                                            tempDevice = new Model.Device.CompositeDeviceBgr04();
                                            break;
                                        case Model.Device.CalrefenDeviceTypes.PageScanDevice:
                                            tempDevice = new Model.Device.PageScanDevice();
                                            break;
                                        case Model.Device.CalrefenDeviceTypes.QueueBusterDevice:
                                            tempDevice = new Model.Device.QueueBusterDevice();
                                            break;
                                        case Model.Device.CalrefenDeviceTypes.IconDevice:
                                            tempDevice = new Model.Device.IconDevice();
                                            break;
                                        case Model.Device.CalrefenDeviceTypes.CalrefenSmartCardReaderDevice:
                                            tempDevice = new Model.Device.CalrefenSmartCardReaderDevice();
                                            break;
                                        case Model.Device.CalrefenDeviceTypes.DDevApiSwipeReaderDevice:
                                            tempDevice = new Model.Device.DDevApiSwipeReaderDevice();
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                catch (Exception exception)
                                {
                                    log.Warn("Cannot create " + deviceType, exception);
                                    tempDevice = null;
                                }

                                if (tempDevice != null)
                                {
                                    
                                    if (log.IsDebugEnabled) log.Debug("Try to connect to " + tempDevice.GetType().ToString());

                                    if (typeof(Model.Device.SwipeReaderDevice).IsAssignableFrom(tempDevice.GetType()))
                                    {
                                        if (useVcom)
                                        {
                                            ((Model.Device.SwipeReaderDevice)tempDevice).TryVcom = useVcom;
                                        }
                                    }

                                    if (tempDevice.Connect())
                                    {
                                        device = tempDevice;
                                        device.ConfigUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_ConfigUpdateFinished);
                                        device.FirmwareUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_FirmwareUpdateFinished);
                                        device.BootloaderUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_BootloaderUpdateFinished);
                                        device.RfidConfigUpdateFinished += new EventHandler<Model.Device.UpdateFinishedEventArgs>(device_RfidConfigUpdateFinished);
                                        device.ConfigUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_ConfigUpdateProgressChanged);
                                        device.FirmwareUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_FirmwareUpdateProgressChanged);
                                        device.BootloaderUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_BootloaderUpdateProgressChanged);
                                        device.RfidConfigUpdateProgressChanged += new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(device_RfidConfigUpdateProgressChanged);
                                    }
                                    if (typeof(Model.Device.SwipeReaderDevice).IsAssignableFrom(tempDevice.GetType()))
                                    {
                                        if (useVcom)
                                        {
                                            useVcom = false;
                                        }
                                    }

                                    // Ends the foreach as soon as a device is stored; candidates
                                    // that failed are disposed so that only the kept device stays
                                    // open.
                                    if (device != null)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        tempDevice.Dispose();
                                        tempDevice = null;
                                    }
                                }
                            }
                        }
                        #endregion

                        break;
                    default:
                        break;
                }
                #endregion
                #region DevConecCounting
                // Reports true only when the stored device still says Connected; a missing or
                // disconnected device reports false, so listeners always hear one result per
                // completed scan.
                if (device != null)
                {
                    if (device.Connected)
                    {
                        if (DeviceConnectionChanged != null)
                        {
                            DeviceConnectionChanged(this, new DeviceConnectionEventArgs(true));
                        }
                    }
                    else
                    {
                        if (DeviceConnectionChanged != null)
                        {
                            DeviceConnectionChanged(this, new DeviceConnectionEventArgs(false));
                        }
                    }
                }
                else
                {
                    if (DeviceConnectionChanged != null)
                    {
                        DeviceConnectionChanged(this, new DeviceConnectionEventArgs(false));
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-type constructor guards, such as a Connect that
                // throws; the event is then not raised and the waiting caller wakes with the
                // device field unchanged.
                log.Error(ex);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Unsubscribes the eight update handlers, then disconnects the device; only when the
        /// device's Disconnect returns true is it disposed, the field cleared and false raised
        /// through DeviceConnectionChanged.
        /// </summary>
        public void Disconnect()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            try
            {
                if (device != null)
                {
                    device.ConfigUpdateFinished -= new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_ConfigUpdateFinished);
                    device.FirmwareUpdateFinished -= new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_FirmwareUpdateFinished);
                    device.BootloaderUpdateFinished -= new EventHandler<Model.Device.UpdateFinishedEventArgs>(Device_BootloaderUpdateFinished);
                    device.RfidConfigUpdateFinished -= new EventHandler<Model.Device.UpdateFinishedEventArgs>(device_RfidConfigUpdateFinished);
                    device.ConfigUpdateProgressChanged -= new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_ConfigUpdateProgressChanged);
                    device.FirmwareUpdateProgressChanged -= new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_FirmwareUpdateProgressChanged);
                    device.BootloaderUpdateProgressChanged -= new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(Device_BootloaderUpdateProgressChanged);
                    device.RfidConfigUpdateProgressChanged -= new EventHandler<Model.Device.UpdateProgressChangedEventArgs>(device_RfidConfigUpdateProgressChanged);

                    // When Disconnect returns false the device stays in the field, still present
                    // but with no handlers attached, and no event is raised.
                    if (device.Disconnect())
                    {
                        device.Dispose();
                        device = null;

                        if (DeviceConnectionChanged != null)
                        {
                            DeviceConnectionChanged(this, new DeviceConnectionEventArgs(false));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Runs Disconnect on a new named thread and returns at once; the update-finished handlers
        /// use it so they return to the device code before the device is disconnected and disposed.
        /// </summary>
        public void AsyncDisconnect()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            try
            {
                System.Threading.ThreadStart ts = new System.Threading.ThreadStart(this.Disconnect);
                System.Threading.Thread t = new System.Threading.Thread(ts);
                t.Name = "AsyncDisconnectThread";
                t.Start();
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Reads the whole file into memory and hands it to the byte overload; file errors are not
        /// caught here and reach the caller, which in a package run is ExecDupStep's catch.
        /// </summary>
        public bool SetConfig(string ConfigFile)
        {
            System.IO.FileStream configFile = new System.IO.FileStream(ConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] configBuffer = new byte[configFile.Length];
            // Convert.ToInt32 throws OverflowException for files longer than int.MaxValue bytes,
            // before anything is read.
            configFile.Read(configBuffer, 0, Convert.ToInt32(configFile.Length));
            configFile.Close();
            return SetConfig(configBuffer);
        }

        /// <summary>
        /// Returns true when the device reports SupportsConfigSet and SetConfig does not throw; a
        /// device without config support, a null device or a thrown exception all give false, with
        /// exceptions only logged.
        /// </summary>
        public bool SetConfig(byte[] ConfigData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("configdata", ConfigData));
            }
            bool result = false;
            try
            {
                if (device.SupportsConfigSet)
                {
                    device.SetConfig(ConfigData);
                    result = true;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), result));
            return result;
        }

        /// <summary>
        /// Reads the whole firmware file and forwards it; same file handling and exceptions as the
        /// config overload.
        /// </summary>
        public bool SetFirmware(string FirmwareFile)
        {
            System.IO.FileStream firmwareFile = new System.IO.FileStream(FirmwareFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] firmwareBuffer = new byte[firmwareFile.Length];
            firmwareFile.Read(firmwareBuffer, 0, Convert.ToInt32(firmwareFile.Length));
            firmwareFile.Close();
            return SetFirmware(firmwareBuffer);
        }

        /// <summary>
        /// true means only that the firmware transfer was started without an exception; completion
        /// is reported later by the device's FirmwareUpdateFinished event, which this controller
        /// relays and answers with AsyncDisconnect.
        /// </summary>
        public bool SetFirmware(byte[] FirmwareData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("firmwareData", FirmwareData));
            }
            bool result = false;
            try
            {
                if (device.SupportsFirmware)
                {
                    device.SetFirmware(FirmwareData);
                    result = true;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), result));
            return result;
        }

        /// <summary>
        /// Decides whether firmware needs writing by plain string equality: returns false only when
        /// the available version equals the installed one, and true otherwise, including when the
        /// file's first line lacks the version prefix.
        /// </summary>
        public bool CheckFwUpdateNeed(string InstalledFirmwareVersion, string AvailableFirmwareVersion, string AvailableFirmwareFileName)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("installedFirmwareVersion", InstalledFirmwareVersion));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("availableFirmwareVersion", AvailableFirmwareVersion));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("availableFirmwareFileName", AvailableFirmwareFileName));
            }
            bool result = true;
            // The file is opened even when a version is passed in, so a missing file throws
            // FileNotFoundException to the caller in both branches.
            System.IO.TextReader firmwareAvailableFile = new System.IO.StreamReader(AvailableFirmwareFileName);
            // An empty version argument means the version comes from the first line of the
            // firmware file itself; an empty file makes ReadLine return null and the StartsWith
            // call below throw.
            if (string.IsNullOrEmpty(AvailableFirmwareVersion))
            {
                AvailableFirmwareVersion = firmwareAvailableFile.ReadLine();
                firmwareAvailableFile.Close();
                if (AvailableFirmwareVersion.StartsWith(":FW-Version_ "))
                {
                    // The prefix ":FW-Version_ " has 13 characters, so ":FW-Version_ 1.20" becomes
                    // "1.20", which is then compared with the installed version as text.
                    AvailableFirmwareVersion = AvailableFirmwareVersion.Substring(13, AvailableFirmwareVersion.Length - 13);
                    if (AvailableFirmwareVersion == InstalledFirmwareVersion)
                        result = false;
                }
            }
            else
            {
                // With a version given, "1.20" and "1.2" count as different, so any textual
                // difference asks for an update.
                if (AvailableFirmwareVersion == InstalledFirmwareVersion)
                    result = false;
            }
            if (log.IsDebugEnabled)
                log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodBase.GetCurrentMethod(), result));
            return result;
        }

        /// <summary>
        /// Reads the bootloader file and forwards it; the bool result of the byte overload is
        /// dropped, so callers of this overload learn nothing about success.
        /// </summary>
        public void SetBootloader(string bootloaderFile)
        {
            System.IO.FileStream BootloaderFile = new System.IO.FileStream(bootloaderFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] BootBuffer = new byte[BootloaderFile.Length];
            BootloaderFile.Read(BootBuffer, 0, Convert.ToInt32(BootloaderFile.Length));
            BootloaderFile.Close();
            SetBootloader(BootBuffer);
        }

        /// <summary>
        /// Returns true when the device supports bootloader writing and SetBootloader does not
        /// throw; its completion is reported through BootloaderUpdateFinished, which triggers
        /// AsyncDisconnect.
        /// </summary>
        public bool SetBootloader(byte[] bootloaderData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("bootloaderData", bootloaderData));
            }
            bool result = false;
            try
            {
                if (device.SupportsBootloader)
                {
                    device.SetBootloader(bootloaderData);
                    result = true;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(),result));
            }
            return result;
        }
	    
        /// <summary>
        /// Loads the font file and returns the result of the byte overload; file errors throw to
        /// the caller, while device errors come back as false.
        /// </summary>
        public bool SetFont(string displayFontFile)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("displayFontFile", displayFontFile));
            }

            System.IO.FileStream displayFontFS = new System.IO.FileStream(displayFontFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] displayFontData = new byte[displayFontFS.Length];
            displayFontFS.Read(displayFontData, 0, Convert.ToInt32(displayFontFS.Length));
            displayFontFS.Close();
            bool result = SetFont(displayFontData);

            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), result));
            }
            return result;
        }

        public bool SetFont(byte[] fontData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("fontData", fontData));
            }
            bool result = false;
            try
            {
                if (device.SupportsFont)
                {
                    // Unlike config and firmware, the device's own bool answer is returned, so a
                    // device that rejects the font gives false without an exception.
                    result = device.SetFont(fontData);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                result = false;
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), result));
            }
            return result;
        }

        /// <summary>
        /// Stores an image at the given display page and position; returns false when the device
        /// has no display, the file cannot be read, the image cannot be decoded or the device call
        /// throws.
        /// </summary>
        public bool StoreDisplayImage(string displayImageFileName, int page, int pos)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("displayImageFileName", displayImageFileName));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("page", page));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("pos", pos));
            }

            bool result = false;
            try
            {
                if (device.SupportsDisplay)
                {
                    // The file's bytes are loaded first, so the Bitmap is built on a MemoryStream
                    // rather than on the file; the using block disposes the Bitmap after the
                    // device call.
                    using (System.Drawing.Bitmap displayImage = new System.Drawing.Bitmap(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(displayImageFileName))))
                    {
                        result = device.StoreDisplayImage(displayImage, page, pos);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                result = false;
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), result));
            }
            return result;
        }

        /// <summary>
        /// Validates the XML file against Model\RfidConfig.xsd next to the executable and sends it
        /// on; an invalid document throws instead of returning false, so a package run reaches the
        /// Error step through ExecDupStep's catch.
        /// </summary>
        public bool SetRfidConfig(string RfidConfigFile)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("RfidConfigFile", RfidConfigFile));
            }

            System.Xml.Linq.XDocument document = new System.Xml.Linq.XDocument();

            // read XML schema file
            System.Xml.XmlTextReader reader =
                new System.Xml.XmlTextReader(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), @"Model\RfidConfig.xsd"));
            // Reads the schema without a validation event handler, so schema errors surface as
            // exceptions from XmlSchema.Read.
            System.Xml.Schema.XmlSchema rfidConfigSchema = System.Xml.Schema.XmlSchema.Read(reader, null);

            // read XML data file
            System.IO.FileStream fileStream = new System.IO.FileStream(RfidConfigFile, System.IO.FileMode.Open);
            System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(fileStream);
            // Prohibiting DTD processing makes a data file that contains a DTD throw while
            // loading.
            xmlReader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
            document = System.Xml.Linq.XDocument.Load(xmlReader);
            bool result = false;
            // Validate here is an extension taking one XmlSchema and returning bool; only a
            // document it accepts is passed to the XDocument overload.
            if (document.Validate(rfidConfigSchema))
            {
                result = SetRfidConfig(document);
            }
            else
            {
                throw new Exception("XML file is not valid!");
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), result));
            }
            return result;
        }

        /// <summary>
        /// Sends the document to the device only when it reports an RFID reader; a device without
        /// one, a null device or an exception gives false.
        /// </summary>
        public bool SetRfidConfig(System.Xml.Linq.XDocument RfidConfigData)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("RfidConfigData", RfidConfigData));
            }
            bool result = false;
            try
            {
                if (device.HasRfidReader)
                {
                    device.SetRfidConfig(RfidConfigData);
                    result = true;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod(), result));
            return result;
        }
        
        /// <summary>
        /// Turns a path on a mapped drive into its network form by asking Windows for the drive's
        /// remote name; anything that is not a letter drive, or a drive with no mapping, is
        /// returned unchanged.
        /// </summary>
        public static string GetUNCPath(string OriginalPath)
        {
            StringBuilder sb = new StringBuilder(512);
            int size = sb.Capacity;

            // Requires at least three characters with a colon second, so "Z:\pkg" qualifies while
            // "Z:" alone and UNC paths are left as they are.
            if (OriginalPath.Length > 2 && OriginalPath[1] == ':')
            {
                char c = OriginalPath[0];
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                {
                    // Passes only the drive part, "Z:"; size starts at the StringBuilder capacity
                    // of 512 characters.
                    int error = WNetGetConnection(OriginalPath.Substring(0, 2), sb, ref size);
                    log.Debug("WNetGetConnection return code: " + error);
                    // Any nonzero return, such as for a local, unmapped drive, falls through to
                    // return the original path.
                    if (error == 0)
                    {
                        System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(OriginalPath);
                        // Strips the root from the full path: "Z:\pkg\a.dup" with root "Z:\"
                        // leaves "pkg\a.dup", which is then combined with the remote name to give
                        // remote name plus "\pkg\a.dup".
                        string path = System.IO.Path.GetFullPath(OriginalPath)
                            .Substring(System.IO.Path.GetPathRoot(OriginalPath).Length);
                        return System.IO.Path.Combine(sb.ToString().TrimEnd(), path);
                    }
                }
            }
            return OriginalPath;
        }

        /// <summary>
        /// Chooses the start mode from the arguments: a first argument ending in ".dup" runs that
        /// package, "/dump" followed by a file name writes a device list, and anything else starts
        /// interactive mode.
        /// </summary>
        public void Initialize(string[] StartArgs)
        {
            // The ".dup" test is case-sensitive, so a package named with ".DUP" starts interactive
            // mode; a dump also needs a second argument, otherwise interactive mode starts.
            if (StartArgs.Length > 0 && StartArgs[0].ToString().EndsWith(".dup"))
            {
                CallMode = CallMode.Dup;
                ExecDup(StartArgs[0].ToString());
            }
            else if (StartArgs.Length > 1 && (StartArgs[0].ToString() == "/dump"))
            {
                CallMode = CallMode.Dump;
                DumpDevices(StartArgs[1].ToString());
            }
            else
            {
                CallMode = CallMode.Normal;
                ExecutionMode = ExecModes.Normal;
                // Clicking the form's connection menu item starts the interactive connection
                // exactly as a user click would.
                mainForm.tsmiConnection.PerformClick();

            }
        }

        /// <summary>
        /// Disposes the singleton returned by Instance, creating it first if needed; exceptions are
        /// only logged.
        /// </summary>
        public void Finalize()
        {
            try
            {
                Instance.Dispose();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Writes one CSV line per device that can be found, connecting to one type at a time; it
        /// runs silently on its own thread and exits the application when done, leaving the result
        /// in DumpExitCode.
        /// </summary>
        public void DumpDevices(string dumpFileName)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("dumpFileName", dumpFileName));
            }

            // Silent mode hides the form before the dump thread starts.
            this.ExecutionMode = ExecModes.Silent;

            // The body runs on a separate thread because it blocks in Monitor.Wait for every scan,
            // up to 60 seconds each.
            System.Threading.ThreadStart Del = delegate
            {
                log.Info("Dump started.");
                System.IO.FileStream outputFile = null;
                System.IO.StreamWriter sw = null;

                // Types already written to the file; each scan excludes them so the next pass
                // connects to a type not yet listed.
                List<Model.Device.CalrefenDeviceTypes> processedDeviceTypes = new List<Model.Device.CalrefenDeviceTypes>();

                string dirPath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(dumpFileName));
                System.IO.Directory.CreateDirectory(dirPath);

                try
                {
                    // create dump file
                    dumpExitCode = DumpReturnCodes.DumpError;

                    // File creation failures set DumpErrorFile and rethrow; the outer catch then
                    // only logs, so this more specific code is the one left for the exit.
                    try
                    {
                        log.Info("Creating dump file \"" + dumpFileName + "\"");
                        outputFile = System.IO.File.Create(dumpFileName);
                        sw = new System.IO.StreamWriter(outputFile);
                        // Header columns match the order of the fields written for each device
                        // below.
                        sw.WriteLine("Timestamp;DeviceType;UsbVid;UsbPid;SerialNo;FirmwareVersion;FirmwareCompileDateTime;ProductionId;");
                    }
                    catch (Exception)
                    {
                        dumpExitCode = DumpReturnCodes.DumpErrorFile;
                        throw;
                    }

                    try
                    {
                        int WaitDuration = 60000;
                        bool DeviceNotFound = false;
                        // Loops until a scan finds nothing; because each pass excludes one more
                        // type, the loop runs at most once per device type plus a final empty
                        // scan.
                        while (!DeviceNotFound)
                        {
                            // Taking the lock before starting the scan makes sure the completion
                            // pulse cannot fire before Wait releases the lock; Wait returns after
                            // the pulse or after 60000 ms, whichever comes first.
                            lock (DeviceUpdater.Utils.Sync.ScanAndConnectFinishMutex)
                            {
                                ScanAndConnect(processedDeviceTypes.ToArray());
                                System.Threading.Monitor.Wait(DeviceUpdater.Utils.Sync.ScanAndConnectFinishMutex, WaitDuration);
                            }
                            if (device != null && device.Connected)
                            {
                                // Formats as uppercase hex padded to four digits: a VID of 0x4B4
                                // gives "4B4", then "04B4", then "0x04B4"; values above 0xFFFF
                                // keep all their digits.
                                string VIDString = "0x" + string.Format("{0:X}", device.Vid).PadLeft(4, '0');
                                string PIDString = "0x" + string.Format("{0:X}", device.Pid).PadLeft(4, '0');
                                string FirmwareString = device.FirmwareMajorHex + "." + device.FirmwareMinorHex;
                                // The type name is looked up from VID, PID and firmware text, the
                                // same strings that are written to the file.
                                string DeviceTypeString = new UpdateValidator().GetDeviceTypeName(VIDString, PIDString, FirmwareString);
                                sw.WriteLine(
                                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ";" +
                                    DeviceTypeString + ";" +
                                    VIDString + ";" +
                                    PIDString + ";" +
                                    device.SerialNo + ";" +
                                    FirmwareString + ";" +
                                    device.FirmwareCompileDateTime + ";" +
                                    device.ProdId + ";");
                                // The type is recorded before disconnecting, and the device is
                                // closed and the field cleared so the next scan starts with no
                                // stored device.
                                processedDeviceTypes.Add(device.DeviceType);
                                device.Disconnect();
                                device.Dispose();
                                device = null;
                            }
                            else
                            {
                                // A scan that times out or connects nothing ends the loop, even
                                // when further types were never tried.
                                DeviceNotFound = true;
                            }
                        }

                        // save and close
                        sw.Close();
                        outputFile.Close();
                        sw.Dispose();

                        // say bye bye
                        dumpExitCode = DumpReturnCodes.DumpSuccess;
                    }
                    catch (Exception)
                    {
                        // Any write or scan failure resets the code to DumpError and is only
                        // logged by the outer catch.
                        dumpExitCode = DumpReturnCodes.DumpError;
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // The finally block below exits the application in every case, so the exit
                    // code already set is the dump's final result.
                    log.Error(ex);
                }
                finally
                {
                    // exit application
                    System.Windows.Forms.Application.Exit();
                }
            };
            System.Threading.Thread DumpThread = new System.Threading.Thread(Del);
            DumpThread.Name = "DumpThread";
            DumpThread.Start();

            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Unpacks a .dup package to %temp%\DeviceUpdater\DUP, loads its configuration, asks the
        /// user to confirm when running in Normal mode, then starts the one-second step timer;
        /// errors before the timer starts are logged and leave DupExitCode at its error value.
        /// </summary>
        public void ExecDup(string DupFile)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("dupFile", DupFile));
            }
            // Set before any work so that every early failure, including a declined confirmation,
            // leaves an error code.
            dupExitCode = DupReturnCodes.DUP_ERROR;
            bool updatePackageNotificationReturnValue = false;
            System.IO.FileInfo updatePackageFile = new System.IO.FileInfo(DupFile);
            log.Debug("Resolving path: " + updatePackageFile.FullName);
            //get UNC path, in case the package lies on a mapped drive
            string updatePackageFileFullName = GetUNCPath(updatePackageFile.FullName);
            // Every package is extracted to the same fixed folder, which is why old entries are
            // deleted before extraction.
            string TempDir = System.Environment.ExpandEnvironmentVariables("%temp%") + "\\DeviceUpdater\\DUP";
            try
            {
                if (System.IO.File.Exists(updatePackageFileFullName))
                {
                    // The archive is opened by its network path when GetUNCPath resolved one.
                    Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(updatePackageFileFullName);
                    {
                        log.Debug("Extracting " + updatePackageFileFullName + " to " + TempDir);
                        string updatePackageInfoFile = "";
                        string updateconfigFile = "";
                        // First pass over the entries: checks that each stays inside the temp
                        // folder, removes any earlier file or folder at that place, and remembers
                        // the info and config entry names.
                        foreach (Ionic.Zip.ZipEntry entry in zip.Entries)
                        {
                            // Throws for an entry that would land outside the temp folder; this
                            // happens before ExtractAll, so nothing of such a package is written.
                            string entryPath = GetPathInsideFolder(TempDir, entry.FileName);
                            // A folder entry removes the whole old folder tree, a file entry only
                            // the old file.
                            if (entry.IsDirectory)
                            {
                                if (System.IO.Directory.Exists(entryPath))
                                {
                                    log.Debug("Deleting old temp directory: " + TempDir + "\\" + entry.FileName);
                                    System.IO.Directory.Delete(entryPath, true);
                                }
                            }
                            else
                            {
                                if (System.IO.File.Exists(entryPath))
                                {
                                    log.Debug("Deleting old temp directory: " + TempDir + "\\" + entry.FileName);
                                    System.IO.File.Delete(entryPath);
                                }
                            }
                            // Names are matched by suffix, and the last matching entry wins; if no
                            // entry matches, the name stays empty and the file opened below is the
                            // temp folder path itself.
                            if (entry.FileName.EndsWith("UpdatePackageInfo.txt"))
                            {
                                updatePackageInfoFile = entry.FileName;
                            }
                            else if (entry.FileName.EndsWith("defaults_config.xml"))
                            {
                                updateconfigFile = entry.FileName;
                            }
                        }
                        // Extraction runs only after every entry passed the folder check and its
                        // old copy was removed.
                        zip.ExtractAll(TempDir + "\\");

                        zip.Dispose();

                        System.IO.StreamReader updatePackageInfo = new System.IO.StreamReader(TempDir + "\\" + updatePackageInfoFile);

                        log.Info("Loading file: " + TempDir + "\\" + updateconfigFile);
                        // The package's configuration decides the execution mode, which at once
                        // shows or hides the form through ExecutionMode.
                        deviceUpdatePackageHandler = new DeviceUpdatePackageHandler(new System.IO.FileInfo(TempDir + "\\" + updateconfigFile));
                        this.ExecutionMode = deviceUpdatePackageHandler.ExecMode;

                        // The log file name carries a timestamp such as DUP_20240131_142500 built
                        // from yyyyMMdd_HHmmss.
                        deviceUpdatePackageHandler.CreateUpdateLogFile("DUP_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                        deviceUpdatePackageHandler.AddUpdateLogLine("Executing " + updatePackageFileFullName);
                        log.Info("Execution mode: " + deviceUpdatePackageHandler.ExecMode.ToString());
                        deviceUpdatePackageHandler.AddUpdateLogLine("Execution mode =  " + deviceUpdatePackageHandler.ExecMode.ToString());

                        // Only Normal mode shows the package notes and waits for the user; every
                        // other mode treats the package as confirmed.
                        if (deviceUpdatePackageHandler.ExecMode == ExecModes.Normal)
                        {
                            DeviceUpdatePackageNotification dupn = new DeviceUpdatePackageNotification(updatePackageInfo.ReadToEnd());
                            // Any answer other than OK declines the package; the timer is then
                            // never started and the exit code stays DUP_ERROR.
                            updatePackageNotificationReturnValue = (dupn.ShowDialog() == DialogResult.OK);
                            log.Info("User has " + (updatePackageNotificationReturnValue ? "confirmed" : "declined") + " update package notification.");
                            deviceUpdatePackageHandler.AddUpdateLogLine("User has " + (updatePackageNotificationReturnValue ? "confirmed" : "declined") + " update package notification.");
                        }
                        else
                        {
                            updatePackageNotificationReturnValue = true;
                            log.Info("Update package notification skipped");
                            deviceUpdatePackageHandler.AddUpdateLogLine("Update package notification skipped");
                        }

                        updatePackageInfo.Close();

                        if (updatePackageNotificationReturnValue)
                        {
                            // Resets the per-run state so that a new package starts with no
                            // handled device types and no stored device type.
                            currentDupDeviceType = Model.Device.CalrefenDeviceTypes.Unknown;
                            processedDupDeviceTypes = new List<Model.Device.CalrefenDeviceTypes>();
                            // handling device updates
                            this.dupHandlingInProgress = true;                            
                            // Cleared here because a leftover message would send the very first
                            // tick straight to the Error step.
                            this.asyncDupHandlingErrorMessage = "";
                            mainForm.SetStatusInfo("Processing device update package...");
                            log.Info("Processing device update package");
                            // The state machine always starts by connecting.
                            this.nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Connect;
                            this.DupTimer = new System.Timers.Timer();
                            this.DupTimer.Interval = 1000;
                            // System.Timers.Timer raises Elapsed on a thread pool thread, so
                            // ExecDupStep and every step it calls run off the UI thread and use
                            // UIThread-based helpers to touch the form.
                            this.DupTimer.Elapsed += new System.Timers.ElapsedEventHandler(ExecDupStep);

                            DupTimer.Start();

                        }
                        // Runs whether or not the package was confirmed, so the form reflects the
                        // new state either way.
                        mainForm.UpdateGui();
                    }
                }
                else
                {
                    log.Error("File does not exist: " + updatePackageFileFullName);
                    // A missing package sets the more specific NO_FILE code and never starts the
                    // timer.
                    dupExitCode = DupReturnCodes.DUP_ERROR_NO_FILE;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Resolves an archive entry name to a full path under the base folder and throws
        /// IOException when the result lies outside it.
        /// </summary>
        private static string GetPathInsideFolder(string baseFolder, string entryName)
        {
            // Adds exactly one trailing backslash to the base, so "C:\T\DUP" does not count as a
            // prefix of a sibling such as "C:\T\DUP2\x".
            string basePath = System.IO.Path.GetFullPath(baseFolder.TrimEnd('\\', '/') + "\\");
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, entryName));
            // ".." segments are resolved before the test: base "C:\T\DUP\" and entry "..\x" give
            // "C:\T\x", which fails the prefix check and throws; a rooted entry name also fails,
            // because Path.Combine returns it unchanged.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new System.IO.IOException("Update package entry points outside the extraction folder: " + entryName);
            }
            return fullPath;
        }

        /// <summary>
        /// Timer handler that runs one state-machine step per tick: it stops the timer, runs the
        /// step named by nextDupHandlingStep, and restarts the timer only while a package is still
        /// in progress; once the run has ended it deletes the extracted package folder.
        /// </summary>
        private void ExecDupStep(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first keeps the next Elapsed from firing while a step blocks, which can
            // take minutes in the connect and reconnect waits.
            DupTimer.Stop();
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug("step = "+this.nextDupHandlingStep.ToString());
            }

            try
            {
                // An error reported from outside through AsyncDupHandlingErrorMessage replaces
                // whatever step was planned, so this tick runs DupError.
                if (asyncDupHandlingErrorMessage != "")
                {
                    dupExitCode = DupReturnCodes.DUP_ERROR;
                    DupHandlingErrorMessage = asyncDupHandlingErrorMessage;
                    DupHandlingErrorTitle = "Device update failed";
                    DupHandlingErrorIcon = MessageBoxIcon.Hand;
                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                }

                // Connect leads to Update; Update repeats per entry and may go to Reconnect,
                // Finish or Error; Reconnect returns to Update or, on timeout, to Connect for the
                // next device.
                switch (this.nextDupHandlingStep)
                {
                    case DeviceUpdatePackageHandlingSteps.Connect:
                        DupConnect();
                        break;
                    case DeviceUpdatePackageHandlingSteps.Update:
                        DupUpdate();
                        break;
                    case DeviceUpdatePackageHandlingSteps.Reconnect:
                        DupReconnect();
                        break;
                    case DeviceUpdatePackageHandlingSteps.Finish:
                        DupFinish();
                        break;
                    case DeviceUpdatePackageHandlingSteps.Error:
                        DupError();
                        break;
                    default:
                        break;
                }
                if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));

            }
            catch (Exception ex)
            {
                // An exception from any step ends in Error on the next tick: the in-progress flag
                // is still true, so the timer restarts and DupError then clears it.
                log.Error(ex);
                if (UpdatePackageFinished != null)
                {
                    UpdatePackageFinished(this, new DeviceUpdater.Model.Device.UpdateFinishedEventArgs(false));
                }
                dupExitCode = DupReturnCodes.DUP_ERROR;
                DupHandlingErrorMessage = ex.Message;
                DupHandlingErrorTitle = "Device update failed";
                DupHandlingErrorIcon = MessageBoxIcon.Hand;
                nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
            }
            // DupFinish and DupError clear the flag; only then is the timer left stopped and the
            // package folder removed.
            if (dupHandlingInProgress)
            {
                DupTimer.Start();
            }
            else
            {
                if (deviceUpdatePackageHandler != null)
                {
                    if (System.IO.Directory.Exists(deviceUpdatePackageHandler.PackageLocation))
                    {
                        System.IO.Directory.Delete(deviceUpdatePackageHandler.PackageLocation, true);
                    }
                }
            }
        }
        /// <summary>
        /// Searches for a device of a type not yet handled in this run and, when one connects,
        /// schedules that device's update steps; when none is found it finishes the run if at least
        /// one device was handled, otherwise it records a no-device error.
        /// </summary>
        private void DupConnect()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            // The first value is overwritten inside the lock; the wait actually used is 40000 ms.
            int WaitDuration = 60000;
            mainForm.SetStatusInfo("Searching for devices...", -1);
            deviceUpdatePackageHandler.AddUpdateLogLine("Connecting to device");
            //press connect device button
            log.Info("starting ScanAndConnect, then sleeping a short period of time");
            lock (DeviceUpdater.Utils.Sync.ScanAndConnectFinishMutex)
            {
                WaitDuration = 40000;
                ScanAndConnect(processedDupDeviceTypes.ToArray());
                // Waits for the scan worker's pulse or 40 seconds; the device field is checked
                // afterwards in both cases.
                System.Threading.Monitor.Wait(DeviceUpdater.Utils.Sync.ScanAndConnectFinishMutex, WaitDuration);
            }
            if (device != null && device.Connected)
            {
                this.dupUpdateIndex = 0;
                // Steps are chosen from the VID, PID and firmware held by the main form, not read
                // from the device object.
                deviceUpdatePackageHandler.ScheduleDeviceUpdateSteps(mainForm.CurrentVid, mainForm.CurrentPid, mainForm.CurrentFirmwareHex);
                currentDupDeviceType = device.DeviceType;
                // Adding the type here makes the next DupConnect skip it, which is how a run moves
                // on to further devices.
                processedDupDeviceTypes.Add(device.DeviceType);
                nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Update;
                deviceUpdatePackageHandler.AddUpdateLogLine("Device connected: " + device.DeviceType.ToString() + " (VID: " + mainForm.CurrentVid + ", PID: " + mainForm.CurrentPid + ", FW: " + mainForm.CurrentFirmware + ")");
            }
            else
            {
                deviceUpdatePackageHandler.AddUpdateLogLine("No device found");
                // Finding nothing after at least one device counts as success, because every
                // connected type has been handled.
                if (processedDupDeviceTypes.Count > 0)
                {
                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Finish;
                }
                else
                {
                    log.Error("Device not connected after executing ScanAndConnect. No Device finished yet");
                    // The message box text, title and icon come from the package configuration, so
                    // packages control the no-device message.
                    dupExitCode = DupReturnCodes.DUP_ERROR_NO_DEVICE;
                    DupHandlingErrorIcon = deviceUpdatePackageHandler.NoDeviceFoundMessageBoxIcon;
                    DupHandlingErrorTitle = deviceUpdatePackageHandler.NoDeviceFoundMessageBoxTitle;
                    DupHandlingErrorMessage = deviceUpdatePackageHandler.NoDeviceFoundMessageBoxText;
                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                }
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Runs the next scheduled update entry for the connected device and sets the following
        /// step; when the index is past the last entry the device is done and the run goes to
        /// Finish.
        /// </summary>
        private void DupUpdate()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            bool waitForDisconnect = false;
            int Timeout = 0;
            int Interval = 0;
            int WaitDuration = 0;
            // An empty step list goes straight to Finish on the first Update tick.
            if (this.dupUpdateIndex <= deviceUpdatePackageHandler.DeviceUpdateSteps.Length - 1)
            {
                DeviceUpdateStep updateElement = deviceUpdatePackageHandler.DeviceUpdateSteps[dupUpdateIndex];
                DeviceUpdateStepType updateType = DeviceUpdateStepType.Undefined;
                // The index is advanced before handling, so it never repeats an entry and the
                // ElementNumber in error texts is 1-based.
                this.dupUpdateIndex++;
                // Checked in this order with IsAssignableFrom, so a class deriving from several
                // listed step types gets the first match.
                if (typeof(DeviceUpdateStepFirmware).IsAssignableFrom(updateElement.GetType()))
                    updateType = DeviceUpdateStepType.Firmware;
                else if (typeof(DeviceUpdateStepConfiguration).IsAssignableFrom(updateElement.GetType()))
                    updateType = DeviceUpdateStepType.Configuration;
                else if (typeof(DeviceUpdateStepDisplayImage).IsAssignableFrom(updateElement.GetType()))
                    updateType = DeviceUpdateStepType.DisplayImage;
                else if (typeof(DeviceUpdateStepDisplayFont).IsAssignableFrom(updateElement.GetType()))
                    updateType = DeviceUpdateStepType.DisplayFont;
                else if (typeof(DeviceUpdateStepRfidConfiguration).IsAssignableFrom(updateElement.GetType()))
                    updateType = DeviceUpdateStepType.RfidConfiguration;

                // An entry of none of the five types is only logged; nextDupHandlingStep stays
                // Update, so the next tick moves on to the following entry.
                if (updateType != DeviceUpdateStepType.Undefined)
                {
                    deviceUpdatePackageHandler.AddUpdateLogLine("Next update: " + updateType.ToString());
                    // A path that does not exist is treated as no default for this device: the
                    // entry is skipped and the run continues with the next one.
                    if (System.IO.File.Exists(updateElement.Value))
                    {
                        switch (updateType)
                        {
                            case DeviceUpdateStepType.Firmware:
                                DeviceUpdateStepFirmware fwStep = (DeviceUpdateStepFirmware)updateElement;
                                Timeout = 0;
                                // Locals for the disconnect wait: Timeout 0, Interval 1000 ms, and
                                // WaitDuration from the firmware step's own update timeout.
                                WaitDuration = fwStep.UpdateTimeout;
                                Interval = 1000;
                                // Forced updates always write; otherwise CheckFwUpdateNeed
                                // compares the form's firmware with the step's version, or with
                                // the version in the file's first line when the step has none.
                                if (fwStep.ForceUpdate || (!fwStep.ForceUpdate && CheckFwUpdateNeed(mainForm.CurrentFirmware, fwStep.Version, fwStep.Value)))
                                {
                                    // Writing firmware makes the device leave; waiting for that
                                    // disconnect must finish before Reconnect can find the
                                    // rebooted device.
                                    waitForDisconnect = true;
                                    log.Info("Updating device with " + updateType.ToString() + ": " + fwStep.Value);
                                    deviceUpdatePackageHandler.AddUpdateLogLine("Updating device with " + updateType.ToString() + ": " + fwStep.Value);
                                    if (SetFirmware(fwStep.Value))
                                    {
                                        // On success the next tick reconnects to the same device
                                        // type and then runs the remaining entries.
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Reconnect;
                                        dupExitCode = DupReturnCodes.DUP_SUCCESS;
                                    }
                                    else
                                    {
                                        dupExitCode = DupReturnCodes.DUP_ERROR_FIRMWARE;
                                        DupHandlingErrorMessage = "Firmware update failed";
                                        DupHandlingErrorTitle = "Device udpate failed";
                                        DupHandlingErrorIcon = MessageBoxIcon.Hand;
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                                    }
                                }
                                else
                                {
                                    // A skipped firmware entry stays on this device and moves to
                                    // the next entry.
                                    waitForDisconnect = false;
                                    dupExitCode = DupReturnCodes.DUP_SUCCESS;
                                    log.Info("Skipping firmware update");
                                    deviceUpdatePackageHandler.AddUpdateLogLine("Skipping firmware update (firmware is already up to date)");
                                    mainForm.SetStatusInfo("Skip firmware update (firmware is already up to date)");
                                    // Pauses two seconds on the timer thread before the next tick,
                                    // so the skip message remains in the status line for that
                                    // time.
                                    System.Threading.Thread.Sleep(2000);
                                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Update;
                                }
                                break;
                            case DeviceUpdateStepType.Configuration:
                                DeviceUpdateStepConfiguration config = (DeviceUpdateStepConfiguration)updateElement;
                                Timeout = 0;
                                WaitDuration = 15000;
                                Interval = 1000;
                                // Config writes always wait for the device to disconnect and then
                                // reconnect, since the finished event triggers AsyncDisconnect.
                                waitForDisconnect = true;
                                log.Info("Updating device with " + updateType.ToString() + ": " + config.Value);
                                deviceUpdatePackageHandler.AddUpdateLogLine("Updating device with " + updateType.ToString() + ": " + config.Value);
                                if (SetConfig(config.Value))
                                {
                                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Reconnect;
                                    dupExitCode = DupReturnCodes.DUP_SUCCESS;
                                }
                                else
                                {
                                    dupExitCode = DupReturnCodes.DUP_ERROR_CONFIG;
                                    DupHandlingErrorMessage = "Config update failed";
                                    DupHandlingErrorTitle = "Device udpate failed";
                                    DupHandlingErrorIcon = MessageBoxIcon.Hand;
                                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                                }
                                break;
                            case DeviceUpdateStepType.DisplayFont:
                                DeviceUpdateStepDisplayFont font = (DeviceUpdateStepDisplayFont)updateElement;
                                Timeout = 0;
                                WaitDuration = 15000;
                                Interval = 1000;
                                // Font and image steps wait and reconnect only when the step asks
                                // for a reboot; without reboot the run continues with the next
                                // entry on the same connection.
                                waitForDisconnect = font.Reboot;
                                log.Info("Updating device with " + updateType.ToString() + ": " + font.Value);
                                deviceUpdatePackageHandler.AddUpdateLogLine("Updating device with " + updateType.ToString() + ": " + font.Value);
                                mainForm.SetStatusInfo("Set display font");
                                if (SetFont(font.Value))
                                {
                                    // The reboot is requested only after the font was stored
                                    // successfully.
                                    if (font.Reboot)
                                    {
                                        device.Reboot();
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Reconnect;
                                    }
                                    else
                                    {
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Update;
                                    }
                                    dupExitCode = DupReturnCodes.DUP_SUCCESS;
                                }
                                else
                                {
                                    dupExitCode = DupReturnCodes.DUP_ERROR_DISPLAY_FONT;
                                    DupHandlingErrorMessage = "Seting display font failed";
                                    DupHandlingErrorTitle = "Device udpate failed";
                                    DupHandlingErrorIcon = MessageBoxIcon.Hand;
                                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                                }
                                break;
                            case DeviceUpdateStepType.DisplayImage:
                                DeviceUpdateStepDisplayImage image = (DeviceUpdateStepDisplayImage)updateElement;
                                Timeout = 0;
                                WaitDuration = 15000;
                                Interval = 1000;
                                waitForDisconnect = image.Reboot;
                                log.Info("Updating device with " + updateType.ToString() + ": " + image.Value);
                                deviceUpdatePackageHandler.AddUpdateLogLine("Updating device with " + updateType.ToString() + ": " + image.Value);
                                mainForm.SetStatusInfo("Set display image at page " + image.Page + ", pos " + image.Pos);
                                // Page and position come from the step and are passed unchanged to
                                // the device.
                                if (StoreDisplayImage(image.Value, image.Page, image.Pos))
                                {
                                    if (image.Reboot)
                                    {
                                        device.Reboot();
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Reconnect;
                                    }
                                    else
                                    {
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Update;
                                    }
                                    dupExitCode = DupReturnCodes.DUP_SUCCESS;
                                }
                                else
                                {
                                    dupExitCode = DupReturnCodes.DUP_ERROR_DISPLAY_IMAGE;
                                    DupHandlingErrorMessage = "Seting display image failed";
                                    DupHandlingErrorTitle = "Device udpate failed";
                                    DupHandlingErrorIcon = MessageBoxIcon.Hand;
                                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                                }
                                break;
                            case DeviceUpdateStepType.RfidConfiguration:
                                DeviceUpdateStepRfidConfiguration rfidConfig = (DeviceUpdateStepRfidConfiguration)updateElement;
                                Timeout = 0;
                                WaitDuration = 15000;
                                Interval = 1000;
                                // With Reboot set, the step still waits for a disconnect, but the
                                // next step stays Update, not Reconnect, and no reboot is
                                // requested here.
                                waitForDisconnect = rfidConfig.Reboot;
                                log.Info("Updating device with " + updateType.ToString() + ": " + rfidConfig.Value);
                                deviceUpdatePackageHandler.AddUpdateLogLine("Updating device with " + updateType.ToString() + ": " + rfidConfig.Value);
                                // A missing RFID reader is an error only when the step marks the
                                // reader as mandatory; otherwise the entry is skipped with a
                                // success code.
                                if (device.HasRfidReader)
                                {
                                    if (SetRfidConfig(rfidConfig.Value))
                                    {
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Update;
                                        dupExitCode = DupReturnCodes.DUP_SUCCESS;
                                    }
                                    else
                                    {
                                        dupExitCode = DupReturnCodes.DUP_ERROR_RFID_CONFIG;
                                        DupHandlingErrorMessage = "RFID config update failed";
                                        DupHandlingErrorTitle = "Device udpate failed";
                                        DupHandlingErrorIcon = MessageBoxIcon.Hand;
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                                    }
                                }
                                else
                                {
                                    if (rfidConfig.RfidReaderMandatory)
                                    {
                                        dupExitCode = DupReturnCodes.DUP_ERROR_NO_RFID;
                                        DupHandlingErrorMessage = "No RFID reader found";
                                        DupHandlingErrorTitle = "RFID reader required";
                                        DupHandlingErrorIcon = MessageBoxIcon.Hand;
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                                    }
                                    else
                                    {
                                        log.Info("No RFID reader found. Skipping RFID configuration update.");
                                        deviceUpdatePackageHandler.AddUpdateLogLine("Skipping RFID configuration update (no RFID reader found)");
                                        mainForm.SetStatusInfo("Skip RFID configuration update (no RFID reader found)");
                                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Update;
                                        dupExitCode = DupReturnCodes.DUP_SUCCESS;
                                    }
                                }
                                break;
                            default:
                                dupExitCode = DupReturnCodes.DUP_ERROR;
                                // dupUpdateIndex was already incremented, so the first entry is
                                // reported as ElementNumber = 1.
                                log.Error("Update element could not be determined (ElementNumber = " + dupUpdateIndex + ")");
                                deviceUpdatePackageHandler.AddUpdateLogLine("Update element could not be determined! Error in .dup file");
                                DupHandlingErrorMessage = "Update element could not be determined (ElementNumber = " + dupUpdateIndex + ")";
                                DupHandlingErrorTitle = "Device udpate failed";
                                DupHandlingErrorIcon = MessageBoxIcon.Hand;
                                nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                                break;
                        }
                    }
                    else
                    {
                        // The message names the step type and the device's VID, PID and firmware
                        // as the form shows them, then the run goes on with the next entry.
                        string error = "No default " + updateType.ToString() + " defined in this package for this device!" +
                                       " VID: " + mainForm.CurrentVid + ", PID: " + mainForm.CurrentPid + ", FW: " + mainForm.CurrentFirmware;
                        log.Error(error + " Continuing with next update step");
                        deviceUpdatePackageHandler.AddUpdateLogLine(error + " Continuing with next update step.");
                        mainForm.SetStatusInfo(error);
                        nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Update;
                    }
                }
                else
                {
                    log.Error("Undefined update element!");
                }
                // Waits only for steps that expect the device to go away, and never after a step
                // that already failed.
                if (waitForDisconnect && nextDupHandlingStep != DeviceUpdatePackageHandlingSteps.Error)
                {
                    // Arguments are passed in the order Timeout, Interval, WaitDuration, which
                    // DupDisconnectWait receives as its WaitDuration, Interval and Timeout
                    // parameters.
                    DupDisconnectWait(Timeout, Interval, WaitDuration);
                }
            }
            else
            {
                // Reached when every scheduled entry of this device has run.
                nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Finish;
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Finds the updated device again after it rebooted: after a 5 second pause it scans up to
        /// 50 times for the stored device type only, 500 ms apart, going to Update on success and
        /// back to Connect with a timeout code on failure.
        /// </summary>
        private void DupReconnect()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            // The starting value is replaced inside the loop, so each attempt waits up to 60000 ms
            // for the scan to finish.
            int WaitDuration = 35000;
            mainForm.SetStatusInfo("Reconnecting...");
            deviceUpdatePackageHandler.AddUpdateLogLine("Reconnecting device");
            System.Threading.Thread.Sleep(5000);
            // Worst case is 5 s + 50 × (60 s + 0.5 s), about 50 minutes, when every scan times
            // out.
            for (int i = 0; i < 50; i++)
            {
                // Locked before each scan so that the worker's pulse reaches this Wait and is not
                // lost.
                lock (DeviceUpdater.Utils.Sync.ScanAndConnectFinishMutex)
                {
                    WaitDuration = 60000;
                    ScanAndConnect(currentDupDeviceType);
                    System.Threading.Monitor.Wait(DeviceUpdater.Utils.Sync.ScanAndConnectFinishMutex, WaitDuration);
                    if (device != null && device.Connected)
                    {
                        // i counts from 0, so a device found on the first attempt logs "after 0
                        // trys".
                        log.Debug("Reconnect successful after " + i.ToString() + " trys");
                        // break leaves the for loop, not just the lock block, so no further scans
                        // run.
                        break;
                    }
                }
                System.Threading.Thread.Sleep(500);
            }
            // Checked again outside the loop because the loop also ends after its 50th attempt
            // without success.
            if (device != null && device.Connected)
            {
                deviceUpdatePackageHandler.AddUpdateLogLine("Device reconnected");
                nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Update;
            }
            else
            {
                deviceUpdatePackageHandler.AddUpdateLogLine("Reconnect failed (timeout). Continue searching next device");
                mainForm.SetStatusInfo("Reconnect failed (timeout). Continue searching next device");
                log.Debug("Reconnect failed (timeout). Continue searching next device");
                // Going back to Connect excludes every type already handled, so the device that
                // did not come back is not searched for again.
                nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Connect;
                // The timeout code stays unless a later step overwrites it, for example on the
                // next device's success.
                dupExitCode = DupReturnCodes.DUP_ERROR_TIMEOUT;
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Polls until the device field is null or reports not connected, sleeping Interval ms per
        /// pass and adding Interval to the first parameter; when that sum equals the third
        /// parameter exactly, the run is switched to Error with a timeout code.
        /// </summary>
        private void DupDisconnectWait(int WaitDuration, int Interval, int Timeout)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("waitDuration", WaitDuration));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("interval", Interval));
                log.Debug(DeviceUpdater.Utils.LogUtils.GetParamLog("timeout", Timeout));
            }

            // The field normally becomes null through AsyncDisconnect, which the update-finished
            // handlers start on their own thread.
            while (device != null && device.Connected)
            {
                //wait
                WaitDuration += Interval;
                System.Threading.Thread.Sleep(Interval);

                // Called from DupUpdate with 0, 1000 and 15000, the sum reaches 15000 after
                // fifteen passes, about 15 seconds; the test is an exact equality, so it fires
                // only when the sum hits the third value exactly.
                if (WaitDuration == Timeout)
                {
                    log.Error("Update Timeout Expired (" + Timeout.ToString() + "ms)");
                    dupExitCode = DupReturnCodes.DUP_ERROR_TIMEOUT;
                    DupHandlingErrorMessage = "Update timeout expired";
                    DupHandlingErrorTitle = "Device udpate failed";
                    DupHandlingErrorIcon = MessageBoxIcon.Hand;
                    nextDupHandlingStep = DeviceUpdatePackageHandlingSteps.Error;
                    break;
                }
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Ends a package run successfully: closes any connected device, returns swipe readers to
        /// VCOM mode, and either reports completion to the form or, in Silent and Unattended modes,
        /// finalizes the log and exits the application.
        /// </summary>
        private void DupFinish()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            log.Info("Device update successful");
            deviceUpdatePackageHandler.AddUpdateLogLine("Device update successful");
            mainForm.SetStatusInfo("Device update successful");
            // Disposes and clears the device so that no handle stays open when the application may
            // exit.
            if (device != null && device.Connected)
            {
                device.Disconnect();
                device.Dispose();
                device = null;
                if (DeviceConnectionChanged != null)
                {
                    DeviceConnectionChanged(this, new DeviceConnectionEventArgs(false));
                }
            }
            deviceUpdatePackageHandler.AddUpdateLogLine("Force SwipeReader devices to relapse to VCOM mode");
            ForceSwipeReaderDevicesReplapseToVComMode();
            // Attended modes keep the application running and hear of completion through
            // UpdatePackageFinished; Silent and Unattended modes end the process.
            if (deviceUpdatePackageHandler.ExecMode != ExecModes.Silent && deviceUpdatePackageHandler.ExecMode != ExecModes.Unattended)
            {
                if (UpdatePackageFinished != null)
                {
                    UpdatePackageFinished(this, new DeviceUpdater.Model.Device.UpdateFinishedEventArgs(true));
                }
                deviceUpdatePackageHandler.FinalizeUpdateLogFile();
            }
            else
            {
                deviceUpdatePackageHandler.AddUpdateLogLine("Exiting DeviceUpdater");
                deviceUpdatePackageHandler.FinalizeUpdateLogFile();
                Application.Exit();
            }
            // Shows the closing box only in Normal execution mode, since GuiMessage returns at
            // once in every other mode.
            GuiMessage("Device update package execution finished!", "Device update package execution", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Clearing the flag tells ExecDupStep not to restart the timer and to delete the
            // extracted package.
            dupHandlingInProgress = false;
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Ends a package run with the stored error: shows it, disconnects any device, returns
        /// swipe readers to VCOM mode, and either reports failure with the error title or exits the
        /// application in Silent and Unattended modes.
        /// </summary>
        private void DupError()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            // Cleared first so that ExecDupStep stops the timer after this tick even if a later
            // line throws.
            dupHandlingInProgress = false;
            log.Error("DeviceUpdaterPackageHandlingError: " + DupHandlingErrorMessage);
            deviceUpdatePackageHandler.AddUpdateLogLine("Error: " + DupHandlingErrorMessage);
            GuiMessage(DupHandlingErrorMessage,DupHandlingErrorTitle,MessageBoxButtons.OK,DupHandlingErrorIcon);
            // The device is disconnected but, unlike in DupFinish, not disposed or cleared from
            // the field.
            if (device != null && device.Connected)
            {
                device.Disconnect();
                if (DeviceConnectionChanged != null)
                {
                    DeviceConnectionChanged(this, new DeviceConnectionEventArgs(false));
                }
            }
            deviceUpdatePackageHandler.AddUpdateLogLine("Force SwipeReader devices to relapse to VCOM mode");
            ForceSwipeReaderDevicesReplapseToVComMode();
            // Failure is raised with the error title, which listeners can show without knowing the
            // full message.
            if (deviceUpdatePackageHandler.ExecMode != ExecModes.Silent && deviceUpdatePackageHandler.ExecMode != ExecModes.Unattended)
            {
                if (UpdatePackageFinished != null)
                {
                    UpdatePackageFinished(this, new DeviceUpdater.Model.Device.UpdateFinishedEventArgs(false, DupHandlingErrorTitle));
                }
                deviceUpdatePackageHandler.FinalizeUpdateLogFile();
            }
            else
            {
                deviceUpdatePackageHandler.AddUpdateLogLine("Exiting DeviceUpdater");
                deviceUpdatePackageHandler.FinalizeUpdateLogFile();
                Application.Exit();
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Disconnects and disposes the current device, logging any exception, then terminates the
        /// DDA library in every case.
        /// </summary>
        public void Dispose()
        {
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
            try
            {
                if (device != null)
                {
                    device.Disconnect();
                    device.Dispose();
                    device = null;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            // Terminate runs even when the constructor skipped DDA initialization on older
            // systems.
            Calrefen.DDA.DDALib.Terminate();
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        #region CalrefenDeviceEvents

        /// <summary>
        /// Relays the device's config-finished event with the device as sender, then disconnects
        /// asynchronously so that the update wait and the following reconnect can proceed.
        /// </summary>
        private void Device_ConfigUpdateFinished(object sender, Model.Device.UpdateFinishedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug("sender = " + sender.ToString());
                log.Debug("e = " + e.ToString());
            }
            if (ConfigUpdateFinished != null)
            {
                ConfigUpdateFinished(sender, e);
            }
            // The disconnect runs on its own thread, so this handler returns to the raising device
            // code before the device is disposed.
            this.AsyncDisconnect();
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Relays firmware completion and starts the asynchronous disconnect that ends
        /// DupDisconnectWait during a package firmware step.
        /// </summary>
        private void Device_FirmwareUpdateFinished(object sender, Model.Device.UpdateFinishedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug("sender = " + sender.ToString());
                log.Debug("e = " + e.ToString());
            }
            if (FirmwareUpdateFinished != null)
            {
                FirmwareUpdateFinished(sender, e);
            }
            this.AsyncDisconnect();
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Relays bootloader completion and disconnects asynchronously, in the same way as the
        /// firmware and config handlers.
        /// </summary>
        private void Device_BootloaderUpdateFinished(object sender, Model.Device.UpdateFinishedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodBase.GetCurrentMethod()));
                log.Debug("sender = " + sender.ToString());
                log.Debug("e = " + e.ToString());
            }
            if (BootloaderUpdateFinished != null)
            {
                BootloaderUpdateFinished(sender, e);
            }
            this.AsyncDisconnect();
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Relays RFID config completion only; unlike the other finished handlers it does not
        /// disconnect, matching DupUpdate, which continues on the same connection after an RFID
        /// entry.
        /// </summary>
        void device_RfidConfigUpdateFinished(object sender, DeviceUpdater.Model.Device.UpdateFinishedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug("sender = " + sender.ToString());
                log.Debug("e = " + e.ToString());
            }
            if (RfidConfigUpdateFinished != null)
            {
                RfidConfigUpdateFinished(sender, e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        /// <summary>
        /// Progress handlers pass the device as sender and the device's own arguments unchanged;
        /// they run on whatever thread the device raises them on.
        /// </summary>
        private void Device_ConfigUpdateProgressChanged(object sender, Model.Device.UpdateProgressChangedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug("sender = " + sender.ToString());
                log.Debug("e = " + e.ToString());
            }
            if (ConfigUpdateProgressChanged != null)
            {
                // A null check before raising means progress without subscribers is dropped
                // silently.
                ConfigUpdateProgressChanged(sender, e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        private void Device_FirmwareUpdateProgressChanged(object sender, Model.Device.UpdateProgressChangedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug("sender = " + sender.ToString());
                log.Debug("e = " + e.ToString());
            }
            if (FirmwareUpdateProgressChanged != null)
            {
                FirmwareUpdateProgressChanged(sender, e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        private void Device_BootloaderUpdateProgressChanged(object sender, Model.Device.UpdateProgressChangedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug("sender = " + sender.ToString());
                log.Debug("e = " + e.ToString());
            }
            if (BootloaderUpdateProgressChanged != null)
            {
                BootloaderUpdateProgressChanged(sender, e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }

        void device_RfidConfigUpdateProgressChanged(object sender, DeviceUpdater.Model.Device.UpdateProgressChangedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(DeviceUpdater.Utils.LogUtils.GetEnterLog(System.Reflection.MethodInfo.GetCurrentMethod()));
                log.Debug("sender = " + sender.ToString());
                log.Debug("e = " + e.ToString());
            }
            if (RfidConfigUpdateProgressChanged != null)
            {
                RfidConfigUpdateProgressChanged(sender, e);
            }
            if (log.IsDebugEnabled) log.Debug(DeviceUpdater.Utils.LogUtils.GetLeaveLog(System.Reflection.MethodInfo.GetCurrentMethod()));
        }
        #endregion
    }
}
