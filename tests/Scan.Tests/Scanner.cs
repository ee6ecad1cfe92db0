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
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                return UseImage(bitmap);
            }
        }

        public static string UseImage(Bitmap bitmap)
        {
            string path = Path.Combine(Path.GetTempPath(), "scan-tests-" + Guid.NewGuid().ToString("N") + ".bmp");
            bitmap.Save(path, ImageFormat.Bmp);
            Environment.SetEnvironmentVariable("STUB_SCAN_IMAGE", path);
            return path;
        }

        /// <summary>A blue 30x20 px document at (10, 5) with a red 8x10 px face at (12, 8) on the white glass.</summary>
        public static Bitmap Card()
        {
            var bitmap = new Bitmap(60, 40, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(System.Drawing.Color.White);
                g.FillRectangle(Brushes.Blue, 10, 5, 30, 20);
                g.FillRectangle(Brushes.Red, 12, 8, 8, 10);
            }
            return bitmap;
        }

        /// <summary>Takes a snapshot of the card in visible light with the given flags; returns its event.</summary>
        public static SnapshotEventArgs SnapCard(ScanFlags flags)
        {
            SnapshotEventArgs snapshot = null;
            string image;
            using (Bitmap card = Card())
                image = UseImage(card);
            try
            {
                using (var device = new Device(null))
                {
                    device.RaiseSnapshotEvent += (s, e) => snapshot = e;
                    device.Open();
                    device.Snapshot.Visible.Enabled = true;
                    device.Snapshot.Visible.Flags = flags;
                    device.Snapshot.Perform();
                    Pump(() => snapshot != null);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STUB_SCAN_IMAGE", null);
                File.Delete(image);
            }
            return snapshot;
        }
    }
}
