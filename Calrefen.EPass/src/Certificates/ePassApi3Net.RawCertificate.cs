namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// Raw certificate, which may be verified against the master list.
  /// In this class the type can't be specified to add more sertificate types to ePassApi later.
  /// </summary>
  public class RawCertificate {
    private byte[] rawData;
    private byte[] signerID;

    /// <summary>
    /// Creates a new instance of the class with only the raw Certificate given.
    /// </summary>
    /// <param name="binaryData"></param>
    public RawCertificate(byte[] binaryData) {
      this.rawData = binaryData;
    }
    /// <summary>
    /// Creates a new instance of the class with the raw Certificate and the ID of the signer given.
    /// </summary>
    /// <param name="binaryData"></param>
    public RawCertificate(byte[] binaryData, byte[] signerID) {
      this.rawData = binaryData;
      this.signerID = signerID;
    }

    /// <summary>
    /// Gets the raw data of the Certificate.
    /// </summary>
    public byte[] RawData { 
      get { return rawData; }
    }

    /// <summary>
    ///Gets the ID of the signer.
    /// </summary>
    public byte[] SignerID { 
      get { return signerID; }
    }
  }
}
