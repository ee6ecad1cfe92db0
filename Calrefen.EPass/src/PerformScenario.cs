using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Possible scenarios to pass to ePassApiActionPerformDynamic
    /// </summary>
    public enum PerformScenario : UInt64
    {
        Default = 0,
        MRTD_DL_FULL = 1,
        MRTD_DL_LIGHT = 2,
        BELID_FULL = 0x100,
        BELID_LIGHT = 0x200
    }
}
