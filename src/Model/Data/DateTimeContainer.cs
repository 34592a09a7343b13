using System.Runtime.InteropServices;

namespace Model.Data
{
	/// <summary>
	/// Binary layout of a date/time cell: the SYSTEMTIME fields followed by a null flag.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DateTimeContainer
	{
		public short year;
		public short month;
		public short dayOfWeek;
		public short day;
		public short hour;
		public short minute;
		public short second;
		public short milliseconds;
		public int isNull;
	}
}
