using System;

namespace Calrefen.EPass.Types {
  /// <summary>
  /// Flags concerning passports.
  /// </summary>
  public class PassportFlags {

    private bool activateAuthenticationSupported;
    private bool extendedAccessControlSupported;

    internal PassportFlags(bool activeAuthenticationSupport, bool extendedAccessControllSupport) {
      activateAuthenticationSupported = activeAuthenticationSupport;
      extendedAccessControlSupported = extendedAccessControllSupport;
    }
    /// <summary>
    /// Passport signals chip support for active authentication.
    /// </summary>
    public bool ActivteAuthenticationSupported {
      get { return activateAuthenticationSupported; }
    }
    /// <summary>
    /// Passport signals chip support for extended access control.
    /// </summary>
    public bool ExtendedAccessControlSupported {
      get { return extendedAccessControlSupported; }
    }

    /// <summary>
    /// Returns the content of ePass.PassportFlags as string.
    /// </summary>
    /// <returns>Content of class as string.</returns>
    public override string ToString() {
      return "ActiveAuthenticationSupport: " + activateAuthenticationSupported.ToString() + " /ExtendedAccessControlSupport: " + extendedAccessControlSupported.ToString();
    }
  }

}
