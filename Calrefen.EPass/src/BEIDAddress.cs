/*
 * Wraps a described native item as a map object; only this assembly creates it.
 */
namespace Calrefen.ePass
{
    public class BEIDAddress : MapObject
    {
        internal BEIDAddress(PropertyInfo info) : base(info) { }
    }
}
