// Shared helper of the managed device stand-ins (Calrefen.DDA, Calrefen.SwipeReaderDevAPI,
// Calrefen.SwipeReaderVcomAPI; each compiles this file in). Not the maker's code.
// Same settings as stubs/native/common.h: STUB_DEVICES lists the plugged stand-in devices (comma
// separated; unset: all plugged, empty: none); with STUB_STATE_DIR set a device's state outlives
// the process in <dir>/<device>.state ("key=value" lines).
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Calrefen.Stubs
{
    internal static class StubState
    {
        // One lock and one value store per process, shared by the three stand-in assemblies.
        private static readonly object sync = string.Intern("Calrefen.Stubs.StubState");

        public static bool Plugged(string device)
        {
            string list = Environment.GetEnvironmentVariable("STUB_DEVICES");
            return list == null || list.Split(',').Any(d => d.Trim() == device);
        }

        /// <summary>Value kept by this process, else the one in the state file, else <paramref name="fallback"/>.</summary>
        public static string Get(string device, string key, string fallback)
        {
            lock (sync)
            {
                object kept = AppDomain.CurrentDomain.GetData(Slot(device, key));
                if (kept != null)
                    return (string)kept;
                string path = StatePath(device);
                if (path != null && File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                        if (line.StartsWith(key + "="))
                            return line.Substring(key.Length + 1);
                return fallback;
            }
        }

        /// <summary>Keeps a value (no white space in it); <paramref name="persist"/> also writes the state file.</summary>
        public static void Set(string device, string key, string value, bool persist = true)
        {
            lock (sync)
            {
                AppDomain.CurrentDomain.SetData(Slot(device, key), value);
                string path = StatePath(device);
                if (!persist || path == null)
                    return;
                var lines = File.Exists(path)
                    ? File.ReadAllLines(path).Where(l => l.Length > 0 && !l.StartsWith(key + "=")).ToList()
                    : new System.Collections.Generic.List<string>();
                lines.Add(key + "=" + value);
                File.WriteAllText(path, string.Join("\n", lines) + "\n");
            }
        }

        public static byte[] GetBytes(string device, string key, string fallbackHex = "")
        {
            string hex = Get(device, key, fallbackHex);
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return data;
        }

        public static void SetBytes(string device, string key, byte[] data)
        {
            Set(device, key, BitConverter.ToString(data).Replace("-", ""));
        }

        /// <summary>Finds "key=value" text in a file sent to a device (e.g. "FirmwareVersion=2.5"); null when absent.</summary>
        public static string FindValue(byte[] data, string key)
        {
            string text = Encoding.ASCII.GetString(data);
            int at = text.IndexOf(key + "=", StringComparison.Ordinal);
            if (at < 0)
                return null;
            int start = at + key.Length + 1, end = start;
            while (end < text.Length && text[end] > ' ')
                end++;
            return text.Substring(start, end - start);
        }

        private static string Slot(string device, string key)
        {
            return "Calrefen.Stubs/" + device + "/" + key;
        }

        private static string StatePath(string device)
        {
            string dir = Environment.GetEnvironmentVariable("STUB_STATE_DIR");
            return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, device + ".state");
        }
    }
}
