/*
 * Converts images between GDI+ Bitmaps and tightly packed RGB24 arrays of width * height * 3
 * bytes. The arrays carry no row padding and use R, G, B order, while GDI+ rows are padded to the
 * stride and store bytes as B, G, R. Both directions read rows one at a time and swap the red and
 * blue bytes.
 */
using System;

namespace Calrefen.Scan
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;

    public unsafe class ExTools {
        public static unsafe Bitmap Rgb24ToBitmap(byte[] bmpData, int width, int height) {
            // manual image construction, because BGR byte order with unmatchable padding
            Bitmap img = new Bitmap(width, height, PixelFormat.Format32bppRgb);
            BitmapData bd = img.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, img.PixelFormat);
            for (int y = 0; y < height; y++)
            {
                byte* currentLine = ((byte*)bd.Scan0.ToPointer()) + y * bd.Stride;
                for (int x = 0; x < width; x++)
                {
                    // Input rows are packed at width * 3 bytes, so pixel (2, 1) in a 4-pixel-wide
                    // image starts at (1 * 4 + 2) * 3 = 18. The fourth byte of each 32bpp output
                    // pixel is never written.
                    int rgbOffset = (y * width + x) * 3;
                    currentLine[x * 4] = bmpData[rgbOffset + 2];
                    currentLine[x * 4 + 1] = bmpData[rgbOffset + 1];
                    currentLine[x * 4 + 2] = bmpData[rgbOffset + 0];
                }
            }
            img.UnlockBits(bd);
            return img;
        }

        public static byte[] BitmapToRgb24(Bitmap image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // Sized without padding: a 5-pixel-wide row takes 15 bytes here, while its 24bpp
            // stride is rounded up to 16.
            byte[] imageData = new byte[image.Width * image.Height * 3];
            // Locking as Format24bppRgb makes GDI+ convert any source pixel format into 3 bytes
            // per pixel.
            BitmapData bmpData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                // stride can be greater than effectively needed data
                byte[] rawImage = new byte[bmpData.Stride];
                for (int i = 0; i < bmpData.Height; i++)
                {
                    // Each pass copies one full stride, padding included, into the scratch row;
                    // only the first Width * 3 bytes are used.
                    System.Runtime.InteropServices.Marshal.Copy(new IntPtr(bmpData.Scan0.ToInt64() + (i * bmpData.Stride)), rawImage, 0, bmpData.Stride);
                    for (int j = 0; j < bmpData.Width; j++)
                    {
                        // GDI+ BGR, SANE RGB
                        imageData[(i * image.Width + j) * 3] = rawImage[j * 3 + 2];
                        imageData[(i * image.Width + j) * 3 + 1] = rawImage[j * 3 + 1];
                        imageData[(i * image.Width + j) * 3 + 2] = rawImage[j * 3];
                    }
                }
            }
            finally
            {
                image.UnlockBits(bmpData);
            }

            return imageData;
        }
    }
}
