/*
 * Internal base view of an XML node, extended by the declaration and element views.
 */
namespace Newtonsoft.Json.Converters
{
    internal interface IXmlNode
    {
    }
}
