namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// Item that can store any data structures supported by ePassApi3.
    /// Derives from <c>SignedData</c>.
    /// </para>
    /// <para>
    /// Stores document security data accessed by the LDS applets.
    /// </para>
    /// </summary>
    public class DocumentSecurity : SignedData
    {
        internal DocumentSecurity(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the number of data groups.
        /// </para>
        /// </summary>
        public int Datagroups
        {
            get
            {
                return GetInt("Datagroups");
            }
        }

        /// <summary>
        /// <para>
        /// Gets a list of all data groups.
        /// </para>
        /// <para>
        /// <list type="bullet">
        /// <item>
        /// <description>Each character represents one data group</description>
        /// </item>
        /// <item>
        /// <description>"1": DG1, "2": DG2, ..., "9": DG9, ":" DG10, ";": DG11, ..., "H": DG17</description>
        /// </item>
        /// </list>
        /// </para>
        /// </summary>
        public string DatagroupList
        {
            get
            {
                return GetString("DatagroupList");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the data group hashes as <c>DatagroupHashList</c>.
        /// </para>
        /// </summary>
        public DatagroupHashList DatagroupHashes
        {
            get
            {
                PropertyInfo info = GetPropertyInfo("DatagroupHashes");
                return info is null ? null : new DatagroupHashList(info);
            }
        }

        /// <summary>
        /// <para>
        /// Gets the hash algorithm identifier.
        /// </para>
        /// </summary>
        public int HashAlgoEnum
        {
            get
            {
                return GetInt("HashAlgoEnum");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the hash algorithm as string object identifier or a string identifier.
        /// </para>
        /// </summary>
        public string HashAlgorithm
        {
            get
            {
                return GetString("HashAlgorithm");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the security object type.
        /// </para>
        /// </summary>
        public string SecurityObjectType
        {
            get
            {
                return GetString("SecurityObjectType");
            }
        }
    }
}
