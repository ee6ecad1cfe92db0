/*
 * Event argument types for device update notifications. One carries whether an update finished
 * successfully plus an optional status text. The other carries a progress value, which IconDevice
 * fills as a whole percent.
 */
using DeviceUpdater.Utils;
using System;
using System.Windows.Forms;

namespace DeviceUpdater.Model.Device
{
    public class UpdateFinishedEventArgs : EventArgs
    {
        private bool successfull;
        private string statusText;

        public string StatusText
        {
            get
            {
                return statusText;
            }
        }

        public bool Successfull
        {
            get
            {
                return successfull;
            }
        }

        /// <summary>
        /// This overload stores an empty status text rather than null.
        /// </summary>
        public UpdateFinishedEventArgs(bool Successful)
        {
            this.successfull = Successful;
            this.statusText = "";
        }

        public UpdateFinishedEventArgs(bool Successful, string StatusText)
        {
            this.successfull = Successful;
            this.statusText = StatusText;
        }
    }

    public class UpdateProgressChangedEventArgs : EventArgs
    {
        private int progressValue;

        public int ProgressValue
        {
            get
            {
                return progressValue;
            }
        }

        public UpdateProgressChangedEventArgs(int ProgressValue)
        {
            this.progressValue = ProgressValue;
        }
    }
}
