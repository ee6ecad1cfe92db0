/*
 * Collects logging options as a 32-bit set of LogFlag values, which InitializeFramework passes to
 * the native layer. Flags are combined with bitwise OR, so adding a flag twice changes nothing. A
 * single flag can only be removed by assigning a new Value.
 */
using System;
using Calrefen.EPass.Types;

namespace Calrefen.EPass
{
    /// <summary>
    /// Konfiguration des Loggings.
    /// </summary>
    public class LoggingOptions
    {
        /// <summary>
        /// Setzt den Wert value mit 0
        /// </summary>
        public LoggingOptions()
        {
            this.value = 0;
        }
        /// <summary>
        /// Setzt den Wert value mit dem Wert flags
        /// </summary>
        /// <param name="flags"></param>
        public LoggingOptions(UInt32 flags)
        {
            this.value = flags;
        }

        /// <summary>
        /// Initialisiert value mit den Flags die im Array übergeben werden
        /// </summary>
        /// <param name="flags"></param>
        public LoggingOptions(LogFlag[] flags)
        {
            // The field starts at 0, so the result is the OR of all entries. For example, entries
            // with values 1 and 4 give 5. An empty array leaves 0, and a null array throws in
            // foreach.
            foreach (LogFlag flag in flags)
                value |= (UInt32)flag;
        }

        /// <summary>
        /// Fügt ein Flag zum "value" hinzu
        /// </summary>
        /// <param name="flag"></param>
        public void AddFlag(LogFlag flag)
        {
            value |= (UInt32)flag;
        }

        /// <summary>
        /// Die gesetzten Logging-Flags
        /// </summary>
        public UInt32 Value
        {
            get { return value; }
            set { this.value = value; }
        }
        private UInt32 value;
    }
}
