namespace RennoVia.Controls.Repeater
{
	/// <summary>
	/// A column of a repeater, found in its <see cref="RepeaterColumnCollection"/> by name.
	/// </summary>
	public class RepeaterColumn
	{
		private string name;

		public RepeaterColumn()
		{
		}

		public RepeaterColumn(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public override string ToString()
		{
			return this.name;
		}
	}
}
