/*
 * Internal XML node views: a declaration with a read-only version and an editable encoding and
 * standalone, and an element that sets attribute nodes and looks up namespace prefixes.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Converters
{
    internal interface IXmlDeclaration : IXmlNode
    {
        string Version { get; }
        string Encoding { get; set; }
        string Standalone { get; set; }
    }

    internal interface IXmlElement : IXmlNode
    {
        void SetAttributeNode(IXmlNode attribute);
        string GetPrefixOfNamespace(string namespaceURI);
    }
}
