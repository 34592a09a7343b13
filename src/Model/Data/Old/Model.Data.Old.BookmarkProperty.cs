namespace Model.Data.Old
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Bookmark properties kept in memory for an old-format case: the same seven pairs as the
	/// main storage, seeded from the bookmark.
	/// </summary>
	public class BookmarkProperty : Model.Data.BookmarkProperty
	{
		public BookmarkProperty(Bookmark bookmark)
			: base(bookmark.ID)
		{
			shortDescriptionName_ = new PropertyCell("Short Description");
			shortDescription_ = new PropertyCell(bookmark.Title);
			detailDescriptionName_ = new PropertyCell("Detailed Description");
			detailDescription_ = new PropertyCell(bookmark.Description);
			fileNameName_ = new PropertyCell("Filename");
			fileName_ = new PropertyCell(bookmark.Node != null ? bookmark.Node.GetPath().FullBaseName : string.Empty);
			pathName_ = new PropertyCell("Name");
			path_ = new PropertyCell("");
			textName_ = new PropertyCell("Text");
			text_ = new PropertyCell("");
			addedTimestampName_ = new PropertyCell("Added timestamp");
			addedTimestamp_ = new PropertyCell("");
			editedTimestampName_ = new PropertyCell("Edited timestamp");
			editedTimestamp_ = new PropertyCell("");

			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(shortDescriptionName_, shortDescription_));
			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(detailDescriptionName_, detailDescription_));
			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(fileNameName_, fileName_));
			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(pathName_, path_));
			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(textName_, text_));
			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(addedTimestampName_, addedTimestamp_));
			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(editedTimestampName_, editedTimestamp_));
		}
	}
}
