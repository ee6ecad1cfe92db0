/*
 * Takes snapshots through Device.Snapshot and checks the image, the order of the lights, the
 * resolution and millimetre figures, the clipped document and face, and the image log folder. It
 * also checks that feedback settings survive Perform. Input images are BMP files named in
 * STUB_SCAN_IMAGE by Scanner.UseImage or Scanner.SnapCard. After each snapshot the variable is
 * cleared and the file is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calrefen.Scan;
using Xunit;

namespace Scan.Tests
{
    [Collection("Scanner")]
    public class SnapshotTests
    {
        [Fact]
        public void TakesASnapshotWithEachLightAndReportsItsResolution()
        {
            // The 64x48 blue BMP becomes the image that each light returns.
            string image = Scanner.UseImage(System.Drawing.Color.Blue, 64, 48);
            var snapshots = new List<SnapshotEventArgs>();
            bool completed = false;
            try
            {
                using (var device = new Device(null))
                {
                    device.RaiseSnapshotEvent += (s, e) => snapshots.Add(e);
                    device.RaiseSnapshotCompletedEvent += (s, e) => completed = true;
                    // Before Open, Perform fails with Result.DeviceNotGood.
                    Assert.Equal(Result.DeviceNotGood, Assert.Throws<ApiException>(() => device.Snapshot.Perform()).Result);
                    device.Open();
                    // With every light enabled, one snapshot event arrives per light, and Pump
                    // waits for the separate completion event.
                    foreach (Snapshot.Light light in device.Snapshot.Lights)
                        light.Enabled = true;
                    device.Snapshot.Resolution = Resolution.Half;
                    device.Snapshot.Perform();
                    Scanner.Pump(() => completed);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_SCAN_IMAGE", null);
                File.Delete(image);
            }
            Assert.True(completed);
            Assert.Equal(new[] { Light.Infrared, Light.Visible, Light.Ultraviolet }, snapshots.ConvertAll(s => s.Light).ToArray());
            foreach (SnapshotEventArgs snapshot in snapshots)
            {
                // Resolution.Half does not shrink the bitmap: it stays 64 by 48 pixels and blue.
                Assert.Equal(64, snapshot.Bitmap.Width);
                Assert.Equal(48, snapshot.Bitmap.Height);
                Assert.Equal(System.Drawing.Color.Blue.ToArgb(), snapshot.Bitmap.GetPixel(10, 10).ToArgb());
                // These figures agree. Reading 13750 as 13.75 pixels per millimetre gives 13.75 ×
                // 25.4 = 349.25 dots per inch, and 64 px / 13.75 ≈ 4.655 mm for the unclipped
                // width.
                Assert.Equal(13750, snapshot.ScanResolution.X);
                Assert.Equal(349.25, snapshot.Bitmap.HorizontalResolution, 1);
                Assert.Equal(64 / 13.75, snapshot.GetClippedMillimeters(Clipping.None).X, 3);
            }
        }

        [Fact]
        public void SnapshotCarriesTheClippedDocumentAndFaceItAskedFor()
        {
            // With document clipping, Bitmap is the clipped document object itself, sized to the
            // card's blue rectangle, and the face arrives as a separate bitmap.
            SnapshotEventArgs snapshot = Scanner.SnapCard(ScanFlags.DocumentClipping | ScanFlags.FaceClipping);

            Assert.True(snapshot.IsDocumentClipped);
            Assert.Same(snapshot.ClippedDocument, snapshot.Bitmap);
            Assert.Equal(new System.Drawing.Size(30, 20), snapshot.ClippedDocument.Size);
            Assert.Equal(new System.Drawing.Size(8, 10), snapshot.ClippedFace.Size);
            // This snapshot has 27.5 pixels per millimetre, twice the 13.75 seen with
            // Resolution.Half, so the 30 px document is about 1.091 mm wide.
            Assert.Equal(30 / 27.5, snapshot.GetClippedMillimeters(Clipping.Document).X, 3);
            // Pixel (4, 5) lies near the middle of the 8x10 face, which is red on the card.
            Assert.True(snapshot.ClippedFace.GetPixel(4, 5).R > 200);
            // Without clipping flags, no clipped document is produced.
            Assert.Null(Scanner.SnapCard(ScanFlags.None).ClippedDocument);
        }

        [Fact]
        public void ImageLogKeepsTheSnapshotImagesInItsFolder()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scan-tests-" + Guid.NewGuid().ToString("N"))).FullName;
            // A folder that does not exist is rejected with exactly this Exception type, because
            // Assert.Throws accepts no subclass.
            Assert.Throws<Calrefen.Scan.Exception>(() => DevDevice.ImageLogEnable(Path.Combine(folder, "missing")));
            DevDevice.ImageLogEnable(folder);
            Scanner.SnapCard(ScanFlags.None);
            DevDevice.ImageLogDisable();
            // Only the snapshot taken while logging was on can leave a file, so the folder must
            // hold exactly one.
            Scanner.SnapCard(ScanFlags.None);

            string logged = Directory.GetFiles(folder).Single();
            // SnapCard enables only visible light, which gives the single visible.bmp file; point
            // (30, 20) lies inside the blue document, which spans x 10 to 39 and y 5 to 24.
            Assert.EndsWith("visible.bmp", logged);
            using (var image = new System.Drawing.Bitmap(logged))
                Assert.Equal(System.Drawing.Color.Blue.ToArgb(), image.GetPixel(30, 20).ToArgb());
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FeedbackRequestKeepsTheWrittenSettings()
        {
            var log = new List<string>();
            LogEventHandler onLog = (s, e) => log.Add(e.Message);
            // The level is set and the handler attached before the device opens; the finally block
            // detaches the handler so later tests do not add to this list.
            Runtime.MaxLogLevel = LogLevel.Info;
            Runtime.RaiseLogEvent += onLog;
            try
            {
                using (var device = new Device(null))
                {
                    device.Open();
                    device.Feedback.Reset();
                    device.Feedback.Buzzer.Volume = 40;
                    device.Feedback.Buzzer.Frequency = 2000;
                    device.Feedback.Buzzer.DutyCycle = 50;
                    device.Feedback.Led.Color = Color.Green;
                    device.Feedback.Led.Usage = LedUsage.Pulsed;
                    device.Feedback.Led.Duration = 300;
                    // Perform must not change the settings: every written value reads back
                    // unchanged afterwards.
                    device.Feedback.Perform();

                    Assert.Equal(40, device.Feedback.Buzzer.Volume);
                    Assert.Equal(2000, device.Feedback.Buzzer.Frequency);
                    Assert.Equal(50, device.Feedback.Buzzer.DutyCycle);
                    Assert.Equal(Color.Green, device.Feedback.Led.Color);
                    Assert.Equal(LedUsage.Pulsed, device.Feedback.Led.Usage);
                    Assert.Equal(300, device.Feedback.Led.Duration);
                }
            }
            finally
            {
                Runtime.RaiseLogEvent -= onLog;
            }
            // The log lines are checked only after the device is disposed and the handler is
            // removed; they carry the volume, frequency and duration that were written.
            Assert.Contains(log, m => m.Contains("buzzer: volume 40, 2000 Hz"));
            Assert.Contains(log, m => m.Contains("LED: colour 2, 300 ms"));
        }
    }
}
