namespace Calrefen.EPass.Types
{
    public enum ImageFormat
    {
        Unknown = 0, //<Unknown Format.</summary>

        Bmp = 1, //<BMP Format.</summary>

        Png = 2, //<PNG Format.</summary>

        Jpeg = 3, //<JPEG Format.</summary>

        Jpeg2K = 4, //<JPEG2k Format.</summary>

        Wsq = 5, //<WSQ Format.</summary>

        LosslessJpeg = 6, //<Lossless JPEG Format.</summary>

        Wavelets = 7, //<Wavelet Format.</summary>
    }
}
