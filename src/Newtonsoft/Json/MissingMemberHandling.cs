/*
 * Chooses whether JSON members missing from the target type are ignored or raise an error.
 */
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json
{
	public enum MissingMemberHandling
	{
		Ignore,
		Error
	}
}
