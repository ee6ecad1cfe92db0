using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Describes an item at a position of a native list.
    /// </summary>
    internal class IndexedInfo : ItemInfo
    {
        internal IndexedInfo(IntPtr handle, ItemType type, int index)
            : base(handle, type)
        {
            Index = index;
        }

        /// <summary>
        /// The position of the item in its list.
        /// </summary>
        public int Index { get; private set; }
    }
}
