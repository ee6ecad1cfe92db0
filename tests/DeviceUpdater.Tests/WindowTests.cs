/*
 * Shares one program, started inside the test process with no devices and no arguments, across
 * four tests that run in name order. A checks the start, B and C run packages through the
 * controller, and D closes the program. Each test relies on the state the tests before it left
 * behind, so renaming a test changes the order.
 */
using System;
using System.IO;
using System.Linq;
using DeviceUpdater.Controller;
using DeviceUpdater.Properties;
using Xunit;

namespace DeviceUpdater.Tests
{
    /// <summary>The program started without arguments, as a user starts it; the tests run in name order on it.</summary>
    [TestCaseOrderer("DeviceUpdater.Tests.ByName", "DeviceUpdater.Tests")]
    public class WindowTests : IClassFixture<WindowTests.Started>
    {
        public class Started : IDisposable
        {
            /// <summary>
            /// The program writes its log into the test output folder.
            /// </summary>
            internal static readonly string Log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceUpdater.log");
            /// <summary>
            /// The field initializer runs Start when the fixture is constructed, so the old log is
            /// deleted before this program starts.
            /// </summary>
            internal readonly ProgramHost Program = Start();

            private static ProgramHost Start()
            {
                // File.Delete does nothing if the file does not exist, so the first run does not
                // fail here.
                File.Delete(Log);   // the program's log of this start only
                return new ProgramHost("none");
            }

            public void Dispose()
            {
                Program.Close();
            }
        }

        private const string DdaSetup = "<OriginalDeviceSetup><SetupRegex>^0x1ADE_0x0201_</SetupRegex>" +
            "<Firmware>SR_3.1.ldr</Firmware></OriginalDeviceSetup>";

        private readonly ProgramHost program;

        public WindowTests(Started started)
        {
            program = started.Program;
        }

        [Fact]
        public void A_StartSearchesAndFindsNoDevice()
        {
            Assert.Equal(CallMode.Normal, MainController.CallMode);
            Assert.Equal("No device", program.Status);
            Assert.Null(program.Controller.Device);
            // FileShare.ReadWrite lets the test read the log while the running program still has
            // it open for writing.
            using (var log = new StreamReader(new FileStream(Started.Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.DoesNotContain("Cannot create IconDevice", log.ReadToEnd());
        }

        [Fact]
        public void B_PackageWithoutItsDeviceShowsThePackagesMessage()
        {
            string folder = Package.Folder("menu-nodevice");
            string package = Package.Make(folder, "Normal", Path.Combine(folder, "log"), DdaSetup, "Firmware/SR_3.1.ldr", "FirmwareVersion=3.1\n");

            // ExecDup runs on the UI thread, as it would from the menu.
            program.OnUi(() => program.Controller.ExecDup(package));
            // Status changes to the package's NoDeviceFoundMessageBoxTitle, "No reader", which
            // Package.Make sets. With no devices plugged, this is the end state.
            ProgramHost.WaitFor(() => program.Status == "No reader", 60000);

            Assert.Equal(DupReturnCodes.DUP_ERROR_NO_DEVICE, MainController.DupExitCode);
            Assert.Contains(program.Messages, m => m.Contains("Please plug in the reader"));
        }

        [Fact]
        public void C_PackageFromTheMenuShowsItsTextAndRunsAfterOk()
        {
            string folder = Package.Folder("menu");
            Environment.SetEnvironmentVariable("STUB_STATE_DIR", folder);
            Environment.SetEnvironmentVariable("STUB_DEVICES", "ddasr");
            // ForceFwUpdate makes the firmware step run for whatever version the reader reports.
            string package = Package.Make(folder, "Normal", Path.Combine(folder, "log"), DdaSetup.Replace("<OriginalDeviceSetup>", "<OriginalDeviceSetup ForceFwUpdate=\"true\">"), "Firmware/SR_3.1.ldr", "FirmwareVersion=3.1\n");

            program.OnUi(() => program.Controller.ExecDup(package));
            ProgramHost.WaitFor(() => program.Messages.Any(m => m.Contains("Device update package execution finished!")), 120000);

            Assert.Equal("DUP execution finished successfully", program.Status);
            Assert.Contains(program.Messages, m => m.Contains("Test package Normal"));
            Assert.Contains("FirmwareVersion=3.1", File.ReadAllText(Path.Combine(folder, "ddasr.state")));
            Assert.Equal(DupReturnCodes.DUP_SUCCESS, MainController.DupExitCode);
        }

        [Fact]
        public void D_CloseSavesTheChosenFoldersAndEndsWithZero()
        {
            string folder = Path.Combine(Path.GetTempPath(), "DeviceUpdater.Tests", "firmware");
            // what the firmware file dialog keeps of the user's choice
            Settings.Default.FirmwareOpenDirectory = folder;

            Assert.Equal(0, program.Close());
            // A new Settings instance reads the stored values, so equality shows that Close saved
            // the folder rather than only holding it in memory.
            Assert.Equal(folder, new Settings().FirmwareOpenDirectory);
        }
    }
}
