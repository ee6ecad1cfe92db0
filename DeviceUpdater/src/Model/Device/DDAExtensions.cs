/*
 * Reports whether any currently enumerated DDA device path starts with the given prefix; the
 * device instance itself is not consulted.
 */
using System;
using System.Linq;
using Calrefen.DDA;

namespace DeviceUpdater.Model.Device
{
    public static class DDAExtensions
    {
        public static bool IsPlugged(this DDADevice device, string devicePath)
        {
            bool plugged = DDADeviceManager.EnumDevices().Where(x => x.StartsWith(devicePath)).Any();

            return plugged;
        }
    }
}
