/*
 * Scans the grey ID-1 card from Device and checks readings that depend on what page is on the
 * glass: the UV dullness and ink checks, exposure, document motion, ambient light and the
 * thumbnail. Each test builds the page and connection it needs itself, because settings and
 * environment variables from earlier tests are still in place.
 */
using System.Drawing;
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [Collection("pagescan")]
    public class CheckTests
    {
        [Fact]
        public void UvDullnessAndB900Ink()
        {
            Device.ScanCard();
            // With the face test off, its result is NotAvailable and the document result alone
            // decides Success.
            Api.UvDullnessTest.FaceTestEnabled = false;
            Api.UvDullnessTest.Perform();
            Assert.Equal(UvDullTestResult.Success, Api.UvDullnessTest.DocumentTestResult);
            Assert.Equal(UvDullTestResult.NotAvailable, Api.UvDullnessTest.FaceTestResult);
            Assert.True(Api.CheckUvDullness());
            Assert.True(Api.CheckB900Ink());

            Device.ScanCard(Color.FromArgb(150, 150, 250)); // paper with optical brightener glows
            Api.UvDullnessTest.Perform();
            // FaceTestEnabled is still false here, so the bluish paper alone turns the overall
            // result into Fail.
            Assert.Equal(UvDullTestResult.Fail, Api.UvDullnessTest.OverallResult);
            Assert.False(Api.CheckUvDullness());
        }

        [Fact]
        public void ExposureAndDocumentMotion()
        {
            Device.ScanCard();
            Api.SetExposureFactor(LightSource.Visible, 0.5);
            // The card moves from x 100 to x 140, so EstimateDocumentMotion should report 40
            // pixels; the halved visible exposure turns the grey 200 into 100 in the image.
            Device.Page("moved", Color.FromArgb(200, 200, 200), new Rectangle(140, 50, 674, 425));
            Api.Scan();
            Assert.Equal(40, Api.EstimateDocumentMotion(LightSource.Visible), 1);
            using (var image = Api.GetImage(LightSource.Visible, ImageClipping.Document, ImageOptimize.None))
                Assert.Equal(100, image.GetPixel(10, 10).R);
        }

        [Fact]
        public void AmbientLightAndThumbnail()
        {
            Device.Connect();
            // The white patch covers 486 of the 972 frame columns, so the artifact estimate
            // expected below is 486 / 972 = 0.5.
            Device.Page("glare", Color.White, new Rectangle(0, 0, 486, 550));
            Api.AmbientLightAnalyze(ScanResolution.Low, LightSource.Visible);
            Assert.Equal(0.5, Api.AmbientLightEstimateArtifacts(), 2);

            Api.ThumbnailSetExposureFactor(0.5);
            using (var thumb = Api.ThumbnailRequest())
            {
                Assert.Equal(new Size(121, 68), thumb.Size);
                // With half exposure, white comes out as 255 × 0.5 = 127.5, which reads back as
                // 127.
                Assert.Equal(127, thumb.GetPixel(5, 5).R);
            }
            Assert.Equal(0, Api.ThumbnailAmbientEstimateArtifacts());
        }
    }
}
