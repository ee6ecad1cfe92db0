namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// <c>DatagroupHashInfo</c> contains data group hashing information.
    /// Each item of the list contains information for methods of the native API.
    /// </para>
    /// </summary>
    public class DatagroupHashInfo : MapObject
    {
        internal DatagroupHashInfo(IndexedInfo info) : base(info) { }

        private DatagroupHashMatchType _to_DatagroupHashMatchType(int result)
        {
            if (result == 1)
                return DatagroupHashMatchType.Match;
            else
            if (result == 0)
                return DatagroupHashMatchType.NoMatch;
            else
                return DatagroupHashMatchType.Unknown;
        }

        /// <summary>
        /// <para>
        /// Gets the number of the Datagroup as declared in the native API (1..17).
        /// </para>
        /// </summary>
        public int Datagroup
        {
            get
            {
                return GetInt("Datagroup", 0);
            }
        }

        /// <summary>
        /// <para>
        /// Gets the computed hash value as Hex string for this, with the stored hash in the document.
        /// </para>
        /// </summary>
        public string HashComputed
        {
            get
            {
                return GetString("HashComputed");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the hash from the document containing this datagroup (SOD).
        /// </para>
        /// </summary>
        public string HashStored
        {
            get
            {
                return GetString("HashStored");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the match value for the computed hash of this datagroup and the hash in the SOD.
        /// </para>
        /// </summary>
        public DatagroupHashMatchType Match
        {
            get
            {
                return _to_DatagroupHashMatchType(GetInt("Match", -1));
            }
        }
    }
}
