using System;
using System.Collections.Generic;

namespace Calrefen.EPass.Certificates {
  /// <summary>
  /// Master List with all certificates which are there. Information can be retrived with GetMasterListInfo function.
  /// </summary>
	public class MasterList {

    internal IntPtr reference;
    private byte[] rawData;

    internal MasterList(IntPtr reference) {
      this.reference = reference;
    }
    internal MasterList(IntPtr reference, byte[] rawData) {
      this.reference = reference;
      this.rawData = rawData;
    }

    /// <summary>
    /// Creates a new Master List Object. Only used in combination with IDevice.SplitMasterList or custom databases.
    /// </summary>
    /// <param name="rawData">Master list in raw format.</param>
    public MasterList(byte[] rawData) {
      this.rawData = rawData;
    }
	
    /// <summary>
    /// Gets all information about the given master list.
    /// </summary>
    /// <returns>All information as string.</returns>
    public string GetMasterListInfo() {
      return EPassFunctions.Instance.GetMasterListInfo(this);
    }

    /// <returns>All information as string.</returns>
    public override string ToString() {
      return GetMasterListInfo();
    }

    /// <summary>
    /// Raw data of the Master List. May be used for transportation.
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
