/*
 * Runs the device's events through the event loop: state, document and MRZ events come from an MRZ
 * file named in STUB_SCAN_MRZ, and progress events come from firmware updates. Each wait uses
 * Scanner.Pump, which keeps handling events until a predicate holds or a timeout passes. Pump
 * never throws, so the assertions that follow are what detect a missing event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Calrefen.Scan;
using Xunit;

namespace Scan.Tests
{
    [Collection("Scanner")]
    public class EventTests
    {
        [Fact]
        public void DispatchesStateDocumentAndMrzEvents()
        {
            const string mrz = "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<\nL898902C36UTO7408122F1204159ZE184226B<<<<<10";
            string document = Path.GetTempFileName();
            // The file holds the MRZ followed by a newline, but each MRZ event must carry the text
            // without that newline.
            File.WriteAllText(document, mrz + "\n");
            Environment.SetEnvironmentVariable("STUB_SCAN_MRZ", document);
            var states = new List<CommState>();
            var documents = new List<bool>();
            var mrzs = new List<string>();
            try
            {
                using (var device = new Device(null))
                {
                    device.RaiseStateEvent += (s, e) => states.Add(e.State);
                    device.RaiseDocumentEvent += (s, e) => documents.Add(e.Present);
                    device.RaiseMrzEvent += (s, e) => mrzs.Add(e.Mrz);
                    device.Open();
                    // Open alone yields the first MRZ event; RequestMrz then reads the same file a
                    // second time.
                    Scanner.Pump(() => mrzs.Count == 1);
                    device.RequestMrz();
                    Scanner.Pump(() => mrzs.Count == 2);
                    // After the file is deleted, a document event reports absence, the second
                    // entry after the earlier true.
                    File.Delete(document);
                    Scanner.Pump(() => documents.Count == 2);
                    // With no document present, requesting an MRZ throws.
                    Assert.Throws<ApiException>(() => device.RequestMrz());
                    device.Close();
                    // Close produces the third and last state change.
                    Scanner.Pump(() => states.Count == 3);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_SCAN_MRZ", null);
            }
            Assert.Equal(new[] { CommState.Pending, CommState.Good, CommState.Unplugged }, states.ToArray());
            Assert.Equal(new[] { true, false }, documents.ToArray());
            Assert.Equal(new[] { mrz, mrz }, mrzs.ToArray());
        }

        [Fact]
        public void UpdatesFirmwareWithProgressAndRefusesAnUnrecognisedImage()
        {
            using (var device = new Device(null))
            {
                var progress = new List<ProgressEventArgs>();
                device.RaiseProgressEvent += (s, e) => progress.Add(e);
                device.Open();
                Dictionary before = device.Properties;
                // The current firmware metadata is kept in the same key=value form as the update
                // text, so it can be written back at the end.
                byte[] previous = Encoding.ASCII.GetBytes("FirmwareVersion=" + before["Firmware.FirmwareVersion"] +
                    " CompileDate=" + before["Firmware.CompileDate"] + " CompileTime=" + before["Firmware.CompileTime"]);
                device.UpdateFirmware(Encoding.ASCII.GetBytes(":FW-Version_ 3.7\nFirmwareVersion=3.7\nCompileDate=2024-05-01\nCompileTime=10:20:30\n"));
                // Firmware updates get a 5000 ms wait, which ends at the first progress event
                // whose result is not Pending.
                Scanner.Pump(() => progress.Any(p => p.Result != Result.Pending), 5000);
                Assert.Equal(Result.Success, progress.Last().Result);
                Assert.Equal(progress.Last().MaximumStep, progress.Last().CurrentStep);
                Assert.All(progress.Take(progress.Count - 1), p => Assert.Equal(Result.Pending, p.Result));
                // Comparing the steps with their sorted copy checks that CurrentStep never
                // decreases: 0, 1, 1, 3 passes, and 0, 2, 1 fails.
                Assert.Equal(progress.Select(p => p.CurrentStep).OrderBy(s => s), progress.Select(p => p.CurrentStep));
                Assert.Contains("3.7", Runtime.ProgressMessage);
                Assert.Equal("3.7", device.Properties["Firmware.FirmwareVersion"]);
                Assert.Equal("2024-05-01", device.Properties["Firmware.CompileDate"]);

                progress.Clear();
                // An empty image ends with Result.Fail and leaves the version from the previous
                // update unchanged.
                device.UpdateFirmware(new byte[0]);
                Scanner.Pump(() => progress.Any(p => p.Result != Result.Pending), 5000);
                Assert.Equal(Result.Fail, progress.Last().Result);
                Assert.Equal("3.7", device.Properties["Firmware.FirmwareVersion"]);

                progress.Clear();
                device.UpdateFirmware(previous);   // the scanner's state is the process's: leave it as found
                // The result of this restoring update is not asserted.
                Scanner.Pump(() => progress.Any(p => p.Result != Result.Pending), 5000);
            }
        }
    }
}
