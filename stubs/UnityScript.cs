// Stand-in for UnityScript's runtime helpers (UnityScript.Lang.UnityBuiltins) and Boo's
// (Boo.Lang.Runtime.RuntimeServices), as the game's converted scripts call them. Not their code.
using System.Globalization;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(string value) { return int.Parse(value.Trim(), CultureInfo.InvariantCulture); }
		public static float parseFloat(string value) { return float.Parse(value.Trim(), CultureInfo.InvariantCulture); }
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(object a, object b) { return Text(a) + Text(b); }
		static string Text(object o) { return o is System.IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : o?.ToString(); }
	}
}
