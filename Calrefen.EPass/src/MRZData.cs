namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// Item that contains mandatory text elements of machine readable zone data.
    /// Derives from <c>MapObject</c>.
    /// </para>
    /// </summary>
    public class MRZData : MapObject
    {
        internal MRZData(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the format.
        /// This indicated if the machine readable zone is present.
        /// </para>
        /// </summary>
        public int IDFormat
        {
            get
            {
                return GetInt("IDFormat");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the document code.
        /// </para>
        /// </summary>
        public string DocumentCode
        {
            get
            {
                return GetString("DocumentCode");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the issuer/issuing state.
        /// </para>
        /// </summary>
        public string Issuer
        {
            get
            {
                return GetString("Issuer");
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
        /// Gets the document number check digit.
        /// </para>
        /// </summary>
        public string DocumentNumberCheckDigit
        {
            get
            {
                return GetString("DocumentNumberCheckDigit");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the document number optional data.
        /// </para>
        /// </summary>
        public string DocNumberOptionalData
        {
            get
            {
                return GetString("DocNumberOptionalData");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the date of birth.
        /// </para>
        /// </summary>
        public string BirthDate
        {
            get
            {
                return GetString("BirthDate");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the date of birth check digit.
        /// </para>
        /// </summary>
        public string BirthDateCheckDigit
        {
            get
            {
                return GetString("BirthDateCheckDigit");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the gender.
        /// </para>
        /// </summary>
        public string Sex
        {
            get
            {
                return GetString("Sex");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the expiry date.
        /// </para>
        /// </summary>
        public string ExpiryDate
        {
            get
            {
                return GetString("ExpiryDate");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the expiry date check digit.
        /// </para>
        /// </summary>
        public string ExpiryDateCheckDigit
        {
            get
            {
                return GetString("ExpiryDateCheckDigit");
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
        /// Gets the optional data.
        /// </para>
        /// </summary>
        public string OptionalData
        {
            get
            {
                return GetString("OptionalData");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the check digit.
        /// </para>
        /// </summary>
        public string CheckDigit
        {
            get
            {
                return GetString("CheckDigit");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the composite check digit.
        /// </para>
        /// </summary>
        public string CompositeCheckDigit
        {
            get
            {
                return GetString("CompositeCheckDigit");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the holder's name.
        /// This is the full name of the owner,
        /// consisting of surname and givenname.
        /// </para>
        /// </summary>
        public string HolderName
        {
            get
            {
                return GetString("HolderName");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the MRZ containing all elements.
        /// </para>
        /// </summary>
        public string MRZ
        {
            get
            {
                return GetString("MRZ");
            }
        }
    }
}
