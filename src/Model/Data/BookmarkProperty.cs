using System;
using System.Collections.Generic;

namespace Model.Data
{
	/// <summary>
	/// The fixed property list of a bookmark: seven name/value pairs (short and detailed
	/// description, file name, path, text, added and edited timestamps). Backends keep the
	/// values in their storage and override the accessors.
	/// </summary>
	public class BookmarkProperty : Properties
	{
		protected int bookmarkID_;

		protected PropertyCell shortDescriptionName_;
		protected PropertyCell shortDescription_;
		protected PropertyCell detailDescriptionName_;
		protected PropertyCell detailDescription_;
		protected PropertyCell fileNameName_;
		protected PropertyCell fileName_;
		protected PropertyCell pathName_;
		protected PropertyCell path_;
		protected PropertyCell textName_;
		protected PropertyCell text_;
		protected PropertyCell addedTimestampName_;
		protected PropertyCell addedTimestamp_;
		protected PropertyCell editedTimestampName_;
		protected PropertyCell editedTimestamp_;

		public BookmarkProperty(int bookmarkID)
		{
			bookmarkID_ = bookmarkID;
		}

		public int BookmarkID
		{
			get { return bookmarkID_; }
		}

		public virtual string Path
		{
			get { return path_ != null ? path_.ToString() : string.Empty; }
			set { path_.SetData(value); }
		}

		public virtual string FileName
		{
			get { return fileName_ != null ? fileName_.ToString() : string.Empty; }
			set { fileName_.SetData(value); }
		}

		public virtual string ShortDescription
		{
			get { return shortDescription_ != null ? shortDescription_.ToString() : string.Empty; }
			set { shortDescription_.SetData(value); }
		}

		public virtual string DetailDescription
		{
			get { return detailDescription_ != null ? detailDescription_.ToString() : string.Empty; }
			set { detailDescription_.SetData(value); }
		}

		public virtual string Text
		{
			get { return text_ != null ? text_.ToString() : string.Empty; }
			set { text_.SetData(value); }
		}

		public virtual string AddedTimestamp
		{
			get { return addedTimestamp_ != null ? addedTimestamp_.ToString() : string.Empty; }
			set { addedTimestamp_.SetData(value); }
		}

		public virtual string EditedTimestamp
		{
			get { return editedTimestamp_ != null ? editedTimestamp_.ToString() : string.Empty; }
			set { editedTimestamp_.SetData(value); }
		}
	}
}
