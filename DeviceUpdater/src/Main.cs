/*
 * Shows the details of the device held by the MainController singleton and turns clicks into
 * controller or device calls for firmware, configuration, bootloader, RFID, display, clock and
 * smart card reader actions. Long updates are started here but finish later: the controller raises
 * progress and finished events, which the form subscribes to on connect and drops on disconnect,
 * and those handlers drive the status strip. Three flags decide what the user may do. adminMode
 * skips compatibility checks, updateInProgress marks a running single update, and the controller's
 * DeviceUpdatePackageHandlingProgress marks a running update package. UpdateGui recomputes every
 * button's Enabled and Visible state from those flags and the device's feature flags, so any
 * change to them needs a call to it before the screen reflects it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using DeviceUpdater.Controller;
using DeviceUpdater.Model.Device;
using DeviceUpdater.Properties;
using DeviceUpdater.Utils;
using log4net;

namespace DeviceUpdater
{
    public partial class Main : Form
    {
        /// <summary>
        /// The logger is registered under the PageScanDevice type, so entries written by this form
        /// appear under that logger name rather than under Main.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PageScanDevice));

        /// <summary>
        /// Answers the compatibility questions for Set Config, Set Firmware and Set Bootloader, and
        /// names the device type; it always receives the VID, PID and firmware hex strings exactly
        /// as the form shows them.
        /// </summary>
        private UpdateValidator updateValidator = new UpdateValidator();
        /// <summary>
        /// Toggled by Shift plus double-click on the logo. While true, the three update handlers
        /// skip every validation step, and UpdateGui enables the bootloader and smart card reader
        /// buttons.
        /// </summary>
        private bool adminMode = false;
        /// <summary>
        /// Set just before a config, firmware or bootloader transfer is handed to the controller,
        /// and cleared by the matching finished event handler. UpdateGui disables the connection
        /// item and every device action while it is true.
        /// </summary>
        private bool updateInProgress = false;

        /// <summary>
        /// Hex form of the running firmware as "major.minor". ShowDeviceInfo fills it, and it is
        /// left empty when both version parts equal "00000000" or when no device is connected. The
        /// bootloader pattern in the update handlers is tested against this string.
        /// </summary>
        private string firmwareHex = "";
        
        /// <summary>
        /// Desired window visibility. SetVisibleCore applies this value instead of the one it is
        /// asked for, so the form stays hidden until VisibleEx is set to true.
        /// </summary>
        private bool visible = false;
        /// <summary>
        /// While the "Use System Date / Time" box is checked, this timer keeps the clock picker on
        /// the PC's current time.
        /// </summary>
        private System.Windows.Forms.Timer clockTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// CTOR
        /// </summary>
        public Main()
        {
            // Must run before anything else here, because every line below touches controls that
            // the designer code creates.
            InitializeComponent();

            // Attach MainController events - needs invoke because Tread cannot access GUI
            MainController.Instance.DeviceConnectionChanged += new EventHandler<DeviceConnectionEventArgs>(Device_ConnectionChanged);
            // These two subscriptions last for the form's whole lifetime. The per-update finished
            // and progress events are attached only while a device is connected, in
            // Device_ConnectionChanged.
            MainController.Instance.UpdatePackageFinished += new EventHandler<UpdateFinishedEventArgs>(mainController_UpdatePackageFinished);

            // The picker is set before the timer starts, so the first frame already shows the
            // current time and not the designer default.
            dtpDeviceClock.Value = DateTime.Now;
            // Init clock timer
            clockTimer.Interval = 500;
            // A tick every 500 ms keeps the picker within half a second of the PC clock.
            clockTimer.Tick += new EventHandler(clockTimer_Tick);
            // The timer starts enabled to match the designer, which checks cbDeviceClockSystem by
            // default.
            clockTimer.Enabled = true;

            // The optional tabs start hidden. Device_ConnectionChanged adds back only those the
            // connected device supports, appending them after General in the order Clock, Display,
            // RFID, SCR.
            tcDeviceActions.TabPages.Remove(tpDisplay);
            tcDeviceActions.TabPages.Remove(tpDeviceClock);
            tcDeviceActions.TabPages.Remove(tpRfidReader);
            tcDeviceActions.TabPages.Remove(tpScr);

            var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
            string version = "";
            if (attributes.Length > 0)
            {
                AssemblyFileVersionAttribute fileVersionAttribute = (AssemblyFileVersionAttribute)attributes[0];
                if (fileVersionAttribute != null)
                {
                    version = fileVersionAttribute.Version;
                }
            }

            // Without a file version attribute, the short title is used with no year range.
            if (version != "")
                this.Text = "CALREFEN DeviceUpdater " + version + " © 2011 - " + File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).Year.ToString();
            else
                this.Text = "CALREFEN DeviceUpdater";
        }

        /// <summary>
        /// The only route for changing visibility. Assigning the current value does nothing. A new
        /// value is stored first and then passed on, and SetVisibleCore reads that stored field.
        /// </summary>
        public bool VisibleEx
        {
            get
            {
                return visible;
            }
            set
            {
                if (value != visible)
                {
                    visible = value;
                    this.SetVisibleCore(visible);
                }
            }
        }

        /// <summary>
        /// Read back from the label, so it carries the "0x"-prefixed, at least four-digit form
        /// written by ShowDeviceInfo, and it is empty after ClearDeviceInfo. The validator receives
        /// this exact string.
        /// </summary>
        public String CurrentPid
        {
            get
            {
                return txtDevicePid.Text;
            }
        }

        /// <summary>
        /// Same source and format as CurrentPid, taken from the VID label.
        /// </summary>
        public String CurrentVid
        {
            get
            {
                return txtDeviceVid.Text;
            }
        }

        /// <summary>
        /// The decimal "major.minor" text from the label, or empty when the device reported no
        /// firmware version.
        /// </summary>
        public String CurrentFirmware
        {
            get
            {
                return txtDeviceFwVersion.Text;
            }
        }

        /// <summary>
        /// The hex counterpart of CurrentFirmware, held in a field rather than in a label. It is
        /// the value both the validator and the bootloader pattern see.
        /// </summary>
        public String CurrentFirmwareHex
        {
            get
            {
                return firmwareHex;
            }
        }

        /// <summary>
        /// Ignores the requested value and always applies the stored visible field. Show() or
        /// Visible = true therefore have no effect until VisibleEx has set the field to true.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            // Ignore the change
            base.SetVisibleCore(visible);
        }

        /// <summary>
        /// Shows neccessary device inforamtion and an image of a device
        /// </summary>
        private void ShowDeviceInfo()
        {
            // The IsDebugEnabled guard keeps the reflection call and the string building out of
            // normal runs. The same enter and leave logging wraps most handlers below.
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }

            try
            {
                // Show info
                txtDeviceApi.Text = MainController.Instance.Device.Api;
                // Built as "ApiMajor.ApiMinor". These three API labels stay hidden until toggled
                // with Ctrl plus double-click on the title.
                txtDeviceApiVersion.Text = MainController.Instance.Device.ApiMajor + "." + MainController.Instance.Device.ApiMinor;
                txtDeviceApiCompileDate.Text = MainController.Instance.Device.ApiCompileDateTime;

                // For a numeric VID of 0x4B3, the X format gives "4B3", PadLeft makes it "04B3",
                // and the label shows "0x04B3". Longer hex values are not cut to four digits.
                txtDeviceVid.Text = "0x" + String.Format("{0:X}", MainController.Instance.Device.Vid).PadLeft(4, '0');
                txtDevicePid.Text = "0x" + String.Format("{0:X}", MainController.Instance.Device.Pid).PadLeft(4, '0');

                // Versions are shown if either part differs from "00000000". When both equal it,
                // the label and firmwareHex are both blanked.
                if ((MainController.Instance.Device.FirmwareMajor != "00000000") || (MainController.Instance.Device.FirmwareMinor != "00000000"))
                {
                    // firmwareHex must be filled before the device type lookup below, because that
                    // lookup reads it through CurrentFirmwareHex.
                    firmwareHex = MainController.Instance.Device.FirmwareMajorHex + "." + MainController.Instance.Device.FirmwareMinorHex;
                    txtDeviceFwVersion.Text = MainController.Instance.Device.FirmwareMajor + "." + MainController.Instance.Device.FirmwareMinor;
                }
                else
                {
                    firmwareHex = "";
                    txtDeviceFwVersion.Text = "";
                }
                txtDeviceFwCompileDate.Text = MainController.Instance.Device.FirmwareCompileDateTime;

                // GetDeviceTypeName reads the VID, PID and firmware hex back through the Current
                // properties. It must therefore run after those labels and fields are filled, or
                // it sees the previous device's values.
                txtDeviceType.Text = updateValidator.GetDeviceTypeName(this.CurrentVid, this.CurrentPid, this.CurrentFirmwareHex);

                txtDeviceSerialNo.Text = MainController.Instance.Device.SerialNo;
                txtDeviceProdId.Text = MainController.Instance.Device.ProdId;
                txtDevicePcbRev.Text = MainController.Instance.Device.PcbRev;
            }
            catch (Exception ex)
            {
                // An exception stops the filling partway through. Labels set before it keep their
                // new values, and the rest keep whatever they showed before.
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Clears all device inforamtion (when no device attached)
        /// </summary>
        private void ClearDeviceInfo()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
            }

            // Every label and firmwareHex are emptied, so the Current properties return empty
            // strings while no device is connected.
            try
            {
                // Clear info
                txtDeviceApi.Text = "";
                txtDeviceApiVersion.Text = "";
                txtDeviceApiCompileDate.Text = "";

                txtDeviceVid.Text = "";
                txtDevicePid.Text = "";

                txtDeviceType.Text = "";

                firmwareHex = "";
                txtDeviceFwVersion.Text = "";
                txtDeviceFwCompileDate.Text = "";

                txtDeviceSerialNo.Text = "";
                txtDeviceProdId.Text = "";
                txtDevicePcbRev.Text = "";
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Opens an save file dialog
        /// After selecting a file the actual device config is stored
        /// </summary>
        private void btnDeviceGetConfig_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The configuration is read from the device before the dialog opens. A failed read
                // ends the handler in the catch, with no dialog shown.
                byte[] config = MainController.Instance.Device.GetConfig();

                SaveFileDialog sfdSaveFile = new SaveFileDialog();
                // The remembered folder is stored in Settings and persisted only when the form
                // closes, in Main_FormClosing.
                sfdSaveFile.InitialDirectory = Settings.Default.ConfigSaveDirectory;
                sfdSaveFile.Filter = "Configuration files | *." + MainController.Instance.Device.ConfigurationFileExtension;
                // The suggested name is the device type with spaces replaced by underscores, then
                // "_Config_", then a 14-digit yyyyMMddHHmmss timestamp.
                sfdSaveFile.FileName = this.txtDeviceType.Text.Replace(" ", "_") + "_Config_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                if (sfdSaveFile.ShowDialog() == DialogResult.OK)
                {
                    Settings.Default.ConfigSaveDirectory = Path.GetDirectoryName(sfdSaveFile.FileName);

                    // FileMode.Create overwrites an existing file. The bytes from the device are
                    // written unchanged.
                    FileStream fsConfig = new FileStream(sfdSaveFile.FileName, FileMode.Create);
                    fsConfig.Write(config, 0, config.Length);
                    fsConfig.Close();

                    tsslStatus.Text = "Config file successfully saved";
                    MessageBox.Show(this, "Config file successfully saved to " + sfdSaveFile.FileName, "Config file saved", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Opens an open file dialog
        /// After selecting a file the device config is read and compared with the file contents
        /// </summary>
        private void btnDeviceCompareConfig_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The device configuration is read once, and every selected file is compared
                // against this same array.
                byte[] config = MainController.Instance.Device.GetConfig();

                OpenFileDialog ofdOpenFile = new OpenFileDialog();
                ofdOpenFile.InitialDirectory = Settings.Default.ConfigOpenDirectory;
                // Several files may be picked at once, so one device can be checked against a
                // whole folder of saved configurations.
                ofdOpenFile.Multiselect = true;
                ofdOpenFile.Filter = "Configuration files | *." + MainController.Instance.Device.ConfigurationFileExtension;
                if (ofdOpenFile.ShowDialog() == DialogResult.OK)
                {
                    // FileName holds the first selected file, so that file's folder is the one
                    // remembered.
                    Settings.Default.ConfigOpenDirectory = Path.GetDirectoryName(ofdOpenFile.FileName);

                    bool compareSuccessful = false;

                    // Every file is compared and the loop does not stop at a match. Each matching
                    // file brings its own pair of dialogs, and the status label ends on the last
                    // matching file.
                    foreach (string fileName in ofdOpenFile.FileNames)
                    {
                        FileStream fsConfig = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                        byte[] configFile = new byte[fsConfig.Length];
                        fsConfig.Read(configFile, 0, Convert.ToInt32(fsConfig.Length));
                        fsConfig.Close();

                        // SequenceEqual needs equal length and equal bytes in order. A file one
                        // byte longer than the device configuration does not match.
                        if (configFile.SequenceEqual(config))
                        {
                            compareSuccessful = true;
                            tsslStatus.Text = "Device config matches file " + Path.GetFileName(fileName) + ".";
                            MessageBox.Show(this, "Device config matches file " + Path.GetFileName(fileName), "Configuration file match", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                            // Show match in windows explorer
                            if (MessageBox.Show(this, "Open matching file in windows explorer?", "Open matching config file", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                // The /select switch opens Explorer with the matching file
                                // highlighted. The quotes keep paths that contain spaces intact.
                                Process.Start("explorer.exe", String.Format("/select,\"{0}\"", fileName));
                            }
                        }
                    }

                    // Reached only if no selected file matched, so one match is enough to suppress
                    // this message.
                    if (!compareSuccessful)
                    {
                        tsslStatus.Text = "Device config does not match file.";
                        MessageBox.Show(this, "Device config does not match any of the selected files!", "No configuration file match", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sets the device config with a file
        /// </summary>
        private void btnDeviceSetConfig_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                OpenFileDialog ofdOpenFile = new OpenFileDialog();
                // This uses ConfigSaveDirectory, the same folder setting as Get Config, so both
                // buttons open where the last configuration was saved or loaded.
                ofdOpenFile.InitialDirectory = Settings.Default.ConfigSaveDirectory;
                ofdOpenFile.Filter = "Configuration files | *." + MainController.Instance.Device.ConfigurationFileExtension;
                if (ofdOpenFile.ShowDialog() == DialogResult.OK)
                {
                    Settings.Default.ConfigSaveDirectory = Path.GetDirectoryName(ofdOpenFile.FileName);

                    // open starts true. Each check below may clear it, and the file is sent only
                    // if it is still true after all of them.
                    bool open = true;

                    // The user can type any name in the dialog, so the extension is checked again.
                    // Comparing in upper case makes ".CFG" and ".cfg" equal.
                    if (Path.GetExtension(ofdOpenFile.FileName).ToUpper() != "." + MainController.Instance.Device.ConfigurationFileExtension.ToUpper())
                    {
                        MessageBox.Show(this, "The selected file is not a configuration file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        open = false;
                    }
                    else
                    {
                        FileInfo fileInfo = new FileInfo(ofdOpenFile.FileName);
                        // In normal mode the checks run in this order: the bootloader test, then
                        // the format check if the device supports it, then the name-based check.
                        // Admin mode skips all three.
                        if (!adminMode)
                        {
                            // The pattern matches when the part before the dot is eight characters
                            // that do not start with "00" but end with "00", or is eight zeros.
                            // "1A2B3C00.07" and "00000000.07" match, while "1A2B3C01.07" does not.
                            // An empty firmwareHex never matches, so it falls through to normal
                            // validation.
                            if (System.Text.RegularExpressions.Regex.IsMatch(CurrentFirmwareHex, "^((?!00).{6}00\\..*|0{8}\\..*)$"))
                            {
                                // In that case the validator cannot judge the file, so the user
                                // decides whether to send it anyway.
                                open = MessageBox.Show(this, "Update validation not possible since the device is running on bootloader. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                            }
                            else if (MainController.Instance.Device.CanValidateConfigurationFile && updateValidator.ValidateConfigFileFormat(fileInfo.ToString()) != ValidationResult.Valid)
                            {
                                MessageBox.Show(this, "The selected configuration file does not correspond to the correct format!", "Update validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                open = false;
                            }
                            else
                            {
                                // The name-based check compares the file name, not its contents,
                                // against the current VID, PID and firmware hex.
                                switch (updateValidator.ValidateConfig(this.CurrentVid, this.CurrentPid, this.CurrentFirmwareHex, fileInfo.Name))
                                {
                                    case ValidationResult.Valid:
                                        open = true;
                                        break;
                                    case ValidationResult.NotValid:
                                        MessageBox.Show(this, "The selected configuration is not valid for this device!", "Update validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        open = false;
                                        break;
                                    case ValidationResult.NotDefined:
                                        // When the validator has no rule for the file, the user's
                                        // answer decides whether to send it.
                                        open = MessageBox.Show(this, "The selected configuration cannot be validated. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            open = true;
                        }
                    }

                    if (open)
                    {
                        // The whole file is read into memory and handed to the controller as one
                        // array.
                        FileStream fs = new FileStream(ofdOpenFile.FileName, FileMode.Open, FileAccess.Read);
                        byte[] config = new byte[fs.Length];
                        fs.Read(config, 0, Convert.ToInt32(fs.Length));
                        fs.Close();

                        // The flag is set and the buttons refreshed before SetConfig, so the
                        // buttons are disabled during the transfer. Device_ConfigUpdateFinished
                        // clears the flag when the controller reports the end, or at once when
                        // the transfer could not be started.
                        updateInProgress = true;
                        UpdateGui();

                        if (!MainController.Instance.SetConfig(config))
                        {
                            Device_ConfigUpdateFinished(this, new UpdateFinishedEventArgs(false));
                            UpdateGui();
                        }
                    }
                }
                else
                {
                    // When the dialog is cancelled, UpdateGui still runs so the buttons reflect
                    // the current flags.
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                // UpdateGui runs before logging so the buttons are refreshed even when reading or
                // sending failed.
                UpdateGui();
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sets the device firmware with a file
        /// </summary>
        private void btnDeviceSetFw_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                OpenFileDialog ofdOpenFile = new OpenFileDialog();
                ofdOpenFile.InitialDirectory = Settings.Default.FirmwareOpenDirectory;
                // The firmware path keeps its own remembered folder, separate from the
                // configuration folders.
                ofdOpenFile.Filter = "Firmware files | *." + MainController.Instance.Device.FirmwareFileExtension;
                if (ofdOpenFile.ShowDialog() == DialogResult.OK)
                {
                    Settings.Default.FirmwareOpenDirectory = Path.GetDirectoryName(ofdOpenFile.FileName);

                    bool open = true;

                    if (Path.GetExtension(ofdOpenFile.FileName).ToUpper() != "." + MainController.Instance.Device.FirmwareFileExtension.ToUpper())
                    {
                        MessageBox.Show(this, "The selected file is not a firmware file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        open = false;
                    }
                    else
                    {
                        FileInfo fileInfo = new FileInfo(ofdOpenFile.FileName);

                        // The chain matches Set Config, minus the file format check.
                        if (!adminMode)
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(CurrentFirmwareHex, "^((?!00).{6}00\\..*|0{8}\\..*)$"))
                            {
                                open = MessageBox.Show(this, "Update validation not possible since the device is running on bootloader. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                            }
                            else
                            {
                                // As with configurations, compatibility is judged from the file
                                // name against VID, PID and firmware hex.
                                switch (updateValidator.ValidateFirmware(this.CurrentVid, this.CurrentPid, this.CurrentFirmwareHex, fileInfo.Name))
                                {
                                    case ValidationResult.Valid:
                                        open = true;
                                        break;
                                    case ValidationResult.NotValid:
                                        MessageBox.Show(this, "The selected firmware is not valid for this device!", "Update validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        open = false;
                                        break;
                                    case ValidationResult.NotDefined:
                                        open = MessageBox.Show(this, "The selected firmware cannot be validated. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            open = true;
                        }
                    }

                    if (open)
                    {
                        FileStream fs = new FileStream(ofdOpenFile.FileName, FileMode.Open, FileAccess.Read);
                        byte[] firmware = new byte[fs.Length];
                        fs.Read(firmware, 0, Convert.ToInt32(fs.Length));
                        fs.Close();

                        // Set before the call, so the buttons are already disabled while the
                        // transfer runs. Device_FirmwareUpdateFinished clears the flag.
                        updateInProgress = true;
                        UpdateGui();
                        // SetFirmware returns whether the transfer was started. On false, the
                        // update ends at once as a failed one and UpdateGui runs again. On true,
                        // completion arrives later through FirmwareUpdateFinished.
                        if (!MainController.Instance.SetFirmware(firmware))
                        {
                            Device_FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(false));
                            UpdateGui();
                        }
                    }
                }
                else
                {
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                UpdateGui();
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Causes the device to switch to maintenance mode
        /// </summary>
        private void btnScrGoToMaintenance_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // A confirmation is required first, and UpdateGui enables this button only in
                // admin mode. If Device is not a PageScanDevice, the as-cast yields null and the
                // call throws, and the catch reports that through GuiMessage.
                if (MessageBox.Show(this,
                          "This will cause the smart card reader to switch to maintenance mode.\nA new USB drive will appear in windows explorer, allowing manual firmware and configuration updates."
                        + "\n\nWarning:\nImproper manual updates may damage the smart card reader!\n\nAre you sure to proceed?",
                        "Switching to maintenance mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    (MainController.Instance.Device as PageScanDevice).SwitchScrMode(true);
                    MainController.Instance.GuiMessage("Initiated smart card reader to switch to maintenance mode.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MainController.Instance.GuiMessage("Error during switching smart card reader to maintenance mode:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Causes the device to switch to PCSC mode
        /// </summary>
        private void btnScrGotoPcsc_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            // Unlike the maintenance switch, this goes straight to the device with no
            // confirmation. It uses the same as-cast, so a device of another type ends in the
            // catch below.
            try
            {
                (MainController.Instance.Device as PageScanDevice).SwitchScrMode(false);
                MainController.Instance.GuiMessage("Initiated smart card reader to switch to PCSC mode.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MainController.Instance.GuiMessage("Error during switching smart card reader to PCSC mode:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sets the device bootloader with a file
        /// </summary>
        private void btnDeviceSetBootloader_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                OpenFileDialog ofdOpenFile = new OpenFileDialog();
                // Bootloader files keep their own remembered folder but share the firmware file
                // extension, as the filter below shows.
                ofdOpenFile.InitialDirectory = Settings.Default.BootloaderOpenDirectory;
                ofdOpenFile.Filter = "Bootloader files | *." + MainController.Instance.Device.FirmwareFileExtension;
                if (ofdOpenFile.ShowDialog() == DialogResult.OK)
                {
                    Settings.Default.BootloaderOpenDirectory = Path.GetDirectoryName(ofdOpenFile.FileName);

                    bool open = true;

                    if (Path.GetExtension(ofdOpenFile.FileName).ToUpper() != "." + MainController.Instance.Device.FirmwareFileExtension.ToUpper())
                    {
                        MessageBox.Show(this, "The selected file is not a bootloader file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        open = false;
                    }
                    else
                    {
                        FileInfo fileInfo = new FileInfo(ofdOpenFile.FileName);
                        // The same three-way choice as for firmware, using ValidateBootloader. In
                        // practice the button is only enabled in admin mode, where this block is
                        // skipped.
                        if (!adminMode)
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(CurrentFirmwareHex, "^((?!00).{6}00\\..*|0{8}\\..*)$"))
                            {
                                open = MessageBox.Show(this, "Update validation not possible since the device is running on bootloader. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                            }
                            else
                            {
                                switch (updateValidator.ValidateBootloader(this.CurrentVid, this.CurrentPid, this.CurrentFirmwareHex, fileInfo.Name))
                                {
                                    case ValidationResult.Valid:
                                        open = true;
                                        break;
                                    case ValidationResult.NotValid:
                                        MessageBox.Show(this, "The selected bootloader is not valid for this device!", "Update validation", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        open = false;
                                        break;
                                    case ValidationResult.NotDefined:
                                        open = MessageBox.Show(this, "The selected bootloader cannot be validated. Are you sure to proceed with the update?", "Update validation", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            open = true;
                        }
                    }

                    if (open)
                    {
                        FileStream fs = new FileStream(ofdOpenFile.FileName, FileMode.Open, FileAccess.Read);
                        byte[] bootloader = new byte[fs.Length];
                        fs.Read(bootloader, 0, Convert.ToInt32(fs.Length));
                        fs.Close();

                        // Set before SetBootloader so the buttons are disabled during the
                        // transfer. Device_BootloaderUpdateFinished clears the flag, also at once
                        // when the transfer could not be started.
                        updateInProgress = true;
                        UpdateGui();
                        if (!MainController.Instance.SetBootloader(bootloader))
                        {
                            Device_BootloaderUpdateFinished(this, new UpdateFinishedEventArgs(false));
                            UpdateGui();
                        }
                    }
                }
                else
                {
                    UpdateGui();
                }
            }
            catch (Exception ex)
            {
                UpdateGui();
                log.Error(ex);
                // After refreshing the buttons and logging, the exception is thrown again out of
                // the click handler. The leave log below is therefore not written on this path.
                throw ex;
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Connectes with a found device or disconnects while device is connected
        /// </summary>
        private void tsmiConnection_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The tooltip text doubles as the connection state. Device_ConnectionChanged
                // switches it between "Connect Device" and "Disconnect Device" together with the
                // icon.
                if (tsmiConnection.ToolTipText == "Connect Device")
                {
                    // A progress value of -1 puts the bar into marquee mode while the scan runs.
                    SetStatusInfo("Searching for devices...", -1);
                    // Both menu items stay disabled during the scan. Device_ConnectionChanged
                    // re-enables the connection item, and UpdateGui then decides the package item.
                    tsmiExecDup.Enabled = false;
                    tsmiConnection.Enabled = false;
                    MainController.Instance.ScanAndConnect();
                }
                else
                {
                    // Only the request is made here. Clearing the labels, tabs and subscriptions
                    // happens in the disconnected branch of Device_ConnectionChanged.
                    MainController.Instance.Disconnect();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sets the device RFID configuration with a file
        /// </summary>
        private void btnRfidSetConfig_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                bool validFile = true;
                XDocument loadedDocument = new XDocument();

                // The schema is loaded from the Model folder beside the program's exe on every
                // click, before the dialog opens. A missing file ends the handler in the catch.
                XmlTextReader schemaXml = new XmlTextReader(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Model\\RfidConfig.xsd"));
                XmlSchema schema = XmlSchema.Read(schemaXml, null);

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Configuration files | *.xml";

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Unlike the firmware and configuration checks, this comparison is
                    // case-sensitive, so a file ending in ".XML" is refused.
                    if (Path.GetExtension(dialog.FileName) != ".xml")
                    {
                        MessageBox.Show(this, "The selected file is not a configuration file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        validFile = false;
                    }
                    else
                    {
                        FileStream configFile = new FileStream(dialog.FileName, FileMode.Open);
                        XmlTextReader configXmlReader = new XmlTextReader(configFile);
                        // With no resolver, the reader does not fetch external DTDs or entities
                        // that the file refers to.
                        configXmlReader.XmlResolver = null;
                        loadedDocument = XDocument.Load(configXmlReader);

                        // The Validate call returning a bool comes from the project's own
                        // extensions. A false result stops the upload with a message.
                        if (!loadedDocument.Validate(schema))
                        {
                            MessageBox.Show(this, "The selected file does not contain valid RFID configuration data!", "Invalid RFID configuration file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            validFile = false;
                        }
                    }

                    if (validFile)
                    {
                        // UpdateGui runs and the parsed document is handed to the controller.
                        // Completion is reported through RfidConfigUpdateFinished.
                        UpdateGui();
                        MainController.Instance.SetRfidConfig(loadedDocument);  
                    }
                }
                else
                {
                    UpdateGui();
                }

            }
            catch (Exception ex)
            {
                UpdateGui();
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Resets the device RFID configuration to the factory defaults
        /// </summary>
        private void btnRfidResetConfig_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                bool validFile = true;
                XDocument loadedDocument = new XDocument();

                // The reset file is checked against the same RfidConfig.xsd as user-selected
                // files.
                XmlTextReader schemaXml = new XmlTextReader(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Model\\RfidConfig.xsd"));
                XmlSchema schema = XmlSchema.Read(schemaXml, null);

                // The resource name is built from the table entry for the device's ProdId. For
                // example, an entry "X" gives "DeviceUpdater.Resources.RfidConfig_X.xml". The
                // button is shown only when the table has that key, as set in
                // Device_ConnectionChanged.
                string configFileName = "DeviceUpdater.Resources.RfidConfig_" + MainController.Instance.rfidConfigTable[MainController.Instance.Device.ProdId] + ".xml";

                var assembly = Assembly.GetExecutingAssembly();

                // The factory file is embedded in the executable and read from the manifest. The
                // using block disposes the stream after the upload call.
                using (Stream stream = assembly.GetManifestResourceStream(configFileName))
                {
                    XmlTextReader configXmlReader = new XmlTextReader(stream);

                    loadedDocument = XDocument.Load(configXmlReader);

                    if (!loadedDocument.Validate(schema))
                    {
                        MessageBox.Show(this, "The selected file does not contain valid RFID configuration data!", "Invalid RFID configuration file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        validFile = false;
                    }

                    validFile = MessageBox.Show(this, "The RFID configuration will be reset to factory defaults. Continue?", "RFID configuration reset", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

                    if (validFile)
                    {
                        UpdateGui();
                        MainController.Instance.SetRfidConfig(loadedDocument);
                    }
                }

            }
            catch (Exception ex)
            {
                UpdateGui();
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sets the main form progress
        /// </summary>
        public void SetStatusInfo(string StatusText)
        {
            // Text-only form: the progress bar is hidden and reset to an empty block bar. Like the
            // overloads below, it runs through UIThread, so other threads may call it.
            this.UIThread(delegate
            {
                this.SuspendLayout();
                tsslStatus.Text = StatusText;
                tspbProgress.Visible = false;
                tspbProgress.Style = ProgressBarStyle.Blocks;
                tspbProgress.Value = 0;
                this.ResumeLayout();
            });
        }

        /// <summary>
        /// Sets the main form progress
        /// </summary>
        public void SetStatusInfo(string StatusText, int ProgressValue)
        {
            // A value of -1 switches to marquee mode and keeps the previous value. Any other value
            // sets a block bar, and a value outside the bar's Minimum to Maximum range makes
            // ProgressBar throw ArgumentOutOfRangeException.
            this.UIThread(delegate
            {
                this.SuspendLayout();
                tsslStatus.Text = StatusText;
                tspbProgress.Visible = true;
                if (ProgressValue == -1)
                {
                    tspbProgress.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    tspbProgress.Style = ProgressBarStyle.Blocks;
                    tspbProgress.Value = ProgressValue;
                }
                this.ResumeLayout();
            });
        }

        /// <summary>
        /// Sets the progress bar percentage
        /// </summary>
        public void SetStatusInfo(int ProgressValue)
        {
            // Changes only the bar and leaves the status text as it is, using the same -1 marquee
            // rule as the two-argument overload.
            this.UIThread(delegate
            {
                this.SuspendLayout();
                tspbProgress.Visible = true;
                if (ProgressValue == -1)
                {
                    tspbProgress.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    tspbProgress.Style = ProgressBarStyle.Blocks;
                    tspbProgress.Value = ProgressValue;
                }
                this.ResumeLayout();
            });
        }

        /// <summary>
        /// Event called when connection status has changed
        /// </summary>
        private void Device_ConnectionChanged(object sender, DeviceConnectionEventArgs e)
        {
            // The whole handler runs through UIThread, and SuspendLayout batches the many label,
            // tab and button changes into one layout pass.
            this.UIThread(delegate
            {
                this.SuspendLayout();
                if (e.Status == true)
                {   // Volitile vars are no longer needed -> read info from Device
                    // The labels are filled first, because UpdateGui at the end and the tab
                    // decisions below read the same device.
                    ShowDeviceInfo();
                    SetStatusInfo("Device connected");
                    tsmiConnection.Image = Resources.disconnect;
                    tsmiConnection.ToolTipText = "Disconnect Device";
                    // Each connect adds one subscription to each of the eight events, and the
                    // disconnect branch removes them. New delegate instances with the same target
                    // and method compare equal, so they remove these. Connect and disconnect
                    // notifications are expected to alternate, or a handler would run twice.
                    MainController.Instance.ConfigUpdateFinished += new EventHandler<UpdateFinishedEventArgs>(Device_ConfigUpdateFinished);
                    MainController.Instance.FirmwareUpdateFinished += new EventHandler<UpdateFinishedEventArgs>(Device_FirmwareUpdateFinished);
                    MainController.Instance.BootloaderUpdateFinished += new EventHandler<UpdateFinishedEventArgs>(Device_BootloaderUpdateFinished);
                    MainController.Instance.RfidConfigUpdateFinished += new EventHandler<UpdateFinishedEventArgs>(Instance_RfidConfigUpdateFinished);
                    MainController.Instance.ConfigUpdateProgressChanged += new EventHandler<UpdateProgressChangedEventArgs>(Device_ConfigUpdateProgressChanged);
                    MainController.Instance.FirmwareUpdateProgressChanged += new EventHandler<UpdateProgressChangedEventArgs>(Device_FirmwareUpdateProgressChanged);
                    MainController.Instance.BootloaderUpdateProgressChanged += new EventHandler<UpdateProgressChangedEventArgs>(Device_BootloaderUpdateProgressChanged);
                    MainController.Instance.RfidConfigUpdateProgressChanged += new EventHandler<UpdateProgressChangedEventArgs>(Instance_RfidConfigUpdateProgressChanged);

                    // Clearing the system-time checkbox fires cbDeviceClockSystem_CheckedChanged,
                    // which stops the timer and enables the picker. The device time read next is
                    // therefore not overwritten by the next tick.
                    if (MainController.Instance.Device.SupportsClock)
                    {
                        tcDeviceActions.TabPages.Add(tpDeviceClock);
                        cbDeviceClockSystem.Checked = false;
                        dtpDeviceClock.Value = MainController.Instance.Device.GetDeviceClock();
                    }
                    else
                    {
                        tcDeviceActions.TabPages.Remove(tpDeviceClock);
                    }

                    if (MainController.Instance.Device.SupportsDisplay)
                    {
                        tcDeviceActions.TabPages.Add(tpDisplay);
                        // The Set Font button follows the device's font support, independently of
                        // the display tab itself.
                        btnSetDisplayFont.Enabled = MainController.Instance.Device.SupportsFont;
                        // Value 1 maps to page 0, index 0, the same slot the device is told to
                        // show on the next line, so the selector and the display start in
                        // agreement.
                        nudDisplayImage.Value = 1;
                        MainController.Instance.Device.UseDisplayImage(0, 0);
                    }
                    else
                    {
                        tcDeviceActions.TabPages.Remove(tpDisplay);
                    }

                    if (MainController.Instance.Device.HasRfidReader)
                    {
                        tcDeviceActions.TabPages.Add(tpRfidReader);
                        // Reset Config is shown only if a factory file is known for this ProdId.
                        // This guards the table lookup in btnRfidResetConfig_Click.
                        btnRfidResetConfig.Visible = MainController.Instance.rfidConfigTable.ContainsKey(MainController.Instance.Device.ProdId);
                    }

                    if (MainController.Instance.Device.SupportsScrMaintenance)
                    {
                        tcDeviceActions.TabPages.Add(tpScr);
                    }
                }
                else
                {
                    ClearDeviceInfo();
                    // While a package runs, the package's own status text is kept instead of being
                    // replaced by "No device".
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                        SetStatusInfo("No device");
                    tsmiConnection.Image = Resources.connect;
                    tsmiConnection.ToolTipText = "Connect Device";
                    MainController.Instance.ConfigUpdateFinished -= new EventHandler<UpdateFinishedEventArgs>(Device_ConfigUpdateFinished);
                    MainController.Instance.FirmwareUpdateFinished -= new EventHandler<UpdateFinishedEventArgs>(Device_FirmwareUpdateFinished);
                    MainController.Instance.BootloaderUpdateFinished -= new EventHandler<UpdateFinishedEventArgs>(Device_BootloaderUpdateFinished);
                    MainController.Instance.RfidConfigUpdateFinished -= new EventHandler<UpdateFinishedEventArgs>(Instance_RfidConfigUpdateFinished);
                    MainController.Instance.ConfigUpdateProgressChanged -= new EventHandler<UpdateProgressChangedEventArgs>(Device_ConfigUpdateProgressChanged);
                    MainController.Instance.FirmwareUpdateProgressChanged -= new EventHandler<UpdateProgressChangedEventArgs>(Device_FirmwareUpdateProgressChanged);
                    MainController.Instance.BootloaderUpdateProgressChanged -= new EventHandler<UpdateProgressChangedEventArgs>(Device_BootloaderUpdateProgressChanged);
                    MainController.Instance.RfidConfigUpdateProgressChanged -= new EventHandler<UpdateProgressChangedEventArgs>(Instance_RfidConfigUpdateProgressChanged);
                    // All four optional tabs are removed whichever of them this device had added.
                    tcDeviceActions.TabPages.Remove(tpDisplay);
                    tcDeviceActions.TabPages.Remove(tpDeviceClock);
                    tcDeviceActions.TabPages.Remove(tpRfidReader);
                    tcDeviceActions.TabPages.Remove(tpScr);
                }

                // The connection item stays disabled while an update package is being handled, in
                // both the connected and disconnected branch.
                tsmiConnection.Enabled = !MainController.Instance.DeviceUpdatePackageHandlingProgress;

                // UpdateGui runs last, after the device state and tabs are settled, so the button
                // states match the new connection.
                UpdateGui();
                this.ResumeLayout();
            });
        }

        /// <summary>
        /// Event called when config update to the device is completed either successfully or with error
        /// </summary>
        private void Device_ConfigUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            // The flag is cleared on the calling thread before the UI work is queued. The dialogs
            // are suppressed while a package runs, and a failure is then left in
            // AsyncDupHandlingErrorMessage for the controller instead.
            updateInProgress = false;
            this.UIThread(delegate
            {
                if (e.Successfull)
                {
                    SetStatusInfo("Config update successful");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                        MessageBox.Show(this, "Device config successfully updated!", "Config updated", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    SetStatusInfo("Config update failed");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device config update failed!", "Config update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                        MainController.Instance.AsyncDupHandlingErrorMessage = "Config update failed";
                }
            });
        }

        /// <summary>
        /// Event called when firmware update to the device is completed either successfully or with error
        /// </summary>
        private void Device_FirmwareUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            // Same pattern as the config handler. On success, the firmware version labels are not
            // refreshed here.
            updateInProgress = false;
            this.UIThread(delegate
            {
                if (e.Successfull)
                {
                    SetStatusInfo("Firmware update successful");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                        MessageBox.Show(this, "Device firmware successfully updated!", "Firmware updated", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Only for a SwipeReaderDevice whose FirmwareMajor is "00000000" or
                    // "00000005", and only outside package handling, the user is reminded to load
                    // a configuration.
                    if ((MainController.Instance.Device.DeviceType == CalrefenDeviceTypes.SwipeReaderDevice)
                        && ((MainController.Instance.Device.FirmwareMajor == "00000000") ||
                            (MainController.Instance.Device.FirmwareMajor == "00000005"))
                         && (!MainController.Instance.DeviceUpdatePackageHandlingProgress))
                        MessageBox.Show(this, "Please make sure to update the devices configuration before first usage!", "Configuration note", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    SetStatusInfo("Firmware update failed");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device firmware update failed!", "Firmware update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                        MainController.Instance.AsyncDupHandlingErrorMessage = "Firmware update failed";
                }
            });
        }

        /// <summary>
        /// Event called when bootloader update to the device is completed either successfully or with error
        /// </summary>
        private void Device_BootloaderUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            // Unlike the other finished handlers, both outcomes always show a dialog, even while
            // an update package is running.
            updateInProgress = false;
            this.UIThread(delegate
            {
                if (e.Successfull)
                {
                    SetStatusInfo("Bootloader update successful");
                    MessageBox.Show(this, "Device bootloader successfully updated!", "Bootloader updated", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    SetStatusInfo("Bootloader update failed");
                    MessageBox.Show(this, "Device bootloader update failed!", "Bootloader update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }

        /// <summary>
        /// Event called when RFID config update to the device is completed either successfully or with error
        /// </summary>
        private void Instance_RfidConfigUpdateFinished(object sender, UpdateFinishedEventArgs e)
        {
            // Clears the same updateInProgress flag as the other transfers and reports through the
            // same dialog and AsyncDupHandlingErrorMessage pattern.
            updateInProgress = false;
            this.UIThread(delegate
            {
                if (e.Successfull)
                {
                    SetStatusInfo("RFID config update successful");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                        MessageBox.Show(this, "Device RFID config successfully updated!", "RFID config updated", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    SetStatusInfo("RFID config update failed");
                    if (!MainController.Instance.DeviceUpdatePackageHandlingProgress)
                    {
                        MessageBox.Show(this, "Device RFID config update failed!", "RFID config update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                        MainController.Instance.AsyncDupHandlingErrorMessage = "RFID config update failed";
                }
            });
        }

        /// <summary>
        /// Event called when config update to the device is in progress
        /// </summary>
        private void Device_ConfigUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            // The progress value is logged without an IsDebugEnabled guard, then shown with a
            // fixed text through the two-argument SetStatusInfo.
            log.Debug("Config update progress: " + e.ProgressValue);

            this.UIThread(delegate
            {
                SetStatusInfo("Config update in progress...", e.ProgressValue);
            });
        }

        /// <summary>
        /// Event called when firmware update to the device is in progress
        /// </summary>
        private void Device_FirmwareUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            log.Debug("Firmware update progress: " + e.ProgressValue);

            this.UIThread(delegate
            {
                SetStatusInfo("Firmware update in progress...", e.ProgressValue);
            });
        }

        /// <summary>
        /// Event called when bootloader update to the device is in progress
        /// </summary>
        private void Device_BootloaderUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            log.Debug("Bootloader update progress: " + e.ProgressValue);

            this.UIThread(delegate
            {
                SetStatusInfo("Bootloader update in progress...", e.ProgressValue);
            });
        }

        /// <summary>
        /// Event called when RFID config update to the device is in progress
        /// </summary>
        private void Instance_RfidConfigUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e)
        {
            log.Debug("RFID config update progress: " + e.ProgressValue);

            this.UIThread(delegate
            {
                SetStatusInfo("RFID config update in progress...", e.ProgressValue);
            });
        }

        /// <summary>
        /// Event called when `Shift + Double_Click` in form.
        /// Enables admin mode, switches off all compatiblity checks.
        /// </summary>
        private void pictureBox1_DoubleClick(object sender, EventArgs e)
        {
            // The modifier check needs exactly Shift, so Shift with Ctrl is ignored. When
            // adminMode is already true the condition short-circuits, so turning checks back on
            // needs no confirmation, while turning them off needs a Yes.
            if ((Control.ModifierKeys == Keys.Shift) &&
                (adminMode || ((!adminMode) &&
                (MessageBox.Show(this, "You are about to deactivate all compatibility checks.\r\nLoading incompatible firmware, configuration or boot loader files to a device can possibly corrupt the device irreparably!\r\n\r\nAre you sure to proceed?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes))))
            {
                // UpdateGui is rerun because the bootloader and smart card reader buttons depend
                // on adminMode.
                adminMode = !adminMode;
                UpdateGui();
                MessageBox.Show(this, "Compatibility checks " + (adminMode ? "deactivated" : "activated"), "Compatibility checks", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Event called when `Ctrl + Double_Click` in form.
        /// Toggels visibility of API info labels.
        /// </summary>
        private void pictureBox2_DoubleClick(object sender, EventArgs e)
        {
            // Needs exactly Ctrl. Each click flips the six API controls, which the designer hides,
            // between shown and hidden.
            if (Control.ModifierKeys == Keys.Control)
            {
                lblDeviceApi.Visible = !lblDeviceApi.Visible;
                lblDeviceApiVersion.Visible = !lblDeviceApiVersion.Visible;
                lblApiCompileDate.Visible = !lblApiCompileDate.Visible;

                txtDeviceApi.Visible = !txtDeviceApi.Visible;
                txtDeviceApiVersion.Visible = !txtDeviceApiVersion.Visible;
                txtDeviceApiCompileDate.Visible = !txtDeviceApiCompileDate.Visible;
                txtDeviceApiCompileDate.Focus();
                txtDeviceApiVersion.Focus();
                txtDeviceApi.Focus();
            }
        }

        /// <summary>
        /// Opens an update package file, stores the contained files unpacked on the system and finally updates the device
        /// </summary>
        private void tsmiExecDup_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                OpenFileDialog ofdOpenFile = new OpenFileDialog();
                ofdOpenFile.Filter = "CALREFEN device update package files | *.dup";
                if (ofdOpenFile.ShowDialog() == DialogResult.OK)
                {
                    // The extension comparison is case-sensitive, so ".DUP" is refused. ExecDup
                    // runs the package, and mainController_UpdatePackageFinished re-enables both
                    // menu items afterwards.
                    if (Path.GetExtension(ofdOpenFile.FileName) != ".dup")
                    {
                        MessageBox.Show(this, "The selected file is not a DUP file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MainController.Instance.ExecDup(ofdOpenFile.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateGui();
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Event called when a DUP has been updated either successfully or with error
        /// </summary>
        private void mainController_UpdatePackageFinished(object sender, UpdateFinishedEventArgs e)
        {
            log.Debug("UpdatePackageFinished " + (e.Successfull ? "successfully" : "not successfully"));
            // An empty StatusText falls back to a generic success or failure message.
            // SetStatusInfo does its own UIThread call, so only the menu changes below need
            // wrapping.
            if (e.StatusText == "")
            {
                if (e.Successfull)
                {
                    SetStatusInfo("DUP execution finished successfully");
                }
                else
                {
                    SetStatusInfo("DUP execution failed");
                }
            }
            else
            {
                SetStatusInfo(e.StatusText);
            }

            // Both menu items are re-enabled without checking the connection state. The next
            // UpdateGui call sets the package item again from the flags.
            this.UIThread(delegate
            {
                tsmiConnection.Enabled = true;
                tsmiExecDup.Enabled = true;
            });
        }

        private void btnStoreDisplayImage_Click(object sender, EventArgs e)
        {
            // The 1 to 128 selector maps to 32 slots per page. For value 40: (40 - 1) / 32 = 1 and
            // (40 - 1) % 32 = 7, so page 1, index 7. Value 128 gives page 3, index 31.
            int page = ((int)nudDisplayImage.Value - 1) / 32;
            int index = ((int)nudDisplayImage.Value - 1) % 32;
            OpenFileDialog flgOpenFile = new OpenFileDialog();
            flgOpenFile.Filter = "Bitmap Files (*.bmp)|*.bmp";
            flgOpenFile.Title = "Select bitmap file";
            if (flgOpenFile.ShowDialog() == DialogResult.OK)
            {
                // The comparison is case-sensitive. This handler has no try/catch, so an exception
                // from the controller call leaves the handler.
                if (Path.GetExtension(flgOpenFile.FileName) != ".bmp")
                {
                    MessageBox.Show(this, "The selected file is not a BMP file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // StoreDisplayImage returns whether storing worked, and that result picks the
                // dialog.
                if (MainController.Instance.StoreDisplayImage(flgOpenFile.FileName, page, index))
                {
                    MessageBox.Show(this, "Image stored!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show(this, "Storing image failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnUseDisplayImage_Click(object sender, EventArgs e)
        {
            // Same slot mapping as Store Image. The device is asked to show the image in that
            // slot, and no confirmation is given.
            int page = ((int)nudDisplayImage.Value - 1) / 32;
            int index = ((int)nudDisplayImage.Value - 1) % 32;
            MainController.Instance.Device.UseDisplayImage(page, index);
        }

        /// <summary>
        /// Causes the display to clear the image from the device storage by the given parameter
        /// </summary>
        private void btnClearDisplayImage_Click(object sender, EventArgs e)
        {
            int page = ((int)nudDisplayImage.Value - 1) / 32;
            int index = ((int)nudDisplayImage.Value - 1) % 32;
            // Only Yes deletes. No and Cancel both leave the slot unchanged.
            if (MessageBox.Show(this, "Are you sure you want to delete this image?", "Deleting image", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                MainController.Instance.Device.ClearDisplayImage(page, index);
            }
        }

        private void btnSetDisplayFont_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                OpenFileDialog ofdOpenFile = new OpenFileDialog();
                ofdOpenFile.Filter = "PGM files | *.pgm";
                if (ofdOpenFile.ShowDialog() == DialogResult.OK)
                {
                    // Only files ending in lower-case ".pgm" are sent.
                    if (Path.GetExtension(ofdOpenFile.FileName) != ".pgm")
                    {
                        MessageBox.Show(this, "The selected file is not a PGM file!", "Wrong file format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // SetFont returns whether the font was accepted. The success text tells
                        // the user that the change applies only after the device restarts.
                        if (MainController.Instance.SetFont(ofdOpenFile.FileName))
                        {
                            MessageBox.Show(this, "Font setting successful!\r\n\r\nFont change will be active after rebooting the device.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            MessageBox.Show(this, "Setting font failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Updates the GUI according to the current device
        /// </summary>
        internal void UpdateGui()
        {
            // Device is checked for null before Connected is read, so this can run before any
            // device was ever found.
            bool isConnected = (MainController.Instance.Device != null && MainController.Instance.Device.Connected);
            bool dupInProgress = MainController.Instance.DeviceUpdatePackageHandlingProgress;

            // The connection item is locked during any running transfer or package, so the device
            // cannot be disconnected midway.
            tsmiConnection.Enabled = !(dupInProgress || this.updateInProgress);

            // Running a package is offered only with no device connected and nothing in progress.
            tsmiExecDup.Enabled = !(isConnected || dupInProgress || this.updateInProgress);

            btnDeviceSetFw.Enabled = (isConnected && !dupInProgress && !this.updateInProgress);
            btnDeviceSetConfig.Enabled = (isConnected && !dupInProgress && !this.updateInProgress);
            btnDeviceGetConfig.Enabled = (isConnected && !dupInProgress && !this.updateInProgress);
            btnDeviceCompareConfig.Enabled = (isConnected && !dupInProgress && !this.updateInProgress);
            // The bootloader and smart card reader mode buttons also need admin mode, on top of a
            // connected, idle device.
            btnDeviceSetBootloader.Enabled = (isConnected && !dupInProgress && this.adminMode && !this.updateInProgress);

            btnScrGoToMaintenance.Enabled = (isConnected && !dupInProgress && this.adminMode && !this.updateInProgress);
            btnScrGotoPcsc.Enabled = (isConnected && !dupInProgress && this.adminMode && !this.updateInProgress);

            // The display, clock and RFID panels are enabled as a whole, which covers every
            // control on those tabs.
            tlpDeviceActionsDisplay.Enabled = (isConnected && !dupInProgress && !this.updateInProgress);
            tlpDeviceActionClock.Enabled = (isConnected && !dupInProgress && !this.updateInProgress);
            tlpDeviceActionRfid.Enabled = (isConnected && !dupInProgress && !this.updateInProgress);

            // Visibility is updated only while connected. After a disconnect the buttons keep
            // their last visibility but are disabled by the lines above.
            if (isConnected)
            {
                // Update visibiliy of controls according to device supported features
                btnDeviceGetConfig.Visible = MainController.Instance.Device.SupportsConfigGet;
                btnDeviceCompareConfig.Visible = MainController.Instance.Device.SupportsConfigGet;
                btnDeviceSetConfig.Visible = MainController.Instance.Device.SupportsConfigSet;
                btnDeviceSetFw.Visible = MainController.Instance.Device.SupportsFirmware;
                btnDeviceSetBootloader.Visible = MainController.Instance.Device.SupportsBootloader;
                btnScrGoToMaintenance.Visible = MainController.Instance.Device.SupportsScrMaintenance;
                btnScrGotoPcsc.Visible = MainController.Instance.Device.SupportsScrMaintenance;
                // Serial number needs both EEPROM support and a serial number, while product ID
                // and PCB revision need only EEPROM support. Each value label follows its
                // caption's visibility.
                lblDeviceSerialNo.Visible = MainController.Instance.Device.SupportsEeprom && MainController.Instance.Device.HasSerialNumber;
                txtDeviceSerialNo.Visible = lblDeviceSerialNo.Visible;
                lblDeviceProdId.Visible = MainController.Instance.Device.SupportsEeprom;
                txtDeviceProdId.Visible = lblDeviceProdId.Visible;
                lblDevicePcbRev.Visible = MainController.Instance.Device.SupportsEeprom;
                txtDevicePcbRev.Visible = lblDevicePcbRev.Visible;
            }
        }

        /// <summary>
        /// Event called when form is closed
        /// Used to store settings before close
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            // Saves the remembered dialog folders and other settings changed during the session.
            // Nothing is saved earlier.
            Settings.Default.Save();

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Sets the device clock 
        /// </summary>
        private void btnDeviceSetClock_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            // Sends the value currently in the picker. With the system-time box checked, that
            // value is kept within half a second of the PC clock by the timer. If Device is not a
            // PageScanDevice, the as-cast yields null and the catch reports the error.
            try
            {
                (MainController.Instance.Device as PageScanDevice).SetDeviceClock(dtpDeviceClock.Value);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MessageBox.Show(this, "Setting device clock failed with error:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Gets the device clock
        /// </summary>
        private void btnDeviceGetClock_Click(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // The timer is stopped and the box cleared before reading, so the next tick cannot
                // overwrite the device time. Stopping and enabling explicitly also covers the case
                // where the box was already clear and CheckedChanged does not fire.
                clockTimer.Enabled = false;
                cbDeviceClockSystem.Checked = false;
                dtpDeviceClock.Value = (MainController.Instance.Device as PageScanDevice).GetDeviceClock();
                dtpDeviceClock.Enabled = true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }

        /// <summary>
        /// Runs only while the timer is enabled, which follows the system-time checkbox.
        /// </summary>
        private void clockTimer_Tick(object sender, EventArgs e)
        {
            dtpDeviceClock.Value = DateTime.Now;
        }

        private void cbDeviceClockSystem_CheckedChanged(object sender, EventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodInfo.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("sender", sender));
                log.Debug(LogUtils.GetParamLog("e", e));
            }

            try
            {
                // When the box is checked, the PC time is copied at once so there is no
                // half-second gap before the first tick.
                if (cbDeviceClockSystem.Checked)
                {
                    dtpDeviceClock.Value = DateTime.Now;
                }
                // The timer and the picker are kept opposite: either the PC time is tracked
                // automatically, or the user or the device reading sets the value by hand.
                clockTimer.Enabled = cbDeviceClockSystem.Checked;
                dtpDeviceClock.Enabled = !cbDeviceClockSystem.Checked;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodInfo.GetCurrentMethod()));
            }
        }
    }
}
