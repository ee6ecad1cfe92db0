/*
 * Copies encoded image bytes out of a native scan event into a managed array, decodes them into a
 * Bitmap and applies the scanner's reported resolution. GetScan and GetClippedScan share this
 * path, the clipped one passing its clipping value to both the size query and the copy. Both
 * return null when zero bytes are reported.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Calrefen.Scan
{
  public class NativeTools
  {
    internal static void UpdateResolutionInfo(IntPtr args, Bitmap bitmap)
    {
      if (bitmap == null)
      {
        return;
      }
      
      int realXRes;
      int realYRes;
      ScanApiNative.EventArgsGetScanResolution(args, out realXRes, out realYRes);
      
      // If either value is zero, the bitmap keeps the resolution decoded from the image data;
      // otherwise each is divided by 39.3700787 inches per metre, so 11811 becomes about 300.
      if (realXRes != 0 && realYRes != 0)
      {
        // x/y values are given in pixel per inch
        bitmap.SetResolution((float)(realXRes / 39.3700787), (float)(realYRes / 39.3700787));
      }
    }

    internal static Bitmap GetScan(IntPtr args)
    {
      int imageSize = ScanApiNative.EventArgsGetScanDataSize(args);

      if (imageSize == 0)
      {
        return null;
      }

      var imageBytes = new byte[imageSize];
      // Pinning keeps the array from moving while native code writes into it; the finally releases
      // the pin even if the copy throws.
      var imagePin = GCHandle.Alloc(imageBytes, GCHandleType.Pinned);
      IntPtr imageData;

      try
      {
        imageData = imagePin.AddrOfPinnedObject();
        ScanApiNative.EventArgsGetScanData(args, imageData, imageSize);
      }
      finally
      {
        imagePin.Free();
      }

      ScanApiNative.EventArgsGetScanDocumentIsClipped(args);

      Bitmap b = null;

      using (var memoryStream = new MemoryStream(imageBytes))
      {
        using (var image = Image.FromStream(memoryStream))
        {
          // Copying into a new Bitmap detaches it from the stream, which the decoded image needs
          // open for its lifetime, so stream and image can be disposed here.
          b = new Bitmap(image);
        }

        UpdateResolutionInfo(args, b);
      }
      
      return b;
    }

    public static Bitmap GetClippedScan(IntPtr args, uint clipping)
    {
      int imageSize = ScanApiNative.EventArgsGetClippedScanDataSize(args, clipping);

      if (imageSize == 0)
      {
        return null;
      }

      var imageBytes = new byte[imageSize];
      var imagePin = GCHandle.Alloc(imageBytes, GCHandleType.Pinned);
      IntPtr imageData;

      try
      {
        imageData = imagePin.AddrOfPinnedObject();
        ScanApiNative.EventArgsGetClippedScanData(args, clipping, imageData, imageSize);
      }
      finally
      {
        imagePin.Free();
      }

      ScanApiNative.EventArgsGetScanDocumentIsClipped(args);

      Bitmap b = null;

      using (var memoryStream = new MemoryStream(imageBytes))
      {
        using (var image = System.Drawing.Image.FromStream(memoryStream))
        {
          b = new Bitmap(image);
        }

        UpdateResolutionInfo(args, b);
      }
      
      return b;
    }
  }
}
