using System;

namespace Calrefen.EPass.Types {
  /// <summary>
  /// All personal datils from DataGroup 11. Not supported in ID.
  /// </summary>
  public class PersonalDetails {
    private string fullName;
    private string[] otherNames;
    private string personalNumber;
    private string dateOfBirth;
    private string placeOfBirth;
    private string permanentAddress;
    private string telephoneNumber;
    private string profession;
    private string title;
    private string personalSummary;
    private string docNumber;
    private string tdNumbers;
    private byte[] proofOfCitizenship;
    private string custodyInfo;

    internal PersonalDetails(string _fullName, string[] _otherNames, string _personalNumber, string _dateOfBirth, string _placeOfBirth, string _permanentAddress, 
      string _telephoneNumber, string _profession, string _title, string _personalSummary, string _docNumber, string _custodyInfo, string _tdNumbers, byte[] _proofOfCitizenship) {
      fullName = _fullName;
      otherNames = _otherNames;
      personalNumber = _personalNumber;
      dateOfBirth = _dateOfBirth;
      placeOfBirth = _placeOfBirth;
      permanentAddress = _permanentAddress;
      telephoneNumber = _telephoneNumber;
      profession = _profession;
      title = _title;
      personalSummary = _personalSummary;
      docNumber = _docNumber;
      custodyInfo = _custodyInfo;
      tdNumbers = _tdNumbers;
      proofOfCitizenship = _proofOfCitizenship;
    }

    /// <summary>
    /// Holder name.
    /// </summary>
    public string FullName { 
      get { return fullName; } 
    }
    /// <summary>
    /// Other holder names.
    /// </summary>
    public string[] OtherNames { 
      get { return otherNames; } 
    }

    /// <summary>
    /// Personal Number.
    /// </summary>
    public string PersonalNumber { 
      get { return personalNumber; } 
    }

    /// <summary>
    /// Date of Birth.
    /// </summary>
    public string DateOfBirth { 
      get { return dateOfBirth; } 
    }

    /// <summary>
    /// PlaceOfBirth.
    /// </summary>
    public string PlaceOfBirth { 
      get { return placeOfBirth; } 
    }

    /// <summary>
    /// Permanent Address.
    /// </summary>
    public string PermanentAddress { 
      get { return permanentAddress; } 
    }

    /// <summary>
    /// Telephone Number.
    /// </summary>
    public string TelephoneNumber { 
      get { return telephoneNumber; }
    }

	/// <summary>
	/// Profession
	/// </summary>
    public string Profession { 
      get { return profession; }
    }

    /// <summary>
    /// Title
    /// </summary>
    public string Title { 
      get { return title; }
    }

    /// <summary>
    /// Personal Summary
    /// </summary>
    public string PersonalSummary { 
      get { return personalSummary; }
    }
    /// <summary>
    /// Document Number (in addition to document number in MRZ ICAO Portrait Byte.
    /// </summary>
    public string DocNumber { 
      get { return docNumber; }
    }
    /// <summary>
    /// Custody Information.
    /// </summary>
    public string CustodyInfo { 
      get { return custodyInfo; }
    }
    /// <summary>
    /// Other travel document numbers.
    /// </summary>
    public string TDNumbers { 
      get { return tdNumbers; }
    }
    /// <summary>
    /// Proof of Citizenship as JPEG.
    /// </summary>
    public byte[] ProofOfCitizenship { 
      get { return proofOfCitizenship; }
    }


  }

}
