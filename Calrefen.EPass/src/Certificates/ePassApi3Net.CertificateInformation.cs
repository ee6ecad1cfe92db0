namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// This class is a base for all information for certificates besides a master list.
  /// </summary>
  public abstract class CertificateInformation {
    /// <summary>
    /// Returns the certificate information as string.
    /// The separation is made by /
    /// </summary>
    /// <returns>Information as string.</returns>
    public abstract override string ToString();
  }

}
