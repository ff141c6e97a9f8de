/*
 * Flags for writing type names. Auto is 4, a separate bit, so All, with value 3, does not include
 * it.
 */
using System;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utilities;
using System.Runtime.ConstrainedExecution;

namespace Newtonsoft.Json
{
	[Flags]
	public enum TypeNameHandling
	{
		None = 0,
		Objects = 1,
		Arrays = 2,
		Auto = 4,
		All = Objects | Arrays
	}
}
