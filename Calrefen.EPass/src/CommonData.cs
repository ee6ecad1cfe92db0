namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// Item that can store any data structures supported by ePassApi3.
    /// Derives from <c>MapObject</c>.
    /// </para>
    /// <para>
    /// Stores common elementary file data accessed by the LDS applets.
    /// </para>
    /// </summary>
    public class CommonData : MapObject
    {
        internal CommonData(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the LDS version.
        /// </para>
        /// </summary>
        public string LDSVersion
        {
            get
            {
                return GetString("LDSVersion");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the version of the UNICODE standard used when writing the document.
        /// </para>
        /// </summary>
        public string UnicodeVersion
        {
            get
            {
                return GetString("UnicodeVersion");
            }
        }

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
    }
}
