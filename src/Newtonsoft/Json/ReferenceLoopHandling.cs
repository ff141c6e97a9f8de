using System;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utilities;
using System.Security;
using System.Runtime.ConstrainedExecution;
using Newtonsoft.Json.Linq.JsonPath;
#if NETFX_CORE || PORTABLE
using ValueType = System.Object;
#endif

namespace Newtonsoft.Json
{
	public enum ReferenceLoopHandling
	{
		Error,
		Ignore,
		Serialize
	}
}
