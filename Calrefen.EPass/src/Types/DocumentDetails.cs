/*
 * Carries the document details that Passport.GetDocumentDetails parses from data group 12. These
 * are text fields such as issuing authority and dates, a list of other people's names, and the
 * front and rear images as raw bytes. All values are kept exactly as the native parser supplied
 * them; dates stay strings, and nothing is validated here. A new instance is built on every
 * GetDocumentDetails call.
 */
namespace Calrefen.EPass.Types
{
	public class DocumentDetails
	{
        private string issuingAuthority;
        private string dateOfIssue;
        private string[] otherPeopleNames;
        private string endorsements;
        private string taxExitRequirements;
        private byte[] frontImage;
        private byte[] rearImage;
        private string personalizationTime;
        private string serialNumberOfPersonalizationSystem;

        /// <summary>
        /// References are stored as given. The name and image arrays are not copied, so the getters
        /// hand out the same array instances the parser created.
        /// </summary>
        internal DocumentDetails(string _issuingAuthority,
                string _dateOfIssue,
                string[] _otherPeopleNames,
                string _endorsements,
                string _taxExitRequirements,
                byte[] _frontImage,
                byte[] _rearImage,
                string _personalizationTime,
                string _serialNumberOfPersonalizationSystem)
		{
			issuingAuthority = _issuingAuthority;
			dateOfIssue = _dateOfIssue;
			otherPeopleNames = _otherPeopleNames;
			endorsements = _endorsements;
			taxExitRequirements = _taxExitRequirements;
			frontImage = _frontImage;
			rearImage = _rearImage;
			personalizationTime = _personalizationTime;
			serialNumberOfPersonalizationSystem = _serialNumberOfPersonalizationSystem;

		}
		

		/// <summary>
		/// Issuing Authority
		/// </summary>
		public string IssuingAuthority
		{
			get
			{
				return issuingAuthority;
			}
		}

		/// <summary>
		/// Datum der Ausstellung
		/// </summary>
		public string DateOfIssue
		{
			get
			{
				return dateOfIssue;
			}
		}

		/// <summary>
		/// Vermerke
		/// </summary>
		public string Endorsements
		{
			get
			{
				return endorsements;
			}
		}


		/// <summary>
		/// Steuerliche Anforderungen
		/// </summary>
		public string TaxExitRequirements
		{
			get
			{
				return taxExitRequirements;
			}
		}

		/// <summary>
		/// Zeitpunkt der Personalisierung
		/// </summary>
		public string PersonalizationTime
		{
			get
			{
				return personalizationTime;
			}
		}


		/// <summary>
		/// Seriennummer des Personalisierungssystems
		/// </summary>
		public string SerialNumberOfPersonalizationSystem
		{
			get
			{
				return serialNumberOfPersonalizationSystem;
			}
		}

		/// <summary>
		/// Andere Namen Person(en)
		/// </summary>
		public string[] OtherPeopleNames
		{
			get
			{
				// The stored array itself is returned, so changes by a caller are visible to every
				// holder of this object.
				return otherPeopleNames;
			}
		}


		/// <summary>
		/// Bild Vorderseite
		/// </summary>
		public byte[] FrontImage
		{
			get
			{
				// Raw bytes with no format information. The array itself is returned, not a copy.
				return frontImage;
			}
		}


		/// <summary>
		/// Bild Rückseite
		/// </summary>
		public byte[] RearImage
		{
			get
			{
				// Like FrontImage, this returns the stored array without copying it.
				return rearImage;
			}
		}
	}
}
