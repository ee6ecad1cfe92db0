// Stand-in for the ID-document SDK's transaction and document types (namespace
// CaldaVel.AssureID.SDK.TransactionDocument) that the bridges AssureID.NativeBridge and CaldaVel.AssureID.JavaPlatformSDK
// use. No Bitmap here: AssureID.NativeBridge uses System.Drawing.Bitmap. A collection keeps the items it is given.
using System.Collections.ObjectModel;

namespace CaldaVel.AssureID.SDK.TransactionDocument
{
    public class Transaction { }
    public class TransactionInfo { }
    public class Document { }
    public class DocumentCollection : Collection<Document> { }
    public class DocumentInfo { }
    public class DocumentType { }
    public class DocumentTypeCollection : Collection<DocumentType> { }
    public class ClassificationDetails { }
    public class DocumentProperty { }
    public class DocumentPropertyCollection : Collection<DocumentProperty> { }
    public class DocumentObject { }
    public class DocumentObjectCollection : Collection<DocumentObject> { }
    public class DocumentAlert : DocumentObject { }
    public class DocumentAlertCollection : Collection<DocumentAlert> { }
    public class DocumentField : DocumentObject { }
    public class DocumentFieldCollection : Collection<DocumentField> { }
    public class DocumentImage : DocumentObject { }
    public class DocumentImageCollection : Collection<DocumentImage> { }
    public class DocumentRegion : DocumentObject { }
    public class DocumentRegionCollection : Collection<DocumentRegion> { }
}
