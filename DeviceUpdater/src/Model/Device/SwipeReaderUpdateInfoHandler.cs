/*
 * Relays the two firmware update callbacks of the swipe reader Dev API to .NET events. Each
 * callback wraps its arguments in a new event-args object and raises the event. When no handler is
 * subscribed, the callback is dropped without any effect.
 */
using System;

namespace DeviceUpdater.Model.Device
{
    /// <summary>
    /// Turns the swipe reader Dev API's firmware update callbacks into the device's update events.
    /// </summary>
    public class SwipeReaderUpdateInfoHandler : Calrefen.SwipeReaderDevAPI.UpdateInfoHandler
    {
        public event EventHandler<UpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        public event EventHandler<UpdateFinishedEventArgs> FirmwareUpdateFinished;

        public override void OnProgress(int percent)
        {
            if (FirmwareUpdateProgressChanged != null)
                FirmwareUpdateProgressChanged(this, new UpdateProgressChangedEventArgs(percent));
        }

        public override void OnFinished(bool success, string statusText)
        {
            if (FirmwareUpdateFinished != null)
                FirmwareUpdateFinished(this, new UpdateFinishedEventArgs(success, statusText));
        }
    }
}
