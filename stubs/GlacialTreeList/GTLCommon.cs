// Stand-in for GlacialComponents.Controls.GTLCommon from the commercial GlacialTreeList library (not
// served): the sorting and embedded-control settings of a tree-list column and the comparer helper.
using System.Collections;

namespace GlacialComponents.Controls.GTLCommon
{
	/// <summary>How a column sorts its rows when its header is clicked (String and stString are one kind).</summary>
	public enum SortTypes
	{
		None,
		String,
		stString = String
	}

	public enum GSortDirectionTypes
	{
		None,
		Ascending,
		Descending
	}

	/// <summary>How two texts of a column compare when sorting.</summary>
	public enum ItemComparerTypes
	{
		String,
		/// <summary>Texts that are numbers compare by value.</summary>
		NumberString
	}

	public enum GEmbeddedControlTypes
	{
		None,
		TextBox
	}

	/// <summary>A comparer for the rows of one column.</summary>
	public interface IComparerHelper
	{
		int ColumnIndex { get; set; }
		IComparer Comparer { get; set; }
		GSortDirectionTypes SortDirection { get; set; }
	}
}
