using System.Diagnostics;

namespace Foundation.Diagnostics
{
	/// <summary>
	/// The program's trace output, handed on to System.Diagnostics.Trace (indented blocks,
	/// messages with an optional category).
	/// </summary>
	public static class Tracer
	{
		public static void WriteLine(object value)
		{
			Trace.WriteLine(value);
		}

		public static void WriteLine(object value, string category)
		{
			Trace.WriteLine(value, category);
		}

		public static void Indent()
		{
			Trace.Indent();
		}

		public static void Unindent()
		{
			Trace.Unindent();
		}
	}
}
