using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeviceUpdater.Controller;
using DeviceUpdater.Model.Device;
using DeviceUpdater.Properties;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Xunit;

namespace DeviceUpdater.Tests
{
    /// <summary>
    /// The program with the swipe reader (already in vendor mode), the composite BGR04, the DDA swipe
    /// reader and the QueueBuster plugged, and the setting MprApiLogging on (what a user writes into
    /// DeviceUpdater.exe.config; Mono's settings provider does not read the configuration of xunit's
    /// test domain, so it is set in memory), so the swipe reader APIs log through log4net; <see cref="Log"/>
    /// keeps those lines.
    /// </summary>
    public sealed class SwipeProgram : IDisposable
    {
        internal readonly ProgramHost Program;
        internal readonly MemoryAppender Log = new MemoryAppender();

        public SwipeProgram()
        {
            Environment.SetEnvironmentVariable("STUB_STATE_DIR", null);   // every device starts with firmware 1.0
            Settings.Default["MprApiLogging"] = true;
            Program = new ProgramHost("mpr8200vendor,bgr04,ddasr,queuebuster");
            ((Hierarchy)LogManager.GetRepository(typeof(Main).Assembly)).Root.AddAppender(Log);
        }

        public void Dispose()
        {
            Program.Dispose();
        }
    }

    [TestCaseOrderer("DeviceUpdater.Tests.ByName", "DeviceUpdater.Swipe.Tests")]
    public class SwipeTests : IClassFixture<SwipeProgram>
    {
        private const string ConnectQuestion = "SwipeReader device detected: NORVEX SwipeReader device detected.";
        private const string DdaConnectQuestion = "PageScan device detected: NORVEX DDA device detected.";
        private readonly ProgramHost program;
        private readonly MemoryAppender log;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DeviceUpdater.Swipe.Tests");

        public SwipeTests(SwipeProgram fixture)
        {
            program = fixture.Program;
            log = fixture.Log;
            Directory.CreateDirectory(folder);
        }

        [Fact]
        public void T1_SwipeReaderInVendorModeAtStartWorksItsJobsAndFallsBackToVcomModeOnEachDisconnect()
        {
            ProgramHost.WaitFor(() => program.Status == "Device connected");
            Assert.Contains(program.Messages, m => m.StartsWith(ConnectQuestion));
            ShowsInfo("MPR8200 SwipeReader", "0x1AC2", "0x0030", "MPR8200DevAPI", "1.0");

            Jobs("MPR8200", ValidationResult.Valid);

            // each update let the reader go: it restarted in VCOM mode and each connect switched it to vendor mode
            Assert.Contains("DEVAPI Reset: mpr8200 restarted", Logged());
            Assert.Contains("VCOM VComGotoVendorMode: reader switched to vendor mode", Logged());
            log.Clear();
            Disconnect();
            Assert.Equal(new[] { "DEVAPI Reset: mpr8200 restarted" }, Logged());
        }

        [Fact]
        public void T2_CompositeBgr04IsFoundAfterTheUserDeclinesTheSwipeReader()
        {
            Jobs("BGR04", ValidationResult.Valid, "No");
            ShowsInfo("BGR04 Composite Device", "0x1AC2", "0x0101", "MPR8200DevAPI", "2.5");
            Assert.Equal(2, program.Messages.Count(m => m.StartsWith(ConnectQuestion)));
            log.Clear();
            Disconnect();
            Assert.DoesNotContain("DEVAPI Reset: bgr04 restarted", Logged());   // the composite device is only closed
        }

        [Fact]
        public void T3_DdaSwipeReaderWorksItsJobs()
        {
            Jobs("SR", ValidationResult.Valid, "No", "No", "No");
            ShowsInfo("DDA SwipeReader", "0x1ADE", "0x0201", "CalrefenDeviceApi", "2.5");
            Assert.Equal("SR0000001", program.Text("txtDeviceSerialNo"));
            Assert.Equal("1.0", program.Text("txtDevicePcbRev"));
            Assert.Contains(program.Messages, m => m.StartsWith(DdaConnectQuestion) && m.Contains("-IDenty chrom"));
            Assert.False(program.Controller.SetFont(Write("font.pgm", "P5 8 8 255")));   // no display
            Disconnect();
        }

        [Fact]
        public void T4_QueueBusterWorksItsJobsThoughNoFileNameRuleIsKnownForIt()
        {
            Jobs("QB", ValidationResult.NotDefined, "No", "No");
            ShowsInfo("unknown", "0x1ADE", "0x000F", "CalrefenDeviceApi", "2.5");
            Assert.Contains(program.Messages, m => m.StartsWith(DdaConnectQuestion) && m.Contains("-QueueBuster"));
            Assert.True(program.Controller.SetFont(Write("font.pgm", "P5 8 8 255")));
            Disconnect();
            Assert.Equal(0, program.Close());
        }

