/*
 * Wraps one native scanner object for managed callers. Device creates the native object, registers
 * itself in Runtime.devices under that pointer and then builds Feedback (which owns a Buzzer and a
 * Led), Snapshot and License; these read device.handle on each call instead of caching it.
 * Subscriptions through the .NET events and the legacy delegate properties are folded into one
 * bitmask, which is sent to the native event filter whenever they change. LogProxy separately
 * bridges a native log callback to a managed handler and event. Dispose clears handlers, zeroes
 * the filter and frees the native object.
 */
using System;
using System.Runtime.InteropServices;

namespace Calrefen
{
    namespace Scan
    {
        public class Buzzer
        {
            /// <summary>
            /// Read at every call, so each call uses whatever handle the device holds at that
            /// moment; after Device.Dispose that handle is IntPtr.Zero.
            /// </summary>
            Device device;

            /// <summary>
            /// Only Feedback constructs this, and it passes the same Device it belongs to.
            /// </summary>
            internal Buzzer(Device parent)
            {
                device = parent;
            }
            /// <summary>
            /// Clears all settings.
            /// </summary>
            public void Reset()
            {
                // No ApiException assertion wraps this call, unlike the Device methods that use
                // one.
                ScanApiNative.DeviceBuzzerReset(device.handle);
            }
            /// <summary>
            /// Gets or sets the buzzer volume for the next request.
            /// </summary>
            public int Volume
            {
                get
                {
                    // Each getter asks the native side; this object caches nothing, so a read
                    // after Reset shows what the native layer then holds.
                    return ScanApiNative.DeviceBuzzerGetVolume(device.handle);
                }
                set
                {
                    // Setters only stage a value; per the summaries, nothing reaches the hardware
                    // until Perform or Feedback.Perform.
                    ScanApiNative.DeviceBuzzerSetVolume(device.handle, value);
                }
            }
            /// <summary>
            /// Gets or sets the buzzer frequency for the next request.
            /// </summary>
            public int Frequency
            {
                get
                {
                    return ScanApiNative.DeviceBuzzerGetFrequency(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceBuzzerSetFrequency(device.handle, value);
                }
            }
            /// <summary>
            /// Gets or sets the buzzer duration for the next request.
            /// </summary>
            public int Duration
            {
                get
                {
                    return ScanApiNative.DeviceBuzzerGetDuration(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceBuzzerSetDuration(device.handle, value);
                }
            }
            /// <summary>
            /// Gets or sets the buzzer pulse high time for the next request.
            /// </summary>
            public int HighTime
            {
                get
                {
                    return ScanApiNative.DeviceBuzzerGetHighTime(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceBuzzerSetHighTime(device.handle, value);
                }
            }
            /// <summary>
            /// Gets or sets the buzzer pulse low time for the next request.
            /// </summary>
            public int LowTime
            {
                get
                {
                    return ScanApiNative.DeviceBuzzerGetLowTime(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceBuzzerSetLowTime(device.handle, value);
                }
            }
            /// <summary>
            /// Gets or sets the buzzer pulse duty cycle for the next request in percent.
            /// </summary>
            public int DutyCycle
            {
                // The value is passed through with no range check here, so nothing on the managed
                // side limits it to 0 through 100.
                get
                {
                    return ScanApiNative.DeviceBuzzerGetDutyCycle(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceBuzzerSetDutyCycle(device.handle, value);
                }
            }
            /// <summary>
            /// Sends the request to device.
            /// </summary>
            public void Perform()
            {
                // Sends only the buzzer request; Feedback.Perform sends buzzer and led together in
                // one native call.
                ScanApiNative.DeviceBuzzerPerform(device.handle);
            }
        }

        public class Led
        {
            /// <summary>
            /// Same pattern as Buzzer: the device is held and its handle is read on each call.
            /// </summary>
            Device device;

            internal Led(Device parent)
            {
                device = parent;
            }
            /// <summary>
            /// Clears all settings.
            /// </summary>
            public void Reset()
            {
                ScanApiNative.DeviceLedReset(device.handle);
            }
            /// <summary>
            /// Gets or sets the led-color for the next request.
            /// </summary>
            public Color Color
            {
                get
                {
                    // The native integer is cast to Color without validation, and the setter casts
                    // back to int, so the two directions match.
                    return (Color)ScanApiNative.DeviceLedGetColor(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceLedSetColor(device.handle, (int)value);
                }
            }
            /// <summary>
            /// Gets or sets the led-duration for the next request.
            /// </summary>
            public int Duration
            {
                get
                {
                    return ScanApiNative.DeviceLedGetDuration(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceLedSetDuration(device.handle, value);
                }
            }
            /// <summary>
            /// Gets or sets the led-pulse-high-time for the next request.
            /// </summary>
            public int HighTime
            {
                get
                {
                    return ScanApiNative.DeviceLedGetHighTime(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceLedSetHighTime(device.handle, value);
                }
            }
            /// <summary>
            /// Gets or sets the led-pulse-low-time for the next request.
            /// </summary>
            public int LowTime
            {
                get
                {
                    return ScanApiNative.DeviceLedGetLowTime(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceLedSetLowTime(device.handle, value);
                }
            }
            /// <summary>
            /// Gets or sets the led-usage for the next request.
            /// </summary>
            public LedUsage Usage
            {
                get
                {
                    // Usage travels to and from native code as uint, while Color uses int.
                    return (LedUsage)ScanApiNative.DeviceLedGetUsage(device.handle);
                }
                set
                {
                    ScanApiNative.DeviceLedSetUsage(device.handle, (uint)value);
                }
            }
            /// <summary>
            /// Sends the request to device.
            /// </summary>
            public void Perform()
            {
                // Sends only the led request, without the buzzer.
                ScanApiNative.DeviceLedPerform(device.handle);
            }
        }

        public class Feedback
        {
            Device device;
            Buzzer buzzer;
            Led led;
            /// <summary>
            /// Buzzer and Led share this parent device, so values staged through either of them are
            /// picked up by Perform here.
            /// </summary>
            internal Feedback(Device parent)
            {
                device = parent;
                buzzer = new Buzzer(parent);
                led = new Led(parent);
            }
            /// <summary>
            /// These are the same instances for the life of this Feedback; callers configure the
            /// buzzer and led through them.
            /// </summary>
            public Buzzer Buzzer { get { return buzzer; } }
            public Led Led { get { return led; } }
            /// <summary>
            /// Clears all settings (Buzzer and Led) for next request.
            /// </summary>
            public void Reset()
            {
                led.Reset();
                buzzer.Reset();
            }
            /// <summary>
            /// Sends the buzzer and led request to device.
            /// </summary>
            public void Perform()
            {
                // Sends both staged requests in a single native call, instead of calling
                // Buzzer.Perform and then Led.Perform.
                ScanApiNative.DeviceFeedbackPerform(device.handle, 3u);
            }
        }


        /// <summary>
        /// Bridges the native log callback to a managed LogHandler and to the RaiseLogEvent
        /// delegate. One delegate instance is handed to native code and reused for every
        /// registration.
        /// </summary>
        internal class LogProxy
        {
            /// <summary>
            /// This is the handler used for dispatch; the callback path copies it from newHandler,
            /// so a swap takes effect at the next message.
            /// </summary>
            private LogHandler currentHandler;
            /// <summary>
            /// SetLogHandler writes this field while holding the lock.
            /// </summary>
            private LogHandler newHandler;
            /// <summary>
            /// Kept in a field so the delegate given to native code stays reachable while this
            /// proxy lives; the garbage collector must not reclaim a delegate that native code
            /// still calls.
            /// </summary>
            private ScanApiNative.LogHandler logHandlerProxy;

            /// <summary>
            /// This is a public delegate field, not an event, so changing it does not register with
            /// native code by itself; UpdateRegistration must be called afterwards.
            /// </summary>
            public LogEventHandler RaiseLogEvent;
            /// <summary>
            /// Raised after the direct handler, with this proxy as the sender.
            /// </summary>
            internal virtual void OnLogMessageReceived(LogEventArgs args)
            {
                if (RaiseLogEvent != null)
                {
                    RaiseLogEvent(this, args);
                }
            }

            public LogProxy()
            {
                // Created once here, so every registration hands native code the same delegate
                // instance.
                logHandlerProxy = new ScanApiNative.LogHandler(LogHandlerProxy);
            }

            private void LogHandlerProxy(uint logLevel, IntPtr messagePtr)
            {
                // The native pointer is read as ANSI text once, and both consumers get the same
                // string.
                string s = Marshal.PtrToStringAnsi(messagePtr);

                // Picks up any handler set by SetLogHandler since the last message; this runs
                // without taking the lock.
                if (currentHandler != newHandler)
                {
                    currentHandler = newHandler;
                }

                // Example: after SetLogHandler(null), the next message sets currentHandler to
                // null, so only RaiseLogEvent subscribers receive it.
                if (currentHandler != null)
                {
                    currentHandler((LogLevel)logLevel, s);
                }


                // Event subscribers get the same level and text as the direct handler.
                OnLogMessageReceived(new LogEventArgs((LogLevel)logLevel, s));
            }

            public void UpdateRegistration()
            {
                // Native logging is unregistered only when there is neither a handler nor an event
                // subscriber; otherwise the shared proxy delegate is registered again.
                if (newHandler == null && RaiseLogEvent == null)
                {
                    ScanApiNative.SetLogHandler(null);
                }
                else
                {
                    ScanApiNative.SetLogHandler(logHandlerProxy);
                }
            }

            public void SetLogHandler(LogHandler handler)
            {
                // Locks on the instance itself, which only serialises calls to SetLogHandler; the
                // callback reads newHandler without taking the lock.
                lock (this)
                {
                    newHandler = handler;

                    UpdateRegistration();
                }
            }
        }

        /// <summary>
        /// Main class to handle one scanner device.
        /// </summary>
        public class Device : IDisposable
        {
            /// <summary>
            /// Holds IntPtr.Zero until construction succeeds and again after Dispose; Dispose and
            /// the finalizer return early when they see it.
            /// </summary>
            internal IntPtr handle = IntPtr.Zero;
            //Events

            private StateChangedHandler onStateChanged;
            /// <summary>
            /// Legacy single-delegate handlers, set through the obsolete properties; they count
            /// toward the event filter just like the .NET events.
            /// </summary>
            private DocumentHandler onDocument;
            private MrzHandler onMrz;
            private SnaphotHandler onSnapshot;
            private ProgressHandler onProgress;

            /// <summary>
            /// Both flags start true, so subscribing to RaiseMrzEvent alone turns on both MRZ
            /// filter bits.
            /// </summary>
            private bool mrzOnTriggerEventsEnabled = true;
            private bool mrzOnRequestEventsEnabled = true;

            private Feedback feedback;
            /// <summary>
            /// Returns the feedback item to control buzzer and led.
            /// </summary>
            public Feedback Feedback { get { return feedback; } }

            private Snapshot snapshot;
            /// <summary>
            /// Returns the snapshot item to configure the snapshot.
            /// </summary>
            public Snapshot Snapshot { get { return snapshot; } }

            /// <summary>
            /// Create scanner device object referencing first device found or one specified by identifier.
            /// </summary>
            /// <param name="identifier">device unique identifier</param>
            public Device(String identifier)
            {
                // A null identifier leaves namePtr at IntPtr.Zero, which goes to NewDevice as is;
                // per the summary, that selects the first device found.
                IntPtr namePtr = IntPtr.Zero;
                try
                {
                    IntPtr ptr = IntPtr.Zero;
                    if (identifier != null)
                    {
                        // An unmanaged ANSI copy of the identifier, freed in the finally block
                        // whether NewDevice succeeds or throws.
                        namePtr = Marshal.StringToHGlobalAnsi(identifier);
                    }

                    ptr = ScanApiNative.NewDevice(namePtr);
                    // Throws ApiException with the API's last error if no native object was
                    // created, before anything is registered.
                    ApiException.AssertNotZero(ptr);
                    // Registered under its native pointer before the handle field is set; the
                    // finalizer removes this entry.
                    Runtime.devices[ptr] = this;
                    handle = ptr;
                }
                finally
                {
                    if (namePtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(namePtr);
                    }
                }
                // Built after handle is set, because Snapshot's constructor makes a native call
                // with parent.handle and can throw.
                feedback = new Feedback(this);
                this.snapshot = new Snapshot(this);

                License = new License(this);
            }
            /// <summary>
            /// Handle to internal API device object.
            /// </summary>
            public IntPtr Handle
            {
                get
                {
                    return handle;
                }
            }
            /// <summary>
            /// Returns the license item which is necessary to use internal install license methods.
            /// </summary>
            public License License { get; internal set; }

            /// <summary>
            /// Every add or remove recomputes the native event filter, so the device is asked only
            /// for kinds of events that have listeners.
            /// </summary>
            public event StateEventHandler RaiseStateEvent
            {
                add
                {
                    _raiseStateEvent += value;
                    updateEventFilter();
                }
                remove
                {
                    _raiseStateEvent -= value;
                    updateEventFilter();
                }
            }
            private StateEventHandler _raiseStateEvent;
            internal virtual void OnStateChangedEvent(StateEventArgs args)
            {
                // Copies the delegate to a local so the null check and the call use the same
                // value.
                StateEventHandler handler = _raiseStateEvent;
                if (handler != null)
                    handler(this, args);
            }

            /// <summary>
            /// Assignment replaces the single legacy handler rather than adding to a list, then
            /// updates the filter.
            /// </summary>
            [Obsolete("Deprecated in favor of .NET event RaiseStateEvent", false)]
            public StateChangedHandler OnStateChanged
            {
                set
                {
                    onStateChanged = value;
                    updateEventFilter();
                }
                get
                {
                    return onStateChanged;
                }
            }

            public event DocumentEventHandler RaiseDocumentEvent
            {
                add
                {
                    _raiseDocumentEvent += value;
                    updateEventFilter();
                }
                remove
                {
                    _raiseDocumentEvent -= value;
                    updateEventFilter();
                }
            }
            private DocumentEventHandler _raiseDocumentEvent;
            internal virtual void OnDocumentChanged(DocumentEventArgs args)
            {
                DocumentEventHandler handler = _raiseDocumentEvent;
                if (handler != null)
                    handler(this, args);
            }

            [Obsolete("Deprecated in favor of .NET event RaiseDocumentEvent", false)]
            public DocumentHandler OnDocument
            {
                set
                {
                    onDocument = value;
                    updateEventFilter();
                }
                get
                {
                    return onDocument;
                }
            }

            public event MrzEventHandler RaiseMrzEvent
            {
                add
                {
                    _raiseMrzEvent += value;
                    updateEventFilter();
                }
                remove
                {
                    _raiseMrzEvent -= value;
                    updateEventFilter();
                }
            }
            private MrzEventHandler _raiseMrzEvent;
            internal virtual void OnMrzReceived(MrzEventArgs args)
            {
                MrzEventHandler handler = _raiseMrzEvent;
                if (handler != null)
                    handler(this, args);
            }

            [Obsolete("Deprecated in favor of .NET event RaiseMrzEvent", false)]
            public MrzHandler OnMrz
            {
                set
                {
                    onMrz = value;
                    updateEventFilter();
                }
                get
                {
                    return onMrz;
                }
            }
            /// <summary>
            /// Sets the mrz handler without updating the event filter.
            /// </summary>
            public MrzHandler OnMrzRaw { set { onMrz = value; } }

            /// <summary>
            /// Unlike the other events, subscribers here set no bit in updateEventFilter; adding or
            /// removing one still resends the filter.
            /// </summary>
            public event SnapshotCompletedEventHandler RaiseSnapshotCompletedEvent
            {
                add
                {
                    _raiseSnapshotCompletedEvent += value;
                    updateEventFilter();
                }
                remove
                {
                    _raiseSnapshotCompletedEvent -= value;
                    updateEventFilter();
                }
            }
            private SnapshotCompletedEventHandler _raiseSnapshotCompletedEvent;
            internal virtual void OnSnapshotCompletedReceived(SnapshotCompletedEventArgs args)
            {
                SnapshotCompletedEventHandler handler = _raiseSnapshotCompletedEvent;
                if (handler != null)
                    handler(this, args);
            }

            public event SnapshotEventHandler RaiseSnapshotEvent
            {
                add
                {
                    _raiseSnapshotEvent += value;
                    updateEventFilter();
                }
                remove
                {
                    _raiseSnapshotEvent -= value;
                    updateEventFilter();
                }
            }
            private SnapshotEventHandler _raiseSnapshotEvent;
            internal virtual void OnSnapshotReceived(SnapshotEventArgs args)
            {
                SnapshotEventHandler handler = _raiseSnapshotEvent;
                if (handler != null)
                    handler(this, args);
            }

            [Obsolete("Deprecated in favor of .NET event RaiseSnapshotEvent", false)]
            public SnaphotHandler OnSnapshot
            {
                set
                {
                    onSnapshot = value;
                    updateEventFilter();
                }
                get
                {
                    return onSnapshot;
                }
            }

            public event ProgressEventHandler RaiseProgressEvent
            {
                add
                {
                    _raiseProgressEvent += value;
                    updateEventFilter();
                }
                remove
                {
                    _raiseProgressEvent -= value;
                    updateEventFilter();
                }
            }
            private ProgressEventHandler _raiseProgressEvent;
            internal virtual void OnProgressUpdated(ProgressEventArgs args)
            {
                ProgressEventHandler handler = _raiseProgressEvent;
                if (handler != null)
                    handler(this, args);
            }

            [Obsolete("Deprecated in favor of .NET event ProgressUpdated", false)]
            public ProgressHandler OnProgress
            {
                set
                {
                    onProgress = value;
                    updateEventFilter();
                }
                get
                {
                    return onProgress;
                }
            }

            /// <summary>
            /// The setter resends the filter every time, even when the value is unchanged; the flag
            /// only affects the filter while RaiseMrzEvent has subscribers.
            /// </summary>
            public bool MrzAutoTriggerEnabled
            {
                set
                {
                    if (value != mrzOnTriggerEventsEnabled)
                        this.mrzOnTriggerEventsEnabled = value;
                    updateEventFilter();
                }
                get
                {
                    return mrzOnTriggerEventsEnabled;
                }
            }

            public bool MrzOnRequestEventsEnabled
            {
                set
                {
                    if (value != mrzOnRequestEventsEnabled)
                        this.mrzOnRequestEventsEnabled = value;
                    updateEventFilter();
                }
                get
                {
                    return mrzOnRequestEventsEnabled;
                }
            }

            /// <summary>
            /// Builds the whole mask from scratch and replaces the native filter each time. The
            /// bits are: state 1, document 2, legacy MRZ 4, snapshot 8, progress 16, and for
            /// RaiseMrzEvent, 64 for auto-trigger and 128 for on-request. Example:
            /// RaiseDocumentEvent plus RaiseMrzEvent with both MRZ flags true gives 2 | 64 | 128 =
            /// 194; setting MrzAutoTriggerEnabled to false then gives 130.
            /// </summary>
            private void updateEventFilter()
            {
                UInt32 scannerEvents = 0;

                if (this.OnStateChanged != null)
                    scannerEvents |= 1u;
                if (this._raiseStateEvent != null)
                    scannerEvents |= 1u;

                if (this.OnDocument != null)
                    scannerEvents |= 2u;
                if (this._raiseDocumentEvent != null)
                    scannerEvents |= 2u;

                // The legacy OnMrz handler sets 4 whatever the two MRZ flags say; those flags gate
                // only RaiseMrzEvent.
                if (this.OnMrz != null)
                    scannerEvents |= 4u;
                if (this._raiseMrzEvent != null && mrzOnTriggerEventsEnabled == true)
                    scannerEvents |= 64u;
                if (this._raiseMrzEvent != null && mrzOnRequestEventsEnabled == true)
                    scannerEvents |= 128u;

                if (this.OnSnapshot != null)
                    scannerEvents |= 8u;
                if (this._raiseSnapshotEvent != null)
                    scannerEvents |= 8u;

                if (this.OnProgress != null)
                    scannerEvents |= 16u;
                if (this._raiseProgressEvent != null)
                    scannerEvents |= 16u;

                ScanApiNative.DeviceSetEventFilter(handle, scannerEvents);
            }

            /// <summary>
            /// Opens the device; must be called before starting a session.
            /// </summary>
            public void Open()
            {
                ScanApiNative.DeviceOpen(handle);
            }
            /// <summary>
            /// Closes a session.
            /// </summary>
            public void Close()
            {
                ScanApiNative.DeviceClose(handle);
            }
            /// <summary>
            /// Checks and returns status if device is currently conected to pc.
            /// </summary>
            public Boolean Plugged
            {
                get
                {
                    // Any nonzero native result counts as plugged.
                    return (ScanApiNative.DeviceIsPlugged(handle) != 0);
                }
            }
            /// <summary>
            /// Returns device properties dictionary.
            /// </summary>
            public Dictionary Properties
            {
                get
                {
                    // Every read creates a new Dictionary wrapper; a zero handle throws
                    // ApiException with the last error.
                    IntPtr dictHandle = ScanApiNative.DeviceGetProperties(handle);
                    ApiException.AssertNotZero(dictHandle);
                    return new Dictionary(dictHandle);
                }
            }

            /// <summary>
            /// Represents the session state.
            /// </summary>
            public CommState State
            {
                get
                {
                    return (CommState)ScanApiNative.DeviceGetState(handle);
                }
            }

            /// <summary>
            /// Returns the estimated persistent memory size.
            /// </summary>
            public int PersistentGetSize()
            {
                return ScanApiNative.DevicePersistentGetSize(handle);
            }
            /// <summary>
            /// Reads data from persistent memory.
            /// </summary>
            /// <param name="offset">Offset the persistent data.</param>
            /// <param name="size">number of bytes to read.</param>
            /// <returns>Read data.</returns>
            public byte[] PersistentGetData(int offset, int size)
            {
                // The array is sized by the caller's size, so a negative size throws
                // OverflowException before any native call. The native call fills the array in
                // place, and a zero return becomes an ApiException.
                byte[] result = new byte[size];
                ApiException.AssertTrue(ScanApiNative.DevicePersistentGetData(handle, result, offset, size));
                return result;
            }
            /// <summary>
            /// Sets data into persistent memory.
            /// </summary>
            /// <param name="data">Array of data to write.</param>
            /// <param name="offset">Offset into persistent memory.</param>
            /// <param name="size">Number of bytes to write.</param>
            public void PersistentSetData(byte[] data, int offset, int size)
            {
                // data, offset and size go to native code unchanged; size is not compared with
                // data.Length here.
                ApiException.AssertTrue(ScanApiNative.DevicePersistentSetData(handle, data, offset, size));
            }
            /// <summary>
            /// Update device firmware
            /// </summary>
            /// <param name="data">Array of data to write.</param>
            public void UpdateFirmware(byte[] data)
            {
                // The array is pinned so the garbage collector cannot move it while native code
                // reads it through the raw pointer. The whole array length is sent, and the pin is
                // released in finally even when AssertTrue throws.
                GCHandle pinnedArray = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    IntPtr ptr = pinnedArray.AddrOfPinnedObject();
                    ApiException.AssertTrue(ScanApiNative.DeviceUpdateFirmware(handle, ptr, data.Length, IntPtr.Zero));
                }
                finally
                {
                    pinnedArray.Free();
                }
            }
            /// <summary>
            /// Aborts a currently running update firmware process.
            /// </summary>
            public void AbortLongTermOperation()
            {
                // A zero native result throws ApiException carrying the API's last message and
                // code.
                ApiException.AssertTrue(ScanApiNative.DeviceAbortLongTermOperation(handle));
            }
            /// <summary>
            /// Reboots device.
            /// </summary>
            public void Reboot()
            {
                ApiException.AssertTrue(ScanApiNative.DeviceReboot(handle));
            }
            /// <summary>
            /// Requests mrz if device supports this.
            /// </summary>
            public void RequestMrz()
            {
                ApiException.AssertTrue(ScanApiNative.DeviceRequestMrz(handle));
            }

            /// <summary>
            /// Releases the device.
            /// </summary>
            public void Dispose()
            {
                // Calling this twice is harmless: the second call sees the zero handle and
                // returns. The order matters: the session is closed and the native filter set to 0
                // before subscribers are dropped and the native object freed, so no events are
                // still requested for a handle about to be released.
                if (handle == IntPtr.Zero)
                    return;
                if (State != CommState.Closed)
                    Close();
                onDocument = null;
                onMrz = null;
                onProgress = null;
                onSnapshot = null;
                onStateChanged = null;
                ScanApiNative.DeviceSetEventFilter(handle, 0u);

                // unsubscribing all subscribers from all events
                if (_raiseDocumentEvent != null)
                {
                    // The invocation list is copied first, so removing each subscriber during the
                    // loop is allowed; afterwards the field is null.
                    Delegate[] subscribers = _raiseDocumentEvent.GetInvocationList();
                    foreach (Delegate d in subscribers)
                        _raiseDocumentEvent -= (DocumentEventHandler)d;
                }
                if (_raiseProgressEvent != null)
                {
                    Delegate[] subscribers = _raiseProgressEvent.GetInvocationList();
                    foreach (Delegate d in subscribers)
                        _raiseProgressEvent -= (ProgressEventHandler)d;
                }
                if (_raiseStateEvent != null)
                {
                    Delegate[] subscribers = _raiseStateEvent.GetInvocationList();
                    foreach (Delegate d in subscribers)
                        _raiseStateEvent -= (StateEventHandler)d;
                }
                if (_raiseMrzEvent != null)
                {
                    Delegate[] subscribers = _raiseMrzEvent.GetInvocationList();
                    foreach (Delegate d in subscribers)
                        _raiseMrzEvent -= (MrzEventHandler)d;
                }
                if (_raiseSnapshotEvent != null)
                {
                    Delegate[] subscribers = _raiseSnapshotEvent.GetInvocationList();
                    foreach (Delegate d in subscribers)
                        _raiseSnapshotEvent -= (SnapshotEventHandler)d;
                }

                // The handle is zeroed right after freeing, so later calls see a disposed device.
                ScanApiNative.ObjectFree(handle);
                handle = IntPtr.Zero;
                GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Runs only when Dispose was not called, because Dispose suppresses finalization.
            /// </summary>
            ~Device()
            {
                if (handle == IntPtr.Zero)
                    return;
                if (State != CommState.Closed)
                    Close();
                onDocument = null;
                onMrz = null;
                onProgress = null;
                onSnapshot = null;
                onStateChanged = null;
                // Recomputes the filter from what remains instead of writing 0, so .NET event
                // subscribers still set their bits here.
                this.updateEventFilter();
                // Removes the Runtime.devices entry the constructor added, before the native
                // object is freed.
                Runtime.devices.Remove(handle);
                ScanApiNative.ObjectFree(handle);
            }
        }
    }
}
