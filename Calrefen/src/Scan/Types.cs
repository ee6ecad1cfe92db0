namespace Calrefen.Scan
{
  using System;
  using System.Drawing;

  /// <summary>
  /// Communication state of device.
  /// </summary>
  public enum CommState
  {
    /// <summary>Communication is good.</summary>
    Good = 0,

    /// <summary>Communication is suspended.</summary>
    Pending,

    /// <summary>Device has been physically unplugged.</summary>
    Unplugged,

    /// <summary>Device connection closed.</summary>
    Closed
  }

  /// <summary>
  /// Runtime function result.
  /// </summary>
  public enum Result
  {
    /// <summary>Operation succeeded.</summary>
    Success = 0,

    /// <summary>Operation failed.</summary>
    Fail,

    /// <summary>Operation not yet implemented.</summary>
    NotImplemented,

    /// <summary>Device not usable (e.g., closed or unplugged).</summary>
    DeviceNotGood,

    /// <summary>Operation timed out.</summary>
    Timeout,

    /// <summary>Device is performing a background process.</summary>
    Idle,

    /// <summary>Device is currently being initialized.</summary>
    Pending,

    /// <summary>Device got an invalid parameter.</summary>
    InvalidArgument
  }

  /// <summary>
  /// General colors used in function calls.
  /// </summary>
  public enum Color
  {
    Black = 0,
    Red,
    Green,
    Yellow,
    Blue,
    Purple,
    Turquoise,
    White
  }

  /// <summary>
  /// Usage mode of LEDs in further function calls.
  /// </summary>
  public enum LedUsage
  {
    Permanent = 0,
    Pulsed
  }

  /// <summary>
  /// UV reaction result types. Returned by UvReadionTest() and passed by UvReactionReceived event.
  /// </summary>
  public enum UvReaction
  {
    /// <summary>Unknown result.</summary>
    Unknown = 0,

    /// <summary>Paper brightness is not affected by UV light.</summary>
    Dull,

    /// <summary>Paper brightness increases under UV light.</summary>
    Bright
  }

  internal enum UvReactionTestType
  {
    All = 0,
    Document,
    Face,
    Mrz
  }

  /// <summary>
  /// Native document shapes passed by DocumentShapeChanged event.
  /// </summary>
  public enum DocumentShape
  {
    /// <summary>No clipped image information found.</summary>
    NoClippingFound = 0,

    /// <summary>ID-1 document shape.</summary>
    Id1 = 1,

    /// <summary>ID-2 document shape.</summary>
    Id2 = 2,

    /// <summary>ID-3 document shape.</summary>
    Id3 = 3,

    /// <summary>Unknown document shape.</summary>
    Unknown = 9999
  }

  /// <summary>
  /// Flags for scan() function.
  /// </summary>
  [Flags]
  public enum ScanFlags
  {
    /// <summary>No flags set.</summary>
    None = 0,

    /// <summary>Flag to enable ambient light filtering while scanning.</summary>
    AmbientFilter = 0x01,

    /// <summary>Flag to find and correct document clipping while scanning.</summary>
    DocumentClipping = 0x02,

    /// <summary>Flag to convert color information to grayscale in file stream.</summary>
    Gray = 0x04,

    /// <summary>Flag to scan in low resolution mode.</summary>
    LowResolution = 0x08,

    /// <summary>Flag to find face clipping information while scanning.</summary>
    FaceClipping = 0x10,

    /// <summary>Flag to toggle MRZ capturing while scanning.</summary>
    CaptureMrz = 0x20,

    /// <summary>Flag to disable glare reduction functionality.</summary>
    NoGlareReduction = 0x40,

    /// <summary>Flag to use InfraRED (IR) to verify UV reaction of paper which will be scanned.
    /// Result will be passed by UvReactionReceived and can be read while scan still in progress.</summary>
    CheckUvReaction = 0x80,

    /// <summary>Flag to enable detection of barcodes.</summary>
    CaptureBarcode = 0x100
  }

  /// <summary>
  /// Scanning resolution.
  /// </summary>
  public enum Resolution
  {
    /// <summary>Full resolution: 3300 * 2550.</summary>
    Full = 0,

    /// <summary>Half resolution: 1650 * 1275.</summary>
    Half,

    /// <summary>Quarter resolution: 820 * 648.</summary>
    Quarter
  }

  /// <summary>
  /// Image clipping rectangle. This enumerates the mask used to compose
  /// dynamic images, that is images made up from several other images.
  /// </summary>
  public enum Clipping
  {
    /// <summary>Unclipped image</summary>
    None = 0,

    /// <summary>Document region clipping</summary>
    Document,

    /// <summary>Face region clipping</summary>
    Face
  }
  
  /// <summary>
  /// Event types returned by the event loop (values of the native Event* constants).
  /// </summary>
  public enum EventType : uint
  {
    None = 0,
    DeviceState = 1 << 0,
    DocumentState = 1 << 1,
    Mrz = 1 << 2,
    SnapshotData = 1 << 3,
    Progress = 1 << 4,
    SnapshotCompleted = 1 << 5,
    MrzAutoTrigger = 1 << 6,
    MrzOnRequest = 1 << 7
  }

  /// <summary>
  /// Format of snapshot data (values of the native Light* constants).
  /// </summary>
  public enum ScanFormat : uint
  {
    Infrared = 0,
    Visible = 1,
    Ultraviolet = 2
  }

  public enum Light
  {
    /// <summary>Infrared scanned image</summary>
    Infrared = 0,

    /// <summary>Visible scanned image</summary>
    Visible,

    /// <summary>Ultraviolet scanned image</summary>
    Ultraviolet,
    
    /// <summary>Reserved image</summary>
    Reserved3,
    
    /// <summary>Reserved image</summary>
    Reserved4
  }

  /// <summary>
  /// Log level for logging API.
  /// </summary>
  public enum LogLevel
  {
    Off = 0,
    Fatal,
    Error,
    Warn,
    Info,
    Debug,
    Trace
  }

  /// <summary>
  /// Delegate signature to handle document events.
  /// </summary>
  public delegate void DocumentEventHandler(object sender, DocumentEventArgs args);

  /// <summary>
  /// Delegate signature to handle log events.
  /// </summary>
  public delegate void LogEventHandler(object sender, LogEventArgs args);

  /// <summary>
  /// Delegate signature to handle MRZ events.
  /// </summary>
  public delegate void MrzEventHandler(object sender, MrzEventArgs args);

  /// <summary>
  /// Delegate signature to handle progress events.
  /// </summary>
  public delegate void ProgressEventHandler(object sender, ProgressEventArgs args);

  /// <summary>
  /// Delegate signature to handle completed snapshot events.
  /// </summary>
  public delegate void SnapshotCompletedEventHandler(object sender, SnapshotCompletedEventArgs args);

  /// <summary>
  /// Delegate signature to handle snapshot events.
  /// </summary>
  public delegate void SnapshotEventHandler(object sender, SnapshotEventArgs args);

  /// <summary>
  /// Delegate signature to handle device state events.
  /// </summary>
  public delegate void StateEventHandler(object sender, StateEventArgs args);

  /// <summary>
  /// Delegate signature to handle native snapshot event.
  /// </summary>
  /// <param name="light">Type of snapshot image</param>
  /// <param name="image">Bitmap of snaphsot</param>
  [Obsolete("Deprecated in favor of .NET event handler SnapshotEventHandler")]
  public delegate void SnaphotHandler(Light light, Bitmap image);

  /// <summary>
  /// Delegate signature to handle document events.
  /// </summary>
  [Obsolete("Deprecated in favor of .NET event handler DocumentEventHandler")]
  public delegate void DocumentHandler(bool present);

  /// <summary>
  /// Delegate signature to handle MRZ events.
  /// </summary>
  [Obsolete("Deprecated in favor of .NET event handler MrzEventHandler")]
  public delegate void MrzHandler(string mrz);

  /// <summary>
  /// Delegate signature to handle log input.
  /// </summary>
  [Obsolete("Deprecated in favor of .NET event handler LogEventHandler")]
  public delegate void LogHandler(LogLevel logLevel, string message);

  /// <summary>
  /// Delegate signature to handle progress state.
  /// </summary>
  [Obsolete("Deprecated in favor of .NET event handler ProgressEventHandler")]
  public delegate void ProgressHandler(int currentStep, int maximumStep, Result result);

  /// <summary>
  /// Delegate signature to handle device state changes.
  /// </summary>
  [Obsolete("Deprecated in favor of .NET event handler StateEventHandler")]
  public delegate void StateChangedHandler(CommState newState);
} /* namespace */
