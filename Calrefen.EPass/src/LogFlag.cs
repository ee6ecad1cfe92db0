namespace Calrefen.EPass
{
    public enum LogFlag
    {
        /** clear flags */
        Nothing = 0,

        /** check configurations */
        Config = 0x0001,

        /** successful executed operations */
        Operations = 0x0002,

        /** check authentication results */
        Authentication = 0x0004,

        /** time measurement */
        Performance = 0x0008,

        Normal = 0xFFFF,

        /* special logs */
        Keys = 0x0001_0000, // 0x10000
        APDUs = 0x0002_0000, // 0x20000
        Internal = 0x0100_0000, // 0x1000000
        Everything = -1, // short for 0xffffffff,
    }
}
