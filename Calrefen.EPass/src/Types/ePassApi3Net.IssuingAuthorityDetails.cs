namespace Calrefen.EPass.Types {
  /// <summary>
  /// All information about the issuing authority.
  /// </summary>
  public class IssuingAuthorityDetails {

    private string administrativeNumber; 
    private int documentDiscriminator;
    private int dataDiscriminator;
    private int issuerIDNumber;

    internal IssuingAuthorityDetails(string _administrativeNumber, int _documentDiscriminator, int _dataDiscriminator, int _issuerIDNumber) {
      administrativeNumber = _administrativeNumber;
      documentDiscriminator = _documentDiscriminator;
      dataDiscriminator = _dataDiscriminator;
      issuerIDNumber = _issuerIDNumber;
    }

    /// <summary>
    /// Administrative number of the issuing authority.
    /// </summary>
    public string AdministrativeNumber {
      get { return administrativeNumber; }
    }

    /// <summary>
    /// Document discriminator.
    /// </summary>
    public int DocumentDiscriminator {
      get { return documentDiscriminator; }
    }

    /// <summary>
    /// Data discriminator.
    /// </summary>
    public int DataDiscriminator {
      get { return dataDiscriminator; }
    }

    /// <summary>
    /// Identity number of the issuer.
    /// </summary>
    public int IssuerIDNumber {
      get { return issuerIDNumber; }
    }

  }

}
