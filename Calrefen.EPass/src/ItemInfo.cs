using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Describes an item inside a native map or list: the handle of its parent and its type.
    /// </summary>
    internal class ItemInfo
    {
        internal ItemInfo(IntPtr handle, ItemType type)
        {
            Handle = handle;
            Type = type;
        }

        /// <summary>
        /// The handle of the map or list holding the item.
        /// </summary>
        public IntPtr Handle { get; private set; }

        /// <summary>
        /// The type of the item.
        /// </summary>
        public ItemType Type { get; private set; }
    }
}
