/*
 * Three outcomes, with Unknown as zero, the default unassigned value.
 */
namespace Calrefen.ePass
{
    public enum DatagroupHashMatchType
    {
        Unknown = 0,
        Match = 1,
        NoMatch = 2
    }
}
