/*
 * Pins a managed byte array so the garbage collector cannot move it while native code uses it
 * through a raw pointer. A caller creates the struct, passes DataPointer to the native call and
 * calls Free once that call returns. Until Free is called, the array stays fixed in memory.
 */
using System;
using System.Runtime.InteropServices;

namespace Calrefen.EPass
{
    /// <summary>
    /// A wrapper for pinned arrays for pinvoke calls
    /// </summary>
    internal struct NativeArray
    {
        private GCHandle pinnedArray;
        private IntPtr address;

        /// <summary>
        /// Constructor that prepares a byte array for native calls by pinning the followin array in memory.
        /// After the pinvoke call has returned Free() must be called in order to release the object allowing the garbage collector to work normally.
        /// </summary>
        /// <param name="bytes">The byte array that shall be used in a pinvoke call</param>
        internal NativeArray(byte[] bytes)
        {
            // The address is read once here and stays valid only while the handle is allocated, so
            // DataPointer must not be used after Free.
            pinnedArray = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            address = pinnedArray.AddrOfPinnedObject();
        }

        /// <summary>
        /// Returns the pointer to the first element of the arrax that can be used to pass the array to a native function
        /// </summary>
        internal IntPtr DataPointer
        {
            get { return address; }
        }

        /// <summary>
        /// Releases the pinned array; must be called after the corresponding native function call has been performed
        /// </summary>
        internal void Free()
        {
            pinnedArray.Free();
        }

    }
}
