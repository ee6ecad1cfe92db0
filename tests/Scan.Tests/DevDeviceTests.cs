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
    public class DevDeviceTests
    {
        [Fact]
        public void KeepsEepromValuesAndFlashFiles()
        {
            using (var device = new DevDevice(null))
            {
                device.Open();
                Assert.Equal(device.Properties["Device.SerialNumber"], Encoding.ASCII.GetString(device.EepromGet(DevDevice.EpromKeySerialNumber)));
                Assert.Equal(3, device.EepromGet(DevDevice.EpromKeyPcbRevision).Length);
                device.EepromSet(5, new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, device.EepromGet(5));
                device.Eeprom[6] = "label";
                Assert.Equal("label", device.Eeprom[6]);
                device.EepromRemove(5);
                Assert.Throws<Calrefen.Scan.Exception>(() => device.EepromGet(5));
                device.EepromRemove(6);

                device.FlashIndex.Format();
                device.FlashIndex.SetFile("a.txt", Encoding.ASCII.GetBytes("hello"));
                device.FlashIndex.CreateFile("b.bin", 4);
                device.FlashIndex.Rewind();
                var names = new List<string>();
                for (string name; (name = device.FlashIndex.GetNext()) != null; )
                    names.Add(name);
                Assert.Equal(new[] { "a.txt", "b.bin" }, names);
                Assert.Equal("hello", Encoding.ASCII.GetString(device.FlashIndex.GetFileData("a.txt")));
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
                    device.CalibrateSensor(CalibrationFlag.Full | CalibrationFlag.Visible);
                    ushort r, g1, g2, b, hi, lo, delay;
                    device.SensorGetValues(Resolution.Full, Light.Visible, out r, out g1, out g2, out b, out hi, out lo, out delay);
                    Assert.NotEqual(0, r);
                    device.SensorMemoryToFlash();
                    device.SensorSetValues(Resolution.Full, Light.Visible, 1, 2, 3, 4, 5, 6, 7);
                    Assert.Contains("0 1 1 2 3 4 5 6 7", device.SensorGetData());
                    device.SensorFlashToMemory();
                    device.SensorGetValues(Resolution.Full, Light.Visible, out ushort r2, out g1, out g2, out b, out hi, out lo, out delay);
                    Assert.Equal(r, r2);

                    device.CalibrateColor();
                    using (var profile = device.ColorMemoryToBitmap(Resolution.Full, Light.Visible, CalibColor.White, LightConfig.Both))
                    {
                        Assert.Equal(32, profile.Width);
                        Assert.Equal(System.Drawing.Color.White.ToArgb(), profile.GetPixel(3, 3).ToArgb());
                    }
                    device.ColorClearInMemory(Resolution.Full, Light.Visible, CalibColor.White, LightConfig.Both);
                    Assert.Throws<Calrefen.Scan.Exception>(() => device.ColorMemoryToBitmap(Resolution.Full, Light.Visible, CalibColor.White, LightConfig.Both));

                    device.CalibrateGeometry();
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
        public void KeepsItsDsmLogHandlerAliveForTheDevice()
        {
            var messages = new List<string>();
            using (var device = new DevDevice(null))
            {
                device.SetDsmLogHandler(m => messages.Add(m));
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                device.Open();
            }
            Assert.Contains(messages, m => m.Contains("opened"));
        }
    }
}
