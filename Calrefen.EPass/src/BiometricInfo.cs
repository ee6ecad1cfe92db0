namespace Calrefen.ePass
{
    /// <summary>
    /// A biometric item (face, finger, eye...) of the document: the image as stored in the data group.
    /// </summary>
    public class BiometricInfo : MapObject
    {
        internal BiometricInfo(PropertyInfo info) : base(info) { }

        internal BiometricInfo(IndexedInfo info) : base(info) { }

        /// <summary>
        /// The format of the stored image.
        /// </summary>
        public ImgFormat ImageFormat
        {
            get { return (ImgFormat)GetInt("ImageFormat", 0); }
        }

        /// <summary>
        /// The image data as stored in the data group.
        /// </summary>
        public byte[] Data
        {
            get { return GetBlob("Image"); }
        }
    }
}
