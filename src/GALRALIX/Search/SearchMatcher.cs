using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Model.Data;
using Model.Data.Utils;
using SearchSettings = GALRALIX.DatabaseModel.Database.SearchSettings;

namespace GALRALIX.Search
{
	/// <summary>
	/// Applies one set of search settings to case items.
	/// Text expressions: words or "quoted phrases", joined by AND (also implicit between two
	/// terms), OR and NOT, grouped with parentheses; AND binds tighter than OR. A term matches
	/// where the text contains it (whole words only with WholeWord; case folded by the chosen
	/// locale unless MatchCase). Binaries are read as text in the chosen code page.
	/// </summary>
	public class SearchMatcher
	{
		private SearchSettings settings_;
		private Encoding encoding_;
		private CompareInfo compare_;
		private Node expression_;
		private List<string> terms_ = new List<string>();
		private Regex mask_;

		public SearchMatcher(SearchSettings settings)
		{
			settings_ = settings;
			encoding_ = GetEncoding(settings.ActiveCodePage);
			compare_ = GetCulture(settings.ActiveLocale).CompareInfo;
			if (settings.SearchText)
			{
				expression_ = Parse(settings.SearchTextExpression);
			}
			mask_ = MaskToRegex(string.IsNullOrEmpty(settings.FileMask) ? "*.*" : settings.FileMask);
		}

		public SearchSettings Settings
		{
			get { return settings_; }
		}

		#region Items

		/// <summary>
		/// True when the item is a hit: for a file-mask search a binary whose name fits the mask;
		/// for a text or hex search a table with a matching cell, a binary with matching content,
		/// or any item with a matching property value.
		/// </summary>
		public bool Matches(TreeItem node)
		{
			if (!settings_.SearchText && !settings_.SearchHex)
			{
				return node is Binary && mask_.IsMatch(node.GetPath().FullBaseName);
			}
			if (MatchingCells(node.Properties).Count > 0)
			{
				return true;
			}
			if (node is Table)
			{
				return MatchingCells(node as Table).Count > 0;
			}
			if (node is Binary)
			{
				Stream stream = (node as Binary).ToStream();
				try
				{
					return MatchesData(ReadAll(stream));
				}
				finally
				{
					stream.Close();
				}
			}
			return false;
		}

		/// <summary>
		/// True for a text search whose expression matches the bookmark's title, description or
		/// excerpt.
		/// </summary>
		public bool MatchesBookmark(Bookmark bookmark)
		{
			if (!settings_.SearchText)
			{
				return false;
			}
			string text = bookmark.Title + "\n" + bookmark.Description;
			BookmarkProperty property = bookmark.Properties as BookmarkProperty;
			if (property != null)
			{
				text += "\n" + property.Text + "\n" + property.DetailDescription;
			}
			return Evaluate(expression_, text);
		}

		/// <summary>
		/// The cells of the table that are hits, row by row.
		/// </summary>
		public List<Cell> MatchingCells(Table table)
		{
			List<Cell> res = new List<Cell>();
			int rows = table.SubItemsCount;
			for (int i = 0; i < rows; i++)
			{
				Row row = table.ItemAt(i);
				foreach (Cell cell in row)
				{
					if (cell != null && MatchesCell(cell))
					{
						res.Add(cell);
					}
				}
			}
			return res;
		}

		/// <summary>
		/// The property values that are hits.
		/// </summary>
		public List<Cell> MatchingCells(Properties properties)
		{
			List<Cell> res = new List<Cell>();
			if (properties == null || (!settings_.SearchText && !settings_.SearchHex))
			{
				return res;
			}
			foreach (KeyValuePair<PropertyCell, PropertyCell> pair in properties)
			{
				if (pair.Value != null && MatchesCell(pair.Value))
				{
					res.Add(pair.Value);
				}
			}
			return res;
		}

		private bool MatchesCell(Cell cell)
		{
			if (ModelUtils.IsBinaryType(cell.DataType))
			{
				return MatchesData(cell.ToArray());
			}
			if (settings_.SearchHex)
			{
				return false;
			}
			return Evaluate(expression_, cell.ToString());
		}

		private bool MatchesData(byte[] data)
		{
			if (settings_.SearchHex)
			{
				return IndexOf(data, settings_.SearchHexExpression, 0) >= 0;
			}
			return Evaluate(expression_, encoding_.GetString(data));
		}

		#endregion

		#region Locations

