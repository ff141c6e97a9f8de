/*
 * Flags for members holding default values. IgnoreAndPopulate is Ignore | Populate, value 3, so it
 * applies both behaviours.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Utilities;
using Newtonsoft.Json.Converters;

namespace Newtonsoft.Json
{
	[Flags]
	public enum DefaultValueHandling
	{
		Include = 0,
		Ignore = 1,
		Populate = 2,
		IgnoreAndPopulate = Ignore | Populate
	}
}
