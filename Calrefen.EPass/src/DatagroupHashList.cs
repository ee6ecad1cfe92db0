using System;
using System.Collections;
using System.Collections.Generic;

namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// A List of <c>DatagroupHashInfo</c> objects deriving from <c>ListObject</c>
    /// </para>
    /// </summary>
    public class DatagroupHashList : ListObject
    {
        internal DatagroupHashList(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets a reference to a <c>DatagroupHashInfo</c> object at given index.
        /// </para>
        /// </summary>
        /// <param name="index">Index to get the element from.</param>
        /// <returns>
        /// <para>
        /// The element at the specified index.
        /// </para>
        /// </returns>
        /// <exception cref="Calrefen.ePass.InformationNotAvailableException">Thrown if the element was not available.</exception>
        /// <exception cref="Calrefen.ePass.InitializationError">
        /// <para>Thrown if an general error occurred during the native call.</para>
        /// </exception>
        public DatagroupHashInfo GetHashInfo(int index)
        {
            IndexedInfo info = GetIndexedInfo(index);
            return (info is null) ? null : new DatagroupHashInfo(info);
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
        /// The element at the specified index.
        /// </para>
        /// </returns>
        /// <exception cref="Calrefen.ePass.InformationNotAvailableException">Thrown if the element was not available.</exception>
        /// <exception cref="Calrefen.ePass.InitializationError">
        /// <para>Thrown if an general error occurred during the native call.</para>
        /// </exception>
        public DatagroupHashInfo this[int index]
        {
            get
            {
                IndexedInfo info = GetIndexedInfo(index);
                return (info is null) ? null : new DatagroupHashInfo(info);
            }
        }

        /// <summary>
        /// <para>
        /// Returns an <c>IEnumerator</c> for iterating through the hash infos contained in this list.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>An enumerator that provides iteration of the hash infos.</para>
        /// </returns>
        public IEnumerable<DatagroupHashInfo> HashInfos
        {
            get
            {
                for (int i = 0;i < Size;i++)
                {
                    IndexedInfo info = GetIndexedInfo(i);
                    if (!(info is null))
                        yield return new DatagroupHashInfo(info);
                }
            }
        }
    }
}
