// A small working replacement for the UnityScript runtime, which no registry serves: only the
// members that the compiled scripts call.
using System.Collections.Generic;
using System.Linq;

namespace UnityScript.Lang
{
	public class Array : List<object>
	{
		public Array(params object[] items) : base(items) { }
		public int length => Count;
		public static explicit operator Array(System.Array items) => new Array(items.Cast<object>().ToArray());
	}
}
