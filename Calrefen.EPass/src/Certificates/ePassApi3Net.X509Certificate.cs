/*
 * Wraps an X509 certificate: each constructor fixes the type to X509. On first access, its
 * information is fetched through EPassFunctions.Instance and then cached. Child certificates are
 * listed by asking for a count, then fetching each one by index.
 */
using System;

namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// X509 certificate.
  /// </summary>
  public class X509Certificate : Certificate {

    internal X509Certificate(IntPtr reference) : base(Calrefen.EPass.Types.CertificateType.X509, reference) {
    }
    internal X509Certificate(IntPtr reference, byte[] rawData) : base(Calrefen.EPass.Types.CertificateType.X509, reference, rawData) {
    }

    /// <summary>
    /// Create an X509 Certificate by providing raw data.
    /// </summary>
    /// <param name="rawData">Raw data of the X509 certificate.</param>
    public X509Certificate(byte[] rawData) : base(rawData, Calrefen.EPass.Types.CertificateType.X509) {
    }

    public override CertificateInformation CertificateInformation {
      get {
        if (information == null) {
          // Cached in the base field, so later reads skip the call; a null result is fetched again
          // next time.
          information = EPassFunctions.Instance.GetCertificateInformation(this);
        }
        // Throws InvalidCastException if the fetched object is not X509CertificateInformation.
        return ((X509CertificateInformation)information);
      }
    }

    public override Certificate[] GetChildCertificates() {
      int count = EPassFunctions.Instance.GetX509CertificateCount(this);
      if (count == 0) {
        // No children gives null, not an empty array, so callers must check for null.
        return null;
      }
      X509Certificate[] result = new X509Certificate[count];

      for (int i = 0; i < count; i++) {
        result[i] = EPassFunctions.Instance.GetX509Certificate(this, i);
      }

      return result;
    }
  }
}
