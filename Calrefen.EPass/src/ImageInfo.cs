using System.IO;
using System.Drawing;

namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// This item contains a biometric or non-image data from a document reader.
    /// Derived from <c>Propertyobject</c>.
    /// </para>
    /// 
    /// <para>
    /// The LDS ICAO standard supports storage of biometric data<para></para>
    /// unter certain datatypes, as follows.
    /// </para>
    /// <para>
    /// The returned list may contain one or zero entires depending on the status of the document in use.
    /// The byte[] return value contains either the raw image data or null<para></para>
    /// in case the returned item was not an image, as in case of an inage tag.
    /// </para>
    /// </summary>
    public class ImageInfo : MapObject
    {
        internal ImageInfo(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets the format of the image retreived from the chip<para></para>
        /// when using a native call
        /// <c>DocumentReader.getImage(byte group)</c>.
        /// </para>
        /// </summary>
        public ImgFormat ImageFormat
        {
            get
            {
                return (ImgFormat)GetInt("ImageFormat", 0);
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw biometric or non-image data stored in the tag as ByteArray.
        /// </para>
        /// </summary>
        public byte[] Data
        {
            get
            {
                return GetBlob("Image");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the stored image in PNG format as <c>ByteArray</c>.
        /// </para>
        /// </summary>
        public byte[] ConvertedData
        {
            get
            {
                return GetBlob("ConvertedImage");
            }
        }

        /// <summary>
        /// <para>
        /// Gets the raw biometric data stored in the tag as <c>Image</c> object.
        /// </para>
        /// </summary>
        public Image Image
        {
            get
            {
                byte[] raw = Data;
                if (raw is null) return null;
                MemoryStream ms = new MemoryStream(raw);
                Image img = Image.FromStream(ms);
                return img;
            }
        }

        /// <summary>
        /// <para>
        /// Gets the stored image in PNG format as <c>Image</c> object.
        /// </para>
        /// </summary>
        public Image ConvertedImage
        {
            get
            {
                byte[] raw = ConvertedData;
                if (raw is null)
                    return null;
                MemoryStream ms = new MemoryStream(raw);
                Image img = Image.FromStream(ms);
                return img;
            }
        }
    }
}
