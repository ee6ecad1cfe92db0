using System;

namespace Calrefen.EPass.Types {
  /// <summary>
  /// API settings.
  /// Can be used to configure the behavior of the API or to report failures when reading the passport / identity document.
  /// </summary>
    public class ApiSettings {
        private uint value;

        /// <summary>
        /// Creates new instance of type ApiSettings.
        /// </summary>
        public ApiSettings() {
            this.value = 0;
        }
        /// <summary>
        /// Creates new instance of type ApiSettings.
        /// </summary>
        /// <param name="flags">Settings flags</param>
        public ApiSettings(SettingsFlag[] flags) {
            foreach (SettingsFlag flag in flags)
                this.value |= (uint) flag;
        }

        /// <summary>
        /// Adds an additional parsing option. This is independent of the currently set options.
        /// </summary>
        /// <param name="flag">Flags passed by constants.SettingsFlags.</param>
        public void AddFlag(SettingsFlag flag) {
            this.value |= (uint) flag;
        }

        /// <summary>
        /// Gets the unsigned integer value of the current API settings.
        /// </summary>
        public uint Value {
            get { return value; }
            set { this.value = value; }
        }

    }

}
