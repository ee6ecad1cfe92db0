namespace Calrefen.ePass
{
    /// <summary>
    /// Specification of the image formats that are supported.
    /// </summary>
    public enum ImageType
    {
        BMP = 1,
        PNG = 2,
        JPG = 3,
        JP2 = 4,
        WSQ = 5,
        LJP = 6,
        WLT = 7

    }
}
