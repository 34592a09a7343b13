using System;
using System.Runtime.InteropServices;

namespace Model.Data
{
	/// <summary>
	/// Date/time value of a cell; it may be null (no date), which orders before every date.
	/// </summary>
	public class DateTimeDS : IComparable
	{
		private DateTimeContainer container_;

		public DateTimeDS(DateTimeContainer container)
		{
			container_ = container;
		}

		public DateTimeDS(DateTime value)
		{
			container_ = new DateTimeContainer();
			container_.year = (short)value.Year;
			container_.month = (short)value.Month;
			container_.dayOfWeek = (short)value.DayOfWeek;
			container_.day = (short)value.Day;
			container_.hour = (short)value.Hour;
			container_.minute = (short)value.Minute;
			container_.second = (short)value.Second;
			container_.milliseconds = (short)value.Millisecond;
		}

		public bool IsNull
		{
			get { return container_.isNull != 0; }
		}

		public DateTime Value
		{
			get
			{
				if (IsNull)
				{
					return DateTime.MinValue;
				}
				return new DateTime(container_.year, container_.month, container_.day,
					container_.hour, container_.minute, container_.second, container_.milliseconds);
			}
		}

		/// <summary>
		/// The bytes a date/time cell stores for this value.
		/// </summary>
		public byte[] ToArray()
		{
			int size = Marshal.SizeOf(typeof(DateTimeContainer));
			byte[] data = new byte[size];
			IntPtr buffer = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(container_, buffer, false);
			Marshal.Copy(buffer, data, 0, size);
			Marshal.FreeHGlobal(buffer);
			return data;
		}

		public int CompareTo(object obj)
		{
			DateTimeDS other = obj as DateTimeDS;
			if (other == null)
			{
				return 1;
			}
			if (IsNull || other.IsNull)
			{
				return (IsNull ? 0 : 1) - (other.IsNull ? 0 : 1);
			}
			return Value.CompareTo(other.Value);
		}

		public override string ToString()
		{
			return IsNull ? string.Empty : Value.ToString();
		}
	}
}