		/// <summary>
		/// Every place in the bytes where the searched bytes start.
		/// </summary>
		public HexLocation[] FindHex(byte[] data)
		{
			List<HexLocation> res = new List<HexLocation>();
			byte[] pattern = settings_.SearchHexExpression;
			if (pattern == null || pattern.Length == 0)
			{
				return res.ToArray();
			}
			int pos = IndexOf(data, pattern, 0);
			while (pos >= 0)
			{
				res.Add(new HexLocation(pos));
				pos = IndexOf(data, pattern, pos + 1);
			}
			return res.ToArray();
		}

		/// <summary>
		/// Every occurrence of the expression's terms in the bytes read as text, in characters of
		/// that text (the hex view turns them into bytes of the code page for both views); empty
		/// when the expression as a whole does not match.
		/// </summary>
		public Location[] FindText(byte[] data)
		{
			List<Location> res = new List<Location>();
			string text = encoding_.GetString(data);
			if (!Evaluate(expression_, text))
			{
				return res.ToArray();
			}
			foreach (string term in terms_)
			{
				int pos = Find(text, term, 0);
				while (pos >= 0)
				{
					res.Add(new Location(pos, term.Length));
					pos = Find(text, term, pos + Math.Max(1, term.Length));
				}
			}
			res.Sort(delegate (Location a, Location b) { return a.Start.CompareTo(b.Start); });
			return res.ToArray();
		}

		#endregion

		#region Expression

		private abstract class Node
		{
		}

		private class TermNode : Node
		{
			public string Term;
		}

		private class NotNode : Node
		{
			public Node Operand;
		}

		private class BinaryNode : Node
		{
			public bool IsAnd;
			public Node Left;
			public Node Right;
		}

		private List<string> tokens_;
		private int tokenPos_;

