/*
 * Tests a smart-card reader and the RFID reader of a page scanner. Every test uses one program for
 * the class, started on first use with the devices asked for then, and ByName runs the tests from
 * A to E. A switches to a child xUnit run inside a private mount namespace, where the reader's USB
 * drive appears as a mounted drive. B to D work the RFID configuration through the page scanner's
 * state file and the RFID log. E disconnects the scanner, selects the reader and connects again in
 * the same program. The state folder carries the process id, so parallel runs keep apart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DeviceUpdater.Model.Device;
using Xunit;

namespace DeviceUpdater.Tests
{
    /// <summary>The smart-card reader's jobs and the RFID reader configuration of a scanner, in one program.</summary>
    [TestCaseOrderer("DeviceUpdater.Tests.ByName", "DeviceUpdater.SmartCard.Tests")]
    public class SmartCardAndRfidTests : IClassFixture<SmartCardAndRfidTests.Program>
    {
        /// <summary>One program for the class, started when a test first needs it.</summary>
        public sealed class Program : IDisposable
        {
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "DeviceUpdater.SmartCard.Tests." + Process.GetCurrentProcess().Id);
            /// <summary>
            /// Stays null until the first test that needs a program, so test A's outer run never
            /// starts one.
            /// </summary>
            private ProgramHost host;

            internal ProgramHost Host(string devices)
            {
                // The devices argument is used only on creation; later calls get the same program
                // whatever they pass.
                if (host == null)
                {
                    Directory.CreateDirectory(Dir);
                    // The devices keep their state files in Dir, and the RFID reader writes each
                    // command it receives to rfid.log.
                    Environment.SetEnvironmentVariable("STUB_STATE_DIR", Dir);
                    Environment.SetEnvironmentVariable("STUB_RFID_LOG", Path.Combine(Dir, "rfid.log"));
                    host = new ProgramHost(devices);
                }
                return host;
            }

            public void Dispose()
            {
                // Closed only if started, and the program must end with exit code 0.
                if (host != null)
                    Assert.Equal(0, host.Close());
                if (Directory.Exists(Dir))
                    Directory.Delete(Dir, true);
            }
        }

        private readonly Program program;

        public SmartCardAndRfidTests(Program program)
        {
            this.program = program;
        }

        private string RfidLog
        {
            get { return Path.Combine(program.Dir, "rfid.log"); }
        }

        private string ScannerState
        {
            // Read fresh on each access, so it shows the state after the last update.
            get { return File.ReadAllText(Path.Combine(program.Dir, "pagescan.state")); }
        }

        /// <summary>The program started with the page scanner plugged, connected to it.</summary>
        private ProgramHost ScannerConnected()
        {
            ProgramHost host = program.Host("pagescan");
            // The program connects by itself on start, and later tests find the scanner still
            // connected.
            ProgramHost.WaitFor(() => host.Controller.Device != null && host.Controller.Device.Connected);
            Assert.Equal(CalrefenDeviceTypes.PageScanDevice, host.Controller.Device.DeviceType);
            Assert.True(host.Controller.Device.HasRfidReader);
            // Deleted on each call, so a test sees only the commands it sent itself.
            File.Delete(RfidLog);
            return host;
        }

        [Fact]
        public void A_SmartCardReaderTakesFirmwareAndConfigurationOnItsUsbDrive()
        {
            string drive = Environment.GetEnvironmentVariable("STUB_SCR_DRIVE");
            // The drive is used directly only when it already shows up among the mounted drives,
            // which holds in the child run.
            if (drive == null || !DriveInfo.GetDrives().Any(d => d.Name == drive))
            {
                // The program finds the reader's USB drive among the mounted drives: this test runs
                // again in a private mount namespace where the stand-in's drive folder is mounted.
                drive = Path.Combine(program.Dir, "CALREFEN_SC_R");
                Environment.SetEnvironmentVariable("STUB_SCR_DRIVE", drive);
                // unshare -rm gives the child a private mount namespace with a root user mapping.
                // Bind-mounting the folder onto itself makes it a mount point that the program
                // lists as a drive, and the child then runs only this test method. STUB_SCR_DRIVE
                // reaches the child through the inherited environment.
                ProcessStartInfo start = new ProcessStartInfo("unshare", "-rm sh -c 'mkdir -p \"$STUB_SCR_DRIVE\" && mount --bind \"$STUB_SCR_DRIVE\" \"$STUB_SCR_DRIVE\" && exec mono xunit.console.exe DeviceUpdater.SmartCard.Tests.dll -noshadow -parallel none -method DeviceUpdater.Tests.SmartCardAndRfidTests.A_SmartCardReaderTakesFirmwareAndConfigurationOnItsUsbDrive'");
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                start.WorkingDirectory = Path.GetDirectoryName(typeof(SmartCardAndRfidTests).Assembly.Location);
                using (Process child = Process.Start(start))
                {
                    string output = child.StandardOutput.ReadToEnd();
                    child.WaitForExit();
                    // Checks both the exit code and xUnit's summary line; on failure the child's
                    // output is the message.
                    Assert.True(child.ExitCode == 0 && output.Contains("Total: 1, Errors: 0, Failed: 0"), output);
                }
                // The outer run ends here, without starting a program.
                return;
            }

            ProgramHost host = program.Host("scr");
            Assert.Equal("1.0", host.Text("txtDeviceFwVersion"));
            string file = Path.Combine(program.Dir, "CRP_0205.BIN");
            // Plain text lines with the version and compile date that the reader reports after
            // being plugged again.
            File.WriteAllText(file, "FirmwareVersion=2.5\nCompileDate=2024-05-01\nCompileTime=12:30:00\n");

            Assert.True(host.WaitForFinished(h => host.Controller.FirmwareUpdateFinished += h, () => host.Choose("btnDeviceSetFw_Click", file)));
            // The firmware reaches the reader's drive unchanged, as CRP_00.BIN.
            Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(drive, "CRP_00.BIN")));
            Assert.True(File.Exists(Path.Combine(drive, "CRPSTA_0")));
            // After the update the program lets the reader go and asks for it to be plugged again.
            ProgramHost.WaitFor(() => host.Controller.Device == null && host.Messages.Any(m => m.Contains("please unplugg and re-plugg")));
            Assert.Contains(host.Messages, m => m.Contains("Device firmware successfully updated!"));

            // re-plugged, the reader reports the new firmware
            Environment.SetEnvironmentVariable("STUB_DEVICES", "none");
            // With STUB_DEVICES set to none, a scan finds nothing. Connect triggers one scan and
            // waits up to 60 seconds for its end.
            Assert.False(host.Connect(CalrefenDeviceTypes.CalrefenSmartCardReaderDevice));
            Environment.SetEnvironmentVariable("STUB_DEVICES", "scr");
            // The reader is selected again and is found on the next scan.
            Assert.True(host.Connect(CalrefenDeviceTypes.CalrefenSmartCardReaderDevice));
            ProgramHost.WaitFor(() => host.Text("txtDeviceFwVersion") == "2.5");
            Assert.Equal("2024-05-01 12:30:00", host.Text("txtDeviceFwCompileDate"));

            // the configuration, a DRP*.bin file, in normal mode
            file = Path.Combine(program.Dir, "DRP_cfg.bin");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
            Assert.True(host.WaitForFinished(h => host.Controller.ConfigUpdateFinished += h, () => host.Choose("btnDeviceSetConfig_Click", file)));
            // The configuration file reaches the drive as DRP_00.DAT with the same four bytes.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(drive, "DRP_00.DAT")));
            // The reader's state file records the size of what it received: four bytes.
            Assert.Contains("ConfigSize=4", File.ReadAllText(Path.Combine(program.Dir, "scr.state")));
            Assert.DoesNotContain(host.Messages, m => m.StartsWith("Update validation:") || m.StartsWith("Wrong file format:"));
        }

        [Fact]
        public void B_RfidConfigFromAFileReachesTheScannersReader()
        {
            // The first call here starts the program with the page scanner and clears the RFID
            // log.
            ProgramHost host = ScannerConnected();
            string file = Path.Combine(program.Dir, "rfid.xml");
            // Two commands in the schema's form; the second is written in lowercase hex.
            File.WriteAllText(file, "<RfidConfig><Apdus><Apdu><Name>Baud rate</Name><CommandBytes>FF7001020106</CommandBytes></Apdu>"
                + "<Apdu><Name>Field strength</Name><CommandBytes>ff70010401c8</CommandBytes></Apdu></Apdus></RfidConfig>");
            Assert.True(host.WaitForFinished(h => host.Controller.RfidConfigUpdateFinished += h, () => host.Choose("btnRfidSetConfig_Click", file)));
            ProgramHost.WaitFor(() => host.Messages.Any(m => m.Contains("Device RFID config successfully updated!")));
            // The scanner stores both commands in uppercase, numbered in file order, followed by
            // their count.
            Assert.Contains("RfidApdu1=FF7001020106\nRfidApdu2=FF70010401C8\nRfidApdus=2\n", ScannerState);
        }

        [Fact]
        public void C_RfidConfigFileNotMatchingTheSchemaOrWithAMalformedApduIsRefused()
        {
            ProgramHost host = ScannerConnected();
            string file = Path.Combine(program.Dir, "rfid-invalid.xml");
            // The command holds an odd number of hex digits, so the file does not pass the schema.
            File.WriteAllText(file, "<RfidConfig><Apdus><Apdu><Name>Odd</Name><CommandBytes>FF700</CommandBytes></Apdu></Apdus></RfidConfig>");
            host.Choose("btnRfidSetConfig_Click", file);
            ProgramHost.WaitFor(() => host.Messages.Contains("Invalid RFID configuration file: The selected file does not contain valid RFID configuration data!"));
            // the controller's own file entry (update packages) refuses it too (a copy: the handler keeps its file open)
            File.Copy(file, file + ".dup.xml");
            // The controller throws for the same file, with the message checked below.
            Exception refused = Assert.ThrowsAny<Exception>(() => host.Controller.SetRfidConfig(file + ".dup.xml"));
            Assert.Equal("XML file is not valid!", refused.Message);
            // No log file means that no command reached the reader.
            Assert.False(File.Exists(RfidLog));

            // the schema lets an APDU through whose Lc (02) does not agree with its data: the reader refuses it
            File.WriteAllText(file = Path.Combine(program.Dir, "rfid-malformed.xml"), "<RfidConfig><Apdus><Apdu><Name>Odd</Name><CommandBytes>FF7001020206</CommandBytes></Apdu></Apdus></RfidConfig>");
            // The update runs and reports failure through the finished event.
            Assert.False(host.WaitForFinished(h => host.Controller.RfidConfigUpdateFinished += h, () => host.Choose("btnRfidSetConfig_Click", file)));
            ProgramHost.WaitFor(() => host.Messages.Contains("RFID config update failed: Device RFID config update failed!"));
            // The scanner keeps the configuration of two commands set in test B.
            Assert.Contains("RfidApdus=2\n", ScannerState);
        }

        [Fact]
        public void D_RfidResetSendsTheFactoryConfigOfTheScanner()
        {
            ProgramHost host = ScannerConnected();
            // The reset sends the factory configuration that belongs to this product id.
            Assert.Equal("PENTA-4", host.Text("txtDeviceProdId"));
            Assert.True(host.WaitForFinished(h => host.Controller.RfidConfigUpdateFinished += h, () => host.Click("btnRfidResetConfig_Click")));
            Assert.Contains(host.Messages, m => m.Contains("The RFID configuration will be reset to factory defaults."));
            // The reset sends exactly one command to the reader.
            Assert.Equal(new[] { "FF70000000" }, File.ReadAllLines(RfidLog));
        }

        [Fact]
        public void E_SmartCardReaderConnectsAndShowsItsInfo()
        {
            // the user disconnects the page scanner, plugs the reader instead and connects again
            ProgramHost host = program.Host("pagescan");
            // Click runs synchronously, so the device is already released when it returns.
            host.Click("tsmiConnection_Click");
            Assert.Null(host.Controller.Device);
            // The next scan reads STUB_DEVICES again and finds the reader in place of the scanner.
            Environment.SetEnvironmentVariable("STUB_DEVICES", "scr");
            host.Click("tsmiConnection_Click");
            ProgramHost.WaitFor(() => host.Status == "Device connected");
            Assert.Equal(CalrefenDeviceTypes.CalrefenSmartCardReaderDevice, host.Controller.Device.DeviceType);
            Assert.Contains(host.Messages, m => m.Contains("SmartCard reader device detected"));
            Assert.Equal("1.0", host.Text("txtDeviceFwVersion"));
            Assert.Equal("2020-01-01 00:00:00", host.Text("txtDeviceFwCompileDate"));
            Assert.Equal("SCR0000001", host.Text("txtDeviceSerialNo"));
            Assert.Equal("P0300", host.Text("txtDeviceProdId"));
            Assert.Equal("1.0", host.Text("txtDevicePcbRev"));
            Assert.Equal("SmartCard Reader", host.Text("txtDeviceType"));
        }
    }
}
