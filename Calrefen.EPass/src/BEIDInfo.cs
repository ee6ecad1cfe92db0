/*
 * Wraps a described native item as a map object; only this assembly creates it.
 */
namespace Calrefen.ePass
{
    public class BEIDInfo : MapObject
    {
        internal BEIDInfo(PropertyInfo info) : base(info) { }
    }
}
