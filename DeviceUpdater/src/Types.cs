namespace DeviceUpdater
{
    /// <summary>How the program was started.</summary>
    public enum CallMode
    {
        Normal,
        Dup,
        Dump
    }

    /// <summary>How an update package runs: Normal asks the user, Unattended shows the window without asking, Silent shows nothing.</summary>
    public enum ExecModes
    {
        Normal,
        Silent,
        Unattended
    }

    /// <summary>Exit codes of an update package run.</summary>
    public enum DupReturnCodes
    {
        DUP_SUCCESS = 0,
        DUP_ERROR = 1,
        DUP_ERROR_NO_FILE = 2,
        DUP_ERROR_NO_DEVICE = 3,
        DUP_ERROR_FIRMWARE = 4,
        DUP_ERROR_CONFIG = 5,
        DUP_ERROR_DISPLAY_FONT = 6,
        DUP_ERROR_DISPLAY_IMAGE = 7,
        DUP_ERROR_RFID_CONFIG = 8,
        DUP_ERROR_NO_RFID = 9,
        DUP_ERROR_TIMEOUT = 10,
        NO_DUP = 99
    }

    /// <summary>Exit codes of /dump.</summary>
    public enum DumpReturnCodes
    {
        DumpSuccess = 0,
        DumpError = 1,
        DumpErrorFile = 2
    }

    /// <summary>Result of a compatibility check (UpdateValidator).</summary>
    public enum ValidationResult
    {
        NotDefined,
        Valid,
        NotValid
    }
}

namespace DeviceUpdater.Controller
{
    internal enum ConnectMethods
    {
        Search,
        SpecificDeviceType,
        ExcludingDeviceTypes
    }

    internal enum DeviceUpdatePackageHandlingSteps
    {
        Connect,
        Update,
        Reconnect,
        Finish,
        Error
    }
}

namespace DeviceUpdater.Model.Device
{
    /// <summary>The device kinds; ScanAndConnect tries them in this order.</summary>
    public enum CalrefenDeviceTypes
    {
        Unknown,
        SwipeReaderDevice,
        CompositeDeviceBgr04,
        PageScanDevice,
        QueueBusterDevice,
        IconDevice,
        CalrefenSmartCardReaderDevice,
        DDevApiSwipeReaderDevice
    }

    /// <summary>Kind of update whose progress a device reports.</summary>
    public enum UpdateProgressType
    {
        None
    }

    /// <summary>A device the program can update (CalrefenDevice holds its members).</summary>
    public interface ICalrefenDevice
    {
    }
}
