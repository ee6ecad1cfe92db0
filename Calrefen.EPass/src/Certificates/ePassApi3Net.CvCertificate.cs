using System;

namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// CV certificate, containing a CV signature.
  /// </summary>
  public class CvCertificate : Certificate {

    internal CvCertificate(IntPtr reference) : base(Calrefen.EPass.Types.CertificateType.CV, reference) {
    }

    internal CvCertificate(IntPtr reference, byte[] rawData) : base(Calrefen.EPass.Types.CertificateType.CV, reference, rawData) {
    }

    /// <summary>
    /// Create a CvCertificate by providing raw data.
    /// </summary>
    /// <param name="rawData">Raw data of the CV certificate.</param>
    public CvCertificate(byte[] rawData) : base(rawData, Calrefen.EPass.Types.CertificateType.CV) {
    }

    public override CertificateInformation CertificateInformation {
      get {
        if (information == null) {
          information = EPassFunctions.Instance.GetCertificateInformation(this);
        }
        return ((CvCertificateInformation)information); 
      }
    }

    /// <summary>
    /// Sets the private key for that CvCertificate.
    /// </summary>
    /// <param name="keyData">Private key data.</param>
    public void SetCertificateKey(byte[] keyData) {
      EPassFunctions.Instance.SetCVCertificateKey(this, keyData);
    }

    public override Certificate[] GetChildCertificates() {
      int count = EPassFunctions.Instance.GetCvCertificateCount(this);
      if (count == 0) {
        return null;
      }
      CvCertificate[] result = new CvCertificate[count];

      for (int i = 0; i < count; i++) {
        result[i] = EPassFunctions.Instance.GetCvCertificate(this, i);
      }
      return result;

    }
  }
}
