using System;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace Calrefen
{
    namespace Scan
    {
        /// <summary>
        /// Snapshot part of device
        /// </summary>
        public class Snapshot
        {
            internal Device parent;
            private List<Light> light;

            internal Snapshot(Device theParent)
            {
                parent = theParent;
                light = new List<Light>();
                light.Add(new Light(this, Scan.Light.Infrared));
                light.Add(new Light(this, Scan.Light.Visible));
                light.Add(new Light(this, Scan.Light.Ultraviolet));
                ApiException.AssertTrue(ScanApiNative.DeviceSnapshotSetFormat(parent.handle, ScanApiNative.ImageFormatBmp));
            }
            /// <summary>
            /// Clear all previous settings
            /// </summary>
            public void Reset()
            {
                ApiException.AssertTrue(ScanApiNative.DeviceSnapshotReset(parent.handle));
            }
            /// <summary>
            /// Returns a list of all light-objects in a list.
            /// </summary>
            /// <remarks>
            /// The available lights consist of Infrared, Visible and Ultraviolet.
            /// Changing that list will have no effect on hardware.
            /// </remarks>
            public List<Light> Lights
            {
                get
                {
                    return light;
                }
            }
            /// <summary>
            /// Returns the infrared light item as reference.
            /// </summary>
            public Light Infrared
            {
                get
                {
                    return light[0];
                }
            }
            /// <summary>
            /// Returns the visiblelight item as reference.
            /// </summary>
            public Light Visible { get { return light[1]; } }
            /// <summary>
            /// Returns the ultraviolet light item as reference.
            /// </summary>
            public Light Ultraviolet { get { return light[2]; } }
            /// <summary>
            /// Sets the resolution of the next session snapshot.
            /// </summary>
            public Resolution Resolution
            {
                set
                {
                    ScanApiNative.DeviceSnapshotSetScale(parent.handle, (uint)value);
                }
            }
            /// <summary>
            /// Prepares the image format to be created.
            /// </summary>
            /// <remarks>
            /// Supported formats are JPEG, BMP and PNG.
            /// </remarks>
            public ImageFormat ImageFormat
            {
                set
                {
                    if (ImageFormat.Bmp.Equals(value))
                    {
                        ScanApiNative.DeviceSnapshotSetFormat(parent.handle, ScanApiNative.ImageFormatBmp);
                    }
                    else if (ImageFormat.Jpeg.Equals(value))
                    {
                        ScanApiNative.DeviceSnapshotSetFormat(parent.handle, ScanApiNative.ImageFormatJpeg);
                    }
                    else if (ImageFormat.Png.Equals(value))
                    {
                        ScanApiNative.DeviceSnapshotSetFormat(parent.handle, ScanApiNative.ImageFormatPng);
                    }
                    else
                    {
                        ScanApiNative.DeviceSnapshotSetFormat(parent.handle, ScanApiNative.ImageFormatBmp);
                    }
                }
            }
            /// <summary>
            /// Set the jpeg quality for the next session snapshot.
            /// </summary>
            /// <remarks>
            /// Needed if snapshot format is jpeg. Quality is expected to range from 0 up to 100 whereas higher values mean higher quality, but consuming larger files as well.
            /// </remarks>
            public int JpegQuality
            {
                set
                {
                    ScanApiNative.DeviceSnapshotSetJpegQuality(parent.handle, value);
                }
            }
            /// <summary>
            /// Requests the device to create a snapshot.
            /// </summary>
            public void Perform()
            {
                ApiException.AssertTrue(ScanApiNative.DeviceSnapshotRequest(parent.handle));
            }

            /// <summary>
            /// Representation of a light object inside the snapshot.
            /// </summary>
            public class Light
            {
                private Snapshot parent;
                private Scan.Light light;
                internal Light(Snapshot theParent, Scan.Light theLight)
                {
                    parent = theParent;
                    light = theLight;
                }
                /// <summary>
                /// Enables or disables this light for the next snapshot.
                /// </summary>
                public bool Enabled
                {
                    set
                    {
                        ScanApiNative.DeviceSnapshotSetLight(parent.parent.handle, (uint)light, (uint)(value ? 1 : 0));
                    }
                }
                /// <summary>
                /// Set scan flags which are used for this light for the next snapshot.
                /// </summary>
                /// <remarks>
                /// Can also be set directly via SetClipping() methods.
                /// </remarks>
                public ScanFlags Flags
                {
                    get
                    {
                        return (ScanFlags)ScanApiNative.DeviceSnapshotGetLightFlags(parent.parent.handle, (uint)light);
                    }
                    set
                    {
                        ScanApiNative.DeviceSnapshotSetLightFlags(parent.parent.handle, (uint)light, (uint)value);
                    }
                }
                /// <summary>
                /// Set the width factor of the shutter for the next snapshot.
                /// </summary>
                public double ShutterWidthFactor
                {
                    get
                    {
                        return ScanApiNative.DeviceSnapshotGetLightShutterWidthFactor(parent.parent.handle, (uint)light);
                    }
                    set
                    {
                        ScanApiNative.DeviceSnapshotSetLightShutterWidthFactor(parent.parent.handle, (uint)light, value);
                    }
                }

                public void SetClipping(Clipping clipping, bool active = true)
                {
                    ScanFlags newScanFlags = ScanFlags.None;
                    newScanFlags = Flags;
                    switch (clipping)
                    {
                        case Clipping.Document:
                            if (active)
                            {
                                newScanFlags |= ScanFlags.DocumentClipping;
                            }
                            else
                            {
                                newScanFlags &= ~ScanFlags.DocumentClipping;
                            }
                            break;
                        case Clipping.Face:
                            if (active)
                            {
                                newScanFlags |= ScanFlags.FaceClipping;
                            }
                            else
                            {
                                newScanFlags &= ~ScanFlags.FaceClipping;
                            }
                            break;
                    }
                    Flags = newScanFlags;
                }

                public bool GetClipping(Clipping clipping)
                {
                    ScanFlags newScanFlags = ScanFlags.None;
                    newScanFlags = Flags;
                    switch (clipping)
                    {
                        case Clipping.Document:
                            return ((int)newScanFlags & (int)ScanFlags.DocumentClipping) != 0;
                        case Clipping.Face:
                            return ((int)newScanFlags & (int)ScanFlags.FaceClipping) != 0;
                    }

                    return true;
                }
            }
        }
    }
}
