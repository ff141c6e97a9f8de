using System;
using System.Numerics;

#if MOBILE
#else
#endif

using Newtonsoft.Json.Serialization;


namespace Newtonsoft.Json.Converters
{
	internal interface IXmlDeclaration : IXmlNode
	{
		string Version { get; }
		string Encoding { get; set; }
		string Standalone { get; set; }
	}
}
