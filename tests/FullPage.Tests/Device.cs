using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [CollectionDefinition("pagescan", DisableParallelization = true)]
    public class PageScanCollection { }

    /// <summary>What the tests put in front of the stand-in page scanner, and a connected device.</summary>
    static class Device
    {
        public static readonly Rectangle Id1 = new Rectangle(100, 50, 674, 425); // 85.6 x 54 mm at 200 dpi

        public static void Connect()
        {
            Environment.SetEnvironmentVariable("STUB_DEVICES", null);
            if (!Api.IsDeviceConnected())
                Api.ConnectToDevice();
        }

        public static void Set(string name, string value) { Environment.SetEnvironmentVariable(name, value); }

        public static string File(string name, string text)
        {
            var path = Path.Combine(Path.GetTempPath(), "fullpage-" + name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Puts a page (binary PPM at the low resolution) on the glass.</summary>
        public static string Page(string name, Color paper, Rectangle document, Action<Graphics> draw = null)
        {
            using (var bmp = new Bitmap(972, 550))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                g.FillRectangle(new SolidBrush(paper), document);
                if (draw != null) draw(g);
                var path = Path.Combine(Path.GetTempPath(), "fullpage-" + name + ".ppm");
                var header = Encoding.ASCII.GetBytes(string.Format("P6\n{0} {1}\n255\n", bmp.Width, bmp.Height));
                System.IO.File.WriteAllBytes(path, header.Concat(Tools.BitmapToRaw(bmp)).ToArray());
                Set("STUB_PAGE_IMAGE", path);
                return path;
            }
        }

        /// <summary>A grey ID-1 card with a black MRZ line, scanned with all lights at the low resolution.</summary>
        public static void ScanCard(Color? paper = null)
        {
            Connect();
            Page("card", paper ?? Color.FromArgb(200, 200, 200), Id1, g => g.FillRectangle(Brushes.Black, 130, 420, 600, 20));
            Api.SetScanSettings(new ScanSettings { Resolution = ScanResolution.Low, Infrared = ScanLightFlags.Use,
                Visible = ScanLightFlags.Use, Ultraviolet = ScanLightFlags.Use, UltravioletVisible = ScanLightFlags.Use });
            Api.Scan();
        }

        public static void Wait(ManualResetEventSlim e) { Assert.True(e.Wait(3000), "event not raised"); e.Reset(); }

        /// <summary>Runs the action and returns what the device logged meanwhile.</summary>
        public static string Log(Action action)
        {
            var log = new StringBuilder();
            Api.SetLogging(m => { lock (log) log.AppendLine(m); }, LogLevel.Info);
            try { action(); }
            finally { Api.SetLogging(null, LogLevel.Off); }
            return log.ToString();
        }
    }
}
