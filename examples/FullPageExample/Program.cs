/*
 * Connects to the page scanner through the static Api, prints device and API details, scans once
 * with visible and infrared light at low resolution, and saves the visible-light image as a PNG.
 * The calls go in a fixed order: connect, settings, scan, clip check, image, disconnect. A
 * PsaException from any of these steps ends the program with exit code 1.
 */
using System;
using System.Drawing.Imaging;
using Calrefen.FullPage;

// Usage: FullPageExample [out.png]   (the page on the glass: STUB_PAGE_IMAGE with the stand-in)
static class Program
{
    static int Main(string[] args)
    {
        try
        {
            Api.ConnectToDevice();
            var device = Api.GetDeviceInfo();
            Console.WriteLine("Device {0:X4}:{1:X4}, firmware {2}.{3}, serial {4}, features {5}",
                device.Vid, device.Pid, device.Version, device.Number, Api.GetProperty(PropertyKey.DeviceSerialNumber, "?"), device.Features);
            Console.WriteLine("API {0}", Api.GetApiInfo().DllVersion);

            Api.SetScanSettings(new ScanSettings { Resolution = ScanResolution.Low, Visible = ScanLightFlags.Use, Infrared = ScanLightFlags.Use });
            Api.Scan();
            // Asks for the image clipped to the document only when an outline was found; otherwise
            // it asks for the whole, unclipped image.
            var clipping = Api.GetClippedDocumentShape() == DocumentShape.NoClippingFound ? ImageClipping.None : ImageClipping.Document;
            using (var image = Api.GetImage(LightSource.Visible, clipping))
            {
                // The output path is the first argument, or "page.png" when no argument is given.
                string file = args.Length > 0 ? args[0] : "page.png";
                image.Save(file, ImageFormat.Png);
                Console.WriteLine("Saved {0}x{1} {2} image to {3}", image.Width, image.Height, clipping, file);
            }
            Api.DisconnectFromDevice();
            return 0;
        }
        catch (PsaException e)
        {
            Console.Error.WriteLine("Page scanner: {0} ({1})", e.Message, e.Result);
            return 1;
        }
    }
}
