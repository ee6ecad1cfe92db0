/*
 * Gathers reader name constants that can be passed in place of a reader name supplied by the
 * system. The private constructor prevents instances, so the class only groups these strings.
 * SmartCardReader has the same value as Framework.CalrefenSmartCardReader.
 */
using System;

namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Mittels Device kann die Angabe der Readerinformation umgangen werden.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Passportscanner PS203/PS303 mit Tastatur PS-KP-206
        /// </summary>
        public const String PentaScanner = "PENTA_SCANNER_RFID_READER";
        /// <summary>
        /// Passportscanner PS201/PS301 mit Tastatur PS-KP-207
        /// </summary>
        public const String IconScanner = "ICON_SCANNER_RFID_READER";
		/// <summary>
		/// Externe Kartenleser der Baureihe CALREFEN SmartCard Reader 0
		/// </summary>
		public const String SmartCardReader = "CALREFEN GmbH SmartCard Reader 0";

        private Device()
        {
        }
    }
}

namespace Calrefen.EPass.Utils
{
}

namespace Calrefen.EPass.Driving
{
}

namespace Calrefen.EPass.Constants
{
}
