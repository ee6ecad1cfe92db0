/*
 * Wraps a described native item as a map object; only this assembly creates it.
 */
namespace Calrefen.ePass
{
    public class BEIDCardInfo : MapObject
    {
        internal BEIDCardInfo(PropertyInfo info) : base(info) { }
    }
}
