using System.Collections;
using System.Collections.Generic;

namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// A List of <c>BiometricInfo</c> objects deriving from <c>ListObject</c>
    /// </para>
    /// </summary>
    public class BiometricList : ListObject
    {
        internal BiometricList(PropertyInfo info) : base(info) { }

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
        /// The element at the specified index as <c>BiometricInfo</c>.
        /// </para>
        /// </returns>
        public BiometricInfo this[int index]
        {
            get
            {
                IndexedInfo info = GetIndexedInfo(index);
                return info is null ? null : new BiometricInfo(info);
            }
        }

        /// <summary>
        /// <para>
        /// Returns an <c>IEnumerator</c> for iterating through the biometrics contained in this list.
        /// Only the index <c>0</c> should be used to access a biometric item
        /// </para>
        /// </summary>
        public IEnumerable<BiometricInfo> BiometricItem
        {
            get
            {
                for (int i = 0;i < Size;i++)
                {
                    IndexedInfo info = GetIndexedInfo(i);
                    if (!(info is null))
                        yield return new BiometricInfo(info);
                }
            }
        }
    }
}
