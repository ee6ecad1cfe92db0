using System;
using System.Collections.Generic;
using System.Drawing;

namespace Calrefen
{
    namespace Scan
    {
        public struct Pair<S>
        {
            public readonly S X, Y;

            public Pair(S x, S y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// EventArgs container for Devices and their states.
        /// </summary>
        public class StateEventArgs : EventArgs
        {
            public readonly CommState State;

            internal StateEventArgs(CommState state)
            {
                State = state;
            }
        }

        /// <summary>
        /// EventArgs container for Document events of a device.
        /// </summary>
        public class DocumentEventArgs : EventArgs
        {
            public readonly Boolean Present;

            internal DocumentEventArgs(Boolean present)
            {
                Present = present;
            }
        }

        /// <summary>
        /// EventArgs container for snapshot-completed events of a device.
        /// </summary>
        public class SnapshotCompletedEventArgs : EventArgs
        {
            public SnapshotCompletedEventArgs()
            {
            }
        }

        /// <summary>
        /// EventArgs container for snapshot events of a device.
        /// </summary>
        public class SnapshotEventArgs : EventArgs
        {
            /// <summary>
            /// Light for which result is recieved.
            /// </summary>
            public readonly Light Light;

            private Dictionary<Clipping, Pair<int>> clippedDimensions = new Dictionary<Clipping, Pair<int>>();

            private Dictionary<Clipping, Pair<double>> clippedMillimeters = new Dictionary<Clipping, Pair<double>>();

            public Bitmap FullPane;

            public Pair<int> ScanResolution;

            public Bitmap ClippedDocument;

            public Bitmap ClippedFace;

            public DocumentShape FullPaneShape = DocumentShape.Unknown;

            public DocumentShape FaceShape = DocumentShape.Unknown;

            public DocumentShape DocumentShape = DocumentShape.Unknown;

            public readonly Boolean IsDocumentClipped;
            /// <summary>
            /// Status of snapshot.
            /// </summary>
            public readonly Result Result;
            /// <summary>
            /// Movement detection value.
            /// </summary>
            public readonly double Motion;
            /// <summary>
            /// Uv reaction.
            /// </summary>
            public readonly UvReaction UvReaction;
            /// <summary>
            /// Test if Uv reaction was right for document.
            /// </summary>
            public readonly UvReaction UvReactionDocument;
            /// <summary>
            /// Test if Uv reaction was right for face.
            /// </summary>
            public readonly UvReaction UvReactionFace;
            /// <summary>
            /// Test if Uv reaction was right for mrz.
            /// </summary>
            public readonly UvReaction UvReactionMrz;
            /// <summary>
            /// Flag if infrared ink was detected or not by device
            /// </summary>
            public readonly Boolean HasInfraredInk;
            /// <summary>
            /// List of found barcodes.
            /// </summary>
            public readonly List<Byte[]> Barcodes;
            /// <summary>
            /// Gets the best matching bitmap for result snapshot.
            /// </summary>
            /// <remarks>
            /// If clipped bitmap exists then this one will be returned otherwise full plane bitmap is returned.
            /// </remarks>
            public Bitmap Bitmap
            {
                get
                {
                    if (ClippedDocument != null)
                    {
                        return ClippedDocument;
                    }
                    return FullPane;
                }
            }

            /// <summary>
            /// Returns result bitmap corresponding to passed clipping.
            /// </summary>
            /// <param name="clipping">Which bitmap to return (full, face, document)</param>
            /// <returns>Result bitmap.</returns>
            public Bitmap GetClippedBitmap(Clipping clipping)
            {
                switch (clipping)
                {
                    case Clipping.None:
                        return FullPane;
                    case Clipping.Document:
                        return ClippedDocument;
                    case Clipping.Face:
                        return ClippedFace;
                }

                return FullPane;
            }

            /// <summary>
            /// Returns the dimensions in pixel of the corresponding clipping.
            /// </summary>
            public Pair<int> GetClippedDimensions(Clipping clipping)
            {
                if (clippedDimensions.ContainsKey(clipping))
                {
                    return clippedDimensions[clipping];
                }
                return new Pair<int>(0, 0);
            }

            /// <summary>
            /// Gets the dimensions in millimeter of the given clipping.
            /// </summary>
            public Pair<double> GetClippedMillimeters(Clipping clipping)
            {
                if (clippedMillimeters.ContainsKey(clipping))
                {
                    return clippedMillimeters[clipping];
                }
                return new Pair<double>(0, 0);
            }

            /// <summary>
            /// Returns the DocumenShape for corresponding clipping kind.
            /// </summary>
            /// <param name="clipping">Kind of clipping to return the shape for (full pane, face or document).</param>
            /// <returns>DocumentShape of the clipping.</returns>
            public DocumentShape GetClippedScanShape(Clipping clipping)
            {
                switch (clipping)
                {
                    case Clipping.None:
                        return FullPaneShape;
                    case Clipping.Document:
                        return DocumentShape;
                    case Clipping.Face:
                        return FaceShape;
                }
                return FullPaneShape;
            }

            public IntPtr Handle { get { return args; } }
            private IntPtr args;
            internal SnapshotEventArgs(IntPtr args)
            {
                this.args = args;

                FullPane = NativeTools.GetClippedScan(args, (uint)Clipping.None);
                ClippedDocument = NativeTools.GetClippedScan(args, (uint)Clipping.Document);
                ClippedFace = NativeTools.GetClippedScan(args, (uint)Clipping.Face);

                DocumentShape = GetClippedScanShape(Clipping.Document);

                int scanWidth = 0, scanHeigth = 0;
                ScanApiNative.EventArgsGetScanResolution(args, out scanWidth, out scanHeigth);
                ScanResolution = new Pair<int>(scanWidth, scanHeigth);

                int clippingWidth = 0, clippingHeight = 0;
                double clippingWidthMillis = 0.0, clippingHeightMillis = 0.0;

                foreach(Clipping clippingType in Enum.GetValues(typeof(Clipping)))
                {
                    clippingWidth = 0;
                    clippingHeight = 0;
                    ScanApiNative.EventArgsGetClippedScanDimensions(args, (uint)clippingType, out clippingWidth, out clippingHeight);

                    clippedDimensions[clippingType] = new Pair<int>(clippingWidth, clippingHeight);

                    clippingWidthMillis = 0.0;
                    clippingHeightMillis = 0.0;

                    ScanApiNative.EventArgsGetClippedScanMillimeters(args, (uint)clippingType, out clippingWidthMillis, out clippingHeightMillis);

                    clippedMillimeters[clippingType] = new Pair<double>(clippingWidthMillis, clippingHeightMillis);
                }

                FullPaneShape = ScanApiNative.EventArgsGetClippedScanShape(args, Clipping.None);
                DocumentShape = ScanApiNative.EventArgsGetClippedScanShape(args, Clipping.Document);
                FaceShape = ScanApiNative.EventArgsGetClippedScanShape(args, Clipping.Face);

                Light = (Light)ScanApiNative.EventArgsGetScanLight(args);
                IsDocumentClipped = (0 != ScanApiNative.EventArgsGetScanDocumentIsClipped(args));
                Result = (Result)ScanApiNative.EventArgsGetScanResult(args);
                Motion = ScanApiNative.EventArgsGetScanMotion(args);
                UvReaction = ScanApiNative.EventArgsGetScanUvReaction(args);
                UvReactionDocument = ScanApiNative.EventArgsGetScanUvReactionForTest(args, UvReactionTestType.Document);
                UvReactionFace = ScanApiNative.EventArgsGetScanUvReactionForTest(args, UvReactionTestType.Face);
                UvReactionMrz = ScanApiNative.EventArgsGetScanUvReactionForTest(args, UvReactionTestType.Mrz);
                HasInfraredInk = ScanApiNative.EventArgsGetScanHasInfraredInk(args);
                {
                    int counter = 0;
                    counter = ScanApiNative.EventArgsGetBarcodesCount(args);
                    
                    Barcodes = new List<byte[]>();
                    {
                        for (int i = 0; i < counter; i++)
                        {
                            int length = ScanApiNative.EventArgsGetBarcodeSize(args, i);
                            Byte[] buffer = new byte[length];
                            ScanApiNative.EventArgsGetBarcode(args, i, buffer, length);
                            Barcodes.Add(buffer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// EventArgs container for mrz events of a device.
        /// </summary>
        public class MrzEventArgs : EventArgs
        {
            public readonly String Mrz;

            internal MrzEventArgs(String Mrz)
            {
                this.Mrz = Mrz;
            }
        }

        /// <summary>
        /// EventArgs container for progress events of a device.
        /// </summary>
        public class ProgressEventArgs : EventArgs
        {
            public readonly int CurrentStep;
            public readonly int MaximumStep;
            public readonly Result Result;

            internal ProgressEventArgs(int currentStep, int maximumStep, Result result)
            {
                CurrentStep = currentStep;
                MaximumStep = maximumStep;
                this.Result = result;
            }
        }

        /// <summary>
        /// EventArgs container for log events of the API.
        /// </summary>
        public class LogEventArgs : EventArgs
        {
            
            public readonly LogLevel LogLevel;

            public readonly String Message;

            internal LogEventArgs(LogLevel logLevel, String message)
            {
                this.LogLevel = logLevel;
                this.Message = message;
            }
        }
    }
}
