using System;

namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// Information object for CV certificates.
  /// </summary>
  public class CvCertificateInformation : CertificateInformation {
    private string authorityReference, holderReference, countryCode, effectiveDate, expirationDate, hashAlgorithm;
    private Calrefen.EPass.Types.TerminalType terminalType;
    private Calrefen.EPass.Types.CertificateHolderRole holderRole;
    private int keyLength;

    internal CvCertificateInformation(string authorityReference, string holderReference, string countryCode, string effectiveDate, string expirationData,
      Calrefen.EPass.Types.TerminalType terminalType, Calrefen.EPass.Types.CertificateHolderRole holderRole, string hashAlgorithm, int keyLength) {
      this.authorityReference = authorityReference;
      this.holderReference = holderReference;
      this.countryCode = countryCode;
      this.effectiveDate = effectiveDate;
      this.expirationDate = expirationData;
      this.terminalType = terminalType;
      this.holderRole = holderRole;
      this.hashAlgorithm = hashAlgorithm;
      this.keyLength = keyLength;
    }

    /// <summary>
    /// Authority reference of the signing terminal certificate. Absent in self-signed authority certificates.
    /// </summary>
    public string AuthorityReference { 
      get { return authorityReference; }
    }
    /// <summary>
    /// Holder reference (DE00000001DE000001).
    /// </summary>
    public string HolderReference { 
      get { return holderReference; }
    }
    /// <summary>
    /// Country code of the holder.
    /// </summary>
    public string CountryCode { 
      get { return countryCode; }
    }
    /// <summary>
    /// Effective date.
    /// </summary>
    public string EffectiveDate { 
      get { return effectiveDate; }
    }
    /// <summary>
    /// Expiration date.
    /// </summary>
    public string ExpirationDate { 
      get { return expirationDate; }
    }
    /// <summary>
    /// Terminal type.
    /// </summary>
    public Calrefen.EPass.Types.TerminalType TerminalType { 
      get { return terminalType; }
    }
    /// <summary>
    /// Certificate holder role.
    /// </summary>
    public Calrefen.EPass.Types.CertificateHolderRole HolderRole { 
      get { return holderRole; }
    }
    /// <summary>
    /// Hash algorithm in OID-Notation (1.2.840.113549.2.1).
    /// </summary>
    public string HashAlgorithm { 
      get { return hashAlgorithm; }
    }
    /// <summary>
    /// Length of the public key in bits.
    /// </summary>
    public int KeyLength { 
      get { return keyLength; }
    }

    /// <summary>
    /// Returns the holder object attributes as string. 
    /// </summary>
    /// <returns>String with all holder attributes and separated by /</returns>
    public override string ToString() {
      return "AuthorityReference: " + authorityReference + " /HolderReference: " + holderReference + " /CountryCode: " + countryCode +
        " /EffectiveDate: " + effectiveDate + " /ExpirationDate: " + expirationDate + " /TerminalType: " + terminalType.ToString() +
        " /KeyLength: " + keyLength.ToString() + " /HashAlgorithm: " + hashAlgorithm + " /HolderRole: " + holderRole.ToString();
    }
  }
}
