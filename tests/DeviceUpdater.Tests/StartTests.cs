using System.IO;
using DeviceUpdater.Controller;
using DeviceUpdater.Properties;
using Xunit;

namespace DeviceUpdater.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartSearchesFindsNoDeviceAndSavesTheChosenFoldersOnClose()
        {
            string folder = Path.Combine(Path.GetTempPath(), "DeviceUpdater.Tests.firmware");
            using (ProgramHost program = new ProgramHost("none"))
            {
                Assert.Equal(CallMode.Normal, MainController.CallMode);
                Assert.Equal("No device", program.Status);
                Assert.Null(program.Controller.Device);

                // what the firmware file dialog keeps of the user's choice
                Settings.Default.FirmwareOpenDirectory = folder;
                Assert.Equal(0, program.Close());
            }
            Assert.Equal(folder, new Settings().FirmwareOpenDirectory);
        }
    }
}
