/*
 * Decides from an XML rule file whether firmware, config or bootloader files suit a device
 * identified by VID, PID and initial firmware. The name lookup and Validate both build the same
 * key string and test it against every SetupRegex of each OriginalDeviceSetup element, in document
 * order. Validate then checks the file name against the CompatibilityRegex patterns under the
 * requested approval element. ValidateConfigFileFormat separately checks that a file is XML with a
 * configuration root.
 */
using System;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DeviceUpdater.Controller
{
  public class UpdateValidator
  {
    /// <summary>
    /// Loaded once in the constructor and read by every lookup.
    /// </summary>
    private XmlDocument compatibilityConfigFile = new XmlDocument();

    public UpdateValidator()
    {
      // The constructor throws if compatibility_config.xml is missing beside the executable or is
      // not well-formed XML.
      compatibilityConfigFile.Load(Path.GetDirectoryName(Application.ExecutablePath) + @"\compatibility_config.xml");
    }

    public string GetDeviceTypeName(string VID, string PID, string InitialFirmware)
    {
      // Upper-casing and then lowering every X turns VID "0x0801", PID "0x00a1" and firmware
      // "v1.2" into "0x0801_0x00A1_V1.2".
      string setupString = VID.ToUpper().Replace('X', 'x') + "_" + PID.ToUpper().Replace('X', 'x') + "_" + InitialFirmware.ToUpper();
      string deviceName = "unknown";
      bool setupMatched = false;

      // A setup element with no SetupRegex children matches any key; Regex.IsMatch is unanchored,
      // so a pattern that matches only part of the key still counts.
      foreach (XmlNode Node in compatibilityConfigFile.SelectNodes("child::CompatibilityConfig/OriginalDeviceSetup"))
      {
        setupMatched = true;
        foreach (XmlNode RegexNode in Node.SelectNodes("child::SetupRegex"))
        {
          if (!Regex.IsMatch(setupString, RegexNode.InnerText))
          {
            setupMatched = false;
            break;
          }
        }
        // A matching element without a Name attribute is passed over and the search continues;
        // "unknown" is returned if none fits.
        if (setupMatched && Node.Attributes["Name"] != null)
        {
          deviceName = Node.Attributes["Name"].Value;
          break;
        }
      }
      return deviceName;
    }

    public ValidationResult ValidateFirmware(string VID, string PID, string InitialFirmware, string Firmware)
    {
      return Validate(VID, PID, InitialFirmware, Firmware, "CompatibleFirmware");
    }

    public ValidationResult ValidateConfig(string VID, string PID, string InitialFirmware, string Config)
    {
      return Validate(VID, PID, InitialFirmware, Config, "CompatibleConfig");
    }

    public ValidationResult ValidateBootloader(string VID, string PID, string InitialFirmware, string Bootloader)
    {
      return Validate(VID, PID, InitialFirmware, Bootloader, "CompatibleBootloader");
    }

    private ValidationResult Validate(string VID, string PID, string InitialFirmware, string File, string ApprovalElement)
    {
      // Stays NotDefined when no setup matches or the matched setup has no approval element or no
      // patterns.
      ValidationResult returnResult = ValidationResult.NotDefined;
      bool setupMatched = false;

      string setupString = VID.ToUpper().Replace('X', 'x') + "_" + PID.ToUpper().Replace('X', 'x') + "_" + InitialFirmware.ToUpper();

      foreach (XmlNode Node in compatibilityConfigFile.SelectNodes("child::CompatibilityConfig/OriginalDeviceSetup"))
      {
        setupMatched = true;
        foreach (XmlNode RegexNode in Node.SelectNodes("child::SetupRegex"))
        {
          if (!Regex.IsMatch(setupString, RegexNode.InnerText))
          {
            setupMatched = false;
            break;
          }
        }
        if (setupMatched)
        {
          // Within one approval element every CompatibilityRegex must match the file; one passing
          // element makes the result Valid even if an earlier element failed.
          foreach (XmlNode ApprovalNode in Node.SelectNodes("child::" + ApprovalElement))
          {
            foreach (XmlNode VersionNode in ApprovalNode.SelectNodes("child::CompatibilityRegex"))
            {
              if (Regex.IsMatch(File, VersionNode.InnerText))
              {
                returnResult = ValidationResult.Valid;
              }
              else
              {
                returnResult = ValidationResult.NotValid;
                break;
              }
            }
            if (returnResult == ValidationResult.Valid) break;
          }
          // Only the first matching setup element is used; later elements are never checked, even
          // when this one yields NotValid or NotDefined.
          break;
        }
        if (returnResult == ValidationResult.Valid) break;
      }
      return returnResult;
    }

    public ValidationResult ValidateConfigFileFormat(string ConfigFile)
    {
      XmlDocument file = new XmlDocument();
      // With no resolver, external DTDs and entities are not fetched while loading.
      file.XmlResolver = null;
      try
      {
        file.Load(ConfigFile);
        // The document's root element must be named configuration; any load or parse exception
        // also yields NotValid.
        if (file.SelectSingleNode("child::configuration") == null) return ValidationResult.NotValid;
      }
      catch (Exception)
      {
        return ValidationResult.NotValid;
      }
      return ValidationResult.Valid;
    }
  }
}
