using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Utilities;
using System.Numerics;
#if NETFX_CORE || PORTABLE
using Encoding = Newtonsoft.Json.Utilities.LateBoundEncoding;

#else
#endif
#if NET20
#else
#endif

namespace Newtonsoft.Json
{
	public enum Formatting
	{
		None,
		Indented
	}
}
