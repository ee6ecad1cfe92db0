/*
 * Carries the mandatory licence text elements that Passport.GetIDLMandatoryTextElements parses
 * from data group 1. These are nine values, with categories as the only array. The same cached
 * bytes can also be parsed into EUIDLTextElements, which has more fields. The class is named
 * IDLTextElements even though its file is named differently. A new instance is built on every
 * call, and nothing is validated or converted here.
 */
namespace Calrefen.EPass.Types
{
	/// <summary>
	/// Die Mandatory IDL-Textelemente eines Führerscheins.
	/// </summary>
	public class IDLTextElements
	{
		private string familyName;
		private string givenNames;
		private string dateOfBirth;
		private string dateOfIssue;
		private string dateOfExpiry;
		private string issuingCountry;
		private string issuingAuthority;
		private string licenseNumber;
		private string[] categories;

		/// <summary>
		/// All parameters except categories are strings and are stored unchanged in the matching
		/// fields. The categories array is kept by reference, not copied.
		/// </summary>
		internal IDLTextElements(string _familyName,
									  string _givenNames,
									  string _dateOfBirth,
									  string _dateOfIssue,
									  string _dateOfExpiry,
									  string _issuingCountry,
									  string _issuingAuthority,
									  string _licenseNumber,
									  string[] _categories)
		{
			familyName = _familyName;
			givenNames = _givenNames;
			dateOfBirth = _dateOfBirth;
			dateOfIssue = _dateOfIssue;
			dateOfExpiry = _dateOfExpiry;
			issuingCountry = _issuingCountry;
			issuingAuthority = _issuingAuthority;
			licenseNumber = _licenseNumber;
			categories = _categories;
		}
		

		/// <summary>
		/// IDL-Textelement FamilyName
		/// </summary>
		public string FamilyName
		{
			get
			{
				return familyName;
			}
		}

		/// <summary>
		/// IDL-Textelement GivenNames
		/// </summary>
		public string GivenNames
		{
			get
			{
				return givenNames;
			}
		}

		/// <summary>
		/// IDL-Textelement DateOfBirth
		/// </summary>
		public string DateOfBirth
		{
			get
			{
				return dateOfBirth;
			}
		}

		/// <summary>
		/// IDL-Textelement DateOfIssue
		/// </summary>
		public string DateOfIssue
		{
			get
			{
				return dateOfIssue;
			}
		}

		/// <summary>
		/// IDL-Textelement DateOfExpiry
		/// </summary>
		public string DateOfExpiry
		{
			get
			{
				return dateOfExpiry;
			}
		}

		/// <summary>
		/// IDL-Textelement IssuingCountry
		/// </summary>
		public string IssuingCountry
		{
			get
			{
				return issuingCountry;
			}
		}

		/// <summary>
		/// IDL-Textelement IssuingAuthority
		/// </summary>
		public string IssuingAuthority
		{
			get
			{
				return issuingAuthority;
			}
		}

		/// <summary>
		/// IDL-Textelement LicenseNumber
		/// </summary>
		public string LicenseNumber
		{
			get
			{
				return licenseNumber;
			}
		}

		/// <summary>
		/// IDL-Textelement Categories
		/// </summary>
		public string[] Categories
		{
			get
			{
				// The stored array itself is returned, so a caller that changes it also changes
				// what this object reports.
				return categories;
			}
		}
	}
}
