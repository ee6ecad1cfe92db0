/*
 * Wraps a native item handle together with its item type. Instances either receive a handle
 * directly or obtain one by asking the native layer for a named map property or an indexed list
 * entry. Dispose releases the handle unless the object was marked unmanaged.
 */
using System;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    public class PropertyObject : IDisposable
    {
        internal PropertyObject(ItemType type)
        {
            Handle = IntPtr.Zero;
            Type = type;
        }

        /// <summary>
        /// When unmanaged is true, Dispose leaves the handle alone and the native side keeps
        /// ownership.
        /// </summary>
        internal PropertyObject(IntPtr handle, ItemType type, Boolean unmanaged = false) 
        {
            Handle = handle;
            Type = type;
            Unmanaged = unmanaged;
        }

        internal PropertyObject(PropertyInfo info)
        {
            var handle = IntPtr.Zero;
            // AssertApi3 checks the native result. If the lookup fails, construction stops and
            // Handle is never assigned.
            ePassNative.AssertApi3(ePassNative.ePassMapGetPropertyHandle(info.Handle, info.Name, ref handle));
            Handle = handle;
            Type = info.Type;
        }

        internal PropertyObject(IndexedInfo info)
        {
            var handle = IntPtr.Zero;
            ePassNative.AssertApi3(ePassNative.ePassListGetIndexedHandle(info.Handle, info.Index, ref handle));
            Handle = handle;
            Type = info.Type;
        }

        public IntPtr Handle { get; protected set; }
        public ItemType Type { get; private set; }
        internal Boolean Unmanaged { get; private set; }

        public void Dispose()
        {
            // Zeroing the handle after destroying it makes a second Dispose call do nothing.
            if(!Unmanaged && Handle != IntPtr.Zero) { ePassNative.ePassDestroyHandle(Handle); Handle = IntPtr.Zero; }
        }

        public Int32 Size
        {
            get
            {
                ItemType type = ItemType.None;
                Int32 size = 0;
                // The native call also fills in the type, but only the size is returned.
                ePassNative.AssertApi3(ePassNative.ePassItemGetInfo(Handle, ref type, ref size));
                return size;
            }
        }

    }
}
