namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// Item that contains mandatory text elements of the EU driving license data.
    /// Derives from <c>MapObject</c>.
    /// </para>
    /// <para>
    /// This data is similar to the data that is located in the machine readable zone (MRZ).
    /// </para>
    /// </summary>
    public class EUDLMandatoryTextElements : MapObject
    {
        internal EUDLMandatoryTextElements(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the driving license document identifier.
        /// </para>
        /// </summary>
        public string ApprovalNumber
        {
            get
            {
                return GetString("ApprovalNumber");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the issuing state.
        /// </para>
        /// </summary>
        public string IssuingState
        {
            get
            {
                return GetString("IssuingState");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the name.
        /// </para>
        /// </summary>
        public string Surnames
        {
            get
            {
                return GetString("Surnames");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the other names.
        /// </para>
        /// </summary>
        public string OtherNames
        {
            get
            {
                return GetString("OtherNames");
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
        /// Gets the place of birth.
        /// </para>
        /// </summary>
        public string PlaceOfBirth
        {
            get
            {
                return GetString("PlaceOfBirth");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the nationality.
        /// </para>
        /// </summary>
        public string Nationality
        {
            get
            {
                return GetString("Nationality");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the gender.
        /// </para>
        /// </summary>
        public string Gender
        {
            get
            {
                return GetString("Gender");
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
        /// Gets the administrative number.
        /// </para>
        /// </summary>
        public string AdministrativeNumber
        {
            get
            {
                return GetString("AdministrativeNumber");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the document number.
        /// </para>
        /// </summary>
        public string DocumentNumber
        {
            get
            {
                return GetString("DocumentNumber");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the place of residence.
        /// </para>
        /// </summary>
        public string PlaceOfResidence
        {
            get
            {
                return GetString("PlaceOfResidence");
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
