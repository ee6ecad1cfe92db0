/*
 * Checks MRZ OCR and barcode results both on the PC side and on the device, and that queued
 * barcode and swipe results are handed out only once. Results come from files that the STUB_
 * variables point to, cleared in finally blocks.
 */
using System.Text;
using System.Threading;
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [Collection("pagescan")]
    public class ReadingTests
    {
        [Fact]
        public void OcrAndBarcodeOnThePcAndOnTheDevice()
        {
            var mrz = "IDUTOD231458907<<<<<<<<<<<<<<<\n7408122F1204159UTO<<<<<<<<<<<6\nERIKSSON<<ANNA<MARIA<<<<<<<<<<";
            Device.Set("STUB_MRZ", Device.File("mrz-id.txt", mrz + "\n"));
            Device.Set("STUB_BARCODE", Device.File("code-a.txt", "A-1"));
            try
            {
                Device.ScanCard();
                Assert.Equal(mrz, Api.GetOcrPc());
                Assert.Equal(mrz, Api.GetOcrDevice());
                Assert.Equal("A-1", Encoding.ASCII.GetString(Api.GetBarcodePc()));

                Api.SetBarcodeQueueSize(1); // keeps the newest
                foreach (var code in new[] { "B-2", "C-3" })
                {
                    Device.Set("STUB_BARCODE", Device.File(code, code));
                    // The pause lets the device read each file before the next one replaces it.
                    Thread.Sleep(100);
                }
                Assert.Equal("C-3", Encoding.ASCII.GetString(Api.GetBarcode()));
                // Reading took the only entry, so the queue is now empty.
                Assert.Null(Api.GetBarcode());

                Device.Set("STUB_MRZ", null);
                Api.Scan();
                // With no MRZ file, a fresh scan gives no PC OCR result.
                Assert.Null(Api.GetOcrPc());
            }
            finally { Device.Set("STUB_MRZ", null); Device.Set("STUB_BARCODE", null); }
        }

        [Fact]
        public void MsrGivesTheLastSwipeOnce()
        {
            Device.Connect();
            // Drains any swipe left by an earlier test, so the next read returns only this one.
            Api.GetMsr();
            Device.Set("STUB_MSR", Device.File("swipe.txt", ";4111111111111111=2512?"));
            try
            {
                Assert.Equal(";4111111111111111=2512?", Encoding.ASCII.GetString(Api.GetMsr()));
                Assert.Null(Api.GetMsr());
            }
            finally { Device.Set("STUB_MSR", null); }
        }
    }
}
