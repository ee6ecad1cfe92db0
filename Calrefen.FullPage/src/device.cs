/*
 * Public managed counterparts of the native info and settings structures, made of plain fields
 * with no behavior; ScanSettings, BuzzerSettings and LedSettings carry the same values as
 * TPSAScanSettingsEx, TPSABuzzerSettings2 and TPSAStatusLEDSettings.
 */
using System;
using System.Drawing;

namespace Calrefen.FullPage
{
    public class ApiInfo
    {
        public string DllCompileDate;
        public string DllCompileTime;
        public string DllVersion;

        public int ApiVersion;
        public int ApiNumber;
    }

    public class DeviceInfo
    {
        public string CompileDate;
        public string CompileTime;
        /// <summary>
        /// Bitmask of DeviceInfoFlags, so several capabilities can be set at once, e.g. UvLight |
        /// Barcode = 0x5.
        /// </summary>
        public DeviceInfoFlags Features;
        public int Version;
        public int Number;
        public short Vid;
        public short Pid;
    }

    /// <summary>
    /// Brightness settings for a scan.
    /// </summary>
    public class ScanSettings
    {
        /// <summary>
        /// By default no light source is enabled: each light starts at None, without the Use flag.
        /// </summary>
        public ScanResolution Resolution = ScanResolution.Default;
        public ScanLightFlags Infrared = ScanLightFlags.None;
        public ScanLightFlags Visible = ScanLightFlags.None;
        public ScanLightFlags Ultraviolet = ScanLightFlags.None;
        public ScanLightFlags UltravioletVisible = ScanLightFlags.None;
        public ScanFlags Flags = ScanFlags.None;
    }

    public class ResolutionInfo
    {
        public int ImageWidth;
        public int ImageHeight;
        public int PixelPerMeterX;
        public int PixelPerMeterY;
    }

    public struct BuzzerSettings
    {
        public byte Volume;
        public int Duration;
        public int HighTime;
        public int LowTime;
    }

    public struct LedSettings
    {
        public bool Enabled;
        public LedColor Color;
        public LedUsage Usage;
        /// <summary>
        /// These are signed here, whereas TPSAStatusLEDSettings holds Duration, HighTime and
        /// LowTime as uint.
        /// </summary>
        public int Duration;
        public int HighTime;
        public int LowTime;
    }
}
