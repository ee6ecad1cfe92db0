namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// Item that can store any data structures supported by ePassApi3.
    /// Derives from <c>MapObject</c>.
    /// </para>
    /// <para>
    /// Stores optional driving license data accessed by the LDS applets.
    /// </para>
    /// </summary>
    public class OptionalIssuingAuthorityDetails : MapObject
    {
        internal OptionalIssuingAuthorityDetails(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the administrative number.
        /// </para>
        /// </summary>
        public string AdministativeNumber
        {
            get
            {
                return GetString("AdministativeNumber");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the document discriminator.
        /// </para>
        /// </summary>
        public int DocumentDiscriminator
        {
            get
            {
                return GetInt("DocumentDiscriminator");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the data discriminator.
        /// </para>
        /// </summary>
        public int DataDiscriminator
        {
            get
            {
                return GetInt("DataDiscriminator");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the issuer ID number.
        /// </para>
        /// </summary>
        public int IssuerIDNumber
        {
            get
            {
                return GetInt("IssuerIDNumber");
            }
        }
    }
}
