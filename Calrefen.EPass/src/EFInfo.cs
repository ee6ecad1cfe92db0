using System.Linq;

namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// This item contains stored security parameters from the document.
    /// Derived from <c>MapObject</c>.
    /// </para>
    /// <para>
    /// Can be used to get any elementary file of the LDS document in binary format.
    /// </para>
    /// </summary>
    public class EFInfo : MapObject
    {
        internal EFInfo(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the raw data file m.38.
        /// </para>
        /// </summary>
        public byte[] CardAccess
        {
            get
            {
                return GetBlob("CARDACCESS");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data file m.30.
        /// </para>
        /// </summary>
        public byte[] Common
        {
            get
            {
                return GetBlob("COM");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data file m.77.
        /// </para>
        /// </summary>
        public byte[] SOD
        {
            get
            {
                return GetBlob("SOD");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data file m.34.
        /// </para>
        /// </summary>
        public byte[] CVCA
        {
            get
            {
                return GetBlob("CVCA");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing biometric data group DG1.
        /// </para>
        /// </summary>
        public byte[] DG01
        {
            get
            {
                return GetBlob("DG01");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing biometric data group DG2.
        /// </para>
        /// </summary>
        public byte[] DG02
        {
            get
            {
                return GetBlob("DG02");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing biometric data group DG3.
        /// </para>
        /// </summary>
        public byte[] DG03
        {
            get
            {
                return GetBlob("DG03");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing biometric data group DG4.
        /// </para>
        /// </summary>
        public byte[] DG04
        {
            get
            {
                return GetBlob("DG04");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG5.
        /// </para>
        /// </summary>
        public byte[] DG05
        {
            get
            {
                return GetBlob("DG05");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG6.
        /// </para>
        /// </summary>
        public byte[] DG06
        {
            get
            {
                return GetBlob("DG06");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG7.
        /// </para>
        /// </summary>
        public byte[] DG07
        {
            get
            {
                return GetBlob("DG07");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG8.
        /// </para>
        /// </summary>
        public byte[] DG08
        {
            get
            {
                return GetBlob("DG08");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG9.
        /// </para>
        /// </summary>
        public byte[] DG09
        {
            get
            {
                return GetBlob("DG09");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG10.
        /// </para>
        /// </summary>
        public byte[] DG10
        {
            get
            {
                return GetBlob("DG10");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG11.
        /// </para>
        /// </summary>
        public byte[] DG11
        {
            get
            {
                return GetBlob("DG11");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG12.
        /// </para>
        /// </summary>
        public byte[] DG12
        {
            get
            {
                return GetBlob("DG12");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG13.
        /// </para>
        /// </summary>
        public byte[] DG13
        {
            get
            {
                return GetBlob("DG13");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG14.
        /// </para>
        /// </summary>
        public byte[] DG14
        {
            get
            {
                return GetBlob("DG14");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG15.
        /// </para>
        /// </summary>
        public byte[] DG15
        {
            get
            {
                return GetBlob("DG15");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing image tag data group DG16.
        /// </para>
        /// </summary>
        public byte[] DG16
        {
            get
            {
                return GetBlob("DG16");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw data containing any data group.
        /// </para>
        /// </summary>
        public byte[] DG(int dg)
        {
            return GetBlob("DG" + (dg < 10 ? "0" : "") + dg.ToString());
        }
    }
}
