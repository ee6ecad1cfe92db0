/*
 * Holds the raw bytes of a fingerprint image together with its format, a subtype flag and a
 * capture timestamp. Only code inside the assembly can create one. All fields are set once in the
 * constructor and are then exposed through getters. The Image property decodes the stored bytes
 * again on every access, and ToString sums up size, format, subtype and timestamp on one line.
 */
using Calrefen.EPass.Types;
using System.Drawing;

namespace Calrefen.EPass
{
    /// <summary>
    /// Stores a fingerprint image together with all information required to interpret the image, such as the image size as well as format and resolution of the fingerprint.
    /// </summary>
    public class BiometricImage
    {
        // the image data stored as byte array
        private byte[] data;
        // the image format e.g. TIFF or BMP
        private ImageFormat format;
        // flags for formats that support multiple image types e.g. uncompressed TIFF supports BPP1 and BPP8
        private int subtype;
        // the timestamp when the image was taken
        private string timestamp;

        // "internal" scope give only the assembly access to the constructor
        internal BiometricImage(byte[] data, ImageFormat format, int subtype, string timestamp)
        {
            this.data = data;
            this.format = format;
            this.subtype = subtype;

            // A null timestamp is replaced by the literal text "null", so Timestamp never returns
            // a null reference.
            if (timestamp == null)
                this.timestamp = "null";
            else
                this.timestamp = timestamp;
        }

        /// <summary>
        /// The actual image data in the specified format.
        /// </summary>
        public byte[] Data
        {
            // Returns the stored array itself, not a copy, so changes a caller makes to it also
            // show up in Image and ToString.
            get { return data; }
        }

        /// <summary>
        /// The format of the image. Supported are also compressed formats like WSQ. 
        /// </summary>
        public ImageFormat Format
        {
            get { return format; }
        }

        /// <summary>
        /// For formats such as BMP there are different variations like 8 bit or 24 bit rgb formats.
        /// The variant used is stored in this property.
        /// </summary>
        public int Subtype
        {
            get { return subtype; }
        }

        /// <summary>
        /// Get the fingerprint  image portable via the .NET Framework independent Image class.
        /// </summary>
        public Image Image
        {
            get
            {
                // Each access wraps the bytes in a new stream and decodes a new Image.
                // Image.FromStream throws ArgumentException when the bytes are in a format GDI+
                // cannot decode.
                System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
                Image image = Image.FromStream(stream);

                return image;
            }
        }

        public string Timestamp
        {
            get { return timestamp; }
        }

        public override string ToString()
        {
            // Size is the byte length of Data; for example, a 1024-byte image prints as "Size:
            // 1024".
            return "Image info - Size: " + data.Length.ToString() + " /Format: " + format.ToString() + " /Subtype: " + subtype.ToString() + " /Timestamp: " + timestamp;
        }
    }
}
