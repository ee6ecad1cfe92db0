/*
 * Exercises device utilities: the clock and battery, typed property lookup with defaults,
 * firmware, device and configuration updates, and the licence store. Values that come from
 * environment variables are set through Device.Set and cleared again, so later tests see the plain
 * device.
 */
using System;
using System.Text;
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [Collection("pagescan")]
    public class DeviceTests
    {
        [Fact]
        public void ClockBatteryAndProperties()
        {
            Device.Connect();
            Api.SetRealTimeClock(new DateTime(2030, 1, 2, 3, 4, 5));
            // The ten-second window allows for time passing between setting the clock and reading
            // it.
            Assert.InRange(Api.GetRealTimeClock(), new DateTime(2030, 1, 2, 3, 4, 5), new DateTime(2030, 1, 2, 3, 4, 15));
            Device.Set("STUB_BATTERY", "42");
            Assert.Equal(42, Api.GetBatteryChargeLevel());
            Device.Set("STUB_BATTERY", null);

            Assert.Equal("PS0000001", Api.GetProperty(PropertyKey.DeviceSerialNumber));
            // The second argument is returned when a key has no value, as the
            // DeviceIlluminationVariant line shows.
            Assert.Equal("4.0", Api.GetProperty(PropertyKey.ApiVersionString, "none"));
            Assert.Equal("none", Api.GetProperty(PropertyKey.DeviceIlluminationVariant, "none"));
            Assert.Equal(1, Api.GetProperty(PropertyKey.DeviceSupportGraphicalDisplay, -1));
            Assert.Equal(0x1AC2u, Api.GetProperty(PropertyKey.DeviceVid, 0u));
            // DeviceVid does hold a value, yet asking for it as a double still yields the 1.5
            // default.
            Assert.Equal(1.5, Api.GetProperty(PropertyKey.DeviceVid, 1.5));
        }

        [Fact]
        public void FirmwareDeviceUpdatesAndPentaConfig()
        {
            Device.Connect();
            // The firmware text carries FirmwareVersion=2.5, which GetDeviceInfo reports split as
            // Version 2 and Number 5.
            Api.UpdateFirmware(Encoding.ASCII.GetBytes(":020000040000FA\nFirmwareVersion=2.5\n:00000001FF\n"));
            var info = Api.GetDeviceInfo();
            Assert.Equal(2, info.Version);
            Assert.Equal(5, info.Number);
            Api.UpdateDevice(DeviceUpdateType.Firmware, Encoding.ASCII.GetBytes("FirmwareVersion=2.6"));
            Api.UpdateDevice(DeviceUpdateType.Configuration, Encoding.ASCII.GetBytes("FirmwareVersion=7.1"));
            Api.UpdateDevice(DeviceUpdateType.Bootloader, Encoding.ASCII.GetBytes("BootloaderVersion=1.2"));
            // Only the Firmware update sets this string: the Configuration payload's
            // FirmwareVersion=7.1 and the bootloader update leave it at 2.6.0.0.
            Assert.Equal("2.6.0.0", Api.GetProperty(PropertyKey.DeviceFirmwareVersionString));
            // A payload made only of the end record is refused.
            Assert.Throws<PsaException>(() => Api.UpdateFirmware(Encoding.ASCII.GetBytes(":00000001FF")));

            Assert.Contains("<configuration>", Encoding.ASCII.GetString(Api.GetPentaConfig()));
            var config = Encoding.ASCII.GetBytes("<?xml version=\"1.0\"?>\r\n<configuration><led>green</led></configuration>\r\n");
            Api.SetPentaConfig(config);
            Assert.Equal(config, Api.GetPentaConfig());
            // Text that is not a configuration document is refused, and the earlier round trip
            // shows accepted bytes come back unchanged.
            Assert.Throws<PsaException>(() => Api.SetPentaConfig(Encoding.ASCII.GetBytes("garbage")));
        }

        [Fact]
        public void LicencesAreRefused()
        {
            Device.Connect();
            var guid = Guid.NewGuid();
            // Every licence call is refused, so Exists is false and Guids stays empty.
            Assert.Throws<PsaException>(() => Api.License.Store("LICENSE " + guid));
            Assert.False(Api.License.Exists(guid));
            Assert.Throws<PsaException>(() => Api.License.Retrieve(guid));
            Assert.Throws<PsaException>(() => Api.License.Remove(guid));
            Assert.Empty(Api.License.Guids);
        }
    }
}
