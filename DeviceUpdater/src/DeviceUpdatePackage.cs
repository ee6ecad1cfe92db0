using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DeviceUpdater
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("DefaultsConfig", Namespace="", IsNullable=false)]
    public class DeviceUpdatePackage {

        private DeviceUpdatePackageSettings dupSettingsField;

        private System.Collections.Generic.List<DeviceUpdate> originalDeviceSetupField;

        /// <remarks/>
        public DeviceUpdatePackage()
        {
            this.originalDeviceSetupField = new System.Collections.Generic.List<DeviceUpdate>();
            this.dupSettingsField = new DeviceUpdatePackageSettings();
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public DeviceUpdatePackageSettings DupSettings {
            get {
                return this.dupSettingsField;
            }
            set {
                this.dupSettingsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("OriginalDeviceSetup", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public System.Collections.Generic.List<DeviceUpdate> OriginalDeviceSetup {
            get {
                return this.originalDeviceSetupField;
            }
            set {
                this.originalDeviceSetupField = value;
            }
        }
    }
}
