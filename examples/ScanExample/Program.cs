/*
 * Attaches both event handlers before calling Open, then sets Perform going. The snapshot result
 * comes back only through the handlers, so Main calls Runtime.HandleNextEvent(100) in a loop until
 * the completion handler sets completed or 10 seconds pass. Exit codes are 0 when completion was
 * seen, 1 on timeout and 2 on an ApiException.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Calrefen.Scan;

// Opens the first scanner, prints its properties and saves a snapshot with visible light
// to the file given as argument (default: snapshot.png).
class Program
{
    static int Main(string[] args)
    {
        string output = args.Length > 0 ? args[0] : "snapshot.png";
        try
        {
            using (var device = new Device(null))
            {
                bool completed = false;
                device.RaiseSnapshotEvent += (s, e) =>
                {
                    Console.WriteLine("Snapshot ({0}): {1}x{2} px, {3} px/m", e.Light, e.Bitmap.Width, e.Bitmap.Height, e.ScanResolution.X);
                    // Every snapshot event writes to the same output file, so a later event
                    // overwrites the image saved by an earlier one.
                    e.Bitmap.Save(output, ImageFormat.Png);
                };
                device.RaiseSnapshotCompletedEvent += (s, e) => completed = true;
                device.Open();
                foreach (KeyValuePair<string, string> property in device.Properties)
                    Console.WriteLine("{0} = {1}", property.Key, property.Value);

                device.Snapshot.Visible.Enabled = true;
                device.Snapshot.Perform();
                DateTime end = DateTime.Now.AddSeconds(10);
                while (!completed && DateTime.Now < end)
                    Runtime.HandleNextEvent(100);
                Console.WriteLine(completed ? "Saved " + output : "No snapshot");
                // Reports success only if the completion event arrived before the deadline; a
                // saved image alone does not count.
                return completed ? 0 : 1;
            }
        }
        catch (ApiException e)
        {
            Console.Error.WriteLine("Scanner: {0} ({1})", e.Message, e.Result);
            return 2;
        }
    }
}
