/*
 * Carries the licence text elements of data group 1 in the layout described in the summary, as
 * returned by Passport.GetEUIDLTextElements. The internal constructor sets every field once, and
 * getters expose them. Dates and codes remain strings as delivered, and Categories is the only
 * field holding several values. GetIDLMandatoryTextElements parses the same cached bytes into the
 * smaller IDLTextElements, so the two types are alternative views of one data group. A new
 * instance is built on every call.
 */
using System;

namespace Calrefen.EPass.Types
{
	/// <summary>
    /// GE-Spezifikation: 
    /// DG1 (Mandatory)
    ///---------------------------
    ///Type Approval Number (TAN)  -> Tag 5F57
	///Issuing member state (IMS) -> Tag 5F55 - > Tag 5F03
	///Surname (SUR) -> 5F04
	///Other name(s) (ONA) -> 5F05
	///Date of birth (DAB, DOB) -> 5F06
	///Place of birth (POB) -> 5F11
	///Nationality (NAT) -> 5F2C
	///Gender (GNR, SEX) -> 5F35 ->5F07
	///Date of issue (DOI) -> 5F08
	///Date of expiry (DOE, DOV) -> 5F09
	///Issuing authority (AUT) -> 5F0A
	///Administrative number (NBR) -> 5F0B
	///Document number (NBR) -> 5F0C
	///Place of residence (ADD) -> 5F42
	///Categories -> 5F12 .
	/// </summary>
	public class EUIDLTextElements
	{
		private string typeApprovalNumber;
		private string issuingMemberState;
		private string surname;
		private string otherNames;
		private string dateOfBirth;
		private string placeOfBirth;
		private string nationality;
		private string gender;
		private string dateOfIssue;
		private string dateOfExpiry;
		private string issuingAuthority;
		private string administrativeNumber;
		private string documentNumber;
		private string placeOfResidence;
		private string[] categories;

		/// <summary>
		/// Fourteen of the fifteen parameters are strings, so the compiler cannot detect two
		/// swapped arguments; the order must match the field assignments below. The categories
		/// array is stored without copying.
		/// </summary>
		internal EUIDLTextElements(string _typeApprovalNumber,
										string _issuingMemberState,
										string _surname,
										string _otherNames,
										string _dateOfBirth,
										string _placeOfBirth,
										string _nationality,
										string _gender,
										string _dateOfIssue,
										string _dateOfExpiry,
										string _issuingAuthority,
										string _administrativeNumber,
										string _documentNumber,
										string _placeOfResidence,
										string[] _categories)
		{
			typeApprovalNumber = _typeApprovalNumber;
			issuingMemberState = _issuingMemberState;
			surname = _surname;
			otherNames = _otherNames;
			dateOfBirth = _dateOfBirth;
			placeOfBirth = _placeOfBirth;
			nationality = _nationality;
			gender = _gender;
			dateOfIssue = _dateOfIssue;
			dateOfExpiry = _dateOfExpiry;
			issuingAuthority = _issuingAuthority;
			administrativeNumber = _administrativeNumber;
			documentNumber = _documentNumber;
			placeOfResidence = _placeOfResidence;
			categories = _categories;
		}
		

		/// <summary>
		/// Type Approval Number (TAN)
		/// </summary>
		public string TypeApprovalNumber
		{
			get
			{
				return typeApprovalNumber;
			}
		}

		/// <summary>
		/// Issuing member state (IMS)
		/// </summary>
		public string IssuingMemberState
		{
			get
			{
				return issuingMemberState;
			}
		}

		/// <summary>
		/// Surname (SUR)
		/// </summary>
		public string Surname
		{
			get
			{
				return surname;
			}
		}

		/// <summary>
		/// Other name(s) (ONA)
		/// </summary>
		public string OtherNames
		{
			get
			{
				// This is a single string, not an array like Categories.
				return otherNames;
			}
		}

		/// <summary>
		/// Date of birth (DAB, DOB)
		/// </summary>
		public string DateOfBirth
		{
			get
			{
				return dateOfBirth;
			}
		}

		/// <summary>
		/// Place of birth (POB)
		/// </summary>
		public string PlaceOfBirth
		{
			get
			{
				return placeOfBirth;
			}
		}

		/// <summary>
		/// Nationality (NAT)
		/// </summary>
		public string Nationality
		{
			get
			{
				return nationality;
			}
		}

		/// <summary>
		/// Gender (GNR, SEX)
		/// </summary>
		public string Gender
		{
			get
			{
				return gender;
			}
		}

		/// <summary>
		/// Date of issue (DOI)
		/// </summary>
		public string DateOfIssue
		{
			get
			{
				return dateOfIssue;
			}
		}

		/// <summary>
		/// Date of expiry (DOE, DOV)
		/// </summary>
		public string DateOfExpiry
		{
			get
			{
				return dateOfExpiry;
			}
		}

		/// <summary>
        /// Issuing authority (AUT)
		/// </summary>
		public string IssuingAuthority
		{
			get
			{
				return issuingAuthority;
			}
		}

		/// <summary>
		/// Administrative number (NBR)
		/// </summary>
		public string AdministrativeNumber
		{
			get
			{
				// This field is separate from DocumentNumber, although the summary gives the
				// abbreviation NBR for both.
				return administrativeNumber;
			}
		}

		/// <summary>
		/// Document number (NBR)
		/// </summary>
		public string DocumentNumber
		{
			get
			{
				return documentNumber;
			}
		}

		/// <summary>
		/// Place of residence (ADD)
		/// </summary>
		public string PlaceOfResidence
		{
			get
			{
				return placeOfResidence;
			}
		}

		/// <summary>
		/// Categories
		/// </summary>
		public string[] Categories
		{
			get
			{
				// The stored array itself is returned, so changes by a caller are visible through
				// this object and every other holder of it.
				return categories;
			}
		}

	}
}
