/*
 * Event data holding one read-only flag, fixed by the constructor.
 */
using System;

namespace DeviceUpdater.Controller
{
    internal class DeviceConnectionEventArgs : EventArgs
    {
        private bool status;

        public bool Status
        {
            get { return status; }
        }

        public DeviceConnectionEventArgs(bool Status)
        {
            status = Status;
        }
    }
}
