// Stand-in for the columns of the commercial GlacialTreeList library (not served): header text, width,
// check boxes (first column), sorting settings and the ChangedEvent raised when the width changes.
using System;
using System.Collections;
using System.Drawing;
using GlacialComponents.Controls.GTLCommon;

namespace GlacialComponents.Controls.GlacialTreeList
{
	public enum GTLCheckBoxTypes
	{
		/// <summary>Two states.</summary>
		w3CheckBox,
		/// <summary>A click goes unchecked, checked, indeterminate, unchecked.</summary>
		ThreeState
	}

	/// <summary>Shading of the sorted column (kept as set; the stand-in does not shade).</summary>
	public enum GTLShadedColumnModes
	{
		None,
		NoShading = None,
		Expand,
		ShadeAllColumns
	}

	public class GTLColumn
	{
		private int width_ = 100;
		private string text_ = string.Empty;

		public GTLColumn()
		{
			ImageIndex = -1;
			SortType = SortTypes.None;
			SortDirection = GSortDirectionTypes.None;
		}

		public event GTChangedEventHandler ChangedEvent;

		internal GlacialTreeList TreeList { get; set; }

		public string Name { get; set; }

		public string Text
		{
			get { return text_; }
			set
			{
				text_ = value ?? string.Empty;
				if (TreeList != null)
					TreeList.Invalidate();
			}
		}

		public int Width
		{
			get { return width_; }
			set
			{
				int width = Math.Max(0, value);
				if (width == width_)
					return;
				width_ = width;
				if (TreeList != null)
					TreeList.OnColumnWidthChanged();
				if (ChangedEvent != null)
					ChangedEvent(this, new GTChangedEventArgs(GTChangedTypes.ColumnWidth,
						TreeList != null ? TreeList.Columns.IndexOf(this) : -1));
			}
		}

		public int ImageIndex { get; set; }

		public Font Font { get; set; }

		/// <summary>The column shows a check box before each node's text.</summary>
		public bool CheckBoxes { get; set; }

		public GTLCheckBoxTypes CheckBoxStyle { get; set; }

		public SortTypes SortType { get; set; }

		public GSortDirectionTypes SortDirection { get; set; }

		public ItemComparerTypes ItemComparerType { get; set; }

		public GEmbeddedControlTypes EmbeddedControlType { get; set; }
	}

	public class GTLColumnCollection : CollectionBase
	{
		private readonly GlacialTreeList tree_;

		internal GTLColumnCollection(GlacialTreeList tree)
		{
			tree_ = tree;
		}

		public GTLColumn this[int index]
		{
			get { return (GTLColumn)List[index]; }
		}

		/// <summary>The column with the given Name, or null.</summary>
		public GTLColumn this[string name]
		{
			get
			{
				foreach (GTLColumn column in List)
					if (column.Name == name)
						return column;
				return null;
			}
		}

		internal int Add(GTLColumn column)
		{
			return List.Add(column);
		}

		public void AddRange(GTLColumn[] columns)
		{
			foreach (GTLColumn column in columns)
				List.Add(column);
		}

		internal int IndexOf(GTLColumn column)
		{
			return List.IndexOf(column);
		}

		/// <summary>Index of the column with the given Name, or -1.</summary>
		internal int IndexOf(string name)
		{
			for (int i = 0; i < List.Count; i++)
				if (this[i].Name == name)
					return i;
			return -1;
		}

		protected override void OnInsertComplete(int index, object value)
		{
			((GTLColumn)value).TreeList = tree_;
			tree_.OnColumnWidthChanged();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((GTLColumn)value).TreeList = null;
			tree_.OnColumnWidthChanged();
		}
	}
}
