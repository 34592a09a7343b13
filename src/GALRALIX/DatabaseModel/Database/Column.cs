using System;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// A column of a grid, known by its title.
	/// </summary>
	public class Column : ICloneable
	{
		private string title_ = string.Empty;

		public Column()
		{
		}

		public Column(string title)
		{
			title_ = title;
		}

		public string Title
		{
			get { return title_; }
			set { title_ = value; }
		}

		public object Clone()
		{
			return new Column(title_);
		}
	}
}
