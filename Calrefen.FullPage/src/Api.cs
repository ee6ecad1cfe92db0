/*
 * Wraps a native document scanner library as static members, passing each native status code to
 * PsaException.Assert and turning native callbacks into .NET events. Variable-size data is read in
 * two steps: the library first reports a size, then fills a buffer of that size, usually pinned
 * with GCHandle so the native side writes to a fixed address. Images are prepared in the requested
 * format and clipping and then copied out, with JPEG quality and PNG compression taken from static
 * fields. Nested classes group the UV dullness tests and the license storage.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using Calrefen.PageScanNet.Corona;

namespace Calrefen.FullPage {

	public class Api {
	
		#region debugging
		/// <summary>
		/// Target of the formatted log lines; _logProxy checks it for null before each call.
		/// </summary>
		static LogHandler useHandler = null;
		/// <summary>
		/// Holds the registered native log callback so the garbage collector cannot collect the
		/// delegate while the library still keeps a pointer to it.
		/// </summary>
		static TOnDebug _logProxyDelegate = null;

		/// <summary>
		/// Builds one line from the native arguments: the level becomes a five-character label,
		/// levels outside the known values keep "?????", and the line reads timestamp [thread]
		/// label function : message, e.g. "12 [main] INFO  Scan : done".
		/// </summary>
		private static void _logProxy(int Timestamp, String Thread, String Domain, int Level, String Function, String Message) {
			String lvl = "?????";
			switch ((LogLevel)Level) {
				case LogLevel.Off:
					lvl = "OFF  ";
					break;
				case LogLevel.Fatal:
					lvl = "FATAL";
					break;
				case LogLevel.Error:
					lvl = "ERROR";
					break;
				case LogLevel.Warn:
					lvl = "WARN ";
					break;
				case LogLevel.Info:
					lvl = "INFO ";
					break;
				case LogLevel.Debug:
					lvl = "DEBUG";
					break;
				case LogLevel.Trace:
					lvl = "TRACE";
					break;
			}
			var msg = string.Format("{0} [{1}] {3} {4} : {5}", Timestamp, Thread, Domain, lvl, Function, Message);
			if (useHandler != null) {
				useHandler(msg);
			}
		}

		/// <summary>
		/// Clears the native log callback first, then stores the handler; only a non-null handler
		/// gets a new proxy delegate registered with maxLevel, so passing null leaves native
		/// logging unregistered.
		/// </summary>
		public static void SetLogging(LogHandler handler, LogLevel maxLevel) {
			// unregister
			Dll.SetupDebug(null, 16);
			_logProxyDelegate = null;
			useHandler = handler;
			if (handler != null) {
				_logProxyDelegate = new TOnDebug(_logProxy);
				// register
				Dll.SetupDebug(_logProxyDelegate, (int)maxLevel);
			}
		}
		#endregion debugging

		#region Internal Helper
		/// <summary>
		/// Pins a 512-byte array so the native call writes to a fixed address; the first byte is
		/// zeroed so the buffer starts as a terminated empty C string. result is passed by
		/// reference to the native call.
		/// </summary>
		internal static string getLastPSAError(ref Result result) {
			int num = 512;
			byte[] array = new byte[num];
			array[0] = 0;
			GCHandle gCHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
			IntPtr pszBuffer = gCHandle.AddrOfPinnedObject();
			Dll.GetLastPSAError(ref result, pszBuffer, num);
			gCHandle.Free();
			return Tools.CstrToString(array);
		}
		#endregion

		#region Callback_OnDevicePlugged

		/// <summary>
		/// Created on the first subscription and then kept, so the delegate handed to the library
		/// stays reachable as long as the class is loaded.
		/// </summary>
		static TOnDevicePlug _proxyDelegate_OnDevicePlugged = null;
		static event EventHandler<PlugEventArgs> _private_OnDevicePlugged;
		
		/// <summary>
		/// Copies the event to a local before the null check, so an unsubscribe between check and
		/// call cannot invoke null; the native boolean maps to Plugged or Unplugged.
		/// </summary>
		private static void _proxy_OnDevicePlugged(Boolean plugged) {
			EventHandler<PlugEventArgs> handler = _private_OnDevicePlugged;
			if (handler != null) {
				var e = new PlugEventArgs((plugged ? PlugState.Plugged : PlugState.Unplugged));
				handler(null, e);
			}
		}
		
		/// <summary>
		/// The native callback is registered only when the first handler arrives and cleared when
		/// the last one leaves, so the library never calls into an empty event. Adding the same
		/// handler twice adds it twice, and it must then be removed twice.
		/// </summary>
		public static event EventHandler<PlugEventArgs> OnDevicePlugged {
			add {
				if (_proxyDelegate_OnDevicePlugged == null) {
					_proxyDelegate_OnDevicePlugged = new TOnDevicePlug(_proxy_OnDevicePlugged);
				}
				if (_private_OnDevicePlugged == null) {
					Dll.SetupOnDevicePlugCallback(_proxyDelegate_OnDevicePlugged);
				}
				_private_OnDevicePlugged += value;
			}
			remove {
				_private_OnDevicePlugged -= value;
				if (_private_OnDevicePlugged == null) {
					Dll.SetupOnDevicePlugCallback(null);
				}
			}	
		}
		#endregion

		#region Callback_OnDocument

		static TOnDocumentInsert _proxyDelegate_OnDocumentPresent = null;
		static event EventHandler<EventArgs> _private_OnDocumentPresent;

		/// <summary>
		/// The ref int argument is not read; each native notification raises OnDocumentPresent once
		/// with empty EventArgs.
		/// </summary>
		private static void _proxy_OnDocument(ref int foo) {
			EventHandler<EventArgs> handler = _private_OnDocumentPresent;
			if (handler != null) {
				var e = new EventArgs();
				handler(null, e);
			}
		}
		
		/// <summary>
		/// Same register-on-first-add, clear-on-last-remove rule as OnDevicePlugged, using the
		/// document-present native callback.
		/// </summary>
		public static event EventHandler<EventArgs> OnDocumentPresent {
			add {
				if (_proxyDelegate_OnDocumentPresent == null) {
					_proxyDelegate_OnDocumentPresent = new TOnDocumentInsert(_proxy_OnDocument);
				}
				if (_private_OnDocumentPresent == null) {
					Dll.SetupOnDocumentCallback(_proxyDelegate_OnDocumentPresent);
				}
				_private_OnDocumentPresent += value;
			}
			remove {
				_private_OnDocumentPresent -= value;
				if (_private_OnDocumentPresent == null) {
					Dll.SetupOnDocumentCallback(null);
				}
			}	
		}
		
		#endregion
		
		#region Callback_OnDocumentRemove

		static TOnDocumentRemove _proxyDelegate_OnDocumentRemove = null;
		static event EventHandler<EventArgs> _private_OnDocumentRemove;

		private static void _proxy_OnDocumentRemove() {
			EventHandler<EventArgs> handler = _private_OnDocumentRemove;
			if (handler != null) {
				var e = new EventArgs();
				handler(null, e);
			}
		}
		
		/// <summary>
		/// Follows the same first-add and last-remove registration of its native callback as the
		/// other events.
		/// </summary>
		public static event EventHandler<EventArgs> OnDocumentRemove {
			add {
				if (_proxyDelegate_OnDocumentRemove == null) {
					_proxyDelegate_OnDocumentRemove = new TOnDocumentRemove(_proxy_OnDocumentRemove);
				}
				if (_private_OnDocumentRemove == null) {
					Dll.SetupOnDocumentRemoveCallback(_proxyDelegate_OnDocumentRemove);
				}
				_private_OnDocumentRemove += value;
			}
			remove {
				_private_OnDocumentRemove -= value;
				if (_private_OnDocumentRemove == null) {
					Dll.SetupOnDocumentRemoveCallback(null);
				}
			}	
		}
		
		#endregion
		
		#region Callback_OnOcr

		static TOnOcrPresent _proxyDelegate_OnOcr = null;
		static event EventHandler<OcrEventArgs> _private_OnOcr;

		/// <summary>
		/// Reads the OCR text before raising the event; a PsaException from GetOcrDevice is
		/// swallowed, so handlers get null text both when reading fails and when GetOcrDevice finds
		/// no good recognition. Nothing is read while there are no subscribers.
		/// </summary>
		private static void _proxy_OnOcr() {
			EventHandler<OcrEventArgs> handler = _private_OnOcr;
			if (handler != null) {
				String text = null;
				try {
					text = GetOcrDevice();
				}
				catch (PsaException) {}
				var e = new OcrEventArgs(text);
				handler(null, e);
			}
		}

		public static event EventHandler<OcrEventArgs> OnOcr {
			add {
				if (_proxyDelegate_OnOcr == null) {
					_proxyDelegate_OnOcr = new TOnOcrPresent(_proxy_OnOcr);
				}
				if (_private_OnOcr == null) {
					Dll.SetupOnOcrCallback(_proxyDelegate_OnOcr);
				}
				_private_OnOcr += value;
			}
			remove {
				_private_OnOcr -= value;
				if (_private_OnOcr == null) {
					Dll.SetupOnOcrCallback(null);
				}
			}	
		}
		
		#endregion
		
		#region Callback_OnMsr

		static TOnMsrPresent _proxyDelegate_OnMsr = null;
		static event EventHandler<MsrEventArgs> _private_OnMsr;

		/// <summary>
		/// Like the OCR proxy, fetches the data first; a failed read and a null result from GetMsr
		/// both reach handlers as null data.
		/// </summary>
		private static void _proxy_OnMsr() {
			EventHandler<MsrEventArgs> handler = _private_OnMsr;
			if (handler != null) {
				byte[] data = null;
				try {
					data = GetMsr();
				}
				catch (PsaException) { }

				var e = new MsrEventArgs(data);
				handler(null, e);
			}
		}

		public static event EventHandler<MsrEventArgs> OnMsr {
			add {
				if (_proxyDelegate_OnMsr == null) {
					_proxyDelegate_OnMsr = new TOnMsrPresent(_proxy_OnMsr);
				}
				if (_private_OnMsr == null) {
					Dll.SetupOnMsrCallback(_proxyDelegate_OnMsr);
				}
				_private_OnMsr += value;
			}
			remove {
				_private_OnMsr -= value;
				if (_private_OnMsr == null) {
					Dll.SetupOnMsrCallback(null);
				}
			}
		}

		#endregion Callback_OnMsr

		#region Callback_OnBarcode

		static TOnBarcodePresent _proxyDelegate_OnBarcode = null;
		static event EventHandler<BarcodeEventArgs> _private_OnBarcode;

		/// <summary>
		/// Drains the barcode queue: GetBarcode is called until it returns null, raising one event
		/// per barcode, so three queued barcodes give three events in the order GetBarcode returns
		/// them. A PsaException ends the loop silently; events already raised stand.
		/// </summary>
		private static void _proxy_OnBarcode() {
			EventHandler<BarcodeEventArgs> handler = _private_OnBarcode;
			if (handler != null) {
				byte[] data = null;
				try {
					while ((data = GetBarcode()) != null)
					{
						var e = new BarcodeEventArgs(data);
						handler(null, e);
					}
				}
				catch (PsaException) { }
			}
		}

		public static event EventHandler<BarcodeEventArgs> OnBarcode {
			add {
				if (_proxyDelegate_OnBarcode == null) {
					_proxyDelegate_OnBarcode = new TOnBarcodePresent(_proxy_OnBarcode);
				}
				if (_private_OnBarcode == null) {
					Dll.SetupOnBarcodeCallback(_proxyDelegate_OnBarcode);
				}
				_private_OnBarcode += value;
			}
			remove {
				_private_OnBarcode -= value;
				if (_private_OnBarcode == null) {
					Dll.SetupOnBarcodeCallback(null);
				}
			}
		}

		#endregion Callback_OnBarcode

		#region Callback_OnTouchDisplay

		/// <summary>
		/// One native touch callback serves both OnTouchDown and OnTouchUp.
		/// </summary>
		static TOnTouchDisplay _proxyDelegate_OnTouchDisplay = null;
		static event EventHandler<TouchEventArgs> _private_DisplayTouchDown;
		static event EventHandler<TouchEventArgs> _private_DisplayTouchUp;

		/// <summary>
		/// Relative coordinates arrive as floats and are widened into a Pair of doubles; Down
		/// touches go to the down handlers and a TouchType value of 0 goes to the up handlers.
		/// </summary>
		private static void _proxy_OnTouchDisplay(TouchType TouchDown, float RelativeX, float RelativeY) {
			var handlerDown = _private_DisplayTouchDown;
			var handlerUp = _private_DisplayTouchUp;

			var point = new Pair<double>(RelativeX, RelativeY);
			if (TouchDown == TouchType.Down && handlerDown != null) {
				var e = new TouchEventArgs(point);
				handlerDown(null, e);
			}
			if (TouchDown == 0 && handlerUp != null) {
				var e = new TouchEventArgs(point);
				handlerUp(null, e);
			}
		}

		/// <summary>
		/// Notifies observer of a touch down event.
		/// </summary>
		public static event EventHandler<TouchEventArgs> OnTouchDown {
			add {
				if (_proxyDelegate_OnTouchDisplay == null) {
					_proxyDelegate_OnTouchDisplay = new TOnTouchDisplay(_proxy_OnTouchDisplay);
				}
				// Registers the shared callback only if neither touch event had handlers before,
				// so subscribing to both events registers it once.
				if (_private_DisplayTouchUp == null && _private_DisplayTouchDown == null) {
					Dll.SetupOnTouchDisplayCallback(_proxyDelegate_OnTouchDisplay);
				}
				_private_DisplayTouchDown += value;
			}
			remove {
				_private_DisplayTouchDown -= value;
				// Clears the native callback only when both touch events are empty; removing every
				// down handler while up handlers remain keeps it registered.
				if (_private_DisplayTouchUp == null && _private_DisplayTouchDown == null) {
					Dll.SetupOnTouchDisplayCallback(null);
				}
			}
		}

		/// <summary>
		/// Notifies observer of a touch up event.
		/// </summary>
		public static event EventHandler<TouchEventArgs> OnTouchUp {
			add {
				if (_proxyDelegate_OnTouchDisplay == null) {
					_proxyDelegate_OnTouchDisplay = new TOnTouchDisplay(_proxy_OnTouchDisplay);
				}
				if (_private_DisplayTouchUp == null && _private_DisplayTouchDown == null) {
					Dll.SetupOnTouchDisplayCallback(_proxyDelegate_OnTouchDisplay);
				}
				_private_DisplayTouchUp += value;
			}
			remove {
				_private_DisplayTouchUp -= value;
				if (_private_DisplayTouchUp == null && _private_DisplayTouchDown == null) {
					Dll.SetupOnTouchDisplayCallback(null);
				}
			}
		}
		#endregion Callback_OnTouchDisplay

		// 3.2 Retrieval of capabilities and general information
		public static ResolutionInfo GetResolutionInfo(ScanResolution resolution) {
			// The four out arguments write straight into the fields of the new ResolutionInfo.
			var result = new ResolutionInfo();
			PsaException.Assert(Dll.GetResolutionInfo(resolution, out result.ImageWidth, out result.ImageHeight, out result.PixelPerMeterX, out result.PixelPerMeterY));
			return result;
		}

		public static ApiInfo GetApiInfo() {
			var info = new TPSAAPIInfo();
			PsaException.Assert(Dll.GetAPIInfo(ref info));
			// The DLL version comes back as a native ANSI string pointer and is copied into a
			// managed string.
			var dllVersion = Marshal.PtrToStringAnsi(Dll.GetDllVersion());

			return new ApiInfo {
				DllCompileDate = Tools.CstrToString(info.CompileDate),
				DllCompileTime = Tools.CstrToString(info.CompileTime),
				ApiVersion = info.Version,
				ApiNumber = info.Number,
				DllVersion = dllVersion
			};
		}

		public static DeviceInfo GetDeviceInfo() {
			var info = new TPSADeviceInfo();
			PsaException.Assert(Dll.GetSystemInfo(ref info));

			var deviceFlags = DeviceInfoFlags.None;
			PsaException.Assert(Dll.GetSystemInfoFlags(out deviceFlags));

			Int32 vid = 0;
			Int32 pid = 0;
			PsaException.Assert(Dll.GetSystemVidPid(out vid, out pid));

			// Vid and Pid are narrowed to Int16, so values above 32767 wrap negative, e.g. 0x8000
			// becomes -32768.
			return new DeviceInfo {
				Vid = (Int16)vid,
				Pid = (Int16)pid,
				CompileDate = Tools.CstrToString(info.CompileDate),
				CompileTime = Tools.CstrToString(info.CompileTime),
				Features = deviceFlags,
				Version = info.Version,
				Number = info.Number
			};
		}

		public static int GetBatteryChargeLevel() {
			Int32 val = 0;
			PsaException.Assert(Dll.GetBatteryChargeLevel(out val));
			return val;
		}

		public static DateTime GetRealTimeClock() {
			Int32 year = 0, month = 0, mday = 0, hour = 0, min = 0, sec = 0;
			PsaException.Assert(Dll.GetRealTimeClock(out year, out month, out mday, out hour, out min, out sec));
			// All six components come from the device clock; one outside the DateTime range, such
			// as month 0, makes the constructor throw ArgumentOutOfRangeException. The result has
			// DateTimeKind.Unspecified.
			return new DateTime(year, month, mday, hour, min, sec, new System.Globalization.GregorianCalendar());
		}

		public static void SetRealTimeClock(DateTime dateTime) {
			// Only whole seconds are sent; the milliseconds and the Kind of dateTime are dropped.
			PsaException.Assert(Dll.SetRealTimeClock(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second));
		}

		// 3.3 Retrieval of device-specific information

		public static bool HasPropertyString(PropertyKey key) {
			return Dll.HasPropertyString(key);
		}

		public static string GetPropertyString(PropertyKey key) {
			Int32 size = 0;
			// The size query comes first; a size of zero or less returns an empty string without
			// the second native call.
			PsaException.Assert(Dll.GetPropertyStringSize(key, out size));
			if (size <= 0) {
				return "";
			}
			byte[] array = new byte[size];
			// Pinned so the native call writes into a fixed address; finally unpins even when
			// Assert throws.
			var gcHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
			try {
				PsaException.Assert(Dll.GetPropertyString(key, gcHandle.AddrOfPinnedObject(), size));
			}
			finally {
				gcHandle.Free();
			}
			return Tools.CstrToString(array);
		}

		public static bool HasPropertyInt(PropertyKey key) {
			return Dll.HasPropertyInt(key);
		}

		public static Int32 GetPropertyInt(PropertyKey key) {
			Int32 result = 0;
			PsaException.Assert(Dll.GetPropertyInt(key, out result));
			return result;
		}

		public static bool HasPropertyUInt(PropertyKey key) {
			return Dll.HasPropertyUInt(key);
		}

		public static UInt32 GetPropertyUInt(PropertyKey key) {
			UInt32 result = 0;
			PsaException.Assert(Dll.GetPropertyUInt(key, out result));
			return result;
		}

		public static bool HasPropertyDouble(PropertyKey key) {
			return Dll.HasPropertyDouble(key);
		}

		public static Double GetPropertyDouble(PropertyKey key) {
			double result = 0;
			PsaException.Assert(Dll.GetPropertyDouble(key, out result));
			return result;
		}

		/// <summary>
		/// The GetProperty overloads call the matching Has check first and return onDefault when
		/// the key is absent; the overload follows the type of onDefault, e.g. GetProperty(key, 5)
		/// reads an Int32, GetProperty(key, 5u) a UInt32, GetProperty(key) a string.
		/// </summary>
		public static string GetProperty(PropertyKey key, string onDefault = null) {
			if (HasPropertyString(key)) {
				return GetPropertyString(key);
			}
			return onDefault;
		}

		public static Int32 GetProperty(PropertyKey key, Int32 onDefault) {
			if (HasPropertyInt(key)) {
				return GetPropertyInt(key);
			}
			return onDefault;
		}

		public static UInt32 GetProperty(PropertyKey key, UInt32 onDefault) {
			if (HasPropertyUInt(key)) {
				return GetPropertyUInt(key);
			}
			return onDefault;
		}

		public static Double GetProperty(PropertyKey key, Double onDefault) {
			if (HasPropertyDouble(key)) {
				return GetPropertyDouble(key);
			}
			return onDefault;
		}

		// 3.4 Handling of the connection

		public static void ConnectToDevice() {
			// Connect, disconnect and reset assert the native result, while IsDeviceConnected and
			// IsDevicePlugged return the native bool without going through PsaException.Assert.
			PsaException.Assert(Dll.ConnectToDevice());
		}

		public static void DisconnectFromDevice() {
			PsaException.Assert(Dll.DisconnectFromDevice());
		}

		public static void ResetDevice() {
			PsaException.Assert(Dll.ResetDevice());
		}

		public static bool IsDeviceConnected() {
			return Dll.IsDeviceConnected();
		}

		/// <summary>
		/// Nothing is cached: every get and every set is a native call to the device.
		/// </summary>
		public static bool AutoResetEnabled {
			get {
				bool val = true;
				PsaException.Assert(Dll.GetAutoReset(out val));
				return val;
			}
			set {
				PsaException.Assert(Dll.SetAutoReset(value));
			}
		}

		public static bool IsDevicePlugged() {
			return Dll.IsDevicePlugged();
		}

		/// <summary>
		/// Updates the firmware of a connected device.
		/// </summary>
		/// <param name="data">File data in a byte[] array</param>
		public static void UpdateFirmware(byte[] data) {
			// Counts every ':' byte in the data and passes that count with the byte length, so a
			// buffer holding three ':' bytes passes 3; the data stays pinned for the call and is
			// unpinned in finally.
			int numEofRecords = data.Count(x => x == ':');
			GCHandle gcHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try {
				PsaException.Assert(Dll.UpdateFirmware(gcHandle.AddrOfPinnedObject(), (UIntPtr)data.Count(), numEofRecords, false));
			}
			finally {
				gcHandle.Free();
			}
		}

		/// <summary>
		/// Updates the firmware of a connected device.
		/// </summary>
		public static void UpdateDevice(DeviceUpdateType updType, byte[] buffer) {
			// A null buffer throws NullReferenceException when its Length is read, before any
			// native call.
			PsaException.Assert(Dll.UpdateDevice(updType, buffer, buffer.Length));
		}

		public static byte[] GetPentaConfig() {
			int size = 0;
			// The size is asked first; a zero size throws PsaException with Result.Fail before any
			// buffer is made, otherwise a buffer of exactly that size is pinned and filled.
			PsaException.Assert(Dll.RequestPentaConfig(ref size));
			if (size == 0) {
				throw new PsaException(Result.Fail, "Zero length configuration.");
			}
			byte[] buffer = new byte[size];
			GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try {
				PsaException.Assert(Dll.GetPentaConfig(gcHandle.AddrOfPinnedObject()));
			}
			finally {
				gcHandle.Free();
			}
			return buffer;
		}

		public static void SetPentaConfig(byte[] data) {
			GCHandle gcHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try {
				// The count passed is the number of elements in data, which is its byte length.
				PsaException.Assert(Dll.SetPentaConfig(gcHandle.AddrOfPinnedObject(), data.Count()));
			}
			finally {
				gcHandle.Free();
			}
		}

		#region 3.6 Plausibilization of available hardware and the chosen scan settings
		public static ScanSettings GetScanSettings() {
			TPSAScanSettingsEx data = new TPSAScanSettingsEx();
			PsaException.Assert(Dll.GetScanSettingsEx(out data));
			// Ultraviolet maps to the UV-only light and UltravioletVisible to the UV3 light;
			// SetScanSettings applies the same mapping in reverse.
			return new ScanSettings {
				Infrared = data.ScanIRLight,
				Visible = data.ScanVisibleLight,
				Ultraviolet = data.ScanUvOnlyLight,
				UltravioletVisible = data.ScanUV3Light,
				Resolution = data.Resolution,
				Flags = data.ScanFlags
			};
		}
		#endregion

		#region 3.7 Initiation of a new scan procedure

		public static void Scan() {
			PsaException.Assert(Dll.Scan());
		}

		public static void ResetScan() {
			PsaException.Assert(Dll.ResetScan());
		}

		public static bool IsDocumentPresent() {
			bool isDocumentPresent = false;
			PsaException.Assert(Dll.IsDocumentPresent(out isDocumentPresent));
			return isDocumentPresent;
		}

		public static void SetScanSettings(ScanSettings settings) {
			var tmp = new TPSAScanSettingsEx {
				ScanIRLight = settings.Infrared,
				ScanVisibleLight = settings.Visible,
				ScanUvOnlyLight = settings.Ultraviolet,
				ScanUV3Light = settings.UltravioletVisible,
				Resolution = settings.Resolution,
				ScanFlags = settings.Flags
			};
			PsaException.Assert(Dll.SetScanSettingsEx(tmp));
		}
		#endregion

		#region 3.8 Control over capture process

		public static void SetExposureFactor(LightSource light, double factor) {
			PsaException.Assert(Dll.SetExposureFactor(light, factor));
		}

		public static double EstimateDocumentMotion(LightSource light) {
			double estimatedDocumentSpeed = -1.0;
			PsaException.Assert(Dll.EstimateDocumentMotion(light, out estimatedDocumentSpeed));
			return estimatedDocumentSpeed;
		}
		#endregion

		#region 3.9 Evaluation and retrieval of the captured images

		public static bool CheckUvDullness() {
			bool isUvDull = false;
			PsaException.Assert(Dll.CheckUvDullness(out isUvDull));
			return isUvDull;
		}
		public static bool CheckB900Ink() {
			bool isInvalid = false;
			PsaException.Assert(Dll.CheckB900Ink(out isInvalid));
			return isInvalid;
		}

		/**
		 * Class corresponding to the PSA UV dullness test facility.
		 */
		public class UvDullnessTest {

			/// <summary>
			/// Each test type is enabled separately; the Document, Mrz and Face properties are
			/// shorthands over IsEnabled and SetEnabled.
			/// </summary>
			public static bool IsEnabled(UvDullTestType test) {
				bool value = false;
				PsaException.Assert(Dll.UvDullnessTestGetEnabled(test, out value));
				return value;
			}

			public static void SetEnabled(UvDullTestType test, bool enabled) {
				PsaException.Assert(Dll.UvDullnessTestSetEnabled(test, enabled));
			}

			public static bool DocumentTestEnabled {
				get {
					return IsEnabled(UvDullTestType.Document);
				}
				set {
					SetEnabled(UvDullTestType.Document, value);
				}
			}

			public static bool MrzTestEnabled {
				get {
					return IsEnabled(UvDullTestType.Mrz);
				}
				set {
					SetEnabled(UvDullTestType.Mrz, value);
				}
			}

			public static bool FaceTestEnabled {
				get {
					return IsEnabled(UvDullTestType.Face);
				}
				set {
					SetEnabled(UvDullTestType.Face, value);
				}
			}

			/// <summary>
			/// Results are read separately through GetResult and OverallResult, each starting at
			/// NotAvailable until the native call writes its value.
			/// </summary>
			public static void Perform() {
				PsaException.Assert(Dll.UvDullnessTestPerform());
			}

			public static UvDullTestResult GetResult(UvDullTestType test) {
				UvDullTestResult result = UvDullTestResult.NotAvailable;
				PsaException.Assert(Dll.UvDullnessTestGetResult(test, out result));
				return result;
			}

			public static UvDullTestResult OverallResult {
				get {
					UvDullTestResult result = UvDullTestResult.NotAvailable;
					PsaException.Assert(Dll.UvDullnessTestGetOverallResult(out result));
					return result;
				}
			}

			public static UvDullTestResult DocumentTestResult {
				get {
					return GetResult(UvDullTestType.Document);
				}
			}

			public static UvDullTestResult MrzTestResult {
				get {
					return GetResult(UvDullTestType.Mrz);
				}
			}

			public static UvDullTestResult FaceTestResult {
				get {
					return GetResult(UvDullTestType.Face);
				}
			}
		}

		/// <summary>
		/// Neither setting is checked or clamped; GetImageBytes reads the current value each time
		/// it prepares a JPEG or PNG, so a change affects only later calls.
		/// </summary>
		public static short JpegQuality {
			get { return _jpegQuality; }
			set { _jpegQuality = value; }
		}

		public static short PngCompressionLevel {
			get { return _pngCompression; }
			set { _pngCompression = value; }
		}

		/// <summary>
		/// Defaults in effect until changed: JPEG quality 80 and PNG compression level 5.
		/// </summary>
		static Int16 _jpegQuality = 80;
		static Int16 _pngCompression = 5;

		public static DocumentShape GetClippedDocumentShape() {
			DocumentShape result = DocumentShape.Unknown;
			PsaException.Assert(Dll.GetClippedDocumentShape(out result));
			return result;
		}

		public static Pair<double> GetClippedDocumentSizeMillimeters() {
			double width = 0;
			double height = 0;
			PsaException.Assert(Dll.GetClippedDocumentSizeMillimeters(out width, out height));
			return new Pair<double>(width, height);
		}

		/// <summary>
		/// Every format takes two steps: a Prepare call picked by clipping reports the byte size,
		/// then a buffer of that size is pinned and filled by the matching Get call. Clipping
		/// values other than Mrz, Document and Face take the whole image. Only Raw and Ppm set
		/// width and height; other formats leave them 0, and an unlisted file type returns null.
		/// </summary>
		public static byte[] GetImageBytes(LightSource light,
			ImageOptimize optimize,
			ImageFileType fileType,
			ImageClipping clipping,
			out int width,
			out int height)
		{
			int size = 0;
			width = 0;
			height = 0;
			switch (fileType)
			{
				case ImageFileType.Raw:
				{
					int currentBpp = 0;
					UIntPtr unsignedSize;
					switch (clipping)
					{
						case ImageClipping.Mrz:
							PsaException.Assert(Dll.PrepareRawClippedMrzImage(light, optimize, out width, out height, out currentBpp, out unsignedSize));
							break;
						case ImageClipping.Document:
							PsaException.Assert(Dll.PrepareRawClippedDocumentImage(light, optimize, out width, out height, out currentBpp, out unsignedSize));
							break;
						case ImageClipping.Face:
							PsaException.Assert(Dll.PrepareRawFacialImage(light, optimize, out width, out height, out currentBpp, out unsignedSize));
							break;
						default:
							PsaException.Assert(Dll.PrepareRawImage(light, optimize, out width, out height, out currentBpp, out unsignedSize));
							break;
					}
					// The size goes through UInt32 to int, so sizes up to int.MaxValue work and
					// larger ones turn negative, making new byte[] throw OverflowException.
					size = (int)(UInt32)unsignedSize;

					byte[] array = new byte[size];
					GCHandle gcHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
					try
					{
						PsaException.Assert(Dll.GetRawImage(gcHandle.AddrOfPinnedObject(), (UIntPtr)size));
					}
					finally
					{
						gcHandle.Free();
					}
					return array;
				}
				case ImageFileType.Ppm:
				{
					int currentBpp = 0;
					UIntPtr unsignedSize;
					switch (clipping)
					{
						case ImageClipping.Mrz:
							PsaException.Assert(Dll.PrepareRawClippedMrzImage(light, optimize, out width, out height, out currentBpp, out unsignedSize));
							break;
						case ImageClipping.Document:
							PsaException.Assert(Dll.PrepareRawClippedDocumentImage(light, optimize, out width, out height, out currentBpp, out unsignedSize));
							break;
						case ImageClipping.Face:
							PsaException.Assert(Dll.PrepareRawFacialImage(light, optimize, out width, out height, out currentBpp, out unsignedSize));
							break;
						default:
							PsaException.Assert(Dll.PrepareRawImage(light, optimize, out width, out height, out currentBpp, out unsignedSize));
							break;
					}
					size = (int)(UInt32)unsignedSize; 

					byte[] array = new byte[size];
					GCHandle gcHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
					try
					{
						PsaException.Assert(Dll.GetRawImage(gcHandle.AddrOfPinnedObject(), (UIntPtr)size));
					}
					finally
					{
						gcHandle.Free();
					}
					// ppm header: P6 {width} {height} 255 {gray24pixels}
					byte[] pgmHeader = Encoding.ASCII.GetBytes(string.Format("P6\n{0} {1}\n255\n", width, height));
					// The header is put in front of the raw pixels; for a 640 by 480 image it is
					// "P6\n640 480\n255\n", 15 bytes, so result is 15 bytes longer than the raw
					// data.
					byte[] result = new byte[pgmHeader.Length + array.Length];
					Buffer.BlockCopy(pgmHeader, 0, result, 0, pgmHeader.Length);
					Buffer.BlockCopy(array, 0, result, pgmHeader.Length, array.Length);
					return result;
				}
				case ImageFileType.Bmp:
				{
					UIntPtr unsignedSize;
					switch (clipping)
					{
						case ImageClipping.Mrz:
							PsaException.Assert(Dll.PrepareBmpClippedMrzImage(light, optimize, out unsignedSize));
							break;
						case ImageClipping.Document:
							PsaException.Assert(Dll.PrepareBmpClippedDocumentImage(light, optimize, out unsignedSize));
							break;
						case ImageClipping.Face:
							PsaException.Assert(Dll.PrepareBmpFacialImage(light, optimize, out unsignedSize));
							break;
						default:
							PsaException.Assert(Dll.PrepareBmpImage(light, optimize, out unsignedSize));
							break;
					}
					size = (int)(UInt32)unsignedSize;

					byte[] result = new byte[size];
					GCHandle gcHandle = GCHandle.Alloc(result, GCHandleType.Pinned);
					try
					{
						PsaException.Assert(Dll.GetBmpImage(gcHandle.AddrOfPinnedObject(), (UIntPtr)size));
					}
					finally
					{
						gcHandle.Free();
					}
					return result;
				}
				case ImageFileType.Png:
				{
					UIntPtr unsignedSize;
					switch (clipping)
					{
						case ImageClipping.Mrz:
							// PNG passes the static compression level here and JPEG below passes
							// the static quality, both as they are at this call.
							PsaException.Assert(Dll.PreparePngClippedMrzImage(light, optimize, _pngCompression, out unsignedSize));
							break;
						case ImageClipping.Document:
							PsaException.Assert(Dll.PreparePngClippedDocumentImage(light, optimize, _pngCompression, out unsignedSize));
							break;
						case ImageClipping.Face:
							PsaException.Assert(Dll.PreparePngFacialImage(light, optimize, _pngCompression, out unsignedSize));
							break;
						default:
							PsaException.Assert(Dll.PreparePngImage(light, optimize, _pngCompression, out unsignedSize));
							break;
					}
					size = (int)(UInt32)unsignedSize;

					byte[] array = new byte[size];
					GCHandle gcHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
					try
					{
						PsaException.Assert(Dll.GetPngImage(gcHandle.AddrOfPinnedObject(), (UIntPtr)size));
					}
					finally
					{
						gcHandle.Free();
					}
					return array;
				}
				case ImageFileType.Jpeg:
				{
					UIntPtr unsignedSize = (UIntPtr)0;
					switch (clipping)
					{
						case ImageClipping.Mrz:
							PsaException.Assert(Dll.PrepareJpegClippedMrzImage(light, optimize, _jpegQuality, out unsignedSize));
							break;
						case ImageClipping.Document:
							PsaException.Assert(Dll.PrepareJpegClippedDocumentImage(light, optimize, _jpegQuality, out unsignedSize));
							break;
						case ImageClipping.Face:
							PsaException.Assert(Dll.PrepareJpegFacialImage(light, optimize, _jpegQuality, out unsignedSize));
							break;
						default:
							PsaException.Assert(Dll.PrepareJpegImage(light, optimize, _jpegQuality, out unsignedSize));
							break;
					}
					size = (int)(UInt32)unsignedSize;

					byte[] array = new byte[size];
					GCHandle gcHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
					try
					{
						PsaException.Assert(Dll.GetJpegImage(gcHandle.AddrOfPinnedObject(), (UIntPtr)size));
					}
					finally
					{
						gcHandle.Free();
					}
					return array;
				}
				default:
					return null;
			}
		}

		/// <summary>
		/// Converts the raw image to a Bitmap using the width and height that GetImageBytes
		/// returned through its out arguments, then sets its resolution from the current pixel
		/// density.
		/// </summary>
		public static System.Drawing.Bitmap GetImage(LightSource light, ImageClipping clipping = ImageClipping.None, ImageOptimize optimize = ImageOptimize.Best) {
			int width = 0, height = 0;
			var pic = Tools.RawToBitmap(GetImageBytes(light, optimize, ImageFileType.Raw, clipping, out width, out height), width, height);

			int resolutionX = 0;
			int resolutionY = 0;
			// Density comes in pixels per meter; dividing by 100 and multiplying by 2.54 gives
			// dots per inch, e.g. 11811 pixels per meter gives about 300 dpi.
			PsaException.Assert(Dll.GetCurrentPixelDensity(out resolutionX, out resolutionY));

			// convert meter to inch (1 m = 39,3701 inch)
			pic.SetResolution((float)(resolutionX / 100.0 * 2.54), (float)(resolutionY / 100.0 * 2.54));

			return pic;
		}
		#endregion

		#region 3.10 Verification of data integrity and trustiness
		public static Pair<int> GetCurrentPixelPerMeter() {
			var result = new Pair<int>();
			// The out arguments write directly into the pair: X takes the horizontal and Y the
			// vertical pixels per meter.
			PsaException.Assert(Dll.GetCurrentPixelDensity(out result.X, out result.Y));
			return result;
		}
		#endregion

		#region RAW results

		#region 4 readers

		public static string GetOcrPc() {
			var recognition = RecognitionResult.NoErr;
			UIntPtr size;
			PsaException.Assert(Dll.ReadOcrPc(out recognition, out size));
			// Returns null unless the recognition is GoodRecognition and the size is nonzero, so a
			// bad read and an empty read look the same to callers; otherwise the text is copied
			// from a pinned buffer of that size.
			if (recognition != RecognitionResult.GoodRecognition || (UInt32)size == 0) {
				return null;
			}
			byte[] buffer = new byte[(UInt32)size];
			GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try {
				PsaException.Assert(Dll.GetOcrOutputPc(gcHandle.AddrOfPinnedObject(), size));
			}
			finally {
				gcHandle.Free();
			}
			string result = Tools.CstrToString(buffer);
			return result;
		}

		public static byte[] GetBarcodePc() {
			bool available = false;
			UIntPtr size;
			PsaException.Assert(Dll.ReadBarcodePc(out available, out size));
			if (!available || (UInt32)size == 0) {
				return null;
			}
			byte[] result = new byte[(UInt32)size];
			// Unlike the other readers, the array is handed to the native call as is rather than
			// pinned here.
			PsaException.Assert(Dll.GetBarcodeOutputPc(result, size));
			return result;
		}

		public static string GetOcrDevice() {
			var recognition = RecognitionResult.NoErr;
			UIntPtr size;
			PsaException.Assert(Dll.ReadOcrDevice(out recognition, out size));
			if (recognition != RecognitionResult.GoodRecognition || (UInt32)size == 0) {
				return null;
			}
			byte[] buffer = new byte[(UInt32)size];
			GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try {
				PsaException.Assert(Dll.GetOcrOutputDevice(gcHandle.AddrOfPinnedObject(), size));
			}
			finally {
				gcHandle.Free();
			}
			string result = Tools.CstrToString(buffer);
			return result;
		}

		public static byte[] GetMsr() {
			bool available = false;
			int dataType = 0;
			UIntPtr totalLength;
			PsaException.Assert(Dll.ReadMsr(out available, out dataType, out totalLength));
			// Only dataType decides: a zero type returns null even when available is true, and any
			// other type reads totalLength bytes; OnMsr passes that null to its handlers.
			if (dataType == 0) {
				return null;
			}
			byte[] buffer = new byte[(UInt32)totalLength];
			GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try {
				PsaException.Assert(Dll.GetMsrOutput(gcHandle.AddrOfPinnedObject(), totalLength));
			}
			finally {
				gcHandle.Free();
			}
			return buffer;
		}

		public static byte[] GetBarcode() {
			bool available = false;
			int dataType = 0;
			UIntPtr totalLength;
			PsaException.Assert(Dll.ReadBarcode(out available, out dataType, out totalLength));
			// A zero dataType returns null, which is also what ends the draining loop in the
			// OnBarcode proxy.
			if (dataType == 0) {
				return null;
			}
			byte[] buffer = new byte[(UInt32)totalLength];
			GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try {
				PsaException.Assert(Dll.GetBarcodeOutput(gcHandle.AddrOfPinnedObject(), totalLength));
			}
			finally {
				gcHandle.Free();
			}
			return buffer;
		}

		public static void SetBarcodeQueueSize(int size) {
			PsaException.Assert(Dll.SetBarcodeQueueSize(size));
		}
		#endregion

		#region 5 output interfaces

		public static void SetStatusLed(bool active, LedSettings settings) {
			// Int32 durations and times are cast to UInt32, so -1 is sent as 4294967295;
			// GetStatusLed casts them back to Int32 the same way.
			var tmp = new TPSAStatusLEDSettings {
				Color = settings.Color,
				Duration = (UInt32)settings.Duration,
				HighTime = (UInt32)settings.HighTime,
				LowTime = (UInt32)settings.LowTime,
				Usage = settings.Usage,
				Enabled = settings.Enabled
			};
			PsaException.Assert(Dll.SetStatusLEDSettings(active, tmp));
		}

		public static LedSettings GetStatusLed(bool active) {
			var result = new LedSettings();
			var tmp = new TPSAStatusLEDSettings();
			PsaException.Assert(Dll.GetStatusLEDSettings(active, out tmp));
			result.Enabled = tmp.Enabled;
			result.Color = tmp.Color;
			result.Duration = (Int32)tmp.Duration;
			result.HighTime = (Int32)tmp.HighTime;
			result.LowTime = (Int32)tmp.LowTime;
			result.Usage = tmp.Usage;
			return result;
		}

		public static void UseStatusLed(bool active) {
			PsaException.Assert(Dll.UseStatusLED(active));
		}

		public static void SetExtStatusLed(LedColor color) {
			PsaException.Assert(Dll.SetExtStatusLED(color));
		}

		public static void SetBuzzer(BuzzerSettings settings) {
			TPSABuzzerSettings2 tmp;
			// The struct is filled field by field without new, which compiles only while every one
			// of its fields is assigned before it is passed.
			tmp.Volume = settings.Volume;
			tmp.Duration = settings.Duration;
			tmp.HighTime = settings.HighTime;
			tmp.LowTime = settings.LowTime;
			PsaException.Assert(Dll.SetBuzzerSettings2(tmp));
		}

		public static BuzzerSettings GetBuzzer() {
			var result = new BuzzerSettings();
			TPSABuzzerSettings2 tmp;
			PsaException.Assert(Dll.GetBuzzerSettings2(out tmp));
			result.Volume = tmp.Volume;
			result.Duration = tmp.Duration;
			result.HighTime = tmp.HighTime;
			result.LowTime = tmp.LowTime;
			return result;
		}

		public static void UseBuzzer() {
			PsaException.Assert(Dll.UseBuzzer());
		}


		public static void ClearDisplay(int page, int position) {
			PsaException.Assert(Dll.ClearDisplayImage((UInt32)page, (UInt32)position));
		}

		public static void StoreDisplay(int page, int position, System.Drawing.Image image) {
			// The image is copied into a new Bitmap for BitmapToRaw and disposed after the call;
			// the width and height sent come from the original image, which the copy matches.
			using (var bitmap = new System.Drawing.Bitmap(image)) {
				var rawData = Tools.BitmapToRaw(bitmap);
				PsaException.Assert(Dll.StoreDisplayImage((UInt32)page, (UInt32)position, rawData, (UInt32)image.Width, (UInt32)image.Height));
			}
		}

		public static void StoreDisplay(int page, int position, byte[] rawData, int width, int height) {
			PsaException.Assert(Dll.StoreDisplayImage((UInt32)page, (UInt32)position, rawData, (UInt32)width, (UInt32)height));
		}

		/// <summary>
		/// The ShowDisplay overloads differ by what they show: text alone, an image stored under
		/// page and position, an image sent without storing, or one of these images together with
		/// text.
		/// </summary>
		public static void ShowDisplay(String message) {
			PsaException.Assert(Dll.SetDisplayText(message));
		}

		public static void ShowDisplay(int page, int position) {
			PsaException.Assert(Dll.ShowDisplayImage((UInt32)page, (UInt32)position));
		}

		public static void ShowDisplay(System.Drawing.Image image) {
			using (var bitmap = new System.Drawing.Bitmap(image)) {
				var rawData = Tools.BitmapToRaw(bitmap);
				PsaException.Assert(Dll.ShowDisplayImageNoStore(rawData, (UInt32)image.Width, (UInt32)image.Height));
			}
		}

		public static Pair<int> GetDisplayDimensions() {
			Pair<int> result = new Pair<int>();
			uint width = 0, height = 0;
			PsaException.Assert(Dll.GetDisplayDimensions(out width, out height));
			result.X = (int)width;
			result.Y = (int)height;
			return result;
		}

		public static void ShowDisplay(int page, int position, String message) {
			PsaException.Assert(Dll.ShowDisplayImageAndText((UInt32)page, (UInt32)position, message));
		}

		public static void ShowDisplay(System.Drawing.Image image, String message) {
			using (var bitmap = new System.Drawing.Bitmap(image)) {
				byte[] rawData = Tools.BitmapToRaw(bitmap);
				PsaException.Assert(Dll.ShowDisplayImageNoStoreAndText(rawData, (UInt32)image.Width, (UInt32)image.Height, message));
			}
		}

		public static void ShowDisplay(byte[] rawData, int width, int height, String message) {
			PsaException.Assert(Dll.ShowDisplayImageNoStoreAndText(rawData, (UInt32)width, (UInt32)height, message));
		}
		#endregion

		#region advanced

		#region ambient light
		public static void AmbientLightAnalyze(ScanResolution resolution, LightSource light) {
			PsaException.Assert(Dll.AmbientLightAnalyze(resolution, light));
		}

		public static double AmbientLightEstimateArtifacts() {
			double result = 0.0;
			PsaException.Assert(Dll.AmbientLightEstimateArtifacts(out result));
			return result;
		}
		#endregion

		#region thumbnail
		public static void ThumbnailSetExposureFactor(double factor) {
			PsaException.Assert(Dll.ThumbnailSetExposureFactor(factor));
		}

		/// <summary>
		/// Asks for the thumbnail size, fetches that many bytes into a managed array and builds an
		/// 8-bit Bitmap, whose resolution uses the same meter-to-inch scaling as GetImage.
		/// </summary>
		public static System.Drawing.Bitmap ThumbnailRequest() {
			int width = 0, height = 0;
			UIntPtr imgSize = UIntPtr.Zero;
			PsaException.Assert(Dll.ThumbnailRequest(out width, out height, out imgSize));

			byte[] data = new byte[(UInt32)imgSize];
			PsaException.Assert(Dll.ThumbnailGetImage(data, imgSize));

			System.Drawing.Bitmap result = Tools.Raw8BitToBitmap(data, width, height);

			int resolutionX, resolutionY, imageWidth, imageHeight;
			PsaException.Assert(Dll.ThumbnailGetResolutionInfo(out imageWidth, out imageHeight, out resolutionX, out resolutionY));

			// convert meter to inch (1 m = 39,3701 inch)
			result.SetResolution((float)(resolutionX / 100.0 * 2.54), (float)(resolutionY / 100.0 * 2.54));
			return result;
		}

		public static void ThumbnailGetResolutionInfo(out int ImageWidth, out int ImageHeight, out int PixelPerMeterX, out int PixelPerMeterY) {
			PsaException.Assert(Dll.ThumbnailGetResolutionInfo(out ImageWidth, out ImageHeight, out PixelPerMeterX, out PixelPerMeterY));
		}

		public static double ThumbnailAmbientEstimateArtifacts() {
			double result = 0.0;
			PsaException.Assert(Dll.ThumbnailAmbientEstimateArtifacts(out result));
			return result;
		}
		#endregion

		#endregion
		#endregion

		/// <summary>
		/// Static wrappers around the license storage, each keyed by a GUID in the 36-character
		/// hyphenated form that Guid.ToString() gives.
		/// </summary>
		public static class License {
			public static void Store(string license) {
				PsaException.Assert(Dll.LicenseStore(license));
			}

			/// <summary>
			/// The size is queried first and becomes the StringBuilder capacity for the second call
			/// that fills it.
			/// </summary>
			public static string Retrieve(Guid guid) {
				int size = 0;
				PsaException.Assert(Dll.LicenseRetrieveSize(guid.ToString(), out size));
				var data = new StringBuilder(size);
				PsaException.Assert(Dll.LicenseRetrieve(guid.ToString(), data, size));
				return data.ToString();
			}

			public static void Remove(Guid guid) {
				PsaException.Assert(Dll.LicenseRemove(guid.ToString()));
			}

			public static bool Exists(Guid guid) {
				bool stored = false;
				PsaException.Assert(Dll.LicenseExists(guid.ToString(), out stored));
				return stored;
			}

			/// <summary>
			/// Reads the count, then for each index the string size and the text; each text is
			/// parsed with new Guid(string), which throws FormatException if it is not a GUID, and
			/// a count of 0 gives an empty array.
			/// </summary>
			public static Guid[] Guids {
				get {
					int count = 0;
					PsaException.Assert(Dll.LicenseGetCount(out count));
					var result = new Guid[count];
					for (int i = 0; i != count; ++i) {
						int size = 0;
						PsaException.Assert(Dll.LicenseGetGuidSize(i, out size));
						var buffer = new StringBuilder(size);
						PsaException.Assert(Dll.LicenseGetGuid(i, buffer, size));
						result[i] = new Guid(buffer.ToString());
					}
					return result;
				}
			}
		}
	}
}
