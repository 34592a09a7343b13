using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RennoVia.Controls.Search
{
	/// <summary>
	/// A text box for a boolean search expression: words or "quoted phrases" joined by AND (or
	/// nothing), OR and NOT, grouped with parentheses. While the text is not a well-formed
	/// expression a tool tip says what is wrong.
	/// </summary>
	public class BooleanSearchTextBox : TextBox
	{
		private readonly ToolTip toolTip = new ToolTip();
		private string error;

		/// <summary>
		/// Whether the text is a well-formed expression.
		/// </summary>
		public bool IsExpressionValid
		{
			get { return Validate(this.Text, out this.error); }
		}

		/// <summary>
		/// Hides the error tool tip.
		/// </summary>
		public void HideToolTip()
		{
			this.toolTip.Hide(this);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (this.Text.Length == 0 || Validate(this.Text, out this.error))
			{
				this.HideToolTip();
			}
			else if (this.Focused && this.IsHandleCreated)
			{
				this.toolTip.Show(this.error, this, 0, this.Height, 3000);
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			this.HideToolTip();
		}

		/// <summary>
		/// Checks an expression; <paramref name="error"/> says what is wrong when it is not well formed.
		/// </summary>
		public static bool Validate(string expression, out string error)
		{
			error = null;
			List<string> tokens = new List<string>();
			string text = expression == null ? string.Empty : expression;
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '(' || c == ')')
				{
					tokens.Add(c.ToString());
					i++;
				}
				else if (c == '"')
				{
					int end = text.IndexOf('"', i + 1);
					if (end < 0)
					{
						error = "A quote is not closed.";
						return false;
					}
					if (end == i + 1)
					{
						error = "A phrase is empty.";
						return false;
					}
					tokens.Add(text.Substring(i, end - i + 1));
					i = end + 1;
				}
				else
				{
					int start = i;
					while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '(' && text[i] != ')' && text[i] != '"')
						i++;
					tokens.Add(text.Substring(start, i - start));
				}
			}
			if (tokens.Count == 0)
			{
				error = "The expression is empty.";
				return false;
			}

			int position = 0;
			if (!ParseOr(tokens, ref position, out error))
				return false;
			if (position != tokens.Count)
			{
				error = "Unexpected " + tokens[position] + ".";
				return false;
			}
			return true;
		}

		private static bool IsOperator(List<string> tokens, int position, string name)
		{
			return position < tokens.Count && string.Equals(tokens[position], name, StringComparison.OrdinalIgnoreCase);
		}

		private static bool ParseOr(List<string> tokens, ref int position, out string error)
		{
			if (!ParseAnd(tokens, ref position, out error))
				return false;
			while (IsOperator(tokens, position, "OR"))
			{
				position++;
				if (!ParseAnd(tokens, ref position, out error))
					return false;
			}
			return true;
		}

		private static bool ParseAnd(List<string> tokens, ref int position, out string error)
		{
			if (!ParseNot(tokens, ref position, out error))
				return false;
			while (true)
			{
				if (IsOperator(tokens, position, "AND"))
					position++;
				else if (position >= tokens.Count || tokens[position] == ")" || IsOperator(tokens, position, "OR"))
					return true;
				if (!ParseNot(tokens, ref position, out error))
					return false;
			}
		}

		private static bool ParseNot(List<string> tokens, ref int position, out string error)
		{
			if (IsOperator(tokens, position, "NOT"))
			{
				position++;
				return ParseNot(tokens, ref position, out error);
			}
			return ParsePrimary(tokens, ref position, out error);
		}

		private static bool ParsePrimary(List<string> tokens, ref int position, out string error)
		{
			error = null;
			if (position >= tokens.Count || tokens[position] == ")" || IsOperator(tokens, position, "AND") || IsOperator(tokens, position, "OR"))
			{
				error = "A term is missing.";
				return false;
			}
			if (tokens[position] == "(")
			{
				position++;
				if (!ParseOr(tokens, ref position, out error))
					return false;
				if (position >= tokens.Count || tokens[position] != ")")
				{
					error = "A parenthesis is not closed.";
					return false;
				}
			}
			position++;
			return true;
		}
	}
}
