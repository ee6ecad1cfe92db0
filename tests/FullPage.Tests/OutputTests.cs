/*
 * Checks the device outputs: status LEDs, buzzer and the graphical display. Settings are checked
 * by reading them back for equality. Actions that only show something are checked through the text
 * Device.Log captures at Info level while they run.
 */
using System.Drawing;
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [Collection("pagescan")]
    public class OutputTests
    {
        [Fact]
        public void StatusLedsAndBuzzer()
        {
            Device.Connect();
            var led = new LedSettings { Enabled = true, Color = LedColor.Blue, Usage = LedUsage.Flashing, Duration = 1000, HighTime = 200, LowTime = 300 };
            // The boolean selects one of two status LEDs; the other keeps its own settings, which
            // the NotEqual check shows.
            Api.SetStatusLed(true, led);
            Assert.Equal(led, Api.GetStatusLed(true));
            Assert.NotEqual(led, Api.GetStatusLed(false));
            var buzzer = new BuzzerSettings { Volume = 80, Duration = 250, HighTime = 400, LowTime = 600 };
            Api.SetBuzzer(buzzer);
            Assert.Equal(buzzer, Api.GetBuzzer());

            var log = Device.Log(() => { Api.UseStatusLed(true); Api.SetExtStatusLed(LedColor.Red); Api.UseBuzzer(); });
            Assert.Contains("status LED flashing blue (active)", log);
            Assert.Contains("external status LED red", log);
            Assert.Contains("buzzer 80% for 250 ms", log);

            buzzer.LowTime = 1000000;
            // buzzer still holds values SetBuzzer accepted before, so only the huge LowTime makes
            // it invalid.
            Assert.Equal(Result.Intf_InvalidArgument, Assert.Throws<PsaException>(() => Api.SetBuzzer(buzzer)).Result);
        }

        [Fact]
        public void DisplayStoresAndShowsImages()
        {
            Device.Connect();
            Assert.Equal(new Pair<int>(320, 240), Api.GetDisplayDimensions());
            var log = Device.Log(() =>
            {
                using (var image = new Bitmap(10, 8))
                {
                    Api.StoreDisplay(1, 2, image);
                    Api.ShowDisplay(1, 2);
                    Api.ShowDisplay(image, "Welcome");
                }
                // Raw pixels take 3 bytes each: 4 × 3 × 3 = 36 bytes for a 4 by 3 image.
                Api.StoreDisplay(1, 3, new byte[4 * 3 * 3], 4, 3);
                Api.ShowDisplay(1, 3, "Next");
                Api.ShowDisplay("Please wait");
                Api.ClearDisplay(1, 2);
            });
            Assert.Contains("display shows image 10x8 of page 1 position 2", log);
            Assert.Contains("display shows image 10x8 with text \"Welcome\"", log);
            Assert.Contains("display shows image 4x3 of page 1 position 3 with text \"Next\"", log);
            Assert.Contains("display shows text \"Please wait\"", log);
            // ClearDisplay emptied page 1 position 2, so showing it again fails.
            Assert.Throws<PsaException>(() => Api.ShowDisplay(1, 2));
            // A row 321 pixels wide exceeds the 320-pixel display width, so storing it is refused.
            Assert.Throws<PsaException>(() => Api.StoreDisplay(0, 0, new byte[321 * 3], 321, 1));
        }
    }
}
