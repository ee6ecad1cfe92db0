/*
 * Checks that changes on the device reach the Api events: plug and unplug, document present and
 * removed, device OCR, barcode, card swipe and touch. Each test subscribes handlers that record
 * the event data and set a ManualResetEventSlim. It then changes an environment variable and waits
 * up to three seconds through Device.Wait, which also resets the event, so one event object can
 * serve several waits in turn. Handlers are removed and variables cleared in finally blocks, so a
 * failed assertion does not leak subscriptions or device state into later tests of the serial
 * "pagescan" collection.
 */
using System;
using System.Drawing;
using System.Text;
using System.Threading;
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [Collection("pagescan")]
    public class EventTests
    {
        [Fact]
        public void PlugEventsFollowTheDevice()
        {
            Device.Connect();
            var seen = new ManualResetEventSlim();
            PlugState state = PlugState.Plugged;
            // state starts as Plugged, so the first wait only passes its assertion if the event
            // really reports Unplugged.
            EventHandler<PlugEventArgs> handler = (s, e) => { state = e.State; seen.Set(); };
            Api.OnDevicePlugged += handler;
            try
            {
                // This value makes the connected device disappear: Unplugged is raised, the device
                // is disconnected and connecting fails with Device_NotFound until the variable is
                // cleared.
                Device.Set("STUB_DEVICES", "icon");
                Device.Wait(seen);
                Assert.Equal(PlugState.Unplugged, state);
                Assert.False(Api.IsDeviceConnected());
                Assert.Equal(Result.Device_NotFound, Assert.Throws<PsaException>(() => Api.ConnectToDevice()).Result);
                Device.Set("STUB_DEVICES", null);
                Device.Wait(seen);
                Assert.Equal(PlugState.Plugged, state);
            }
            finally { Api.OnDevicePlugged -= handler; Device.Set("STUB_DEVICES", null); }
        }

        [Fact]
        public void DocumentEventsAndDeviceOcr()
        {
            Device.Connect();
            // Clears any page left by an earlier test and gives the device a moment to notice, so
            // the page placed below is a fresh arrival that raises OnDocumentPresent.
            Device.Set("STUB_PAGE_IMAGE", null);
            Thread.Sleep(100);
            string mrz = null;
            var present = new ManualResetEventSlim();
            var removed = new ManualResetEventSlim();
            var ocr = new ManualResetEventSlim();
            EventHandler<EventArgs> onPresent = (s, e) => present.Set(), onRemove = (s, e) => removed.Set();
            EventHandler<OcrEventArgs> onOcr = (s, e) => { mrz = e.Data; ocr.Set(); };
            Api.OnDocumentPresent += onPresent;
            Api.OnDocumentRemove += onRemove;
            Api.OnOcr += onOcr;
            try
            {
                Device.Set("STUB_MRZ", Device.File("mrz.txt", "P<UTOERIKSSON<<ANNA<MARIA\nL898902C36UTO7408122F1204159\n"));
                Device.Page("event", Color.White, Device.Id1);
                Device.Wait(present);
                // The MRZ comes from the STUB_MRZ file, and its trailing newline is not part of
                // e.Data.
                Device.Wait(ocr);
                Assert.Equal("P<UTOERIKSSON<<ANNA<MARIA\nL898902C36UTO7408122F1204159", mrz);
                // Taking the page away raises OnDocumentRemove.
                Device.Set("STUB_PAGE_IMAGE", null);
                Device.Wait(removed);
            }
            finally
            {
                Api.OnDocumentPresent -= onPresent; Api.OnDocumentRemove -= onRemove; Api.OnOcr -= onOcr;
                Device.Set("STUB_MRZ", null);
            }
        }

        [Fact]
        public void BarcodeMsrAndTouchEvents()
        {
            Device.Connect();
            string barcode = null, msr = null;
            // down and up start as default pairs, so the asserts only pass once the events have
            // filled them.
            Pair<double> down = new Pair<double>(), up = new Pair<double>();
            var seen = new ManualResetEventSlim();
            EventHandler<BarcodeEventArgs> onBarcode = (s, e) => { barcode = Encoding.ASCII.GetString(e.Data); seen.Set(); };
            EventHandler<MsrEventArgs> onMsr = (s, e) => { msr = Encoding.ASCII.GetString(e.Data); seen.Set(); };
            EventHandler<TouchEventArgs> onDown = (s, e) => { down = e.Position; seen.Set(); }, onUp = (s, e) => { up = e.Position; seen.Set(); };
            Api.OnBarcode += onBarcode;
            Api.OnMsr += onMsr;
            Api.OnTouchDown += onDown;
            Api.OnTouchUp += onUp;
            try
            {
                Device.Set("STUB_BARCODE", Device.File("barcode.txt", "4006381333931"));
                Device.Wait(seen);
                Assert.Equal("4006381333931", barcode);
                Device.Set("STUB_MSR", Device.File("msr.txt", "%B4111111111111111^DOE/JOHN^2512?"));
                Device.Wait(seen);
                Assert.Equal("%B4111111111111111^DOE/JOHN^2512?", msr);
                // Setting a position raises touch-down with it; clearing the variable afterwards
                // raises touch-up carrying the same last position.
                Device.Set("STUB_TOUCH", "0.25,0.5");
                Device.Wait(seen);
                Assert.Equal(new Pair<double>(0.25, 0.5), down);
                Device.Set("STUB_TOUCH", null);
                Device.Wait(seen);
                Assert.Equal(new Pair<double>(0.25, 0.5), up);
            }
            finally
            {
                Api.OnBarcode -= onBarcode; Api.OnMsr -= onMsr; Api.OnTouchDown -= onDown; Api.OnTouchUp -= onUp;
                Device.Set("STUB_BARCODE", null); Device.Set("STUB_MSR", null);
            }
        }
    }
}
