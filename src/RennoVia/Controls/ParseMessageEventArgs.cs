using System;

namespace RennoVia.Controls
{
	/// <summary>
	/// One message: its kind, a caption and a text. It is what a <see cref="MessageListBox"/> lists.
	/// </summary>
	public class ParseMessageEventArgs : EventArgs
	{
		private ParseMessageType type;
		private string caption;
		private string text;

		public ParseMessageEventArgs(ParseMessageType type, string caption, string text)
		{
			this.type = type;
			this.caption = caption;
			this.text = text;
		}

		public ParseMessageType Type
		{
			get { return this.type; }
		}

		public string Caption
		{
			get { return this.caption; }
		}

		public string Text
		{
			get { return this.text; }
		}

		public override string ToString()
		{
			if (string.IsNullOrEmpty(this.caption))
				return this.text;
			return this.caption + ": " + this.text;
		}
	}
}
