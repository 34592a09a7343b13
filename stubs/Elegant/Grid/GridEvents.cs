// Stand-in for the event arguments, delegates, skin names and licence holder of the commercial
// Elegant.Grid library (not served). GridLicenser only keeps the key the program sets; nothing checks it.
using System;

namespace Elegant.Grid
{
	public static class GridLicenser
	{
		public static string LicenseKey { get; set; }
	}

	public enum BuiltInSkinType
	{
		MicrosoftTheme
	}

	public class CellEventArgs : EventArgs
	{
		public CellEventArgs(Cell cell)
		{
			Cell = cell;
		}

		public Cell Cell { get; private set; }
	}

	/// <summary>Raised when the user changes a cell's value, before the value is written (DataValue is the old one).</summary>
	public class CellDataEventArgs : CellEventArgs
	{
		public CellDataEventArgs(Cell cell) : base(cell)
		{
		}
	}

	/// <summary>Raised for each cell before it is painted; changes to Style apply to that painting.</summary>
	public class ModifyCellStyleEventArgs : CellEventArgs
	{
		public ModifyCellStyleEventArgs(Cell cell, CellStyle style) : base(cell)
		{
			Style = style;
		}

		public CellStyle Style { get; private set; }
	}

	public class ColumnEventArgs : EventArgs
	{
		public ColumnEventArgs(Column column)
		{
			Column = column;
		}

		public Column Column { get; private set; }
	}

	/// <summary>Raised when the user changes the sorting or grouping (the grid's SortRules hold the new rules).</summary>
	public class SortRuleEventArgs : EventArgs
	{
	}

	public delegate void CellEventHandler(object sender, CellEventArgs e);
	public delegate void CellDataEventHandler(object sender, CellDataEventArgs e);
	public delegate void ModifyCellStyleEventHandler(object sender, ModifyCellStyleEventArgs e);
	public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);
	public delegate void SortRuleEventHandler(object sender, SortRuleEventArgs e);
}
