using System;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Schema;

namespace DeviceUpdater.Utils
{
    /// <summary>Texts of the debug log lines written on entering and leaving a method.</summary>
    public static class LogUtils
    {
        public static string GetEnterLog(MethodBase method)
        {
            return "Enter " + method.DeclaringType.Name + "." + method.Name;
        }

        public static string GetLeaveLog(MethodBase method)
        {
            return "Leave " + method.DeclaringType.Name + "." + method.Name;
        }

        public static string GetLeaveLog(MethodBase method, object result)
        {
            return GetLeaveLog(method) + " = " + GetValueText(result);
        }

        public static string GetParamLog(string name, object value)
        {
            return "  " + name + " = " + GetValueText(value);
        }

        private static string GetValueText(object value)
        {
            if (value == null)
                return "null";
            if (value is byte[])
                return "byte[" + ((byte[])value).Length + "]";
            if (value is IEnumerable && !(value is string))
            {
                StringBuilder sb = new StringBuilder("[");
                foreach (object item in (IEnumerable)value)
                    sb.Append(sb.Length > 1 ? ", " : "").Append(item);
                return sb.Append("]").ToString();
            }
            return value.ToString();
        }
    }

    /// <summary>Objects the threads of the program synchronise on.</summary>
    public static class Sync
    {
        /// <summary>Pulsed when an asynchronous ScanAndConnect has finished.</summary>
        public static readonly object ScanAndConnectFinishMutex = new object();
    }

    /// <summary>Time stamps shared by the update code.</summary>
    public static class LogHelper
    {
        public static DateTime UpdateStart { get; set; }
    }

    /// <summary>EEPROM keys of the devices (as Calrefen.Scan's DevDevice uses them).</summary>
    public enum EepromKeys
    {
        ProdId = 0,
        SerialNo = 1,
        PcbRev = 2
    }

    public static class Extensions
    {
        /// <summary>Runs the code on the control's thread and returns when it has run.</summary>
        public static void UIThread(this Control control, MethodInvoker code)
        {
            if (control.InvokeRequired)
                control.Invoke(code);
            else
                code();
        }

        /// <summary>True when the document is valid against the schema.</summary>
        public static bool Validate(this XDocument document, XmlSchema schema)
        {
            XmlSchemaSet schemas = new XmlSchemaSet();
            schemas.Add(schema);
            bool valid = true;
            document.Validate(schemas, (sender, e) => valid = false);
            return valid;
        }
    }
}

namespace DeviceUpdater.Utils.Config
{
}

namespace DeviceUpdater.Controller.API
{
}

namespace DeviceUpdater.View
{
}

namespace Vcom.Devices
{
}
