/*
 * Chooses whether deserialization reuses existing objects, replaces them, or uses Auto, which
 * reuses them and creates new ones when needed.
 */
using Newtonsoft.Json.Utilities;


namespace Newtonsoft.Json
{
	public enum ObjectCreationHandling
	{
		Auto,
		Reuse,
		Replace
	}
}