		/// <summary>
		/// True when the expression is well formed (the dialog refuses others).
		/// </summary>
		public static bool IsValidExpression(string expression)
		{
			try
			{
				SearchMatcher matcher = new SearchMatcher(new SearchSettings());
				return matcher.Parse(expression) != null;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		private Node Parse(string expression)
		{
			tokens_ = Tokenize(expression == null ? string.Empty : expression);
			tokenPos_ = 0;
			if (tokens_.Count == 0)
			{
				throw new FormatException("Empty search expression.");
			}
			Node node = ParseOr();
			if (tokenPos_ != tokens_.Count)
			{
				throw new FormatException("Unexpected " + tokens_[tokenPos_]);
			}
			return node;
		}

		private static List<string> Tokenize(string text)
		{
			List<string> tokens = new List<string>();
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
						throw new FormatException("Unclosed quote.");
					}
					tokens.Add(text.Substring(i, end - i + 1));
					i = end + 1;
				}
				else
				{
					int start = i;
					while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '(' && text[i] != ')' && text[i] != '"')
					{
						i++;
					}
					tokens.Add(text.Substring(start, i - start));
				}
			}
			return tokens;
		}

		private string Peek()
		{
			return tokenPos_ < tokens_.Count ? tokens_[tokenPos_] : null;
		}

		private static bool IsOperator(string token, string name)
		{
			return token != null && string.Equals(token, name, StringComparison.OrdinalIgnoreCase);
		}

		private Node ParseOr()
		{
			Node left = ParseAnd();
			while (IsOperator(Peek(), "OR"))
			{
				tokenPos_++;
				left = new BinaryNode { IsAnd = false, Left = left, Right = ParseAnd() };
			}
			return left;
		}

		private Node ParseAnd()
		{
			Node left = ParseNot();
			while (true)
			{
				string token = Peek();
				if (IsOperator(token, "AND"))
				{
					tokenPos_++;
				}
				else if (token == null || token == ")" || IsOperator(token, "OR"))
				{
					return left;
				}
				left = new BinaryNode { IsAnd = true, Left = left, Right = ParseNot() };
			}
		}

		private Node ParseNot()
		{
			if (IsOperator(Peek(), "NOT"))
			{
				tokenPos_++;
				return new NotNode { Operand = ParseNot() };
			}
			return ParsePrimary();
		}

		private Node ParsePrimary()
		{
			string token = Peek();
			if (token == null || token == ")" || IsOperator(token, "AND") || IsOperator(token, "OR"))
			{
				throw new FormatException("A term is missing.");
			}
			tokenPos_++;
			if (token == "(")
			{
				Node inner = ParseOr();
				if (Peek() != ")")
				{
					throw new FormatException("Unclosed parenthesis.");
				}
				tokenPos_++;
				return inner;
			}
			string term = token;
			if (term.Length >= 2 && term[0] == '"' && term[term.Length - 1] == '"')
			{
				term = term.Substring(1, term.Length - 2);
			}
			if (term.Length == 0)
			{
				throw new FormatException("Empty phrase.");
			}
			if (!terms_.Contains(term))
			{
				terms_.Add(term);
			}
			return new TermNode { Term = term };
		}

		private bool Evaluate(Node node, string text)
		{
			if (node == null || text == null)
			{
				return false;
			}
			if (node is TermNode)
			{
				return Find(text, ((TermNode)node).Term, 0) >= 0;
			}
			if (node is NotNode)
			{
				return !Evaluate(((NotNode)node).Operand, text);
			}
			BinaryNode binary = (BinaryNode)node;
			if (binary.IsAnd)
			{
				return Evaluate(binary.Left, text) && Evaluate(binary.Right, text);
			}
			return Evaluate(binary.Left, text) || Evaluate(binary.Right, text);
		}

		/// <summary>
		/// Index of the next occurrence of term at or after from, honouring MatchCase and
		/// WholeWord; -1 if none.
		/// </summary>
		private int Find(string text, string term, int from)
		{
			CompareOptions options = settings_.MatchCase ? CompareOptions.Ordinal : CompareOptions.IgnoreCase;
			while (from <= text.Length - term.Length)
			{
				int pos = compare_.IndexOf(text, term, from, options);
				if (pos < 0)
				{
					return -1;
				}
				// The case-blind compare passes over characters it gives no weight (the zero bytes
				// of UTF-16 read in another code page), so the hit's own characters must
				// equal the term.
				bool whole = compare_.Compare(text, pos, Math.Min(term.Length, text.Length - pos), term, 0, term.Length, options) == 0;
				if (whole && (!settings_.WholeWord || IsWholeWord(text, pos, term.Length)))
				{
					return pos;
				}
				from = pos + 1;
			}
			return -1;
		}

		private static bool IsWholeWord(string text, int pos, int length)
		{
			bool startOk = pos == 0 || !char.IsLetterOrDigit(text[pos - 1]);
			int end = pos + length;
			bool endOk = end >= text.Length || !char.IsLetterOrDigit(text[end]);
			return startOk && endOk;
		}

		#endregion

		#region Helpers

		public static byte[] ReadAll(Stream stream)
		{
			if (stream.CanSeek)
			{
				stream.Position = 0;
			}
			using (MemoryStream ms = new MemoryStream())
			{
				byte[] buffer = new byte[65536];
				int read;
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}
				return ms.ToArray();
			}
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			if (pattern == null || pattern.Length == 0)
			{
				return -1;
			}
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// "*.jpg;*.png" style masks, case-insensitive; "*.*" also matches names without a dot.
		/// </summary>
		private static Regex MaskToRegex(string mask)
		{
			List<string> parts = new List<string>();
			foreach (string one in mask.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string trimmed = one.Trim();
				if (trimmed == "*.*")
				{
					trimmed = "*";
				}
				parts.Add("^" + Regex.Escape(trimmed).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
			}
			if (parts.Count == 0)
			{
				parts.Add(".*");
			}
			return new Regex(string.Join("|", parts.ToArray()), RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// The code page is given by number ("1251"), by a name .NET knows ("utf-8") or by its
		/// display name, with or without a leading number; anything else reads as UTF-8.
		/// </summary>
		public static Encoding GetEncoding(string codePage)
		{
			if (string.IsNullOrEmpty(codePage))
			{
				return Encoding.UTF8;
			}
			string text = codePage.Trim();
			Match number = Regex.Match(text, @"^\d+");
			try
			{
				if (number.Success)
				{
					return Encoding.GetEncoding(int.Parse(number.Value));
				}
				return Encoding.GetEncoding(text);
			}
			catch (Exception)
			{
				foreach (EncodingInfo info in Encoding.GetEncodings())
				{
					if (string.Equals(info.DisplayName, text, StringComparison.OrdinalIgnoreCase))
					{
						return info.GetEncoding();
					}
				}
			}
			return Encoding.UTF8;
		}

		private static CultureInfo GetCulture(string locale)
		{
			if (!string.IsNullOrEmpty(locale))
			{
				try
				{
					return new CultureInfo(locale.Trim());
				}
				catch (ArgumentException)
				{
					foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
					{
						if (string.Equals(culture.EnglishName, locale.Trim(), StringComparison.OrdinalIgnoreCase))
						{
							return culture;
						}
					}
				}
			}
			return CultureInfo.InvariantCulture;
		}

		#endregion
	}
}
