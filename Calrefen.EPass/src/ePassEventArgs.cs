using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Internal event argument class.
    /// </summary>
    internal class ePassEventArgs : EventArgs
    {
        PropertyObject _obj;

        internal ePassEventArgs(IntPtr handle)
        {
            _obj = new PropertyObject(handle, ItemType.Map, false);
        }

        /// <summary>
        /// The object created by the event.
        /// </summary>
        public PropertyObject Object { get { return _obj; } }
    }
};
