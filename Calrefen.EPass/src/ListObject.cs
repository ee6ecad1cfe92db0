using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// The ePassApi3 can store objects in maps and lists.
    /// This object is used to store lists. List Objects are fixed sized objects.
    /// It will internally manage native references. The native objects will be deleted if the
    /// object is destructed.
    /// <para></para>
    /// Lists and Maps can store any object in them except strings, these are stored as blobs in native APIs.
    /// To retreive these, the proper get functions should be used getBlob(). To access a character based representation,
    /// use the java.lang.String default constructor to create a string from the retreived data with proper encoding for your
    /// message digest algorithm.
    /// </para>
    /// </summary>
    public class ListObject : PropertyObject
    {
        /// <summary>
        /// <para>
        /// The object identifier for the native extension for a ListObject type.
        /// </para>
        /// </summary>
        public const string IDENTIFIER = "List";

        /// <summary>
        /// <para>
        /// Creates a new ListObject, an object containing an indexed fixed sized list of items.
        /// It can be used to set functions that take a ListObject.
        /// </para>
        /// </summary>
        public ListObject() : base(ItemType.List)
        {
            IntPtr handle = IntPtr.Zero;
            ePassNative.AssertApi3(ePassNative.ePassGetHandle(IDENTIFIER, 0, ref handle));
            Handle = handle;
        }

        internal ListObject(IntPtr handle) : base(handle, ItemType.List, false) { }

        /// <summary>
        /// <para>
        /// Creates a new ListObject by attaching it to an existing native<para></para>
        /// ListObject using a property with a given name.
        /// </para>
        /// </summary>
        /// <param name="info">
        /// <para>
        /// A reference to the parent object and the name of the property to attach this object.
        /// </para>
        /// </param>
        /// <exception cref="Calrefen.ePass.InitializationError">
        /// <para>Thrown if the handle did not reference a MapObject.</para>
        /// </exception>
        internal ListObject(PropertyInfo info) : base(info) { }

        internal ListObject(IndexedInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Adds a <c>byte[]</c> into the list object.
        /// The list will be automatically expanded if needed.
        /// </para>
        /// </summary>
        /// <param name="value">
        /// <para>
        /// Sets an indexed value to a native ListObject or MapObject.
        /// </para>
        /// </param>
        /// <param name="index">
        /// <para>
        /// An index into thelist item.
        /// </para>
        /// </param>
        public void Set(int index, byte[] value)
        {
            ePassNative.AssertApi3(ePassNative.ePassListSetIndexedBLOB(Handle, index, value, value.Length));
        }

        /// <summary>
        /// <para>
        /// Gets the string stored in the given list position.
        /// </para>
        /// <para>
        /// Throws annotated exception from the native api-call
        /// to signal information not available, like<para></para>
        /// instance of {@link InformationNotAvailableException}
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index to get.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The value stored in the specified list entry.
        /// </para>
        /// </returns>
        public string GetString(int index)
        {
            int size = 0;
            Result res = ePassNative.ePassListGetIndexedString(Handle, index, null, ref size);
            if (res == Result.InsufficientBuffer)
            {
                StringBuilder sb = new StringBuilder(size);
                ePassNative.AssertApi3(ePassNative.ePassListGetIndexedString(Handle, index, sb, ref size));
                return sb.ToString();
            }
            if (res != Result.Succeeded) ePassNative.AssertApi3(res);
            return null;
        }

        /// <summary>
        /// <para>
        /// Gets the value stored in the given list position.
        /// </para>
        /// <para>
        /// Throws annotated exception from the native api-call
        /// to signal information not available, like<para></para>
        /// instance of {@link InformationNotAvailableException}
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index to get.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The value stored in the specified list entry.
        /// </para>
        /// </returns>
        public byte[] GetBlob(int index)
        {
            int size = 0;
            Result res = ePassNative.ePassListGetIndexedBLOB(Handle, index, null, ref size);
            if (res == Result.InsufficientBuffer)
            {
                byte[] buf = new byte[size];
                ePassNative.AssertApi3(ePassNative.ePassListGetIndexedBLOB(Handle, index, buf, ref size));
                return buf;
            }
            if (res != Result.Succeeded) ePassNative.AssertApi3(res);
            return null;
        }

        /// <summary>
        /// <para>
        /// Returns an <c>IEnumerator</c> for iterating through the string elements contained in this list.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>An enumerator that provides itaration ot the string values.</para>
        /// </returns>
        public IEnumerable<string> asStrings()
        {
            for (int i = 0;i < Size;i++)
                yield return GetString(i);
        }

        /// <summary>
        /// <para>
        /// Gets the element at the specified index.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index of the element to get.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The index information for the item at index in this list.
        /// </para>
        /// </returns>
        internal IndexedInfo GetIndexedInfo(int index)
        {
            ItemType type = ItemType.None;
            int size = 0;
            Result res = ePassNative.ePassListGetIndexedInfo(Handle, index, ref type, ref size);
            if (res == Result.PropertyNotFound) return null;
            if (res != Result.Succeeded) ePassNative.AssertApi3(res);
            return new IndexedInfo(Handle, type, index);
        }

        /// <summary>
        /// <para>
        /// Gets a map object from the array, if the list item is not a map object,
        /// the method will return <strong>null</strong>.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index to get the map object for.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The requested map object or <strong>null</strong> if the item at the given<para></para>
        /// index is no map object.
        /// </para>
        /// </returns>
        public MapObject GetMapObject(int index)
        {
            IndexedInfo info = GetIndexedInfo(index);
            return (info == null || info.Type != ItemType.Map) ? null : new MapObject(info);
        }

        /// <summary>
        /// <para>
        /// Gets a list object from the array, if the list item is not a list object,
        /// the method will return <strong>null</strong>.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index to get the list object for.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The requested list object or <strong>null</strong> if the item at the given<para></para>
        /// index is no list object.
        /// </para>
        /// </returns>
        public ListObject GetListObject(int index)
        {
            IndexedInfo info = GetIndexedInfo(index);
            return (info == null || info.Type != ItemType.List) ? null : new ListObject(info);
        }
    }
}
