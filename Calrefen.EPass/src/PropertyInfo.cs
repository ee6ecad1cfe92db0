using System;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    /// <summary>
    /// This object describes a property item which you can use to get more
    /// information or data out of. Use the type enum to get information on what types
    /// you can get.
    /// </summary>
    internal class PropertyInfo : ItemInfo
    {
        internal PropertyInfo(IntPtr handle, ItemType type, string name)
            : base(handle, type)
        {
            Name = name;
        }
        
        /// <summary>
        /// Returns the name of the property. This may be null, if this is a root.
        /// </summary>
        public String Name
        {
            get;
            private set;
        }
    }
}
