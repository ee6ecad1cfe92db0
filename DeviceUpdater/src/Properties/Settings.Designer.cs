namespace DeviceUpdater.Properties
{
  /// <summary>
  ///   The user's settings, saved on close (Main_FormClosing).
  /// </summary>
  internal sealed class Settings : System.Configuration.ApplicationSettingsBase
  {
    private static Settings defaultInstance = (Settings)System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

    public static Settings Default { get { return defaultInstance; } }

    [System.Configuration.UserScopedSettingAttribute()]
    [System.Configuration.DefaultSettingValueAttribute("")]
    public string ConfigSaveDirectory { get { return (string)this["ConfigSaveDirectory"]; } set { this["ConfigSaveDirectory"] = value; } }

    [System.Configuration.UserScopedSettingAttribute()]
    [System.Configuration.DefaultSettingValueAttribute("")]
    public string ConfigOpenDirectory { get { return (string)this["ConfigOpenDirectory"]; } set { this["ConfigOpenDirectory"] = value; } }

    [System.Configuration.UserScopedSettingAttribute()]
    [System.Configuration.DefaultSettingValueAttribute("")]
    public string FirmwareOpenDirectory { get { return (string)this["FirmwareOpenDirectory"]; } set { this["FirmwareOpenDirectory"] = value; } }

    [System.Configuration.UserScopedSettingAttribute()]
    [System.Configuration.DefaultSettingValueAttribute("")]
    public string BootloaderOpenDirectory { get { return (string)this["BootloaderOpenDirectory"]; } set { this["BootloaderOpenDirectory"] = value; } }

    [System.Configuration.ApplicationScopedSettingAttribute()]
    [System.Configuration.DefaultSettingValueAttribute("False")]
    public bool MprApiLogging { get { return (bool)this["MprApiLogging"]; } }
  }
}
