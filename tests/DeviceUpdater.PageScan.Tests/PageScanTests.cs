/*
 * Works a page scanner through the main window as a user would, with one program for the class
 * whose tests run in name order from T1 to TB. Later tests rely on what earlier ones left: the
 * firmware installed in T5 is checked again in T6, and the configuration and state file build up
 * in one scratch folder. Most steps start a handler, pick files through the dialog or answer
 * message boxes, and then poll until the expected message or status appears. TA disconnects and TB
 * reconnects inside an update package that closes the program.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calrefen.FullPage;
using DeviceUpdater.Model.Device;
using Xunit;

namespace DeviceUpdater.Tests
{
    /// <summary>The program with the stand-in page scanner plugged (STUB_DEVICES=pagescan), as a user works it.</summary>
    public sealed class PageScanProgram : IDisposable
    {
        internal readonly ProgramHost Program;
        /// <summary>
        /// A fixed folder in the temp directory holds the scanner's state file, the files written
        /// by the tests and the package log.
        /// </summary>
        internal readonly string Folder = Path.Combine(Path.GetTempPath(), "DeviceUpdater.PageScan.Tests");

        public PageScanProgram()
        {
            // The folder is emptied first, so the state and the DUP_*.log files of earlier runs
            // cannot remain; TB expects exactly one log.
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("STUB_STATE_DIR", Folder);   // a new scanner: firmware 1.0, empty configuration
            // Sets STUB_DEVICES to pagescan and returns once the window is visible and ready to
            // connect.
            Program = new ProgramHost("pagescan");
        }

        public void Dispose()
        {
            Program.Dispose();
        }
    }

    [TestCaseOrderer("DeviceUpdater.Tests.ByName", "DeviceUpdater.PageScan.Tests")]
    public class PageScanTests : IClassFixture<PageScanProgram>
    {
        private readonly ProgramHost program;
        private readonly string folder;

        public PageScanTests(PageScanProgram fixture)
        {
            program = fixture.Program;
            folder = fixture.Folder;
        }

        [Fact]
        public void T1_StartConnectsThePageScannerAndShowsItsInfoAndTabs()
        {
            // The program connects by itself on start; the wait also covers the tabs that appear
            // only once the device is known.
            WaitConnected();
            Assert.Contains(program.Messages, m => m.StartsWith("PageScan device detected: CALREFEN PageScan device detected."));
            Assert.Equal("Page Scanner", program.Text("txtDeviceType"));
            Assert.Equal("0x1AC2", program.Text("txtDeviceVid"));
            Assert.Equal("0x000F", program.Text("txtDevicePid"));
            Assert.Equal("PS0000001", program.Text("txtDeviceSerialNo"));
            Assert.Equal("PENTA-4", program.Text("txtDeviceProdId"));
            Assert.Equal("2.1", program.Text("txtDevicePcbRev"));
            Assert.Equal("1.0", program.Text("txtDeviceFwVersion"));
            // The asserts pair 1.0 with 00000001.00000000 and later 2.6 with 00000002.00000006:
            // the major and minor numbers, each padded with zeros to eight digits.
            Assert.Equal("00000001.00000000", program.Form.CurrentFirmwareHex);
            Assert.Equal("PageScanApi", program.Text("txtDeviceApi"));
            Assert.Equal("4.0.1.0", program.Text("txtDeviceApiVersion"));
            // Matches text such as "May  6 2024 12:34:56", where a one-digit day is padded with a
            // space.
            Assert.Matches(@"^\w{3} [ \d]\d \d{4} \d\d:\d\d:\d\d$", program.Text("txtDeviceApiCompileDate"));
            // The compile date must be formatted text, not the type name of a byte array.
            Assert.DoesNotContain("System.Byte[]", program.Text("txtDeviceFwCompileDate"));
            // Keeps only the three tab names of interest and checks both that they are present and
            // that they come in this order.
            Assert.Equal(new[] { "tpDeviceClock", "tpDisplay", "tpScr" }, program.OnUi(() => program.Field<TabControl>("tcDeviceActions").TabPages.Cast<TabPage>().Select(p => p.Name).Where(n => n == "tpDeviceClock" || n == "tpDisplay" || n == "tpScr").ToArray()));
            Assert.InRange(Picker(), DateTime.Now.AddSeconds(-30), DateTime.Now.AddSeconds(30));
        }

        [Fact]
        public void T2_GetConfigSavesTheDeviceConfigToAFile()
        {
            string file = Path.Combine(folder, "PENTA_saved.xml");
            program.Choose("btnDeviceGetConfig_Click", file);
            ProgramHost.WaitFor(() => program.Messages.Contains("Config file saved: Config file successfully saved to " + file));
            // The saved file must hold exactly the bytes the device returns, with no conversion on
            // the way.
            Assert.Equal(program.Controller.Device.GetConfig(), File.ReadAllBytes(file));
            Assert.Contains("<configuration>", File.ReadAllText(file));
        }

        [Fact]
        public void T3_CompareConfigFindsTheMatchingFileAmongSeveral()
        {
            string equal = Path.Combine(folder, "PENTA_equal.xml"), different = Write("PENTA_different.xml", "<configuration><x/></configuration>");
            // This file is written from the device's own bytes, so it matches; the other file has
            // different content.
            File.WriteAllBytes(equal, program.Controller.Device.GetConfig());

            // AnswerMessageBoxes takes the queued answers in order: OK for the match box, then No
            // for the question that follows. A box without the queued button is passed over until
            // one with it appears.
            program.Answers.Enqueue("OK");
            program.Answers.Enqueue("No");   // don't open the explorer
            // Several files go into the dialog's name box as quoted names separated by spaces.
            program.Choose("btnDeviceCompareConfig_Click", "\"" + different + "\" \"" + equal + "\"");
            ProgramHost.WaitFor(() => program.Messages.Contains("Open matching config file: Open matching file in windows explorer?"));
            Assert.Contains("Configuration file match: Device config matches file PENTA_equal.xml", program.Messages);
            Assert.Equal("Device config matches file PENTA_equal.xml.", program.Status);

            // The no-match box is answered with the default OK because the queue is empty again.
            program.Choose("btnDeviceCompareConfig_Click", different);
            ProgramHost.WaitFor(() => program.Messages.Contains("No configuration file match: Device config does not match any of the selected files!"));
            Assert.Equal("Device config does not match file.", program.Status);
        }

        [Fact]
        public void T4_SetConfigRefusesWrongFilesThenSetsTheConfig()
        {
            // A root element other than configuration fails the format check.
            program.Choose("btnDeviceSetConfig_Click", Write("PENTA_settings.xml", "<settings><scan/></settings>"));
            ProgramHost.WaitFor(() => program.Messages.Contains("Update validation: The selected configuration file does not correspond to the correct format!"));
            // The same root element is refused when the file is named MPR_, while PENTA_config.xml
            // below is accepted.
            program.Choose("btnDeviceSetConfig_Click", Write("MPR_config.xml", "<configuration/>"));
            ProgramHost.WaitFor(() => program.Messages.Contains("Update validation: The selected configuration is not valid for this device!"));

            string config = Write("PENTA_config.xml", "<?xml version=\"1.0\"?>\r\n<configuration><scan resolution=\"400\"/></configuration>\r\n");
            Assert.True(program.WaitForFinished(h => program.Controller.ConfigUpdateFinished += h, () => program.Choose("btnDeviceSetConfig_Click", config)));
            ProgramHost.WaitFor(() => program.Messages.Contains("Config updated: Device config successfully updated!"));
            Reconnect();
            // After reconnecting, the device returns the file byte for byte, including the XML
            // declaration and line breaks.
            Assert.Equal(File.ReadAllBytes(config), program.Controller.Device.GetConfig());
        }

        [Fact]
        public void T5_SetFirmwareUpdatesAndReconnectShowsTheNewVersion()
        {
            string firmware = Write("PENTA_2_6.ldr", ":020000040000FA\r\nFirmwareVersion=2.6\r\nCompileDate=2024-05-06\r\nCompileTime=12:34:56\r\n");
            Assert.True(program.WaitForFinished(h => program.Controller.FirmwareUpdateFinished += h, () => program.Choose("btnDeviceSetFw_Click", firmware)));
            ProgramHost.WaitFor(() => program.Messages.Contains("Firmware updated: Device firmware successfully updated!"));
            Reconnect();
            Assert.Equal("2.6", program.Text("txtDeviceFwVersion"));
            // The same zero-padded form as in T1, now for 2.6.
            Assert.Equal("00000002.00000006", program.Form.CurrentFirmwareHex);
            Assert.Equal("2024-05-06 12:34:56", program.Text("txtDeviceFwCompileDate"));
        }

        [Fact]
        public void T6_SetBootloaderOnlyInAdminModeAndKeepsTheFirmware()
        {
            // Outside admin mode the bootloader button stays disabled.
            Assert.False(program.OnUi(() => program.Field<Button>("btnDeviceSetBootloader").Enabled));
            AdminMode(true);
            Assert.True(program.OnUi(() => program.Field<Button>("btnDeviceSetBootloader").Enabled));

            string bootloader = Write("PENTA_BOOT_1_4.ldr", ":020000040000FA\r\nBootloaderVersion=1.4\r\n");
            Assert.True(program.WaitForFinished(h => program.Controller.BootloaderUpdateFinished += h, () => program.Choose("btnDeviceSetBootloader_Click", bootloader)));
            ProgramHost.WaitFor(() => program.Messages.Contains("Bootloader updated: Device bootloader successfully updated!"));
            // The scanner's state file in the fixture folder records the boot version that was
            // written.
            Assert.Contains("bootversion=1.4", File.ReadAllLines(Path.Combine(folder, "pagescan.state")));
            AdminMode(false);
            Reconnect();
            Assert.Equal("2.6", program.Text("txtDeviceFwVersion"));   // the boot code was updated, not the firmware
        }

        [Fact]
        public void T7_DisplayStoresShowsAndClearsAnImageAndSetsAFont()
        {
            // not in the folder the file dialog shows: Mono's dialog makes thumbnails of images there
            string image = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "images")).FullName, "logo.bmp");
            // Writes a 64 by 32 BMP filled with one colour into the images subfolder.
            using (Bitmap bitmap = new Bitmap(64, 32))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.SteelBlue);
                bitmap.Save(image, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            program.OnUi(() => program.Field<NumericUpDown>("nudDisplayImage").Value = 40);   // page 1, position 7
            program.Choose("btnStoreDisplayImage_Click", image);
            ProgramHost.WaitFor(() => program.Messages.Contains("Success: Image stored!"));

            // Only messages that appear after this count are checked for failures.
            int shown = program.Messages.Count;
            program.Click("btnUseDisplayImage_Click");
            // Press does not block, so the wait below sees the deletion confirmed.
            program.Press("btnClearDisplayImage_Click");   // answers Yes to "Are you sure?"
            ProgramHost.WaitFor(() => program.Messages.Contains("Success: Image deleted!"));
            Assert.DoesNotContain(program.Messages.Skip(shown), m => m.Contains("failed"));

            // A binary PGM image: header P5, width and height 8, maximum 255, then 8 × 8 = 64
            // pixel bytes.
            program.Choose("btnSetDisplayFont_Click", Write("font.pgm", "P5\n8 8\n255\n" + new string('\x7f', 64)));
            ProgramHost.WaitFor(() => program.Messages.Any(m => m.StartsWith("Success: Font setting successful!")));
        }

        [Fact]
        public void T8_ClockIsReadAndSetFromThePickerAndFromSystemTime()
        {
            // A date far from now, so the value read back must come from the device and not from
            // the PC clock.
            DateTime chosen = new DateTime(2030, 5, 6, 7, 8, 9);
            program.OnUi(() => program.Field<DateTimePicker>("dtpDeviceClock").Value = chosen);
            program.Click("btnDeviceSetClock_Click");
            // The picker is set to another date first, so only the read-back can restore the
            // chosen one.
            program.OnUi(() => program.Field<DateTimePicker>("dtpDeviceClock").Value = new DateTime(2001, 1, 1));
            program.Click("btnDeviceGetClock_Click");
            // The device clock keeps running between set and get, so up to 5 seconds are allowed.
            Assert.InRange(Picker(), chosen, chosen.AddSeconds(5));

            program.OnUi(() => program.Field<CheckBox>("cbDeviceClockSystem").Checked = true);
            program.Click("btnDeviceSetClock_Click");
            program.Click("btnDeviceGetClock_Click");
            Assert.InRange(Picker(), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(1));
            // The system-time checkbox is expected to be cleared again after use.
            Assert.False(program.OnUi(() => program.Field<CheckBox>("cbDeviceClockSystem").Checked));
        }

        [Fact]
        public void T9_ScrTabSwitchesTheReaderToMaintenanceAndBackToPcsc()
        {
            AdminMode(true);
            // Admin mode is on before this, as the SCR actions need it.
            program.Press("btnScrGoToMaintenance_Click");   // answers Yes to the warning
            ProgramHost.WaitFor(() => program.Messages.Contains("Success: Initiated smart card reader to switch to maintenance mode."));
            // Reads the reader's mode straight from the device: 2 after the maintenance switch and
            // 3 after the PCSC switch.
            Assert.Equal(2, RfidMode());
            program.Press("btnScrGotoPcsc_Click");
            ProgramHost.WaitFor(() => program.Messages.Contains("Success: Initiated smart card reader to switch to PCSC mode."));
            Assert.Equal(3, RfidMode());
            AdminMode(false);
        }

        [Fact]
        public void TA_DisconnectLetsTheScannerGo()
        {
            // Status is polled, because the change may show after Click returns.
            program.Click("tsmiConnection_Click");
            ProgramHost.WaitFor(() => program.Status == "No device");
            Assert.Null(program.Controller.Device);
            // The scanner API also has to report no connected device, not just the window.
            Assert.False(PageScanApi.IsDeviceConnected());
            Assert.Equal("", program.Text("txtDeviceType"));
        }

        [Fact]
        public void TB_PackageWithFontAndRebootResetsTheScanner()
        {
            string package = Path.Combine(folder, "font.dup");
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("UpdatePackageInfo.txt", "New display font");
                // UpdateLogDir points the package log into the test folder. SetupRegex has to
                // match the VID and PID that T1 shows.
                zip.AddEntry("defaults_config.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><DefaultsConfig><DupSettings><ExecMode>Normal</ExecMode>" +
                    "<UpdateLogDir>" + folder + "</UpdateLogDir></DupSettings><OriginalDeviceSetup BeginWith=\"DisplayFont\"><SetupRegex>^0x1AC2_0x000F_</SetupRegex>" +
                    "<DisplayFont Reboot=\"true\">font.pgm</DisplayFont></OriginalDeviceSetup></DefaultsConfig>");
                // The font sits under a DisplayFont folder, named as in the DisplayFont element.
                zip.AddEntry("DisplayFont/font.pgm", "P5\n8 8\n255\n" + new string('\x7f', 64));
                zip.Save(package);
            }

            // Runs on the UI thread, where the menu handler would run.
            program.OnUi(() => program.Controller.ExecDup(package));   // what the menu's "Execute update package" does with the chosen file
            // The package also reboots and reconnects the scanner, so this wait allows 60 seconds.
            ProgramHost.WaitFor(() => program.Messages.Contains("Device update package execution: Device update package execution finished!"), 60000);
            // the reset lets the device go at once (else the package waits 15 s and fails), then it is found again
            string log = File.ReadAllText(Directory.GetFiles(folder, "DUP_*.log").Single());
            Assert.Contains("Updating device with DisplayFont", log);
            Assert.Contains("Device reconnected", log);
            Assert.Contains("Device update successful", log);
            // An exit code of 0 means the program ended normally after the package; the fixture's
            // Dispose then finds the thread ended.
            Assert.Equal(0, program.Close());
        }

        /// <summary>
        /// Overwrites any earlier file of that name and returns the full path for the file dialog.
        /// </summary>
        private string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private DateTime Picker()
        {
            // The picker belongs to the UI thread, so it is read through Invoke.
            return program.OnUi(() => program.Field<DateTimePicker>("dtpDeviceClock").Value);
        }

        /// <summary>What Shift + double-click on the logo ends in.</summary>
        private void AdminMode(bool on)
        {
            program.SetField("adminMode", on);
            // Setting the field alone leaves the controls as they were; UpdateGui applies the
            // mode.
            program.OnUi(() => program.Form.UpdateGui());
        }

        /// <summary>Disconnects and connects again from the menu, as a user does after an update.</summary>
        private void Reconnect()
        {
            ProgramHost.WaitFor(() => program.Status == "No device");   // the program lets the device go after an update
            // With no device, the menu click scans and connects again.
            program.Click("tsmiConnection_Click");
            WaitConnected();
        }

        /// <summary>Waits until the window shows the connected scanner with its tabs and no message box is open.</summary>
        private void WaitConnected()
        {
            // Form.Enabled is false while a message box is open, and tpScr appears only once the
            // page scanner is known.
            ProgramHost.WaitFor(() => program.Status == "Device connected" && program.OnUi(() => program.Form.Enabled && program.Field<TabControl>("tcDeviceActions").TabPages.Contains(program.Field<TabPage>("tpScr"))));
        }

        private static int RfidMode()
        {
            // The private method returns the mode through a by-reference parameter; Invoke writes
            // that value back into the args array.
            object[] args = { 0 };
            typeof(PageScanDevice).GetMethod("ExUtilsGetRfidOperationMode", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            return (int)args[0];
        }
    }
}
