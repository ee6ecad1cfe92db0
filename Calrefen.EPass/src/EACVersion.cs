/*
 * Version1and2 is Version1 OR Version2, which is 3; Version3 is 4.
 */
namespace Calrefen.ePass
{
    public enum EACVersion
    {
        None = 0,
        Version1 = 1,
        Version2 = 2,
        Version1and2 = Version1 | Version2,
        Version3 = 4
    }
}
