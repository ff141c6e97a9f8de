/*
 * Chooses opt-out, where public members are serialized unless excluded, or opt-in, where only
 * marked members are serialized.
 */
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utilities;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Linq.JsonPath;


namespace Newtonsoft.Json
{
	public enum MemberSerialization
	{
		OptOut,
		OptIn
	}
}
