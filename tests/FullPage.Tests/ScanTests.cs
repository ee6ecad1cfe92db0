/*
 * Checks a scan of the card from Device.ScanCard: raw and encoded images for each light, clipping
 * to the document, MRZ and face, optimisation and the measured document shape. The card is 674 by
 * 425 pixels of grey 200 on a 972 by 550 black frame at 200 dpi, and most expected sizes and pixel
 * values follow from those figures. The second test checks what is refused after a visible-only
 * scan and after a scan with no page.
 */
using System.Drawing;
using System.IO;
using System.Text;
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [Collection("pagescan")]
    public class ScanTests
    {
        [Fact]
        public void ScanGivesImagesForEachLightWithClipping()
        {
            Device.ScanCard();
            Assert.True(Api.IsDocumentPresent());
            Assert.Equal(ScanResolution.Low, Api.GetScanSettings().Resolution);
            var info = Api.GetResolutionInfo(ScanResolution.Low);
            Assert.Equal(972, info.ImageWidth);
            // 200 dots per inch divided by 0.0254 metres per inch is about 7874 pixels per metre.
            Assert.Equal(7874, Api.GetCurrentPixelPerMeter().X);

            int w, h;
            // Raw images are unclipped, 3 bytes a pixel: 972 × 550 × 3 = 1,603,800 bytes for every
            // light.
            foreach (LightSource light in new[] { LightSource.Infrared, LightSource.Visible, LightSource.Ultraviolet, LightSource.UltravioletVisible })
                Assert.Equal(972 * 550 * 3, Api.GetImageBytes(light, ImageOptimize.None, ImageFileType.Raw, ImageClipping.None, out w, out h).Length);
            // The PPM header carries the clipped document size, 674 by 425.
            Assert.StartsWith("P6\n674 425\n", Encoding.ASCII.GetString(Api.GetImageBytes(LightSource.Visible, ImageOptimize.None, ImageFileType.Ppm, ImageClipping.Document, out w, out h), 0, 11));
            using (var bmp = new Bitmap(new MemoryStream(Api.GetImageBytes(LightSource.Visible, ImageOptimize.None, ImageFileType.Bmp, ImageClipping.Mrz, out w, out h))))
                Assert.Equal(new Size(674, 107), bmp.Size);
            using (var png = new Bitmap(new MemoryStream(Api.GetImageBytes(LightSource.Infrared, ImageOptimize.None, ImageFileType.Png, ImageClipping.Face, out w, out h))))
                Assert.Equal(new Size(235, 318), png.Size);
            byte[] jpeg = Api.GetImageBytes(LightSource.Visible, ImageOptimize.None, ImageFileType.Jpeg, ImageClipping.Document, out w, out h);
            // A JPEG stream starts with the bytes FF D8.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
            using (var jpg = new Bitmap(new MemoryStream(jpeg)))
                Assert.Equal(new Size(674, 425), jpg.Size);

            using (var image = Api.GetImage(LightSource.Visible, ImageClipping.Document, ImageOptimize.None))
            {
                Assert.Equal(new Size(674, 425), image.Size);
                Assert.Equal(200, image.HorizontalResolution, 0);
                Assert.Equal(200, image.GetPixel(10, 10).R);
            }
            // Best optimisation stretches the grey 200 of the card to 255.
            using (var best = Api.GetImage(LightSource.Visible, ImageClipping.Document, ImageOptimize.Best))
                Assert.Equal(255, best.GetPixel(10, 10).R);

            Assert.Equal(DocumentShape.Id1, Api.GetClippedDocumentShape());
            // 674 and 425 pixels at 200 dpi give 674 / 200 × 25.4 ≈ 85.6 and 425 / 200 × 25.4 ≈ 54
            // millimetres.
            var size = Api.GetClippedDocumentSizeMillimeters();
            Assert.Equal(85.6, size.X, 0);
            Assert.Equal(54, size.Y, 0);
        }

        [Fact]
        public void ImagesOfLightsNotScannedAreRefused()
        {
            Device.ScanCard();
            Api.SetScanSettings(new ScanSettings { Resolution = ScanResolution.Low, Visible = ScanLightFlags.Use });
            Api.Scan();
            // Only visible light was used in the last scan, so an ultraviolet image is refused.
            Assert.Throws<PsaException>(() => Api.GetImage(LightSource.Ultraviolet));
            // Scanning with no page leaves no document, so there is no shape and document clipping
            // fails.
            Device.Set("STUB_PAGE_IMAGE", null);
            Api.Scan();
            Assert.False(Api.IsDocumentPresent());
            Assert.Equal(DocumentShape.NoClippingFound, Api.GetClippedDocumentShape());
            Assert.Throws<PsaException>(() => Api.GetImage(LightSource.Visible, ImageClipping.Document));
        }
    }
}
