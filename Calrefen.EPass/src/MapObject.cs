using System;
using System.Collections.Generic;
using System.Text;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// Native map object supporting any value but native strings.
    /// </para>
    /// <para>
    /// The ePassApi3 can store objects in maps and lists.
    /// This object is used to store maps. Instances are Dictionaries of Object.
    /// It will internally manage native references. The native objects will be deleted if the
    /// object is destructed.
    /// Lists and Maps can store any object in them except strings, these are stored as blobs in native APIs.
    /// To retreive these, the proper get functions should be used getBlob(). To access a character based representation,
    /// use the java.lang.String default constructor to create a string from the retreived data with proper encoding for your message digest algorithm.
    /// </para>
    /// </summary>
    public class MapObject : PropertyObject
    {
        /// <summary>
        /// <para>
        /// The object identifier for the native extension for a MapObject type.
        /// </para>
        /// </summary>
        public const string IDENTIFIER = "Map";

        /// <summary>
        /// <para>
        /// Creates a new MapObject, an object containing an indexed key value. All keys are concatenated<para></para>
        /// to the root of the document to which the map ios getting added. Creates an empty MapObject.
        /// It can be used to get functions that take a MapObject.
        /// </para>
        /// </summary>
        public MapObject() : base(ItemType.Map)
        {
            IntPtr handle = IntPtr.Zero;
            ePassNative.AssertApi3(ePassNative.ePassGetHandle(IDENTIFIER, 0, ref handle));
            Handle = handle;
        }


        internal MapObject(IntPtr handle, bool unmanaged = false) : base(handle, ItemType.Map, unmanaged) { }

        /// <summary>
        /// <para>
        /// Creates a new map object by attaching it to an existing native
        /// MapObject using a property with a given name.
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
        internal MapObject(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Creates a new map object by attaching it to an existing native<para></para>
        /// MapObject using the information from an IndexedInfo object.
        /// </para>
        /// </summary>
        /// <param name="info">
        /// <para>
        /// A reference to parent object and index in that object.
        /// </para>
        /// </param>
        /// <exception cref="Calrefen.ePass.InitializationError">
        /// <para>Thrown if the handle did not reference a MapObject.</para>
        /// </exception>
        internal MapObject(IndexedInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Binds a string value to a native ListObject or MapObject.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key the value should be stored with.
        /// </para>
        /// </param>
        /// <param name="value">
        /// <para>
        /// String value to store with given key, the map
        /// object is a copy of the string.
        /// </para>
        /// </param>
        public void Set(string key, string value)
        {
            ePassNative.AssertApi3(ePassNative.ePassMapSetPropertyString(Handle, key, value));
        }

        /// <summary>
        /// <para>
        /// Binds an int value to a native ListObject or MapObject.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key the value should be stored with.
        /// </para>
        /// </param>
        /// <param name="value">
        /// <para>
        /// Integer value to store with given key, the map
        /// object is a copy of the value.
        /// </para>
        /// </param>
        public void Set(string key, int value)
        {
            ePassNative.AssertApi3(ePassNative.ePassMapSetPropertyInt(Handle, key, value));
        }

        /// <summary>
        /// <para>
        /// Binds a double value to a native ListObject or MapObject.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key the value should be stored with.
        /// </para>
        /// </param>
        /// <param name="value">
        /// <para>
        /// Double value to store with given key, the map
        /// object is a copy of the value.
        /// </para>
        /// </param>
        public void Set(string key, double value)
        {
            ePassNative.AssertApi3(ePassNative.ePassMapSetPropertyDouble(Handle, key, value));
        }

        /// <summary>
        /// <para>
        /// Binds a raw data value to a native ListObject or MapObject.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key the value should be stored with.
        /// </para>
        /// </param>
        /// <param name="value">
        /// <para>
        /// ByteArray value to store with given key, the map.
        /// object is a copy of the value.
        /// </para>
        /// </param>
        public void Set(string key, byte[] value)
        {
            ePassNative.AssertApi3(ePassNative.ePassMapSetPropertyBLOB(Handle, key, value, value.Length));
        }

        /// <summary>
        /// <para>
        /// Binds a MapObject to a native ListObject or MapObject.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key the value should be stored with.
        /// </para>
        /// </param>
        /// <param name="value">
        /// <para>
        /// MapObject value to store with given key, the map.
        /// object is a copy of the value.
        /// </para>
        /// </param>
        public void Set(string key, MapObject value)
        {
            ePassNative.AssertApi3(ePassNative.ePassMapSetPropertyItem(Handle, key, value.Handle));
        }

        /// <summary>
        /// <para>
        /// Binds a ListObject to a native ListObject or MapObject.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key the value should be stored with.
        /// </para>
        /// </param>
        /// <param name="value">
        /// <para>
        /// ListObject value to store with given key, the map.
        /// object is a copy of the value.
        /// </para>
        /// </param>
        public void Set(string key, ListObject value)
        {
            ePassNative.AssertApi3(ePassNative.ePassMapSetPropertyItem(Handle, key, value.Handle));
        }

        /// <summary>
        /// <para>
        /// Gets the string value stored in the map property with given name.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key to get value for.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The property value or <c>null</c>.
        /// </para>
        /// </returns>
        public string GetString(string key)
        {
            int size = 0;
            Result res = ePassNative.ePassMapGetPropertyString(Handle, key, null, ref size);
            if (res == Result.InsufficientBuffer)
            {
                StringBuilder sb = new StringBuilder(size);
                ePassNative.AssertApi3(ePassNative.ePassMapGetPropertyString(Handle, key, sb, ref size));
                return sb.ToString();
            }

            if (res != Result.PropertyNotFound)
            {
                ePassNative.AssertApi3(res);
            }
            return null;
        }

        /// <summary>
        /// <para>
        /// Gets the int value stored in the map property with given name.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key to get value for.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The property value.
        /// </para>
        /// </returns>
        public int GetInt(string key)
        {
            int value = 0;
            ePassNative.AssertApi3(ePassNative.ePassMapGetPropertyInt(Handle, key, ref value));
            return value;
        }

        /// <summary>
        /// <para>
        /// Gets the int value stored in the map property with given name.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key to get value for.
        /// </para>
        /// </param>
        /// <param name="deft">
        /// <para>
        /// Default value to return if not present.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The property value or <c>deft</c> if not exists.
        /// </para>
        /// </returns>
        protected int GetInt(string key, int deft)
        {
            int value = 0;
            Result r = ePassNative.ePassMapGetPropertyInt(Handle, key, ref value);
            if (r == Result.Succeeded) return value;
            if (r != Result.PropertyNotFound) ePassNative.AssertApi3(r);
            return deft;
        }

        /// <summary>
        /// <para>
        /// Gets the double value stored in the map property with given name.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key to get value for.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The property value.
        /// </para>
        /// </returns>
        public double GetDouble(string key)
        {
            double value = 0;
            ePassNative.AssertApi3(ePassNative.ePassMapGetPropertyDouble(Handle, key, ref value));
            return value;
        }

        /// <summary>
        /// <para>
        /// Gets the binary data value stored in the map property with given name.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// Key to get the data value for.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The data value.
        /// </para>
        /// </returns>
        public byte[] GetBlob(string key)
        {
            int size = 0;
            Result res = ePassNative.ePassMapGetPropertyBLOB(Handle, key, null, ref size);
            if (res == Result.InsufficientBuffer)
            {
                byte[] buf = new byte[size];
                ePassNative.AssertApi3(ePassNative.ePassMapGetPropertyBLOB(Handle, key, buf, ref size));
                return buf;
            }

            if(res != Result.PropertyNotFound)
            {
                ePassNative.AssertApi3(res);
            }
            return null;
        }

        /// <summary>
        /// <para>
        /// Gets a pretty printed JSON string from the map.
        /// </para>
        /// </summary>
        public string prettyJSON
        {
            get
            {
                return GetString("prettyJSON");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the key name for a map item with given property index.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index of the Key to get.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The key name for the item with given index.
        /// </para>
        /// </returns>
        public string GetKey(int index)
        {
            int size = 0;
            Result res = ePassNative.ePassMapGetKey(Handle, index, null, ref size);
            if (res == Result.InsufficientBuffer)
            {
                StringBuilder sb = new StringBuilder(size);
                ePassNative.AssertApi3(ePassNative.ePassMapGetKey(Handle, index, sb, ref size));
                return sb.ToString();
            }

            ePassNative.AssertApi3(res);
            return null;
        }

        /// <summary>
        /// <para>
        /// Returns an <c>IEnumerator</c> for iterating through the names contained in this map.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>An enumerator that provides itaration ot the key names.</para>
        /// </returns>
        public IEnumerable<string> Keys
        {
            get
            {
                for (int i = 0;i < Size;i++)
                    yield return GetKey(i);
            }
        }

        /// <summary>
        /// <para>
        /// Gets the property information for the item in this map with the given key.
        /// </para>
        /// </summary>
        internal PropertyInfo GetPropertyInfo(String key)
        {
            ItemType type = ItemType.None;
            int size = 0;
            Result res = ePassNative.ePassMapGetPropertyInfo(Handle, key, ref type, ref size);
            if (res == Result.PropertyNotFound) return null;
            if (res != Result.Succeeded) ePassNative.AssertApi3(res);
            return new PropertyInfo(Handle, type, key);
        }

        /// <summary>
        /// <para>
        /// Gets a map object from the map, if the item is not a map object,
        /// the method will return <c>null</c>.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// The key to get the map object for.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The requested map object or <c>null</c> if the item with the given
        /// key is no map object.
        /// </para>
        /// </returns>
        public MapObject GetMapObject(string key)
        {
            PropertyInfo info = GetPropertyInfo(key);
            return (info is null || info.Type != ItemType.Map) ? null : new MapObject(info);
        }

        /// <summary>
        /// <para>
        /// Gets a list object from the map, if the item is not a list object,
        /// the method will return <c>null</c>.
        /// </para>
        /// </summary>
        /// <param name="key">
        /// <para>
        /// The key to get the list object for.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The requested list object or <strong>null</strong> if the item with the given
        /// key is no list object.
        /// </para>
        /// </returns>
        public ListObject GetListObject(string key)
        {
            PropertyInfo info = GetPropertyInfo(key);
            return (info is null || info.Type != ItemType.List) ? null : new ListObject(info);
        }
    }
}
