using Calrefen.EPass.Constants;

namespace Calrefen.EPass.Types {
  /// <summary>
  /// Combines properties of the license holder.
  /// </summary>
  public class LicenseHolderDetails {

    private Gender gender; // DetailsLDS1  Offset 117
    private int height;    //in cm         Offset 118
    private int weight;    //in kg         Offset 119
    private string eyeColor;              //Offset 120
    private string hairColor;             //Offset 121

    // Only DetailsLDS2
    private string placeOfBirth;          //Offset 123
    private string normalPlaceOfResidence; //Offset 124

    internal LicenseHolderDetails(Gender _gender, int _height, int _weight, string _eyeColor, string _hairColor, string _placeOfBirth, string _normalPlaceOfResidence) {
      gender = _gender;
      height = _height;
      weight = _weight;
      eyeColor = _eyeColor;
      hairColor = _hairColor;
      placeOfBirth = _placeOfBirth;
      normalPlaceOfResidence = _normalPlaceOfResidence;
    }
    /// <summary>
    /// LicenseholderGender.
    /// </summary>
    public Gender Gender { 
      get { return gender; } 
    }
    /// <summary>
    /// Height in cm. Width 3 digits min. 3 spaces. Up to 250cm.
    /// </summary>
    public int Height { 
      get { return height; } 
    }
    /// <summary>
    /// Weight in kg. Width 3 digits min. 3 spaces. Up to 190.
    /// </summary>
    public int Weight { 
      get { return weight; } 
    }
    /// <summary>
    /// Eye color -> see HID_EyeColor.
    /// </summary>
    public string Eyecolor { 
      get { return eyeColor; } 
    }
    /// <summary>
    /// Hair color -> see HID_HairColor.
    /// </summary>
    public string Haircolor { 
      get { return hairColor; } 
    }
    /// <summary>
    /// Place of birth.
    /// </summary>
    public string PlaceOfBirth { 
      get { return placeOfBirth; } 
    }
    /// <summary>
    /// Normal place of residence.
    /// </summary>
    public string NormalPlaceOfResidence { 
      get { return normalPlaceOfResidence; } 
    }
  }

}
