/*
 * Wraps a described native item as a map object; only this assembly creates it.
 */
namespace Calrefen.ePass
{
    public class AdditionalPersonalDetails : MapObject
    {
        internal AdditionalPersonalDetails(PropertyInfo info) : base(info) { }
    }
}
