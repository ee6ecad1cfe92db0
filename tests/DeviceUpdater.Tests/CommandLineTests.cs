using System.IO;
using System.Linq;
using Xunit;

namespace DeviceUpdater.Tests
{
    /// <summary>DeviceUpdater package.dup and /dump, as a script starts them.</summary>
    public class CommandLineTests
    {
        private const string DdaSetup = "<OriginalDeviceSetup BeginWith=\"Firmware\" ForceFwUpdate=\"true\"><SetupRegex>^0x1ADE_0x0201_</SetupRegex>" +
            "<Firmware>SR_2.7.ldr</Firmware><Configuration>SR_config.xml</Configuration></OriginalDeviceSetup>";

        [Theory]
        [InlineData("Unattended")]
        [InlineData("Silent")]
        public void PackageUpdatesFirmwareAndConfigurationWritesItsLogAndEndsWithSuccess(string execMode)
        {
            string folder = Package.Folder(execMode);
            string package = Package.Make(folder, execMode, Path.Combine(folder, "log"), DdaSetup,
                "Firmware/SR_2.7.ldr", "FirmwareVersion=2.7\n", "Configuration/SR_config.xml", "<configuration>" + execMode + "</configuration>");

            Assert.Equal((int)DupReturnCodes.DUP_SUCCESS, Package.Run("ddasr", folder, package));

            string state = File.ReadAllText(Path.Combine(folder, "ddasr.state"));
            Assert.Contains("FirmwareVersion=2.7", state);
            Assert.Contains(string.Concat(("<configuration>" + execMode).Select(c => ((int)c).ToString("X2"))), state);
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "log"), "DUP_*.log").Single());
            Assert.Contains("Updating device with Firmware", log);
            Assert.Contains("Updating device with Configuration", log);
            Assert.Contains("Device update successful", log);
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "DeviceUpdater", "DUP", "Firmware")));
        }

        [Fact]
        public void MissingPackageFileEndsWithNoFile()
        {
            string folder = Package.Folder("missing");
            Assert.Equal((int)DupReturnCodes.DUP_ERROR_NO_FILE, Package.Run("ddasr", folder, Path.Combine(folder, "missing.dup")));
        }

        [Fact]
        public void DumpListsEachPluggedDevice()
        {
            string folder = Package.Folder("dump");
            Assert.Equal((int)DumpReturnCodes.DumpSuccess, Package.Run("ddasr,queuebuster", folder, "/dump", "dump.csv"));

            string[] rows = File.ReadAllLines(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "dump.csv"));
            Assert.Equal("Timestamp;DeviceType;UsbVid;UsbPid;SerialNo;FirmwareVersion;FirmwareCompileDateTime;ProductionId;", rows[0]);
            Assert.Equal(3, rows.Length);
            Assert.Contains(rows, r => r.Contains(";0x1ADE;0x0201;SR0000001;"));
            Assert.Contains(rows, r => r.Contains(";QB0000001;"));
        }

        [Fact]
        public void DumpToAnUnwritablePathEndsWithErrorFile()
        {
            Assert.Equal((int)DumpReturnCodes.DumpErrorFile, Package.Run("ddasr", Package.Folder("dumperror"), "/dump", "/proc/dump.csv"));
        }
    }
}
