/*
 * Drives the main window through one session with the Icon scanner plugged. The fixture starts one
 * program for the class, and xUnit runs the four tests in name order against it, so each test
 * starts from what the previous one left. T1 reads the device fields, T2 refuses one firmware file
 * and installs another, T3 tries a bootloader in admin mode, and T4 disconnects and closes the
 * program.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DeviceUpdater.Properties;
using Xunit;

namespace DeviceUpdater.Tests
{
    /// <summary>The program with the stand-in Icon scanner plugged (STUB_DEVICES=icon), as a user works it.</summary>
    public sealed class IconProgram : IDisposable
    {
        internal readonly ProgramHost Program;

        public IconProgram()
        {
            // Null removes the variable from the process environment, so a folder set earlier in
            // this process is not handed to the program.
            Environment.SetEnvironmentVariable("STUB_STATE_DIR", null);   // the scanner starts with firmware 1.0
            // Sets STUB_DEVICES to icon, runs the program's entry point on an STA thread and
            // returns once the window is visible with its connection menu enabled.
            Program = new ProgramHost("icon");
        }

        public void Dispose()
        {
            Program.Dispose();
        }
    }

    /// <summary>
    /// The tests share one program and rely on each other's results (T4 closes it), so ByName sorts
    /// them T1 to T4.
    /// </summary>
    [TestCaseOrderer("DeviceUpdater.Tests.ByName", "DeviceUpdater.Icon.Tests")]
    public class IconTests : IClassFixture<IconProgram>
    {
        private readonly ProgramHost program;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DeviceUpdater.Icon.Tests");

        public IconTests(IconProgram fixture)
        {
            program = fixture.Program;
            // xUnit builds a new instance for each test, so this runs before every test; an
            // existing folder is kept, and Write overwrites its files.
            Directory.CreateDirectory(folder);
        }

        [Fact]
        public void T1_StartFindsTheIconScannerAndShowsItsDetails()
        {
            ProgramHost.WaitFor(() => program.Status == "Device connected");
            // Each answered message box is recorded as its title, a colon and its text; this box
            // gets OK because Answers is empty.
            Assert.Contains(program.Messages, m => m.StartsWith("Icon device detected: CALREFEN Icon device detected."));
            Assert.Equal("Icon Scanner", program.Text("txtDeviceType"));
            Assert.Equal("0x1AC2", program.Text("txtDeviceVid"));
            Assert.Equal("0x0200", program.Text("txtDevicePid"));
            Assert.Equal("IC00000001", program.Text("txtDeviceSerialNo"));
            Assert.Equal("ICON-2000", program.Text("txtDeviceProdId"));
            Assert.Equal("1.0", program.Text("txtDevicePcbRev"));
            Assert.Equal("1.0", program.Text("txtDeviceFwVersion"));
            Assert.Equal("2020-01-01 00:00:00", program.Text("txtDeviceFwCompileDate"));
            Assert.Equal("CalrefenScanApi", program.Text("txtDeviceApi"));
            Assert.Equal("1.0", program.Text("txtDeviceApiVersion"));
            Assert.NotEqual("", program.Text("txtDeviceApiCompileDate").Trim());
        }

        [Fact]
        public void T2_SetFirmwareRefusesAForeignFileThenUpdatesAndReconnectShowsTheNewVersion()
        {
            // The PENTA file is refused for this scanner. The version and compile date lines of
            // the ICON file are what the test reads back after reconnecting.
            string foreign = Write("PENTA_2_6.ldr", "FirmwareVersion=2.6");
            string firmware = Write("ICON_2_5.ldr", ":FW-Version_ 2.5\r\nFirmwareVersion=2.5\r\nCompileDate=2024-05-06\r\nCompileTime=12:34:56\r\n");

            program.Choose("btnDeviceSetFw_Click", foreign);
            ProgramHost.WaitFor(() => program.Messages.Contains("Update validation: The selected firmware is not valid for this device!"));
            Assert.Equal("1.0", program.Text("txtDeviceFwVersion"));

            string progress = null;   // what the status bar shows while the scanner is written
            // The event can be raised off the UI thread, so the progress bar is read through
            // Invoke; only the value 50 is kept, giving "Firmware update in progress... 50".
            program.Controller.FirmwareUpdateProgressChanged += (s, e) => { if (e.ProgressValue == 50) progress = program.Status + " " + program.OnUi(() => program.Field<ToolStripProgressBar>("tspbProgress").Value); };
            Assert.True(program.WaitForFinished(h => program.Controller.FirmwareUpdateFinished += h, () => program.Choose("btnDeviceSetFw_Click", firmware)));
            Assert.Equal("Firmware update in progress... 50", progress);
            Assert.Equal(folder, Settings.Default.FirmwareOpenDirectory);
            ProgramHost.WaitFor(() => program.Messages.Contains("Firmware updated: Device firmware successfully updated!"));
            ProgramHost.WaitFor(() => program.Status == "No device");   // the program lets the device go after an update

            // Click runs the handler synchronously; with no device it starts a new connection.
            program.Click("tsmiConnection_Click");
            ProgramHost.WaitFor(() => program.Status == "Device connected");
            Assert.Equal("2.5", program.Text("txtDeviceFwVersion"));
            Assert.Equal("2024-05-06 12:34:56", program.Text("txtDeviceFwCompileDate"));
        }

        [Fact]
        public void T3_BootloaderTheScannerCannotTakeEndsAsAFailedUpdate()
        {
            program.SetField("adminMode", true);   // Shift + double-click on the logo
            // Setting the field does not refresh the controls; UpdateGui enables the bootloader
            // button for admin mode.
            program.OnUi(() => program.Form.UpdateGui());
            program.Choose("btnDeviceSetBootloader_Click", Write("ICON_BOOT_1_2.ldr", "BootloaderVersion=1.2"));
            ProgramHost.WaitFor(() => program.Messages.Contains("Bootloader update failed: Device bootloader update failed!"));
            // After the failure, both the button and the connection menu must be usable again.
            ProgramHost.WaitFor(() => program.OnUi(() => program.Field<Button>("btnDeviceSetBootloader").Enabled && program.Field<ToolStripItem>("tsmiConnection").Enabled));
            program.SetField("adminMode", false);
        }

        [Fact]
        public void T4_DisconnectLetsTheScannerGo()
        {
            program.Click("tsmiConnection_Click");
            Assert.Equal("No device", program.Status);
            Assert.Null(program.Controller.Device);
            Assert.Equal("", program.Text("txtDeviceType"));
            Assert.Equal("Connect Device", program.OnUi(() => program.Field<ToolStripItem>("tsmiConnection").ToolTipText));
            // Close waits until no other window and no dialog loop is open, closes the main window
            // and returns the exit code; the fixture's later Dispose finds the thread already
            // ended.
            Assert.Equal(0, program.Close());
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
