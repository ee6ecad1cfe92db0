namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// Item that contains mandatory text elements of the EU driving license data.
    /// Derives from <c>MapObject</c>.
    /// </para>
    /// </summary>
    public class MandatoryData : MapObject
    {
        internal MandatoryData(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the surnames.
        /// </para>
        /// </summary>
        public string FamilyName
        {
            get
            {
                return GetString("FamilyName");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the given names.
        /// </para>
        /// </summary>
        public string GivenNames
        {
            get
            {
                return GetString("GivenNames");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the date of birth.
        /// </para>
        /// </summary>
        public string DateOfBirth
        {
            get
            {
                return GetString("DateOfBirth");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the issue date.
        /// </para>
        /// </summary>
        public string DateOfIssue
        {
            get
            {
                return GetString("DateOfIssue");
            }
        }


        /// <summary>
        /// <para>
        /// Gets the expiry date.
        /// </para>
        /// </summary>
        public string DateOfExpiry
        {
            get
            {
                return GetString("DateOfExpiry");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the issuing country.
        /// </para>
        /// </summary>
        public string IssuingCountry
        {
            get
            {
                return GetString("IssuingCountry");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the issuing authority.
        /// </para>
        /// </summary>
        public string IssuingAuthority
        {
            get
            {
                return GetString("IssuingAuthority");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the document number.
        /// </para>
        /// </summary>
        public string LicenseNumber
        {
            get
            {
                return GetString("LicenseNumber");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the list of categories.
        /// </para>
        /// </summary>
        public ListObject Categories
        {
            get
            {
                return GetListObject("Categories");
            }
        }
    }
}
