/*
 * Loads a package description from an XML file into a DeviceUpdatePackage. For one device,
 * identified by vendor id, product id and firmware, it then builds an ordered array of update
 * steps whose file paths are rooted in the package folder. It also writes an optional timestamped
 * update log. Construct the object first, then call ScheduleDeviceUpdateSteps before reading
 * DeviceUpdateSteps. Call CreateUpdateLogFile before AddUpdateLogLine, and FinalizeUpdateLogFile
 * last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Reflection;
using log4net;
using DeviceUpdater.Utils;

namespace DeviceUpdater.Controller
{
    class DeviceUpdatePackageHandler
    {
        static readonly ILog log = LogManager.GetLogger(typeof(DeviceUpdatePackageHandler));

        public string PackageLocation
        {
            get { return packageLocation; }
        }

        public string NoDeviceFoundMessageBoxText
        {
            get { return deviceUpdatePackage.DupSettings.NoDeviceFoundMessageBoxText; }
        }

        public string NoDeviceFoundMessageBoxTitle
        {
            get { return deviceUpdatePackage.DupSettings.NoDeviceFoundMessageBoxTitle; }
        }

        public MessageBoxIcon NoDeviceFoundMessageBoxIcon
        {
            // The configured icon value is converted by name, so Enum.Parse throws
            // ArgumentException if that name is not a MessageBoxIcon member.
            get { return (MessageBoxIcon)Enum.Parse(typeof(MessageBoxIcon), deviceUpdatePackage.DupSettings.NoDeviceFoundMessageBoxIcon.ToString()); }
        }

        public ExecModes ExecMode
        {
            get { return deviceUpdatePackage.DupSettings.ExecMode; }
        }

        public DeviceUpdateStep[] DeviceUpdateSteps
        {
            // Null until ScheduleDeviceUpdateSteps reaches its assignment.
            get { return deviceUpdateSteps; }
        }

        private XmlDocument defaultsConfigFile = new XmlDocument();

        private string packageLocation = "";

        private DeviceUpdatePackage deviceUpdatePackage = new DeviceUpdatePackage();

        /// <summary>
        /// Set once in the constructor and true only when the package names a log directory.
        /// </summary>
        private bool writeUpdateLog;

        private TextWriter updateLogWriter;

        private DeviceUpdateStep[] deviceUpdateSteps;

        public DeviceUpdatePackageHandler(FileInfo DefaultsConfigFileInfo)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("DefaultsConfigFileInfo", DefaultsConfigFileInfo));
            }

            try
            {
                // This folder is the root that ScheduleDeviceUpdateSteps prepends to relative step
                // file names.
                packageLocation = DefaultsConfigFileInfo.DirectoryName;

                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                defaultsConfigFile.XmlResolver = null;
                defaultsConfigFile.Load(DefaultsConfigFileInfo.FullName);

                // Unknown elements, attributes and nodes in the file are ignored by the handlers
                // that ConvertXmlToObject attaches.
                deviceUpdatePackage = (DeviceUpdatePackage)ConvertXmlToObject(defaultsConfigFile.InnerXml, typeof(DeviceUpdatePackage));

                writeUpdateLog = (string.IsNullOrEmpty(deviceUpdatePackage.DupSettings.UpdateLogDir) ? false : true);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Rethrown after logging, because an object without a loaded package would fail in
                // every other member.
                throw;
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        public void ScheduleDeviceUpdateSteps(string Vid, string Pid, string InitialFirmware)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetEnterLog(MethodBase.GetCurrentMethod()));
                log.Debug(LogUtils.GetParamLog("Vid", Vid));
                log.Debug(LogUtils.GetParamLog("Pid", Pid));
                log.Debug(LogUtils.GetParamLog("InitialFirmware", InitialFirmware));
            }

            try
            {
                // Builds the key matched against each setup's regexes. For example, Vid "0x05e0",
                // Pid "0X1200" and firmware "cAa" become "0x05E0_0x1200_CAA".
                string strSetup = Vid.ToUpper().Replace('X', 'x') + "_" + Pid.ToUpper().Replace('X', 'x') + "_" + InitialFirmware.ToUpper();
                DeviceUpdate originalDeviceSetup = null;
                List<DeviceUpdateStep> deviceUpdateSteps = new List<DeviceUpdateStep>();

                bool found = false;
                // A setup matches only if every one of its SetupRegex patterns matches the key, so
                // an empty pattern list matches any device. The first matching setup wins because
                // of the break at the end.
                foreach (DeviceUpdate du in deviceUpdatePackage.OriginalDeviceSetup)
                {
                    found = true;
                    foreach (string setup in du.SetupRegex)
                    {
                        if (Regex.IsMatch(strSetup, setup) == false)
                        {
                            found = false;
                            break;
                        }
                    }

                    if (found)
                    {
                        originalDeviceSetup = du;

                        // With BeginWith given, only a fixed selection is taken: at most one
                        // firmware, one configuration and one font step, then every display image.
                        // Other item types are dropped.
                        if (originalDeviceSetup.BeginWithSpecified)
                        {
                            if (originalDeviceSetup.ForceFwUpdateSpecified == false)
                            {
                                // Defaults are written into the setup object so the firmware steps
                                // below inherit them.
                                originalDeviceSetup.ForceFwUpdate = false;
                            }
                            if (originalDeviceSetup.FwUpdateTimeoutSpecified == false)
                            {
                                originalDeviceSetup.FwUpdateTimeout = 900000; // a quarter hour
                                originalDeviceSetup.FwUpdateTimeoutSpecified = true;
                            }

                            // Firmware leads only when BeginWith is Firmware; any other value puts
                            // configuration first. Each loop takes only the first item of its
                            // type.
                            switch (originalDeviceSetup.BeginWith)
                            {
                                case DeviceUpdateStepType.Firmware:
                                    foreach (object o in originalDeviceSetup.Items)
                                    {
                                        if (typeof(DeviceUpdateStepFirmware).IsAssignableFrom(o.GetType()))
                                        {
                                            deviceUpdateSteps.Add((DeviceUpdateStepFirmware)o);
                                            break;
                                        }
                                    }
                                    foreach (object o in originalDeviceSetup.Items)
                                    {
                                        if (typeof(DeviceUpdateStepConfiguration).IsAssignableFrom(o.GetType()))
                                        {
                                            deviceUpdateSteps.Add((DeviceUpdateStepConfiguration)o);
                                            break;
                                        }
                                    }
                                    break;

                                default:
                                    foreach (object o in originalDeviceSetup.Items)
                                    {
                                        if (typeof(DeviceUpdateStepConfiguration).IsAssignableFrom(o.GetType()))
                                        {
                                            deviceUpdateSteps.Add((DeviceUpdateStepConfiguration)o);
                                            break;
                                        }
                                    }
                                    foreach (object o in originalDeviceSetup.Items)
                                    {
                                        if (typeof(DeviceUpdateStepFirmware).IsAssignableFrom(o.GetType()))
                                        {
                                            deviceUpdateSteps.Add((DeviceUpdateStepFirmware)o);
                                            break;
                                        }
                                    }
                                    break;
                            }
                            foreach (object o in originalDeviceSetup.Items)
                            {
                                if (typeof(DeviceUpdateStepDisplayFont).IsAssignableFrom(o.GetType()))
                                {
                                    deviceUpdateSteps.Add((DeviceUpdateStepDisplayFont)o);
                                    break;
                                }
                            }
                            foreach (object o in originalDeviceSetup.Items)
                            {
                                // No break here: all display images are added, in their Items
                                // order.
                                if (typeof(DeviceUpdateStepDisplayImage).IsAssignableFrom(o.GetType()))
                                {
                                    deviceUpdateSteps.Add((DeviceUpdateStepDisplayImage)o);
                                }
                            }
                        }
                        else
                        {
                            foreach (object o in originalDeviceSetup.Items)
                            {
                                // Every item is kept; an item that is not a DeviceUpdateStep
                                // throws InvalidCastException, which is caught and logged below.
                                deviceUpdateSteps.Add((DeviceUpdateStep)o);
                            }

                            // Bubble sort by Order. Here swapped means a pass made no swap, and
                            // the loop repeats until such a pass. Equal orders keep their Items
                            // order. Example: orders 3,1,2 become 1,2,3 in the first pass, and the
                            // second pass finds nothing and stops.
                            bool swapped;
                            do
                            {
                                swapped = true;
                                for (int i = 0; i < deviceUpdateSteps.Count - 1; i++)
                                {
                                    if (deviceUpdateSteps[i].Order > deviceUpdateSteps[i + 1].Order)
                                    {
                                        DeviceUpdateStep tmp = deviceUpdateSteps[i];
                                        deviceUpdateSteps[i] = deviceUpdateSteps[i + 1];
                                        deviceUpdateSteps[i + 1] = tmp;
                                        swapped = false;
                                    }
                                }
                            } while (!(swapped));
                        }

                        break;
                    }
                }

                // If no setup matched, this is an empty array and originalDeviceSetup stays null,
                // so the loop below does no work.
                this.deviceUpdateSteps = deviceUpdateSteps.ToArray();


                // update
                foreach (DeviceUpdateStep du in this.deviceUpdateSteps)
                {
                    // Firmware steps take force and timeout from their setup. Only the BeginWith
                    // path filled in defaults for these, so the other path passes on whatever was
                    // deserialized.
                    if (du is DeviceUpdateStepFirmware)
                    {
                        ((DeviceUpdateStepFirmware)du).ForceUpdate = originalDeviceSetup.ForceFwUpdate;
                        ((DeviceUpdateStepFirmware)du).UpdateTimeout = originalDeviceSetup.FwUpdateTimeout;
                    }
                    // Values already starting with the package folder are left alone, so
                    // scheduling again does not prefix twice. Example: folder "C:\Pkg" and
                    // firmware value "fw.bin" give "C:\Pkg\Firmware\fw.bin". Step types not listed
                    // keep their value unchanged.
                    if (string.IsNullOrEmpty(du.Value) == false && du.Value.StartsWith(packageLocation) == false)
                    {
                        if (typeof(DeviceUpdateStepFirmware).IsAssignableFrom(du.GetType()))
                        {
                            du.Value = packageLocation + "\\Firmware\\" + du.Value;
                            continue;
                        }
                        if (typeof(DeviceUpdateStepConfiguration).IsAssignableFrom(du.GetType()))
                        {
                            du.Value = packageLocation + "\\Configuration\\" + du.Value;
                            continue;
                        }
                        if (typeof(DeviceUpdateStepDisplayImage).IsAssignableFrom(du.GetType()))
                        {
                            du.Value = packageLocation + "\\DisplayImages\\" + du.Value;
                            continue;
                        }
                        if (typeof(DeviceUpdateStepDisplayFont).IsAssignableFrom(du.GetType()))
                        {
                            du.Value = packageLocation + "\\DisplayFont\\" + du.Value;
                            continue;
                        }
                        if (typeof(DeviceUpdateStepRfidConfiguration).IsAssignableFrom(du.GetType()))
                        {
                            du.Value = packageLocation + "\\RfidConfiguration\\" + du.Value;
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown. If the failure happens after the assignment
                // above, DeviceUpdateSteps holds a partly adjusted array; if it happens before,
                // the previous value stays.
                log.Error(ex);
            }

            if (log.IsDebugEnabled)
            {
                log.Debug(LogUtils.GetLeaveLog(MethodBase.GetCurrentMethod()));
            }
        }

        public void CreateUpdateLogFile(string FileName)
        {
            if (writeUpdateLog == true)
            {
                // The expanded path is stored back into the settings, so later code sees the
                // resolved directory.
                deviceUpdatePackage.DupSettings.UpdateLogDir = Environment.ExpandEnvironmentVariables(deviceUpdatePackage.DupSettings.UpdateLogDir);
                if (Directory.Exists(deviceUpdatePackage.DupSettings.UpdateLogDir) == false)
                {
                    Directory.CreateDirectory(deviceUpdatePackage.DupSettings.UpdateLogDir);
                }

                // A backslash is added only when missing, so "C:\Logs" with name "dev1" gives
                // "C:\Logs\dev1.log". This StreamWriter constructor overwrites an existing file of
                // that name.
                updateLogWriter = new StreamWriter(deviceUpdatePackage.DupSettings.UpdateLogDir + ((deviceUpdatePackage.DupSettings.UpdateLogDir.EndsWith("\\") == true) ? "" : "\\") + FileName + ".log");
            }
        }

        public void AddUpdateLogLine(string Line)
        {
            // Silently does nothing when logging is off or no file was created yet.
            if (writeUpdateLog == true && updateLogWriter != null)
            {
                // Each line is prefixed with a local 24-hour timestamp to the millisecond.
                updateLogWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + Line);
            }
        }

        public void FinalizeUpdateLogFile()
        {
            if (writeUpdateLog == true && updateLogWriter != null)
            {
                // Close flushes buffered lines to disk; until then, written lines may not be in
                // the file.
                updateLogWriter.Close();
            }
        }

        /// <summary>
        /// The string is encoded to UTF-8 bytes in a memory stream and deserialized into
        /// ObjectType, with handlers attached so unknown XML content is skipped instead of
        /// reported.
        /// </summary>
        public static object ConvertXmlToObject(string XmlString, Type ObjectType)
        {
            object obj = null;
            UTF8Encoding ue = new UTF8Encoding();
            MemoryStream ms = new MemoryStream(ue.GetBytes(XmlString));
            XmlSerializer xs = new XmlSerializer(ObjectType);
            XmlTextWriter textWriter = new XmlTextWriter(ms, Encoding.UTF8);

            // Ignore unknown objects
            xs.UnreferencedObject += new UnreferencedObjectEventHandler(xs_UnreferencedObject);
            xs.UnknownAttribute += new XmlAttributeEventHandler(xs_UnknownAttribute);
            xs.UnknownElement += new XmlElementEventHandler(xs_UnknownElement);
            xs.UnknownNode += new XmlNodeEventHandler(xs_UnknownNode);

            // The writer wraps the same memory stream and has written nothing, so deserialization
            // reads the encoded XML from its start.
            obj = xs.Deserialize(textWriter.BaseStream);
            return obj;
        }

        //---------------------------------- XML handling unknown xml sections----------------------------------
        private static void xs_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            //Ignore exceptions, if an unknown node is specified, read it, but do nothing
        }

        private static void xs_UnknownElement(object sender, XmlElementEventArgs e)
        {
            //Ignore exceptions, if an unknown element is specified, read it, but do nothing
        }

        private static void xs_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            //Ignore exceptions, if an unknown attribute is specified, read it, but do nothing
        }

        private static void xs_UnreferencedObject(object sender, UnreferencedObjectEventArgs e)
        {
            //Ignore exceptions, if the object has not been created before, read it, but do nothing
        }
    }
}
