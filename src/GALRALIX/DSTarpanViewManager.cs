using System;
using System.IO;

using Model.Data.Utils;
using RennoVia.Controls;
using SessionsWrapper;

namespace GALRALIX
{
	/// <summary>
	/// Keeps the text view and the hex view of a binary value together: both show the same
	/// stream, a selection made in one is mirrored in the other and reported through
	/// SelectionChanged, and a selection set from outside (SelectText) goes to both without being
	/// reported back.
	/// </summary>
	public class DSTarpanViewManager
	{
		public delegate void SelectionChangedHandler(object sender, RennoVia.Controls.Selection selection);

		/// <summary>
		/// Raised when the user changes the selection in either view.
		/// </summary>
		public event SelectionChangedHandler SelectionChanged;

		private StreamTextView textView_;
		private StreamHexView hexView_;

		/// <summary>
		/// Set while this manager itself selects in the views, so their SelectionChanged is not
		/// taken for a user selection.
		/// </summary>
		private bool selecting_;

		public DSTarpanViewManager(StreamTextView textView, StreamHexView hexView)
		{
			textView_ = textView;
			hexView_ = hexView;

			textView_.SelectionChanged += new StreamTextView.SelectionChangedDelegate(TextView_SelectionChanged);
			hexView_.SelectionChanged += new StreamTextView.SelectionChangedDelegate(HexView_SelectionChanged);
		}

		public StreamTextView TextView
		{
			get { return textView_; }
		}

		public StreamHexView HexView
		{
			get { return hexView_; }
		}

		/// <summary>
		/// Shows the stream in both views, the text read in the given encoding (a key of the
		/// Encodings resource or a display name). The locale is that of the text view's menus,
		/// which follow the program's string tables.
		/// </summary>
		public void LoadStream(BinaryStream stream, string encoding, string locale)
		{
			ConstEncoding reader = new ConstEncoding(stream.CsStream);

			selecting_ = true;
			try
			{
				textView_.CurrentEncoding = encoding;
				textView_.Reader = reader;
				hexView_.Reader = reader;
			}
			finally
			{
				selecting_ = false;
			}
		}

		/// <summary>
		/// Empties both views.
		/// </summary>
		public void CloseStream()
		{
			selecting_ = true;
			try
			{
				if (textView_.Reader != null)
				{
					textView_.Reader = new ConstEncoding(Stream.Null);
				}
				if (hexView_.Reader != null)
				{
					hexView_.Reader = new ConstEncoding(Stream.Null);
				}
			}
			finally
			{
				selecting_ = false;
			}
		}

		/// <summary>
		/// Selects bytes start to end (both included; -1, -1 clears) in both views.
		/// </summary>
		public void SelectText(long start, long end)
		{
			selecting_ = true;
			try
			{
				textView_.SelectText(start, end);
				hexView_.SelectText(start, end);
			}
			finally
			{
				selecting_ = false;
			}
		}

		/// <summary>
		/// Turns text hits counted in characters of the text view's encoding into hits counted
		/// in bytes of the stream. Single-byte encodings need no change.
		/// </summary>
		public void CovertFromUnicodeCharsToBytes(Location[] locations)
		{
			System.Text.Encoding encoding = textView_.TextEncoding;
			if (locations == null || locations.Length == 0 || encoding == null || encoding.IsSingleByte || textView_.Reader == null)
			{
				return;
			}

			long length = textView_.Reader.Length;
			byte[] bytes = textView_.Reader.ReadHex(0, (int)Math.Min(length, int.MaxValue));
			char[] chars = encoding.GetChars(bytes);

			for (int i = 0; i < locations.Length; i++)
			{
				Location location = locations[i];
				int charStart = (int)Math.Min(location.Start, chars.Length);
				int charEnd = (int)Math.Min(location.Start + location.Length, chars.Length);
				long byteStart = encoding.GetByteCount(chars, 0, charStart);
				long byteLength = encoding.GetByteCount(chars, charStart, charEnd - charStart);
				locations[i] = new Location(byteStart, byteLength);
			}
		}

		private void TextView_SelectionChanged(RennoVia.Controls.Selection selection)
		{
			OnViewSelectionChanged(textView_, hexView_, selection);
		}

		private void HexView_SelectionChanged(RennoVia.Controls.Selection selection)
		{
			OnViewSelectionChanged(hexView_, textView_, selection);
		}

		private void OnViewSelectionChanged(StreamTextView source, StreamTextView other, RennoVia.Controls.Selection selection)
		{
			if (selecting_)
			{
				return;
			}

			selecting_ = true;
			try
			{
				other.SelectText(selection.Start, selection.End);
			}
			finally
			{
				selecting_ = false;
			}

			if (SelectionChanged != null)
			{
				SelectionChanged(source, selection);
			}
		}
	}
}
