using System;

namespace RennoVia.Controls
{
	/// <summary>
	/// Thrown when a stream view fails while drawing.
	/// </summary>
	public class DrawHexViewException : Exception
	{
		public DrawHexViewException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
