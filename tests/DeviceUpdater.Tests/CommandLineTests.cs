using System.IO;
using System.Linq;
using Xunit;

namespace DeviceUpdater.Tests
{
    /// <summary>DeviceUpdater package.dup and /dump, as a script starts them.</summary>
    public class CommandLineTests
    {
        /// <summary>
        /// Forces a firmware update of the DDA reader only when its VID, PID and firmware version
        /// are exactly 0x1ADE, 0x0201 and 00000002.0000000A. Firmware comes first, then
        /// configuration.
        /// </summary>
        private const string DdaSetup = "<OriginalDeviceSetup BeginWith=\"Firmware\" ForceFwUpdate=\"true\"><SetupRegex>^0x1ADE_0x0201_00000002\\.0000000A$</SetupRegex>" +
            "<Firmware>SR_2.7.ldr</Firmware><Configuration>SR_config.xml</Configuration></OriginalDeviceSetup>";

        [Fact]
        public void PackageUpdatesFirmwareAndConfigurationWritesItsLogAndEndsWithSuccess()
        {
            const string execMode = "Unattended";
            string folder = Package.Folder(execMode);
            string package = Package.Make(folder, execMode, Path.Combine(folder, "log"), DdaSetup,
                "Firmware/SR_2.7.ldr", "FirmwareVersion=2.7\n", "Configuration/SR_config.xml", "<configuration>" + execMode + "</configuration>");
            // Each version part becomes eight hex digits: 2 gives 00000002 and 10 gives 0000000A,
            // so the SetupRegex of DdaSetup matches. Without this file the reader would start at
            // another version and the package would not apply.
            File.WriteAllText(Path.Combine(folder, "ddasr.state"), "FirmwareVersion=2.10\n");   // matched as 00000002.0000000A

            Assert.Equal((int)DupReturnCodes.DUP_SUCCESS, Package.Run("ddasr", folder, package));

            string state = File.ReadAllText(Path.Combine(folder, "ddasr.state"));
            Assert.Contains("FirmwareVersion=2.7", state);
            Assert.Contains(string.Concat(("<configuration>" + execMode).Select(c => ((int)c).ToString("X2"))), state);
            // Single() also checks that the run wrote exactly one DUP log file into the package's
            // log folder.
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "log"), "DUP_*.log").Single());
            Assert.Contains("Updating device with Firmware", log);
            Assert.Contains("Updating device with Configuration", log);
            Assert.Contains("Device update successful", log);
            // Checks that no extracted Firmware folder is left in the temporary DUP directory once
            // the run ends.
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "DeviceUpdater", "DUP", "Firmware")));
        }

        [Fact]
        public void PackageStoresDisplayImageAndFontAndSendsTheRfidConfiguration()
        {
            string folder = Package.Folder("display");
            MemoryStream image = new MemoryStream();
            // An 8 by 4 bitmap saved as BMP, kept in memory so that both packages in this test can
            // reuse its bytes.
            new System.Drawing.Bitmap(8, 4).Save(image, System.Drawing.Imaging.ImageFormat.Bmp);
            string package = Package.Make(folder, "Silent", Path.Combine(folder, "log"),
                "<OriginalDeviceSetup><SetupRegex>^0x1AC2_0x000F_</SetupRegex><DisplayImage Order=\"1\" Page=\"1\" Pos=\"2\">logo.bmp</DisplayImage>" +
                "<DisplayFont Order=\"2\">font.pgm</DisplayFont><RfidConfiguration Order=\"3\">rfid.xml</RfidConfiguration></OriginalDeviceSetup>",
                "DisplayImages/logo.bmp", image.ToArray(),
                "DisplayFont/font.pgm", new byte[] { (byte)'P', (byte)'5', 10, (byte)'2', 32, (byte)'1', 10, (byte)'2', (byte)'5', (byte)'5', 10, 0, 255 },
                "RfidConfiguration/rfid.xml", "<RfidConfig><Apdus><Apdu><Name>Antenna</Name><CommandBytes>FF7001020106</CommandBytes></Apdu></Apdus></RfidConfig>");
            string rfidLog = Path.Combine(folder, "rfid.log");
            // ProcessStartInfo copies the current process environment, so setting the variable
            // here before Package.Run hands it to the child process.
            System.Environment.SetEnvironmentVariable("STUB_RFID_LOG", rfidLog);

            Assert.Equal((int)DupReturnCodes.DUP_SUCCESS, Package.Run("pagescan", folder, package));

            Assert.Equal(new[] { "FF7001020106" }, File.ReadAllLines(rfidLog));
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "log"), "DUP_*.log").Single());
            Assert.Contains("Updating device with DisplayImage", log);
            Assert.Contains("Updating device with DisplayFont", log);

            // the QueueBuster restarts after each step and is found again
            folder = Package.Folder("reboot");
            package = Package.Make(folder, "Silent", Path.Combine(folder, "log"),
                "<OriginalDeviceSetup><SetupRegex>^0x1ADE_0x000F_</SetupRegex><DisplayImage Order=\"1\" Page=\"1\" Pos=\"2\" Reboot=\"true\">logo.bmp</DisplayImage>" +
                "<DisplayFont Order=\"2\" Reboot=\"true\">font.pgm</DisplayFont></OriginalDeviceSetup>",
                "DisplayImages/logo.bmp", image.ToArray(), "DisplayFont/font.pgm", "P5 1 1 255 x");
            Assert.Equal((int)DupReturnCodes.DUP_SUCCESS, Package.Run("queuebuster", folder, package));
            log = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "log"), "DUP_*.log").Single());
            // Splitting on the phrase gives one more piece than there are matches. Two
            // Reboot="true" steps must therefore give three pieces, meaning two reconnects.
            Assert.Equal(2, log.Split(new[] { "Device reconnected" }, System.StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void PackageStepThatFailsStopsThePackageWithAnError()
        {
            string folder = Package.Folder("failing");
            string package = Package.Make(folder, "Silent", Path.Combine(folder, "log"),
                "<OriginalDeviceSetup><SetupRegex>^0x1AC2_0x000F_</SetupRegex><RfidConfiguration Order=\"1\">rfid.xml</RfidConfiguration>" +
                "<DisplayFont Order=\"2\">font.pgm</DisplayFont></OriginalDeviceSetup>",
                "RfidConfiguration/rfid.xml", "<RfidConfig><Antenna/></RfidConfig>", "DisplayFont/font.pgm", "P5 1 1 255 x");
            // The RFID configuration has no Apdus, so step 1 fails. The absence of a DisplayFont
            // line in the log shows that step 2 never started.
            Assert.Equal((int)DupReturnCodes.DUP_ERROR, Package.Run("pagescan", folder, package));
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "log"), "DUP_*.log").Single());
            Assert.DoesNotContain("Updating device with DisplayFont", log);

            // a firmware file the reader refuses fails after the transfer has started
            folder = Package.Folder("refused");
            package = Package.Make(folder, "Unattended", Path.Combine(folder, "log"), "<OriginalDeviceSetup ForceFwUpdate=\"true\"><SetupRegex>^0x1ADE_0x0201_</SetupRegex>" +
                "<Firmware>SR_2.7.ldr</Firmware></OriginalDeviceSetup>", "Firmware/SR_2.7.ldr", "no version\n");
            // The firmware file has no version line. The run must still end with DUP_ERROR even
            // though ForceFwUpdate starts the transfer.
            Assert.Equal((int)DupReturnCodes.DUP_ERROR, Package.Run("ddasr", folder, package));
        }

        [Fact]
        public void MissingOrUnreadablePackageEndsByItselfWithNoFileOrError()
        {
            string folder = Package.Folder("missing");
            File.WriteAllText(Path.Combine(folder, "bad.dup"), "not a zip");
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            // A package path that does not exist gives its own exit code. A file that exists but
            // is not a zip falls into the general DUP_ERROR.
            Assert.Equal((int)DupReturnCodes.DUP_ERROR_NO_FILE, Package.Run("ddasr", folder, Path.Combine(folder, "missing.dup")));
            Assert.Equal((int)DupReturnCodes.DUP_ERROR, Package.Run("ddasr", folder, Path.Combine(folder, "bad.dup")));
            // Package.Run waits up to 180 s before killing the process. This bound shows that
            // neither run waited for a device or for user input.
            Assert.InRange(watch.ElapsedMilliseconds, 0, 60000);
        }

        [Fact]
        public void DumpListsEachPluggedDevice()
        {
            string folder = Package.Folder("dump");
            Assert.Equal((int)DumpReturnCodes.DumpSuccess, Package.Run("ddasr,queuebuster", folder, "/dump", "dump.csv"));

            // The relative path dump.csv is resolved against the working directory that
            // Package.Run sets, which is the test output folder.
            string[] rows = File.ReadAllLines(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "dump.csv"));
            Assert.Equal("Timestamp;DeviceType;UsbVid;UsbPid;SerialNo;FirmwareVersion;FirmwareCompileDateTime;ProductionId;", rows[0]);
            // One header row plus one row for each of the two plugged devices.
            Assert.Equal(3, rows.Length);
            Assert.Contains(rows, r => r.Contains(";0x1ADE;0x0201;SR0000001;"));
            Assert.Contains(rows, r => r.Contains(";QB0000001;"));
        }

        [Fact]
        public void DumpToAnUnwritablePathEndsWithErrorFile()
        {
            // No file can be created under /proc, so writing the dump fails and the program must
            // report DumpErrorFile.
            Assert.Equal((int)DumpReturnCodes.DumpErrorFile, Package.Run("ddasr", Package.Folder("dumperror"), "/dump", "/proc/dump.csv"));
        }
    }
}
