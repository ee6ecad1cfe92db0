using System.Xml.Serialization;

namespace DeviceUpdater
{
    /// <summary>DupSettings of a package's defaults_config.xml.</summary>
    public class DeviceUpdatePackageSettings
    {
        public ExecModes ExecMode { get; set; }

        public string NoDeviceFoundMessageBoxText { get; set; }

        public string NoDeviceFoundMessageBoxTitle { get; set; }

        /// <summary>Name of a MessageBoxIcon value.</summary>
        public string NoDeviceFoundMessageBoxIcon { get; set; } = "Error";

        public string UpdateLogDir { get; set; }
    }

    /// <summary>An OriginalDeviceSetup entry: the devices it matches and their update steps.</summary>
    public class DeviceUpdate
    {
        /// <summary>Patterns that "VID_PID_FIRMWAREHEX" must all match.</summary>
        [XmlElement("SetupRegex")]
        public string[] SetupRegex { get; set; } = new string[0];

        [XmlAttribute]
        public DeviceUpdateStepType BeginWith { get; set; }

        [XmlIgnore]
        public bool BeginWithSpecified { get; set; }

        [XmlAttribute]
        public bool ForceFwUpdate { get; set; }

        [XmlIgnore]
        public bool ForceFwUpdateSpecified { get; set; }

        [XmlAttribute]
        public int FwUpdateTimeout { get; set; }

        [XmlIgnore]
        public bool FwUpdateTimeoutSpecified { get; set; }

        [XmlElement("Firmware", typeof(DeviceUpdateStepFirmware))]
        [XmlElement("Configuration", typeof(DeviceUpdateStepConfiguration))]
        [XmlElement("DisplayImage", typeof(DeviceUpdateStepDisplayImage))]
        [XmlElement("DisplayFont", typeof(DeviceUpdateStepDisplayFont))]
        [XmlElement("RfidConfiguration", typeof(DeviceUpdateStepRfidConfiguration))]
        public object[] Items { get; set; } = new object[0];
    }

    public enum DeviceUpdateStepType
    {
        Undefined,
        Firmware,
        Configuration,
        DisplayImage,
        DisplayFont,
        RfidConfiguration
    }

    /// <summary>One update step; Value is the file name inside the package folder of its kind.</summary>
    public abstract class DeviceUpdateStep
    {
        [XmlAttribute]
        public int Order { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class DeviceUpdateStepFirmware : DeviceUpdateStep
    {
        /// <summary>Version of the firmware file; empty: read from its first line.</summary>
        [XmlAttribute]
        public string Version { get; set; }

        /// <summary>Taken from the DeviceUpdate's ForceFwUpdate when the steps are scheduled.</summary>
        [XmlIgnore]
        public bool ForceUpdate { get; set; }

        /// <summary>Taken from the DeviceUpdate's FwUpdateTimeout when the steps are scheduled.</summary>
        [XmlIgnore]
        public int UpdateTimeout { get; set; }
    }

    public class DeviceUpdateStepConfiguration : DeviceUpdateStep
    {
    }

    public class DeviceUpdateStepDisplayImage : DeviceUpdateStep
    {
        [XmlAttribute]
        public int Page { get; set; }

        [XmlAttribute]
        public int Pos { get; set; }

        [XmlAttribute]
        public bool Reboot { get; set; }
    }

    public class DeviceUpdateStepDisplayFont : DeviceUpdateStep
    {
        [XmlAttribute]
        public bool Reboot { get; set; }
    }

    public class DeviceUpdateStepRfidConfiguration : DeviceUpdateStep
    {
        [XmlAttribute]
        public bool Reboot { get; set; }

        [XmlAttribute]
        public bool RfidReaderMandatory { get; set; }
    }
}
