namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// Containing Holder information.
  /// </summary>
  public class X509CertificateInformation : CertificateInformation {
    private string subject, issuer, countryCode;

    internal X509CertificateInformation(string subject, string issuer, string countryCode) {
      this.subject = subject;
      this.issuer = issuer;
      this.countryCode = countryCode;
    }

    /// <summary>
    /// Subject
    /// </summary>
    public string Subject { 
      get { return subject; }
    }
    /// <summary>
    /// Issuer
    /// </summary>
    public string Issuer { 
      get { return issuer;}
    }
    /// <summary>
    /// Country code of the issuer.
    /// </summary>
    public string CountryCode { 
      get { return countryCode; }
    }

    /// <summary>
    /// Returns the holder object attributes as string 
    /// </summary>
    /// <returns>string with all holder attributes and separated by /</returns>
    public override string ToString() {
      return "subject: " + subject + " /Issuer: " + issuer + " /Country code: " + countryCode;
    }
  }
}
