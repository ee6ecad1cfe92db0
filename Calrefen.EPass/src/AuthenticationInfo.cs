/*
 * Wraps a described native item as a map object; only this assembly creates it.
 */
namespace Calrefen.ePass
{
    public class AuthenticationInfo : MapObject
    {
        internal AuthenticationInfo(PropertyInfo info) : base(info) { }
    }
}
