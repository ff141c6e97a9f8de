/*
 * How strictly a property must appear: Default 0 is not required, AllowNull 1 must be present but
 * may be null, and Always 2 must be present and non-null.
 */
using System.Security;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utilities;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Linq.JsonPath;

namespace Newtonsoft.Json
{
	public enum Required
	{
		Default = 0,
		AllowNull = 1,
		Always = 2
	}
}
