namespace Calrefen.ePass
{
    /// <summary>
    /// Represents the types of available image formats.
    /// </summary>
    public enum ImgFormat
    {
        Unknown = 0,
        BMP = 1,
        PNG = 2,
        JPG = 3,
        JP2 = 4,
        WSQ = 5,
        LJP = 6,
        WLT = 7
    }
}
