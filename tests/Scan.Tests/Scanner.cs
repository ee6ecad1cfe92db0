using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Calrefen.Scan;

namespace Scan.Tests
{
    /// <summary>Runs the event loop and makes the input files the stand-in scanner reads.</summary>
    internal static class Scanner
    {
        public static void Pump(Func<bool> done, int timeoutMs = 3000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!done() && DateTime.Now < end)
                Runtime.HandleNextEvent(50);
        }

        /// <summary>Writes a one-colour 24-bit BMP and names it in STUB_SCAN_IMAGE.</summary>
        public static string UseImage(System.Drawing.Color color, int width, int height)
        {
            string path = Path.Combine(Path.GetTempPath(), "scan-tests-" + Guid.NewGuid().ToString("N") + ".bmp");
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(path, ImageFormat.Bmp);
            }
            Environment.SetEnvironmentVariable("STUB_SCAN_IMAGE", path);
            return path;
        }
    }
}
