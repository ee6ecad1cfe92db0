// Stand-in for the ID-document SDK's managed assembly CaldaVel.AssureID.SDK (namespace
// CaldaVel.AssureID.SDK): only the types that the bridges AssureID.NativeBridge and CaldaVel.AssureID.JavaPlatformSDK use.
// A collection keeps the items it is given and gives them back by index.
using System.Collections.ObjectModel;

namespace CaldaVel.AssureID.SDK
{
    public class AssureIDSession { }
    public class LicenseInfo { }
    public class ReaderInfo { }
    public class ReaderInfoCollection : Collection<ReaderInfo> { }
}
