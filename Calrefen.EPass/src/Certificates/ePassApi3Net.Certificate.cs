using System;

namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// A certificate. It can be created outside the API, but may not be used until splitted with the API.
  /// This means IDevice.SplitCscaCertificate or IDevice.SplitMasterList with allowed certificate types need to be called.
  /// Then the object can be used. In any case it can be converted back to byte[] and processed like that.
  /// </summary>
  public abstract class Certificate {
    private byte[] rawData;
    internal IntPtr reference;

    private Calrefen.EPass.Types.CertificateType type;
    protected CertificateInformation information;

    internal Certificate(Calrefen.EPass.Types.CertificateType type, IntPtr reference) {
      this.type = type;
      this.reference = reference;
    }
    internal Certificate(Calrefen.EPass.Types.CertificateType type, IntPtr reference, byte[] rawData) {
      this.type = type;
      this.reference = reference;
      this.rawData = rawData;
    }

    /// <summary>
    /// Creates a new instance of the certificate.
    /// </summary>
    /// <param name="rawData">Certificate data in binary form.</param>
    /// <param name="type">Certificate type</param>
    public Certificate(byte[] rawData, Calrefen.EPass.Types.CertificateType type) {
      this.rawData = rawData;
      this.type = type;
    }

    /// <summary>
    /// Raw certificate data in binary format.
    /// </summary>
    public byte[] RawData { 
      get { return rawData; }
    }

    /// <summary>
    /// Certificate type.
    /// </summary>
    public Calrefen.EPass.Types.CertificateType CertificateType { 
      get { return type; }
    }

    internal IntPtr Reference {
      get { return reference; }
      set { reference = value; }
    }


    /// <summary>
    /// Returns the Priavte Key for that certificate.
    /// Requires Windows Vista or higher.
    /// </summary>
    /// <returns>Prvivate Key as byte array</returns>
    public byte[] GetPrivateKey() {
      return EPassFunctions.Instance.GetPrivateKey(this);
    }

    public abstract Certificate[] GetChildCertificates();

    /// <summary>
    /// Have a look if the type of the certificate is correct.
    /// </summary>
    public abstract CertificateInformation CertificateInformation {
      get;
    }
  }

}
