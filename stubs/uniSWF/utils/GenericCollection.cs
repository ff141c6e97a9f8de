// Stand-in for uniSWF's GenericCollection (not uniSWF's code): named values, e.g. a tween's
// properties and its "time", "delay" and "transition".
using System.Collections.Generic;

namespace pumpkin.utils
{
	public class GenericCollection : Dictionary<string, object>
	{
	}
}
