using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace RennoVia.Controls.HexView
{
	/// <summary>
	/// A text box for bytes written as hex pairs ("0A 1B FF"). Only hex digits and spaces can be
	/// typed; a tool tip warns while a digit lacks its pair.
	/// </summary>
	public class HexSearchTextBox : TextBox
	{
		private readonly ToolTip toolTip = new ToolTip();

		public HexSearchTextBox()
		{
			this.CharacterCasing = CharacterCasing.Upper;
		}

		/// <summary>
		/// The bytes written (never null; an unpaired last digit is left out). Setting it writes the
		/// bytes as spaced hex pairs.
		/// </summary>
		public byte[] HexData
		{
			get { return Parse(this.Text); }
			set
			{
				if (value == null || value.Length == 0)
				{
					this.Text = string.Empty;
					return;
				}
				StringBuilder builder = new StringBuilder(value.Length * 3);
				foreach (byte b in value)
				{
					if (builder.Length > 0)
						builder.Append(' ');
					builder.Append(b.ToString("X2"));
				}
				this.Text = builder.ToString();
			}
		}

		/// <summary>
		/// Hides the warning tool tip.
		/// </summary>
		public void HideToolTip()
		{
			this.toolTip.Hide(this);
		}

		/// <summary>
		/// The bytes of a hex text; whitespace is ignored, and so is an unpaired last digit.
		/// </summary>
		public static byte[] Parse(string text)
		{
			StringBuilder digits = new StringBuilder();
			foreach (char c in text ?? string.Empty)
			{
				if (Uri.IsHexDigit(c))
					digits.Append(c);
			}
			byte[] bytes = new byte[digits.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = byte.Parse(digits.ToString(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return bytes;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!char.IsControl(e.KeyChar) && !Uri.IsHexDigit(e.KeyChar) && e.KeyChar != ' ')
				e.Handled = true;
			base.OnKeyPress(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			int count = 0;
			bool invalid = false;
			foreach (char c in this.Text)
			{
				if (Uri.IsHexDigit(c))
					count++;
				else if (!char.IsWhiteSpace(c))
					invalid = true;
			}
			if ((count % 2 == 0 && !invalid) || !this.Focused || !this.IsHandleCreated)
				this.HideToolTip();
			else
				this.toolTip.Show(invalid ? "Only hex digits and spaces are allowed." : "Each byte needs two hex digits.", this, 0, this.Height, 3000);
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			this.HideToolTip();
		}
	}
}
