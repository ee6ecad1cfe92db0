namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// The QueueBuster devices that the DDA device filter passes as BGR\ paths.
    /// </summary>
    internal class QueueBusterDevice : DDevApiDevice
    {
        public QueueBusterDevice()
            : base(@"BGR\*", @"BGR\")
        {
            this.deviceType = CalrefenDeviceTypes.QueueBusterDevice;
            this.deviceTypeNames = new string[] { "QueueBuster" };

            this.vid = 0x1ADE;
        }
    }
}
