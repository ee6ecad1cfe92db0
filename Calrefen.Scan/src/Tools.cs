/*
 * Decodes a zero-terminated ASCII byte array, stopping at the first zero byte: {0x41, 0x42, 0,
 * 0x43} gives "AB".
 */
using System;
using System.Text;

namespace Calrefen.Scan
{
    class Tools
    {
        public static string AsciiCStrToString(byte[] data)
        {
            Encoding enc = Encoding.ASCII;
            int zeroByteIndex = Array.FindIndex(data, 0, x => x == 0);
            if(zeroByteIndex >= 0)
                return enc.GetString(data, 0, zeroByteIndex);

            // With no zero byte the whole array is decoded, and an empty array gives "".
            return enc.GetString(data);
        }
    }
}
