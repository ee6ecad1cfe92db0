using System;

namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the SystemFlag Type for the card.
    /// </summary>
    public enum SettingsFlag
    {
        [Obsolete("Moved to configuration file. See documentation.")]
        AutoAntennaConfig = 1, //<Set behaviour of auto detection of special antennas.</summary>

        [Obsolete("Moved to configuration file. See documentation.")]
        UsePentaAutoAntennaConfig = 2, //<If set the system will try to use the special setting for the readerunit Penta.</summary>
    }
}
