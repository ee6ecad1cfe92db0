/*
 * Exercises DevDevice directly, without the Api: EEPROM entries, a flash file index, sensor,
 * colour and geometry calibration with copies between memory and flash, document finding and
 * clipping, MRZ OCR, offline geometry calibration and its log handler. Calibration tests use a
 * plain white 32 by 16 image from Scanner.UseImage. The clipping and OCR tests use the image from
 * Scanner.Card next to an empty 60 by 40 bitmap that stands for glass with no document. Each
 * device is disposed, and tests that set environment variables or write temporary files undo that
 * in finally blocks, so later tests in the "Scanner" collection start clean.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Calrefen.Scan;
using Xunit;

namespace Scan.Tests
{
    [Collection("Scanner")]
    public class DevDeviceTests
    {
        [Fact]
        public void KeepsEepromValuesAndFlashFiles()
        {
            using (var device = new DevDevice(null))
            {
                device.Open();
                // The serial number key holds the same text as the Device.SerialNumber property.
                Assert.Equal(device.Properties["Device.SerialNumber"], Encoding.ASCII.GetString(device.EepromGet(DevDevice.EpromKeySerialNumber)));
                Assert.Equal(3, device.EepromGet(DevDevice.EpromKeyPcbRevision).Length);
                device.EepromSet(5, new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, device.EepromGet(5));
                // The Eeprom indexer stores and returns text, while EepromSet and EepromGet work
                // with raw bytes.
                device.Eeprom[6] = "label";
                Assert.Equal("label", device.Eeprom[6]);
                device.EepromRemove(5);
                // A removed key is gone, so reading it throws.
                Assert.Throws<Calrefen.Scan.Exception>(() => device.EepromGet(5));
                device.EepromRemove(6);

                // Format empties the index, so only the two files created next exist.
                device.FlashIndex.Format();
                device.FlashIndex.SetFile("a.txt", Encoding.ASCII.GetBytes("hello"));
                device.FlashIndex.CreateFile("b.bin", 4);
                // Rewind restarts GetNext, which returns the names in creation order and null
                // after the last one.
                device.FlashIndex.Rewind();
                var names = new List<string>();
                for (string name; (name = device.FlashIndex.GetNext()) != null; )
                    names.Add(name);
                Assert.Equal(new[] { "a.txt", "b.bin" }, names);
                Assert.Equal("hello", Encoding.ASCII.GetString(device.FlashIndex.GetFileData("a.txt")));
                // CreateFile reserves the given number of zero bytes.
                Assert.Equal(new byte[4], device.FlashIndex.GetFileData("b.bin"));
                device.FlashIndex.DeleteFile("a.txt");
                Assert.False(device.FlashIndex.FileExists("a.txt"));
                Assert.Throws<Calrefen.Scan.Exception>(() => device.FlashIndex.GetFileData("a.txt"));
            }
        }

        [Fact]
        public void CalibratesFromTheTargetAndMovesCalibrationBetweenMemoryAndFlash()
        {
            string image = Scanner.UseImage(System.Drawing.Color.White, 32, 16);
            try
            {
                using (var device = new DevDevice(null))
                {
                    device.Open();
                    // A full visible calibration fills the sensor values from the white target,
                    // and a non-zero red value shows that it did.
                    device.CalibrateSensor(CalibrationFlag.Full | CalibrationFlag.Visible);
                    ushort r, g1, g2, b, hi, lo, delay;
                    device.SensorGetValues(Resolution.Full, Light.Visible, out r, out g1, out g2, out b, out hi, out lo, out delay);
                    Assert.NotEqual(0, r);
                    // The calibrated values are copied to flash and then overwritten in memory
                    // with 1 to 7. The data dump shows the overwrite, and copying flash back
                    // restores the original red value.
                    device.SensorMemoryToFlash();
                    device.SensorSetValues(Resolution.Full, Light.Visible, 1, 2, 3, 4, 5, 6, 7);
                    Assert.Contains("0 1 1 2 3 4 5 6 7", device.SensorGetData());
                    device.SensorFlashToMemory();
                    device.SensorGetValues(Resolution.Full, Light.Visible, out ushort r2, out g1, out g2, out b, out hi, out lo, out delay);
                    Assert.Equal(r, r2);

                    device.CalibrateColor();
                    // The white profile has the 32-pixel width of the target and keeps its white.
                    using (var profile = device.ColorMemoryToBitmap(Resolution.Full, Light.Visible, CalibColor.White, LightConfig.Both))
                    {
                        Assert.Equal(32, profile.Width);
                        Assert.Equal(System.Drawing.Color.White.ToArgb(), profile.GetPixel(3, 3).ToArgb());
                    }
                    device.ColorClearInMemory(Resolution.Full, Light.Visible, CalibColor.White, LightConfig.Both);
                    // After clearing, there is no profile left in memory to turn into a bitmap.
                    Assert.Throws<Calrefen.Scan.Exception>(() => device.ColorMemoryToBitmap(Resolution.Full, Light.Visible, CalibColor.White, LightConfig.Both));

                    device.CalibrateGeometry();
                    // The geometry copied to flash survives the TargetWidthPx=1 set in memory:
                    // copying flash back brings 32 back.
                    device.GeometryMemoryToFlash(true);
                    Assert.Contains("TargetWidthPx=32", device.GeometryGetCalibration());
                    device.GeometrySetCalibration("TargetWidthPx=1");
                    device.GeometryFlashToMemory(true);
                    Assert.Contains("TargetWidthPx=32", device.GeometryGetCalibration());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_SCAN_IMAGE", null);
                File.Delete(image);
            }
        }

        [Fact]
        public void FindsAndClipsTheDocumentOfAnImage()
        {
            using (var device = new DevDevice(null))
            using (var card = Scanner.Card())
            using (var glass = new Bitmap(60, 40))
            {
                // The card image has a document to find and the blank glass has none, so
                // ClipDocument later returns null for the glass.
                Assert.True(device.FindDocumentClipping(card, Resolution.Full, false));
                Assert.False(device.FindDocumentClipping(glass, Resolution.Full, false));
                using (var document = device.ClipDocument(card, true))
                {
                    // The clip is 30 by 20, with red near its top-left and blue in its
                    // bottom-right corner.
                    Assert.Equal(new Size(30, 20), document.Size);
                    Assert.Equal(System.Drawing.Color.Red.ToArgb(), document.GetPixel(2, 3).ToArgb());
                    Assert.Equal(System.Drawing.Color.Blue.ToArgb(), document.GetPixel(29, 19).ToArgb());
                }
                Assert.Null(device.ClipDocument(glass, true));
            }
        }

        [Fact]
        public void ReadsTheMrzOfTheDocumentInTheImage()
        {
            string document = Path.GetTempFileName();
            File.WriteAllText(document, "I<UTOD231458907<<<<<<<<<<<<<<<\n7408122F1204159UTO<<<<<<<<<<<6\nERIKSSON<<ANNA<MARIA<<<<<<<<<<\n");
            Environment.SetEnvironmentVariable("STUB_SCAN_MRZ", document);
            try
            {
                using (var device = new DevDevice(null))
                using (var card = Scanner.Card())
                using (var glass = new Bitmap(60, 40))
                {
                    int angle;
                    // The result is the file's text without its trailing newline; the angle out
                    // value is not checked, and the glass with no document makes OCR throw.
                    Assert.Equal(File.ReadAllText(document).TrimEnd(), device.OcrOnMrz(card, 1, false, out angle, 27500, 27500));
                    Assert.Throws<Calrefen.Scan.Exception>(() => device.OcrOnMrz(glass, 1, false, out angle, 27500, 27500));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_SCAN_MRZ", null);
                File.Delete(document);
            }
        }

        [Fact]
        public void CalibratesGeometryOfflineFromAnImageOrItsValues()
        {
            using (var card = Scanner.Card())
                Assert.Equal("TargetWidthPx=60 TargetHeightPx=40 PaneWidthMm=2 PaneHeightMm=1", DevDevice.GeometryCalibrateOffline(card, true));
            // 2750 and 1375 pixels map to 100 and 50 mm, which is 27.5 pixels per millimetre both
            // ways, the same as the 27500 per metre passed to OcrOnMrz.
            Assert.Contains("PaneWidthMm=100 PaneHeightMm=50", DevDevice.GeometryCalibrateOfflineText("TargetWidthPx=2750 TargetHeightPx=1375"));
            // Text without the target pixel sizes is refused.
            Assert.Throws<Calrefen.Scan.Exception>(() => DevDevice.GeometryCalibrateOfflineText("PaneWidthMm=100"));
        }

        [Fact]
        public void GivesTheColourProfileInFlashAsJpeg()
        {
            string image = Scanner.UseImage(System.Drawing.Color.White, 32, 16);
            try
            {
                using (var device = new DevDevice(null))
                {
                    device.Open();
                    device.CalibrateColor();
                    device.ColorMemoryToFlash(true);
                    byte[] jpeg = device.ColorFlashToJpeg(Resolution.Full, Light.Visible, CalibColor.White, LightConfig.Both, true);
                    // The JPEG begins with FF D8 and decodes to the 32 by 16 target size.
                    Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
                    using (var decoded = new Bitmap(new MemoryStream(jpeg)))
                        Assert.Equal(new Size(32, 16), decoded.Size);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_SCAN_IMAGE", null);
                File.Delete(image);
            }
        }

        [Fact]
        public void KeepsItsDsmLogHandlerAliveForTheDevice()
        {
            var messages = new List<string>();
            using (var device = new DevDevice(null))
            {
                device.SetDsmLogHandler(m => messages.Add(m));
                // The forced collections run before Open logs, so the "opened" message still
                // arriving shows the handler stays reachable through the device.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                device.Open();
            }
            Assert.Contains(messages, m => m.Contains("opened"));
        }
    }
}
