/*
 * A MapObject subclass built from a PropertyInfo, handled entirely by its base.
 */
namespace Calrefen.ePass
{
    public class AdditionalDocumentDetails : MapObject
    {
        /// <summary>
        /// Internal, so only this assembly can create instances.
        /// </summary>
        internal AdditionalDocumentDetails(PropertyInfo info) : base(info) { }
    }
}
