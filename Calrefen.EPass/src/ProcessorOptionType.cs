using System;

namespace Calrefen.ePass
{
    [Flags]
    public enum ProcessorOptionType
    {
        None = 0,
        // PropertyProvider to receive simple prop tree
        SimplePropTree = 0x0100, // 256
    }
}
