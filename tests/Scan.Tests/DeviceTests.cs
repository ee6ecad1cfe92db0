/*
 * Tests how Device handles are opened, by a null serial for the first scanner or by serial number,
 * how property writes show through a second handle, what a device reports when none is plugged,
 * and that licence storage is refused. The class joins the Scanner collection, so its tests never
 * run in parallel with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calrefen.Scan;
using Xunit;

namespace Scan.Tests
{
    [Collection("Scanner")]
    public class DeviceTests
    {
        [Fact]
        public void OpensFirstAndIdentifiedDeviceAndKeepsWrittenProperties()
        {
            using (var first = new Device(null))
            {
                Dictionary properties = first.Properties;
                // The write goes through a Dictionary fetched once, and the assertion below reads
                // it back through a new Properties access.
                properties["Settings.Stream.Enabled"] = "0";
                string serial = properties["Device.SerialNumber"];
                Assert.Matches(@"^\d+\.\d+$", properties["Firmware.FirmwareVersion"]);
                Assert.Equal("0", first.Properties["Settings.Stream.Enabled"]);
                // Entries are read as KeyValuePair items through Cast; the list contains both the
                // written key and the firmware keys.
                var keys = first.Properties.Cast<KeyValuePair<string, string>>().Select(p => p.Key).ToList();
                Assert.Contains("Settings.Stream.Enabled", keys);
                Assert.Contains("Firmware.CompileDate", keys);

                // Runtime properties belong to the library, not to a device; the module version
                // must match digits.digits, for example 1.4.
                Runtime.Properties["Settings.Application"] = "Scan.Tests";
                var runtime = Runtime.Properties.Cast<KeyValuePair<string, string>>().ToDictionary(p => p.Key, p => p.Value);
                Assert.Equal("Scan.Tests", runtime["Settings.Application"]);
                Assert.Matches(@"^\d+\.\d+$", runtime["Module.FileVersion"]);

                // The serial read from the first handle opens a second handle, which still sees
                // the stream setting written through the first.
                using (var identified = new Device(serial))
                {
                    Assert.True(identified.Plugged);
                    Assert.Equal("0", identified.Properties["Settings.Stream.Enabled"]);
                }
                // An unknown serial fails in the constructor with Result.InvalidArgument.
                Assert.Equal(Result.InvalidArgument, Assert.Throws<ApiException>(() => new Device("no-such-scanner")).Result);
            }
        }

        [Fact]
        public void HandsOutADeviceWhenNoneIsPluggedThatReportsItselfUnplugged()
        {
            // While STUB_DEVICES is set to pagescan, Device(null) still returns an object, but its
            // Plugged is false.
            Environment.SetEnvironmentVariable("STUB_DEVICES", "pagescan");
            var states = new List<CommState>();
            try
            {
                using (var device = new Device(null))
                {
                    device.RaiseStateEvent += (s, e) => states.Add(e.State);
                    Assert.False(device.Plugged);
                    device.Open();
                    // Pump handles events until the single state event arrives or three seconds
                    // pass; it does not throw on timeout.
                    Scanner.Pump(() => states.Count == 1);
                    Assert.Equal(CommState.Unplugged, device.State);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_DEVICES", null);
            }
            Assert.Equal(new[] { CommState.Unplugged }, states.ToArray());
        }

        [Fact]
        public void LicenceStoreIsRefusedAndNoLicenceExists()
        {
            using (var device = new Device(null))
            {
                device.Open();
                // Store fails with Result.Fail, and the empty Guids list agrees with Exists
                // returning false and Retrieve throwing.
                Assert.Equal(Result.Fail, Assert.Throws<ApiException>(() => device.License.Store("licence text")).Result);
                Assert.Empty(device.License.Guids);
                Assert.False(device.License.Exists(Guid.Empty));
                Assert.Throws<ApiException>(() => device.License.Retrieve(Guid.Empty));
            }
        }
    }
}
