// Small working replacements for the UnityScript and Boo runtimes, which no registry serves:
// only the members that the compiled scripts call.
using System;
using System.Collections;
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

	public static class UnityRuntimeServices
	{
		class ListEnumerator : IEnumerator
		{
			internal IList list;
			internal int index = -1;
			public object Current => list[index];
			public bool MoveNext() => ++index < list.Count;
			public void Reset() => index = -1;
		}

		public static IEnumerator GetEnumerator(object collection) => collection is IList list ? new ListEnumerator { list = list } : ((IEnumerable)collection).GetEnumerator();

		// Writes the current item back where the collection is a list that takes writes.
		public static void Update(IEnumerator enumerator, object newValue)
		{
			if (enumerator is ListEnumerator e && !e.list.IsReadOnly) e.list[e.index] = newValue;
		}
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type toType) => value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
	}
}
