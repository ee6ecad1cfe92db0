// Stand-in for the ID-document SDK's event argument types (namespace CaldaVel.AssureID.SDK.Events)
// that the bridges AssureID.NativeBridge and CaldaVel.AssureID.JavaPlatformSDK hold in handles or pass on.
using System;

namespace CaldaVel.AssureID.SDK.Events
{
    public class AssureIDSessionEventArgs : EventArgs { }
    public class DocumentEventArgs : EventArgs { }
    public class DocumentAlertEventArgs : EventArgs { }
    public class DocumentFieldEventArgs : EventArgs { }
    public class DocumentImageEventArgs : EventArgs { }
    public class DocumentRegionEventArgs : EventArgs { }
    public class PlatformErrorEventArgs : EventArgs { }
    public class PlatformStatusEventArgs : EventArgs { }
    public class ReaderKeyRequestEventArgs : EventArgs { }
    public class ReaderStatusEventArgs : EventArgs { }
    public class TransactionEventArgs : EventArgs { }
}
