using System;
using System.Collections.Generic;

namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// Revocation List, which is optional in verification.
  /// </summary>
  public class RevocationList {

    internal IntPtr reference;
    private byte[] rawData;

    internal RevocationList(IntPtr reference) {
      this.reference = reference;
    }
    internal RevocationList(IntPtr reference, byte[] rawData) {
      this.reference = reference;
      this.rawData = rawData;
    }

    public RevocationList(byte[] rawData) {
      this.rawData = rawData;
    }

    /// <summary>
    /// Gets all information about the given revocation list.
    /// </summary>
    /// <returns>All information as string.</returns>
    public string GetRevocationListInfo() {
      return EPassFunctions.Instance.GetRevocationListInfo(this);
    }

    /// <returns>All information as string.</returns>
    public override string ToString() {
      return GetRevocationListInfo();
    }

    /// <summary>
    /// Raw data of the Revocation List. May be used for transportation.
    /// </summary>
    public byte[] RawData {
      get { return rawData; }
    }

    internal IntPtr Reference {
      get { return reference; }
      set { reference = value; }
    }

  }
}
