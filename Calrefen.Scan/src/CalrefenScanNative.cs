/*
 * Declares the bindings to the native scanner library, plus the public enums and flag sets whose
 * values are passed to it. Each method is a static P/Invoke entry point that takes an IntPtr
 * device handle or raw image memory and mostly returns a UInt32 result code; details of the last
 * result are read with GetLastResultValue and GetLastResultMessage. Several operations are split
 * into a Prepare or Perform call that reports a size through an out parameter and a Get call that
 * fills a caller-supplied buffer of that size. The two structs mirror native layouts byte for
 * byte.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Calrefen.Scan {
	/// <summary>
	/// Internal, so callers outside the assembly reach the native functions only through the public
	/// enums and whatever wrapper types use this class.
	/// </summary>
	internal class CalrefenScanNative {
		/// <summary>
		/// Declared as int so it can be passed directly as a buffer size, such as the size argument
		/// of GetLastResultMessage.
		/// </summary>
		public const int MaxStringSize = 512;

		/// <summary>
		/// UInt32 rather than bool so it matches native parameters typed UInt32, such as isInverted
		/// in Dev_FindClipDocument and Dev_OcrOnMrz.
		/// </summary>
		public const UInt32 BoolFalse = 0;
		public const UInt32 BoolTrue = 1;

		/// <summary>
		/// Single-bit values that can be OR-ed together, e.g. TopLeft | BottomRight = 1 | 8 = 9;
		/// they carry the same bits as the LightPositions enum.
		/// </summary>
		public const UInt32 LightPositionNone = 0;
		public const UInt32 LightPositionTopLeft = 1;
		public const UInt32 LightPositionTopRight = 2;
		public const UInt32 LightPositionBottomLeft = 4;
		public const UInt32 LightPositionBottomRight = 8;

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 GetLastResultValue();

		/// <summary>
		/// The caller provides the destination memory and its size, so the native side writes into
		/// unmanaged memory the caller allocated and must later release.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern void GetLastResultMessage(IntPtr message, int size);


		// Dictionary

		[DllImport("deskoscan.native.dll")]
		public static extern int DictionaryGetSize(IntPtr dict, IntPtr key);


		// Storage

		#region Storage wrapper
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_GetFlash(IntPtr device, IntPtr data, int flashOffset, int dataSize, IntPtr context);

		/// <summary>
		/// The context pointer is passed through to native code unchanged; the marshaler does not
		/// interpret it.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SetFlash(IntPtr device, IntPtr data, int flashOffset, int dataSize, IntPtr context);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_FlashFileIndexFormat(IntPtr device);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_FlashFileIndexRewind(IntPtr device);

		[DllImport("deskoscan.native.dll")]
		public static extern IntPtr Dev_FlashFileIndexGetNext(IntPtr device);

		/// <summary>
		/// LPStr copies the name as a null-terminated ANSI string, so characters outside the
		/// current ANSI code page do not survive the conversion.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_FlashFileIndexCreateFile(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string FileName, int DataSize);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_FlashFileIndexDeleteFile(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string FileName);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_FlashFileIndexGetFileSize(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string FileName, out int DataSize);

		/// <summary>
		/// I1 makes the marshaler read a one-byte bool; without it the default four-byte Win32 BOOL
		/// would be read, giving a wrong width.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_FlashFileIndexFileExists(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string FileName);

		/// <summary>
		/// [Out] makes the marshaler copy what native code wrote back into the managed array, so
		/// the array must already hold at least DataSize bytes.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_FlashFileIndexGetData(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string FileName, [Out()]byte[] Data, int DataOffset, int DataSize);

		/// <summary>
		/// [In] copies the array only toward native code; changes made by the native side are not
		/// copied back.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_FlashFileIndexSetData(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string FileName, [In]  byte[] Data, int DataOffset, int DataSize);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SensorMemoryToFlash(IntPtr device);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SensorFlashToMemory(IntPtr device);

		/// <summary>
		/// The out DataSize reports a size from which the IntPtr buffer for Dev_SensorGetData can
		/// be allocated.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SensorGetDataSize(IntPtr device, out int DataSize);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SensorGetData(IntPtr device, IntPtr Data, int DataSize);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SensorSetData(IntPtr device, IntPtr Data, int DataSize);

		/// <summary>
		/// Every value comes back as a separate UInt16, with the shutter width split into two
		/// words, Hi and Lo.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SensorGetValues(IntPtr Handle, int resolution, int light, out UInt16 redGain, out UInt16 green1Gain, out UInt16 green2Gain, out UInt16 blueGain, out UInt16 shutterWidthHi, out UInt16 shutterWidthLo, out UInt16 shutterDelay);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SensorSetValues(IntPtr Handle, int resolution, int light, UInt16 redGain, UInt16 green1Gain, UInt16 green2Gain, UInt16 blueGain, UInt16 shutterWidthHi, UInt16 shutterWidthLo, UInt16 shutterDelay);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorMemoryToFlash(IntPtr device, int Res, int Light, int Col, int Config, [MarshalAs(UnmanagedType.I1)]bool NewCalibFormat);

		/// <summary>
		/// The All variants take only the device and format flag, unlike the single-entry calls
		/// that also pick the Res, Light, Col and Config entry.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorMemoryToFlashAll(IntPtr device, [MarshalAs(UnmanagedType.I1)]bool NewCalibFormat);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorFlashToMemory(IntPtr device, int Res, int Light, int Col, int Config, [MarshalAs(UnmanagedType.I1)]bool NewCalibFormat);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorFlashToMemoryAll(IntPtr device, [MarshalAs(UnmanagedType.I1)]bool NewCalibFormat);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorRgb24ToMemory(IntPtr device, IntPtr buf, int width, int height, int Res, int Light, int Col, int Config);

		/// <summary>
		/// Returns width, height and size through out parameters, from which a buffer for
		/// Dev_ColorMemoryToRgb24Get can be allocated for the same entry.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorMemoryToRgb24Prepare(IntPtr device, out int width, out int height, out int size, int Res, int Light, int Col, int Config);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorMemoryToRgb24Get(IntPtr device, IntPtr buf, int size);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorClearInMemory(IntPtr device, int Res, int Light, int Col, int Config);

		/// <summary>
		/// JPEG sizes are UInt32 here and in the paired Prepare and Get calls, while the RGB24
		/// calls use int.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorJpegToFlash(IntPtr device, IntPtr buf, UInt32 size, int Res, int Light, int Col, int Config, [MarshalAs(UnmanagedType.I1)]bool NewCalibFormat);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorFlashToJpegPrepare(IntPtr device, out UInt32 size, int Res, int Light, int Col, int Config, [MarshalAs(UnmanagedType.I1)]bool NewCalibFormat);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ColorFlashToJpegGet(IntPtr device, IntPtr buf, UInt32 size);

		/// <summary>
		/// Takes no device handle and works on caller-owned pixel memory described by Width, Height
		/// and Stride, so rows may be padded beyond the pixel data.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometryCalibrateOfflinePrepare(IntPtr RgbData, int Width, int Height, int Stride, out UInt32 size, [MarshalAs(UnmanagedType.I1)]bool newDevice);

		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometryCalibrateOfflineGet(IntPtr Buffer, UInt32 size);

		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometryCalibrateOfflineFromText([MarshalAs(UnmanagedType.LPStr)] string Values, out UInt32 size);

		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometryPrepareCalibration(IntPtr device, out UInt32 size);

		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometryGetCalibration(IntPtr device, IntPtr Buffer, UInt32 size);

		/// <summary>
		/// A struct-based alternative to the buffer and string calls; with out, the marshaler
		/// builds a new Dev_GeoCalibData, including its Matrix array, from native memory.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometryGetCalibrationStruct(IntPtr device, out Dev_GeoCalibData calib);

		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometrySetCalibration(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string Buffer);

		/// <summary>
		/// ref copies the struct to native memory and back, so changes made by native code are
		/// visible to the caller afterward.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometrySetCalibrationStruct(IntPtr device, ref Dev_GeoCalibData calib);

		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometryMemoryToFlash(IntPtr device, [MarshalAs(UnmanagedType.I1)]bool NewCalibFormat);

		[DllImport("deskoscan.native.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Dev_GeometryFlashToMemory(IntPtr device, [MarshalAs(UnmanagedType.I1)]bool NewCalibFormat);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_CalibrationSetHardware(IntPtr device, UInt32 hw);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_CalibrateSensor(IntPtr device, UInt32 flags, IntPtr context);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_CalibrateColor(IntPtr device, UInt32 flags, IntPtr context);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_CalibrateGeometry(IntPtr device, UInt32 flags, IntPtr context);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_CalibrateFormat(IntPtr device, UInt32 flags);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ImageLogDisable();

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ImageLogEnable(IntPtr ptr);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SharpenStartStream(IntPtr device);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SharpenStopStream(IntPtr device);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_EepromSetValue(IntPtr device, UInt16 Key, IntPtr Buffer, UInt32 Size);

		/// <summary>
		/// Unlike most calls in this class, this returns a signed Int32 rather than a UInt32 result
		/// code.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern Int32 Dev_EepromGetValueSize(IntPtr device, UInt16 Key);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_EepromGetValue(IntPtr device, UInt16 Key, IntPtr Buffer, UInt32 Size);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_EepromRemoveValue(IntPtr Handle, UInt16 key);

		/// <summary>
		/// Takes a pointer to a native object and returns nothing.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern void ObjectFree(IntPtr obj);

		/// <summary>
		/// Dev_FindClipDocument, Dev_PerformClipDocument and Dev_GetClipDocument take no device
		/// handle; Perform reports clippedSize, which sizes the buffer given to
		/// Dev_GetClipDocument.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_FindClipDocument(IntPtr imageData, Int32 imageWidth, Int32 imageHeight, Int32 ppmx, Int32 ppmy, Int32 subsampling, UInt32 isInverted);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_PerformClipDocument(IntPtr imageData, Int32 imageWidth, Int32 imageHeight, out Int32 clippedWidth, out Int32 clippedHeight, out Int32 clippedSize);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_GetClipDocument(IntPtr clippedData, Int32 clippedSize);

		/// <summary>
		/// outData and outSize describe a buffer the caller supplies; the out angle is filled by
		/// native code.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_OcrOnMrz(IntPtr imageData, Int32 imageWidth, Int32 imageHeight, Int32 ppmx, Int32 ppmy, Int32 subsampling, UInt32 isInverted, IntPtr outData, Int32 outSize, out Int32 angle);

		/// <summary>
		/// positions is a bit mask built from the LightPosition constants or the LightPositions
		/// enum values cast to UInt32.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SnapshotSetLightPositions(IntPtr device, int light, UInt32 positions);

		/// <summary>
		/// The delegate is marshaled as a function pointer, and the marshaler does not keep it
		/// alive after the call, so the caller must keep a reference for as long as native code may
		/// invoke it.
		/// </summary>
		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SetProximityHandler(IntPtr device, DevDevice.OnProximity handler);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SetProximity(IntPtr device, Int32 active, Int32 threshold, Int32 interval);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_ConvertCalibrationToNew(IntPtr device);

		[DllImport("deskoscan.native.dll")]
		public static extern UInt32 Dev_SetDsmLogHandler(IntPtr device, DevDevice.OnDsmLog handler);

		/// <summary>
		/// With Pack = 1 and five doubles, the native struct is 40 bytes with no padding.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Dev_DistortionParameters {
			public Double CenterX;
			public Double CenterY;
			public Double Coeff_x2;
			public Double Coeff_x4;
			public Double Coeff_x6;
		}

		/// <summary>
		/// Size with Pack = 1: 9 × 8 for Matrix, 40 for DistortionParameters and 4 × 4 for the
		/// Int32 fields, giving 72 + 40 + 16 = 128 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Dev_GeoCalibData {
			/// <summary>
			/// ByValArray stores exactly nine doubles inline in the struct rather than as a
			/// pointer.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
			public Double[] Matrix;
			public Dev_DistortionParameters DistortionParameters;
			public Int32 TargetWidthPx;
			public Int32 TargetHeightPx;
			public Int32 PaneWidthMm;
			public Int32 PaneHeightMm;
		}
		#endregion
	}

	#region Enums
	/// <summary>
	/// Plain sequential values, Both = 0, Left = 1 and Right = 2, not bit flags like the Both, Left
	/// and Right members of CalibrationFlag.
	/// </summary>
	public enum LightConfig {
		Both,
		Left,
		Right
	};

	public enum CalibColor {
		White,
		Black
	};

	/// <summary>
	/// Each named mode is one bit, so modes combine with bitwise OR.
	/// </summary>
	[Flags]
	public enum CalibrationFlag {
		None = 0,
		Full = 1 << 0,				// Sensormodus bei voller Auflösung kalibrieren
		Half = 1 << 1,				// Sensormodus bei halber Auflösung
		Quarter = 1 << 2,				// Sensormodus bei viertel Auflösung
		Infrared = 1 << 3,				// Sensormodus Infrarot
		Visible = 1 << 4,				// Sensormodus visibel Grau
		Ultraviolet = 1 << 5,				// Sensormodus Ultraviolett (Inactiv)
		/// <summary>
		/// Sensor has the same value as Ultraviolet, 32, so testing for either one tests the same
		/// bit.
		/// </summary>
		Sensor = Ultraviolet,
		ColorWhite = 1 << 6,				// Farbprofil für Weiß, wird in Sensormodus Visible berechnet
		ColorBlack = 1 << 7,				// Farbprofil für Schwarz, wird in Sensormodus Visible berechnet
		Flash = 1 << 8,				// FLASH, Licht immer gleich, Kamera mit AGC
		NoLight = 1 << 9,				// Keine Beleuchtung
		NewCalibFormat = 1 << 10,				// calibration with new format
		Gen2Device = 1 << 11,				// Gen2 Flatbed
		Both = 1 << 12,				// both Lights
		Left = 1 << 13,				// left Light
		Right = 1 << 14,				// right light
		/// <summary>
		/// AutoSensor = 1 + 2 + 4 + 8 + 16 + 32 + 256 = 319.
		/// </summary>
		AutoSensor = Full | Half | Quarter | Infrared | Visible | Ultraviolet | Flash,
		/// <summary>
		/// 319 + 64 + 4096 + 8192 + 16384 = 29055; NoLight, NewCalibFormat and Gen2Device are in
		/// none of the Auto combinations.
		/// </summary>
		AutoColorWhite = AutoSensor | ColorWhite | Both | Left | Right,
		AutoColorBlack = AutoSensor | ColorBlack | Both | Left | Right,
		/// <summary>
		/// Flash | Infrared = 256 + 8 = 264.
		/// </summary>
		AutoGeometry = Flash | Infrared,
	}

	[Flags]
	public enum LightPositions {
		None = 0,
		TopLeft = 1 << 0,
		TopRight = 1 << 1,
		BottomLeft = 1 << 2,
		BottomRight = 1 << 3,
	}

	/// <summary>
	/// Explicit values, not flags, so only one clipping kind is chosen at a time.
	/// </summary>
	public enum ExClipping {
		None = 0,
		Document = 1,
		Face = 2,
		Raw = 3
	}

	/// <summary>
	/// Explicit values, not flags, so exactly one mode is chosen.
	/// </summary>
	public enum SnapshotMode {
		Default = 0,
		GlareReduction = 1,
	}

	#endregion
}
