/*
 * Holds a bookmark's fixed list of seven name/value property cells, tied to a Firebird storage
 * model, and walks that list with its own enumerator. The public constructor builds the cells from
 * a Bookmark through the model's factory and then stores the property, keeping the ID that
 * AddBookmarkProperty returns; FromData uses the protected constructor to rebuild an object from
 * cells and an ID already stored. Both paths end in FillProperties, which puts the pairs into
 * properties_ in one order. Each string setter marks the model dirty and sets the local change
 * flag only when the new text differs. Add, Update and Clear throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Model.Data.Firebird
{
  /// <summary>
  /// Class represents Bookmark's properties list
  /// </summary>
  public class BookmarkProperty : Data.BookmarkProperty
  {
    #region Fields
    /// <summary>
    /// model
    /// </summary>
    protected Storage.Firebird.StorageModel model_ = null;
    /// <summary>
    /// is changed
    /// </summary>
    protected bool detectChanges_ = false;
    /// <summary>
    /// Bookmark property ID (primary key)
    /// </summary>
    protected int id_ = -1;
    #endregion //Fields

    #region Construction/Destruction
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model</param>
    /// <param name="bookmark">Bookmark</param>
    public BookmarkProperty(Storage.Firebird.StorageModel model, Bookmark bookmark)
      : base(bookmark.ID)
    {
      // model_ has to be set first, because every cell below is made through model_.Factory.
      model_ = model;

      shortDescription_ = model_.Factory.CreatePropertyCell(bookmark.Title);
      detailDescription_ = model_.Factory.CreatePropertyCell(bookmark.Description);
      // The bookmark's Node must not be null; its path's FullBaseName gives the starting filename
      // value.
      fileName_ = model_.Factory.CreatePropertyCell(bookmark.Node.GetPath().FullBaseName);
      // Path, text and both timestamps start as empty strings; only title, description and
      // filename come from the bookmark.
      path_ = model_.Factory.CreatePropertyCell("");
      text_ = model_.Factory.CreatePropertyCell("");
      addedTimestamp_ = model_.Factory.CreatePropertyCell("");
      editedTimestamp_ = model_.Factory.CreatePropertyCell("");
      // These cells are the fixed labels paired with each value cell; the label for path_ is
      // "Name".
      shortDescriptionName_ = model_.Factory.CreatePropertyCell("Short Description");
      detailDescriptionName_ = model_.Factory.CreatePropertyCell("Detailed Description");
      fileNameName_ = model_.Factory.CreatePropertyCell("Filename");
      pathName_ = model_.Factory.CreatePropertyCell("Name");
      textName_ = model_.Factory.CreatePropertyCell("Text");
      addedTimestampName_ = model_.Factory.CreatePropertyCell("Added timestamp");
      editedTimestampName_ = model_.Factory.CreatePropertyCell("Edited timestamp");

      // The pairs are filled before the database insert, so the object passed to
      // AddBookmarkProperty already has its full property list.
      FillProperties();

      // add new Bookmark property info in Database
      id_ = Storage.Firebird.FirebirdCaseWrapper.AddBookmarkProperty(model_, bookmark.ID, this);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    protected BookmarkProperty(Storage.Firebird.StorageModel model,
      int id,
      int bookmarkID,
      PropertyCell shortDescriptionName,
      PropertyCell shortDescription,
      PropertyCell descriptionName,
      PropertyCell description,
      PropertyCell fileNameName,
      PropertyCell fileName,
      PropertyCell pathName,
      PropertyCell path,
      PropertyCell textName,
      PropertyCell text,
      PropertyCell addedTimestampName,
      PropertyCell addedTimestamp,
      PropertyCell editedTimestampName,
      PropertyCell editedTimestamp)
      : base(bookmarkID)
    {
      // No database insert here: the ID comes from data already stored, unlike the public
      // constructor.
      model_ = model;
      id_ = id;

      shortDescription_ = shortDescription;
      shortDescriptionName_ = shortDescriptionName;
      detailDescription_ = description;
      detailDescriptionName_ = descriptionName;
      fileName_ = fileName;
      fileNameName_ = fileNameName;
      path_ = path;
      pathName_ = pathName;
      text_ = text;
      textName_ = textName;
      addedTimestamp_ = addedTimestamp;
      addedTimestampName_ = addedTimestampName;
      editedTimestamp_ = editedTimestamp;
      editedTimestampName_ = editedTimestampName;
      // Both constructors end here, so a rebuilt object lists the same seven pairs in the same
      // order as a newly created one.
      FillProperties();
    }

    /// <summary>
    /// Restore data from Database
    /// </summary>
    /// <param name="model">Model</param>
    /// <param name="id">BookmarkProperty ID</param>
    /// <param name="bookmarkID">Bookmark ID</param>
    /// <param name="shortDescriptionName">Short Description Name</param>
    /// <param name="shortDescription">Short Description</param>
    /// <param name="descriptionName">Description Name</param>
    /// <param name="description">Description</param>
    /// <param name="fileNameName">Filename Name</param>
    /// <param name="fileName">Filename</param>
    /// <param name="pathName">Path Name</param>
    /// <param name="path">Path</param>
    /// <param name="textName">Text Name</param>
    /// <param name="text">Text</param>
    /// <param name="addedTimestampName">Added Timestamp Name</param>
    /// <param name="addedTimestamp">Added Timestamp</param>
    /// <param name="editedTimestampName">Edited Timestamp Name</param>
    /// <param name="editedTimestamp">Edited Timestamp</param>
    /// <returns>BookmarkProperty object</returns>
    public static BookmarkProperty FromData(
      Storage.Firebird.StorageModel model,
      int id,
      int bookmarkID,
      PropertyCell shortDescriptionName,
      PropertyCell shortDescription,
      PropertyCell descriptionName,
      PropertyCell description,
      PropertyCell fileNameName,
      PropertyCell fileName,
      PropertyCell pathName,
      PropertyCell path,
      PropertyCell textName,
      PropertyCell text,
      PropertyCell addedTimestampName,
      PropertyCell addedTimestamp,
      PropertyCell editedTimestampName,
      PropertyCell editedTimestamp)
    {
      // Only forwards to the protected constructor; each property is given as a name cell followed
      // by its value cell.
      return new BookmarkProperty(model, id, bookmarkID,
        shortDescriptionName, shortDescription, descriptionName, description,
        fileNameName, fileName, pathName, path, textName, text,
        addedTimestampName, addedTimestamp, editedTimestampName, editedTimestamp);
    }

    /// <summary>
    /// Sets the enumeration order: short description, detailed description, filename, path, text,
    /// added timestamp, edited timestamp. It appends to properties_, so a second call on one object
    /// would add the seven pairs again as duplicates.
    /// </summary>
    private void FillProperties()
    {
      properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(shortDescriptionName_, shortDescription_));
      properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(detailDescriptionName_, detailDescription_));
      properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(fileNameName_, fileName_));
      properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(pathName_, path_));
      properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(textName_, text_));
      properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(addedTimestampName_, addedTimestamp_));
      properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(editedTimestampName_, editedTimestamp_));
    }
    #endregion //Construction/Destruction

    #region Properties
    /// <summary>
    /// Path
    /// </summary>
    public override string Path
    {
      get
      {
        return path_.ToString();
      }
      set
      {
        // The compare runs before SetData, so only a real change raises the flags; for example,
        // setting Path from "a" to "a" still calls SetData but leaves IsDirty and detectChanges_
        // as they were.
        if (path_.ToString() != value)
        {
          // This class never clears either flag, so once a change is made, DetectChanges stays
          // true for the object's lifetime.
          model_.IsDirty = true;
          detectChanges_ = true;
        }
        path_.SetData(value);
      }
    }

    /// <summary>
    /// Filename
    /// </summary>
    public override string FileName
    {
      get
      {
        return fileName_.ToString();
      }
      set
      {
        // Same rule as Path: the flags are set only when the new filename differs from the current
        // text.
        if (fileName_.ToString() != value)
        {
          model_.IsDirty = true;
          detectChanges_ = true;
        }
        fileName_.SetData(value);
      }
    }

    /// <summary>
    /// ShortDescription
    /// </summary>
    public override string ShortDescription
    {
      get
      {
        return shortDescription_.ToString();
      }
      set
      {
        // Same change check as the other setters, applied to the short description cell.
        if (shortDescription_.ToString() != value)
        {
          model_.IsDirty = true;
          detectChanges_ = true;
        }
        shortDescription_.SetData(value);
      }
    }

    /// <summary>
    /// DetailDescription
    /// </summary>
    public override string DetailDescription
    {
      get
      {
        return detailDescription_.ToString();
      }
      set
      {
        // Same change check, applied to the detailed description cell.
        if (detailDescription_.ToString() != value)
        {
          model_.IsDirty = true;
          detectChanges_ = true;
        }
        detailDescription_.SetData(value);
      }
    }

    /// <summary>
    /// Text
    /// </summary>
    public override string Text
    {
      get
      {
        return text_.ToString();
      }
      set
      {
        // Same change check, applied to the text cell.
        if (text_.ToString() != value)
        {
          model_.IsDirty = true;
          detectChanges_ = true;
        }
        text_.SetData(value);
      }
    }

    /// <summary>
    /// Added node Timestamp
    /// </summary>
    public override string AddedTimestamp
    {
      get
      {
        return addedTimestamp_.ToString();
      }
      set
      {
        // Same change check; the timestamp is kept as a plain string, so any text difference
        // counts as a change.
        if (addedTimestamp_.ToString() != value)
        {
          model_.IsDirty = true;
          detectChanges_ = true;
        }
        addedTimestamp_.SetData(value);
      }
    }

    /// <summary>
    /// Edited node Timestamp
    /// </summary>
    public override string EditedTimestamp
    {
      get
      {
        return editedTimestamp_.ToString();
      }
      set
      {
        // Same change check, applied to the edited timestamp string.
        if (editedTimestamp_.ToString() != value)
        {
          model_.IsDirty = true;
          detectChanges_ = true;
        }
        editedTimestamp_.SetData(value);
      }
    }

    /// <summary>
    /// Is detect changes
    /// </summary>
    public bool DetectChanges { get { return detectChanges_; } }
    #endregion //Properties

    #region Methods
    /// <summary>
    /// Add new property
    /// </summary>
    /// <param name="name">Name</param>
    /// <param name="value">Value</param>
    public override void Add(PropertyCell name, PropertyCell value)
    {
      // The property set is fixed at seven pairs, so adding a pair is rejected.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Update property
    /// </summary>
    /// <param name="name">Name</param>
    /// <param name="value">Value</param>
    public override void Update(string name, string value)
    {
      // Updating by name is not supported; values change only through the typed properties above.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Clear all properties
    /// </summary>
    public override void Clear()
    {
      // Clearing is rejected as well, which keeps the seven pairs in place.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Return collection enumerator
    /// </summary>
    /// <returns>Enumerator</returns>
    protected override IEnumerator<KeyValuePair<PropertyCell, PropertyCell>> GetCustomEnumerator()
    {
      // properties_ is passed by ref, so the enumerator reads this object's own list rather than a
      // separate one.
      return new BookmarkPropertyEnumerator(model_, this, ref properties_);
    }

    /// <summary>
    /// Dump properties
    /// </summary>
    public override void Load()
    {
    }
    #endregion //Methods
  }

  /// <summary>
  /// Class represents Bookmark's property enumerator
  /// </summary>
  public class BookmarkPropertyEnumerator : IEnumerator<KeyValuePair<PropertyCell, PropertyCell>>
  {
    #region Fields
    /// <summary>
    /// list
    /// </summary>
    private List<KeyValuePair<PropertyCell, PropertyCell>> list_ = null;
    /// <summary>
    /// item
    /// </summary>
    private BookmarkProperty item_ = null;
    /// <summary>
    /// current position
    /// </summary>
    private int currentPosition_ = -1;
    /// <summary>
    /// model
    /// </summary>
    private Storage.Firebird.StorageModel model_ = null;
    #endregion //Fields

    #region Construction/Destruction
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model</param>
    /// <param name="item">Bookmark</param>
    /// <param name="list">Collection</param>
    public BookmarkPropertyEnumerator(
      Storage.Firebird.StorageModel model,
      BookmarkProperty item,
      ref List<KeyValuePair<PropertyCell, PropertyCell>> list)
    {
      // The model is stored here but is not read by any member of this enumerator.
      model_ = model;
      item_ = item;
      // list_ refers to the owner's list, so pairs added to that list during enumeration are seen
      // by later MoveNext calls.
      list_ = list;
    }
    #endregion //Construction/Destruction

    #region IEnumerator<KeyValuePair<PropertyCell, PropertyCell>> Members
    /// <summary>
    /// Return current element
    /// </summary>
    public KeyValuePair<PropertyCell, PropertyCell> Current
    {
      get
      {
        // Valid only after MoveNext has returned true; before the first MoveNext the index is -1,
        // and the List indexer throws ArgumentOutOfRangeException.
        return list_[currentPosition_];
      }
    } 
    #endregion

    #region IDisposable Members

    /// <summary>
    /// The enumerator holds nothing that needs releasing.
    /// </summary>
    public void Dispose()
    {
    }

    #endregion

    #region IEnumerator Members

    object System.Collections.IEnumerator.Current
    {
      // The non-generic Current returns the pair from the typed Current, boxed as object.
      get { return Current; }
    }

    /// <summary>
    /// Move to next element
    /// </summary>
    /// <returns>True if successfully</returns>
    public bool MoveNext()
    {
      // Example with seven pairs: calls one to seven move to indexes 0 to 6 and return true; the
      // eighth moves to 7, calls Load and then checks the index against the owner's Count.
      bool result = false;
      currentPosition_++;
      if (currentPosition_ >= list_.Count)
      {
        // Load runs only once the index passes the end of the list; BookmarkProperty's Load is
        // empty, so here it adds nothing.
        item_.Load();
      }

      // The bound is the owner's Count, not list_.Count.
      if (currentPosition_ < item_.Count)
      {
        result = true;
      }

      return result;
    }

    /// <summary>
    /// Resets collection
    /// </summary>
    public void Reset()
    {
      // Going back to -1 makes the next MoveNext start again at index 0.
      currentPosition_ = -1;
    }

    #endregion
  }
}