        /// <summary>
        /// Set config, get config to a file, set firmware, set the boot loader in admin mode, each
        /// with the file chosen in its dialog; the program lets the device go after each update, and
        /// the user connects it again (declining the devices found before it). A file name rule that
        /// isn't known for the device makes the program ask before each update.
        /// </summary>
        private void Jobs(string prefix, ValidationResult rule, params string[] declines)
        {
            program.SetField("adminMode", false);
            if (program.Controller.Device == null)
                Connect(declines);
            CalrefenDeviceTypes type = program.Controller.Device.DeviceType;

            string config = Write(prefix + "_Config.xml", "<configuration><device>" + prefix + "</device><volume>3</volume></configuration>");
            Update(h => program.Controller.ConfigUpdateFinished += h, "btnDeviceSetConfig_Click", config, "Config updated: Device config successfully updated!", rule);

            Connect(declines);
            Assert.Equal(type, program.Controller.Device.DeviceType);
            string saved = Path.Combine(folder, prefix + "_saved_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml");
            program.Choose("btnDeviceGetConfig_Click", saved);
            ProgramHost.WaitFor(() => program.Messages.Contains("Config file saved: Config file successfully saved to " + saved));
            Assert.Equal(File.ReadAllBytes(config), File.ReadAllBytes(saved));

            string firmware = Write(prefix + "_FW_2_5.ldr", ":FW-Version_ 2.5\r\nFirmwareVersion=2.5\r\nCompileDate=2024-05-06\r\nCompileTime=12:34:56\r\n");
            List<int> progress = new List<int>();
            program.Controller.FirmwareUpdateProgressChanged += (s, e) => { lock (progress) progress.Add(e.ProgressValue); };
            Update(h => program.Controller.FirmwareUpdateFinished += h, "btnDeviceSetFw_Click", firmware, "Firmware updated: Device firmware successfully updated!", rule);
            Assert.Contains(100, progress);
            Assert.True(progress.Count > 2);

            Connect(declines);
            Assert.Equal("2.5", program.Text("txtDeviceFwVersion"));
            Assert.Equal("2024-05-06 12:34:56", program.Text("txtDeviceFwCompileDate"));

            // admin mode (Shift + double-click on the logo) skips the file name rules
            program.SetField("adminMode", true);
            string bootloader = Write(prefix + "_BOOT_1_2.ldr", "BootloaderVersion=1.2\r\n");
            Update(h => program.Controller.BootloaderUpdateFinished += h, "btnDeviceSetBootloader_Click", bootloader, "Bootloader updated: Device bootloader successfully updated!", ValidationResult.Valid);
            program.SetField("adminMode", false);

            Connect(declines);
            Assert.Equal(type, program.Controller.Device.DeviceType);
        }

        /// <summary>Clicks the update button, chooses the file in its dialog and waits for the end of
        /// the update; the program asks first where no rule is known for the file's name.</summary>
        private void Update(Action<EventHandler<UpdateFinishedEventArgs>> finished, string handler, string file, string message, ValidationResult rule)
        {
            lock (program.Messages)
                program.Messages.Clear();
            Assert.True(program.WaitForFinished(finished, () => program.Choose(handler, file)));
            ProgramHost.WaitFor(() => program.Messages.Contains(message));
            ProgramHost.WaitFor(() => program.Controller.Device == null && program.Status == "No device");
            Assert.Equal(rule == ValidationResult.NotDefined, program.Messages.Any(m => m.StartsWith("Update validation:") && m.Contains("cannot be validated")));
            Assert.DoesNotContain(program.Messages, m => m.StartsWith("Update validation:") && !m.Contains("cannot be validated"));
        }

        /// <summary>Clicks Connect and answers "No" to the devices the user does not want, then "Yes".</summary>
        private void Connect(string[] declines)
        {
            foreach (string answer in declines)
                program.Answers.Enqueue(answer);
            program.Click("tsmiConnection_Click");
            ProgramHost.WaitFor(() => program.Status == "Device connected");
            Assert.Empty(program.Answers);
        }

        private void Disconnect()
        {
            program.Click("tsmiConnection_Click");
            Assert.Equal("No device", program.Status);
            Assert.Null(program.Controller.Device);
            Assert.Equal("", program.Text("txtDeviceType"));
        }

        private void ShowsInfo(string type, string vid, string pid, string api, string firmware)
        {
            Assert.Equal(type, program.Text("txtDeviceType"));
            Assert.Equal(vid, program.Text("txtDeviceVid"));
            Assert.Equal(pid, program.Text("txtDevicePid"));
            Assert.Equal(api, program.Text("txtDeviceApi"));
            Assert.Equal("1.0", program.Text("txtDeviceApiVersion"));
            Assert.Equal(firmware, program.Text("txtDeviceFwVersion"));
        }

        private string[] Logged()
        {
            return log.GetEvents().Select(e => e.RenderedMessage).Where(m => m.StartsWith("DEVAPI ") || m.StartsWith("VCOM ")).ToArray();
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
