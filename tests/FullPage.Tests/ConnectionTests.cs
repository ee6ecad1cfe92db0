/*
 * Checks the connection state, the device and API identity, and what happens to scan settings
 * across a reconnect. While a device is connected, a second ConnectToDevice must raise
 * PsaException with Device_AlreadyConnected. With AutoResetEnabled off, settings made before
 * disconnecting are still there afterwards. With it on, or after ResetDevice, Resolution is back
 * to Default.
 */
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [Collection("pagescan")]
    public class ConnectionTests
    {
        [Fact]
        public void ConnectReportsDeviceAndApiInfo()
        {
            Device.Connect();
            Assert.True(Api.IsDevicePlugged());
            Assert.True(Api.IsDeviceConnected());
            var device = Api.GetDeviceInfo();
            Assert.Equal(0x1AC2, device.Vid);
            Assert.Equal(0x000F, device.Pid);
            Assert.True(device.Features.HasFlag(DeviceInfoFlags.GraphicalDisplay));
            var api = Api.GetApiInfo();
            Assert.Equal(4, api.ApiVersion);
            Assert.Equal("4.0.1.0", api.DllVersion);
            Assert.NotEmpty(api.DllCompileDate);
            Assert.Equal(Result.Device_AlreadyConnected, Assert.Throws<PsaException>(() => Api.ConnectToDevice()).Result);
        }

        [Fact]
        public void ResetAndAutoResetRestoreTheSettings()
        {
            Device.Connect();
            // Switched off first so that the Low resolution set next can still be seen after
            // reconnecting.
            Api.AutoResetEnabled = false;
            Api.SetScanSettings(new ScanSettings { Resolution = ScanResolution.Low, Visible = ScanLightFlags.Use });
            Api.DisconnectFromDevice();
            Api.ConnectToDevice();
            Assert.Equal(ScanResolution.Low, Api.GetScanSettings().Resolution);

            // AutoResetEnabled stays true when this test ends, so later connects start from
            // default settings.
            Api.AutoResetEnabled = true;
            Api.DisconnectFromDevice();
            Api.ConnectToDevice();
            Assert.Equal(ScanResolution.Default, Api.GetScanSettings().Resolution);

            Api.SetScanSettings(new ScanSettings { Resolution = ScanResolution.Low, Visible = ScanLightFlags.Use });
            // ResetDevice restores the defaults without a disconnect.
            Api.ResetDevice();
            Assert.Equal(ScanResolution.Default, Api.GetScanSettings().Resolution);
        }
    }
}
