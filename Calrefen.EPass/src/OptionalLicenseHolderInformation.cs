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
    public class OptionalLicenseHolderInformation : MapObject
    {
        internal OptionalLicenseHolderInformation(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the gender of the document holder.
        /// </para>
        /// </summary>
        public int Gender
        {
            get
            {
                return GetInt("Gender");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the height (0..999 cm).
        /// </para>
        /// </summary>
        public int Height
        {
            get
            {
                return GetInt("Height");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the weight (0..999 kg).
        /// </para>
        /// </summary>
        public int Weight
        {
            get
            {
                return GetInt("Weight");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the color of the eyes.
        /// </para>
        /// </summary>
        public string EyeColour
        {
            get
            {
                return GetString("EyeColour");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the color of the hair.
        /// </para>
        /// </summary>
        public string HairColour
        {
            get
            {
                return GetString("HairColour");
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
    }
}
