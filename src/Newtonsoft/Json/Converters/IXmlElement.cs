using System.Numerics;

#if MOBILE
#else
#endif
using Newtonsoft.Json.Serialization;


namespace Newtonsoft.Json.Converters
{
	internal interface IXmlElement : IXmlNode
	{
		void SetAttributeNode(IXmlNode attribute);
		string GetPrefixOfNamespace(string namespaceURI);
	}
}
