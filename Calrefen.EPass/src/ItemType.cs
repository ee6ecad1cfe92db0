using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Describes the type of a property item.
    /// </summary>
    public enum ItemType : UInt64
    {
        None = 0,

        #region Primitive Types

        Int = 1, //< Type of an integer property.
        Double = 2, //< Type of an double precision floating point number property.
        String = 3, //< Type of an UTF-8 coded string property.
        Blob = 4, //< Type of a binary data property.

        #endregion

        Map = 0x0000_0010, //<Type of a sub-tree property.

        List = 0x0000_0011, //<Type of a list property in a sub-tree.

        #region Certificate Types

        AnyCertificate = 0x0001_FFFF, //< Any certificate type
        X509 = 0x0001_0001, //<Certificate of type X509.
        CV = 0x0001_0002, //<Certificate of type CardVerifiable.
        Masterlist = 0x0001_0100, //<Masterlist issued by issuing authority
        Revocationlist = 0x0001_0200, //<Revocation list issued by issuing authority

        #endregion
    }
}
