using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using Model.Data;

namespace ExportLibrary
{
    /// <summary>
    /// IDs come from one shared Random, so they are neither ordered nor guaranteed unique; Random
    /// is not thread-safe, so concurrent callers can disturb its state.
    /// </summary>
    class IDGenerator
    {
        private static Random rnd = new Random();

        public static int Next()
        {
            return rnd.Next();
        }
    }

    /// <summary>
    /// Предок для всех Bundle и Link Atom
    /// </summary>
    [Serializable]
    [XmlRoot("Node")]
    [XmlType(TypeName = "Node")]
    [XmlInclude(typeof(ReportBinaryNode))]
    [XmlInclude(typeof(ReportTableNode))]
    public class ReportTreeNode
    {
        public ReportTreeNode()
        {
            id_ = IDGenerator.Next();
        }

        /// <summary>
        /// Only NotDefined icons are replaced: tables get TableEmpty and bundles get Results. Link
        /// starts as the title.
        /// </summary>
        public ReportTreeNode(string title, IconType icon, Meaning meaning, TreeItem treeItem)
        {
            id_ = IDGenerator.Next();
            treeItem_ = treeItem;
            meaning_ = meaning;
            title_ = title;
            link_ = title_;

            if (meaning_ == Meaning.GridValue && icon == IconType.NotDefined)
            {
                icon_ = IconType.TableEmpty;
            }
            else if (meaning_ == Meaning.Bundle && icon == IconType.NotDefined)
            {
                //undefined, probably report root
                icon_ = IconType.Results;
            }
            else
            {
                icon_ = icon;
            }

            // Hashes are copied only when the tree item has them; otherwise Hash stays null.
            if (null != treeItem_ && null != treeItem_.Hashes)
            {
                reportNodeHash_ = new ReportNodeHash(treeItem_.Hashes);
            }
        }

        #region public properties
        /// <summary>
        /// Read-only, so XmlSerializer fills the existing list when reading back.
        /// </summary>
        public List<ReportTreeNode> Nodes
        {
            get
            {
                return nodes_;
            }
        }

        public ArrayList Settings
        {
            get
            {
                return settings_;
            }
            set
            {
                settings_ = value;
            }
        }

        public ReportProperties Property
        {
            get
            {
                return properties_;
            }
            set
            {
                properties_ = value;
            }
        }

        public virtual IconType NodeType
        {
            get
            {
                return icon_;
            }
            set
            {
                icon_ = value;
            }
        }

        public string Title
        {
            get
            {
                return title_;
            }
            set
            {
                title_ = value;
            }
        }

        public virtual Meaning Meaning
        {
            get
            {
                return meaning_;
            }

            set
            {
                meaning_ = value;
            }
        }

        public List<ReportTableNode> CaseInfos
        {
            get
            {
                return caseInfos_;
            }
            set
            {
                caseInfos_ = value;
            }
        }

        /// <summary>
        /// Product Info
        /// </summary>
        public ReportProductInfo ProductInfo
        {
            get
            {
                return productInfo_;
            }
            set
            {
                productInfo_ = value;
            }
        }

        public ReportNodeHash Hash
        {
            get
            {
                return reportNodeHash_;
            }
            set
            {
                reportNodeHash_ = value;
            }
        }

        /// <summary>
        /// Kept out of XML. Setting a non-null item always replaces Hash, even if that item has no
        /// hashes, in which case the MD5 and SHA-1 strings stay empty.
        /// </summary>
        [XmlIgnore]
        public TreeItem TreeItem
        {
            get
            {
                return treeItem_;
            }
            set
            {
                treeItem_ = value;
                if (null != treeItem_)
                {
                    reportNodeHash_ = new ReportNodeHash(treeItem_.Hashes);
                }
            }
        }

        /// <summary>
        /// Collection of Bookmarks
        /// </summary>
        public List<ReportBookmark> Bookmarks
        {
            get
            {
                return bookmarks_;
            }
            set
            {
                bookmarks_ = value;
            }
        }

        /// <summary>
        /// Collection of Attachments
        /// </summary>
        public List<ReportAttachment> Attachments
        {
            get
            {
                return attachments_;
            }
            set
            {
                attachments_ = value;
            }
        }

        /// <summary>
        /// Path for drill-down between reports.
        /// </summary>
        public string Link
        {
            get
            {
                return link_;
            }
            set
            {
                link_ = value;
            }
        }
        #endregion

        #region overrides
        /// <summary>
        /// Выдает заголовок к объекту
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return title_;
        }
        #endregion

        #region Report Settings
        public Settings ReportSettings
        {
            get
            {
                return reportSettings_;
            }
            set
            {
                reportSettings_ = value;
            }
        }
        #endregion
        #region Private data
        /// <summary>
        /// dynamically generated id for the xml
        /// </summary>
        protected int id_ = -1;
        
        /// <summary>
        /// id property accessor
        /// </summary>
        public int ID
        {
            get { return id_; }
            set { id_ = value; }
        }


        /// <summary>
        /// Link to report
        /// </summary>
        protected String link_ = String.Empty;

        /// <summary>
        /// TreeItem
        /// </summary>
        protected TreeItem treeItem_;

        /// <summary>
        /// Meaning
        /// </summary>
        protected Meaning meaning_;

        /// <summary>
        /// Maintains a list of "case infos". Beyond keeping an instance of "case info" handy
        /// to avoid computing it repeatedly, also makes it easy to serilaize each record. By default, the appearance
        /// of the "case info" information for a single control is exactly the same as that for a table,
        /// i.e. a button, a header, and a collapsing DIV.
        /// </summary>
        private List<ReportTableNode> caseInfos_ = new List<ReportTableNode>();

        /// <summary>
        /// Иконка папки
        /// </summary>
        protected IconType icon_ = IconType.NotDefined;

        /// <summary>
        /// Title
        /// </summary>
        protected String title_ = String.Empty;

        /// <summary>
        /// Collection of child nodes
        /// </summary>
        protected List<ReportTreeNode> nodes_ = new List<ReportTreeNode>();

        /// <summary>
        /// Product information
        /// </summary>
        private ReportProductInfo productInfo_;

        /// <summary>
        /// Node Hash 
        /// </summary>
        private ReportNodeHash reportNodeHash_;

        /// <summary>
        /// Properties
        /// </summary>
        protected ReportProperties properties_;

        /// <summary>
        /// Binary acces
        /// </summary>
        protected ArrayList settings_;

        /// <summary>
        /// Report settings
        /// </summary>
        private Settings reportSettings_;
        /// <summary>
        /// Collection of bookmarks
        /// </summary>
        private List<ReportBookmark> bookmarks_;

        /// <summary>
        /// Collection of Attachment
        /// </summary>
        private List<ReportAttachment> attachments_;
        #endregion

    }

    /// <summary>
    /// Report settings
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "ReportSettings")]
    public class Settings
    {
        /// <summary>
        /// Show empty tables setting
        /// </summary>
        private bool showEmptyTables_ = true;

        /// <summary>
        /// Show empty tables
        /// </summary>
        public bool ShowEmptyTables { get { return showEmptyTables_; } set { showEmptyTables_ = value; } }
    }

    [Serializable]
    [XmlType(TypeName = "Value")]
    public class ReportCell
    {
        /// <summary>
        /// dynamically generated id for the xml
        /// </summary>
        protected int id_ = -1;
        
        /// <summary>
        /// id property accessor
        /// </summary>
        public int ID
        {
            get { return id_; }
            set { id_ = value; }
        }
        public ReportCell()
        {
            id_ = IDGenerator.Next();
        }

        /// <summary>
        /// cell must not be null, since its DataType is read.
        /// </summary>
        public ReportCell(string title, Cell cell)
        {
            id_ = IDGenerator.Next();
            title_ = title;
            link_ = title_;
            type_ = cell.DataType;
            cell_ = cell;
        }

        public ReportCell(string title)
        {
            id_ = IDGenerator.Next();
            title_ = title;
            link_ = title_;
            type_ = DataType.Variant;
        }

        public String Title
        {
            get { return title_; }
            set { title_ = value; }
        }

        public DataType Type
        {
            get { return type_; }
            set { type_ = value; }
        }

        /// <summary>
        /// Not empty if one should make a drill-down
        /// </summary>
        public String Link
        {
            // An empty or null link falls back to the title, so serialized output always carries a
            // link when the title has one.
            get 
            {
                if (null == link_ || String.Empty == link_)
                {
                    return title_;
                }
                return link_;
            }

            set { link_ = value; }
        }

        /// <summary>
        /// Reference to the original Cell for special purposes
        /// </summary>
        [XmlIgnore]
        public Cell Cell
        {
            get { return cell_; }
        }

        /// <summary>
        /// Without a source cell this returns Stream.Null, which reads as empty, rather than null.
        /// </summary>
        public System.IO.Stream ToStream()
        {
            if (null != cell_)
            {
                return cell_.ToStream();
            }

            return System.IO.Stream.Null;
        }

        public override string ToString()
        {
            if (null != cell_)
            {
                return cell_.ToString();
            }

            return title_;
        }
        #region Private data

        /// <summary>
        /// Title of value
        /// </summary>
        protected String title_ = String.Empty;

        /// <summary>
        /// Value data type
        /// </summary>
        protected DataType type_;
        
        /// <summary>
        /// Link to report
        /// </summary>
        protected String link_ = String.Empty;

        /// <summary>
        /// Reference to the original Cell for special purposes
        /// </summary>
        protected Cell cell_;
        #endregion

    }

    [Serializable]
    [XmlType(TypeName = "Column")]
    [XmlInclude(typeof(ReportCell))]
    public class ReportColumn : ReportCell
    {
        /// <summary>
        /// Resets the ID the base constructor already drew, so a column takes two random draws.
        /// </summary>
        public ReportColumn()
        {
            id_ = IDGenerator.Next();
        }

        public ReportColumn(string title, Cell cell)
            : base(title, cell)
        {
        }

        public ReportColumn(string title)
            : base(title)
        {
            type_ = DataType.Variant;
        }

        /// <summary>
        /// Hides the base ID, so the serialized value comes from this property.
        /// </summary>
        public new int ID
        {
            get { return id_; }
            set { id_ = value; }
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    [Serializable]
    [XmlType(TypeName = "Row")]
    public class ReportRow
    {
        public ReportRow()
        {
            id_ = IDGenerator.Next();
        }

        public List<ReportCell> Values
        {
            get
            {
                return cells_;
            }
        }

        /// <summary>
        /// dynamically generated id for the xml
        /// </summary>
        private int id_ = -1;
        
        /// <summary>
        /// id property accessor
        /// </summary>
        public int ID
        {
            get { return id_; }
            set { id_ = value; }
        }

        /// <summary>
        /// Cells
        /// </summary>
        private List<ReportCell> cells_ = new List<ReportCell>();
    }

    [Serializable]
    [XmlType(TypeName = "GridValue")]
    public class ReportTableNode : ReportTreeNode
    {
        public ReportTableNode()
        {
            id_ = IDGenerator.Next();
        }

        public ReportTableNode(string title, IconType icon, TreeItem treeItem)
            : base(title, icon, Meaning.GridValue, treeItem)
        {
        }

        public void AddRow(ReportRow row)
        {
            rows_.Add(row);
        }

        #region Public properties
        /// <summary>
        /// Table rows
        /// </summary>
        public List<ReportRow> Rows
        {
            get
            {
                return rows_;
            }
            set
            {
                rows_ = value;
            }
        }

        /// <summary>
        /// Table columns
        /// </summary>
        public List<ReportColumn> Columns
        {
            get
            {
                return columns_;
            }
            set
            {
                columns_ = value;
            }
        }
        #endregion

        #region Private data
        /// <summary>
        /// Rows of table
        /// </summary>
        private List<ReportRow> rows_ = new List<ReportRow>();

        /// <summary>
        /// Columns of table
        /// </summary>
        private List<ReportColumn> columns_ = new List<ReportColumn>();
        #endregion
    }

    /// <summary>
    /// Binary Node
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Binary")]
    public class ReportBinaryNode : ReportTreeNode
    {
        public ReportBinaryNode()
        {
            id_ = IDGenerator.Next();
        }

        public ReportBinaryNode(string title, IconType icon, TreeItem treeItem)
            : base(title, icon, Meaning.BinaryValue, treeItem)
        {
        }
    }

    /// <summary>
    /// Properties collection
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Property")]
    public class ReportProperties
    {
        public ReportProperties()
        {

        }

        /// <summary>
        /// Each property becomes a two-cell row in enumeration order: key first, then value. A null
        /// collection gives no rows.
        /// </summary>
        public ReportProperties(Properties props)
        {
            if (null != props)
            {
                foreach (KeyValuePair<PropertyCell, PropertyCell> propKeyValue in props)
                {
                    ReportRow row = new ReportRow();
                    row.Values.Add(new ReportCell(propKeyValue.Key.ToString(), propKeyValue.Key));
                    row.Values.Add(new ReportCell(propKeyValue.Value.ToString(), propKeyValue.Value));
                    props_.Add(row);
                }
            }
        }

        #region Public properties
        /// <summary>
        /// Access to collection
        /// </summary>
        public List<ReportRow> Rows
        {
            get
            {
                return props_;
            }
            set
            {
                props_ = value;
            }
        }
        #endregion

        #region private fields
        /// <summary>
        /// Collection of proorties
        /// </summary>
        private List<ReportRow> props_ = new List<ReportRow>();
        #endregion
    }

    /// <summary>
    /// Product information class
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "ProductInfo")]
    public class ReportProductInfo
    {
        /// <summary>
        /// Product information constructor
        /// </summary>
        public ReportProductInfo()
        {
            id_ = IDGenerator.Next();
        }

        /// <summary>
        /// Construct from milestone
        /// </summary>
        /// <param name="info"></param>
        public ReportProductInfo(ProductInfo info)
        {
            productName_ = info.ProductName;
            productVersion_ = info.ProductVersion;
            productSite_ = info.ProductSite;
        }

        #region Public properties
        /// <summary>
        /// Product name
        /// </summary>
        public string ProductName 
        {
            get
            {
                return productName_;
            }
            set
            {
                productName_ = value;
            }
        }

        /// <summary>
        /// Product version
        /// </summary>
        public string ProductVersion 
        {
            get
            {
                return productVersion_;
            }
            set
            {
                productVersion_ = value;
            }
        }

        /// <summary>
        /// Product vendor site
        /// </summary>
        public string ProductSite 
        {
            get
            {
                return productSite_;
            }
            set
            {
                productSite_ = value;
            }
        }

        /// <summary>
        /// id property accessor
        /// </summary>
        public int ID
        {
            get { return id_; }
            set { id_ = value; }
        }
        #endregion Public properties

        #region private fields
        /// <summary>
        /// Product name
        /// </summary>
        private string productName_;

        /// <summary>
        /// Product version
        /// </summary>
        private string productVersion_;

        /// <summary>
        /// Product vendor site
        /// </summary>
        private string productSite_;
        #endregion private fields

        #region Member Properties
        /// <summary>
        /// dynamically generated id for the xml
        /// </summary>
        private int id_ = -1;
        #endregion Member Properties
    }

    /// <summary>
    /// Node Hash
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Hash")]
    public class ReportNodeHash
    {
        /// <summary>
        /// Default constuctor
        /// </summary>
        public ReportNodeHash()
        {
            id_ = IDGenerator.Next();
        }

        /// <summary>
        /// Construct from milestone
        /// </summary>
        /// <param name="hashes"></param>
        public ReportNodeHash(Hashes hashes)
        {
            if (null != hashes)
            {
                md5_ = hashes.MD5;
                sha1_ = hashes.SHA1;
            }
        }

        #region Public properties
        /// <summary>
        /// MD5 hash
        /// </summary>
        public string MD5
        {
            get
            {
                return md5_;
            }
            set
            {
                md5_ = value;
            }
        }

        /// <summary>
        /// SHA-1 hash
        /// </summary>
        public string SHA1
        {
            get
            {
                return sha1_;
            }
            set
            {
                sha1_ = value;
            }
        }

        /// <summary>
        /// id property accessor
        /// </summary>
        public int ID
        {
            get { return id_; }
            set { id_ = value; }
        }
        #endregion

        /// <summary>
        /// Node id
        /// </summary>
        private int id_ = -1;
        /// <summary>
        /// MD5 hashsum
        /// </summary>
        private string md5_ = String.Empty;

        /// <summary>
        /// SHA-1 hashsum
        /// </summary>
        private string sha1_ = String.Empty;
    }

    /// <summary>
    /// Bookmark for report
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Bookmark")]
    public class ReportBookmark
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ReportBookmark()
        {
            id_ = IDGenerator.Next();
        }

        /// <summary>
        /// Сonstruct from milestone bookmark
        /// </summary>
        /// <param name="bookmark">Bookmark from server</param>
        public ReportBookmark(Bookmark bookmark)
        {
            id_ = IDGenerator.Next();
            title_ = bookmark.Title;
            data = new ReportTableNode();
            ReportRow row = new ReportRow();
            
            row.Values.Add(new ReportCell("Description"));
            row.Values.Add(new ReportCell(bookmark.Description));
            data.AddRow(row);

            row = new ReportRow();
            row.Values.Add(new ReportCell("Selection"));
            row.Values.Add(new ReportCell(bookmark.Selection.ToString()));
            data.AddRow(row);

            foreach (KeyValuePair<PropertyCell, PropertyCell> propKeyValue in bookmark.Properties)
            {
                row = new ReportRow();
                row.Values.Add(new ReportCell(propKeyValue.Key.ToString()));
                row.Values.Add(new ReportCell(propKeyValue.Value.ToString()));
                data.AddRow(row);
            }
        }

        #region Public Properties
        /// <summary>
        /// id property accessor
        /// </summary>
        public int ID
        {
            get { return id_; }
            set { id_ = value; }
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get
            {
                return title_;
            }
            set
            {
                title_ = value;
            }
        }

        /// <summary>
        /// Bookmark data
        /// </summary>
        public ReportTableNode BookmarkGridValue
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
        #endregion

        #region Private variables

        /// <summary>
        /// dynamically generated id for the xml
        /// </summary>
        private int id_ = -1;

        /// <summary>
        /// Title
        /// </summary>
        private string title_ = String.Empty;

        /// <summary>
        /// Data
        /// </summary>
        private ReportTableNode data;
        #endregion
    }

    /// <summary>
    /// Attachment for report
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Attachment")]
    public class ReportAttachment
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ReportAttachment()
        {
            id_ = IDGenerator.Next();
        }

        /// <summary>
        /// Construct from milestone attachment
        /// </summary>
        /// <param name="attachment">Attachment</param>
        public ReportAttachment(Attachment attachment)
        {
            id_ = IDGenerator.Next();
            attachment_ = attachment;
            fileName_ = attachment.FileName;
            data_ = new ReportTableNode();

            ReportRow row = new ReportRow();
            
            row.Values.Add(new ReportCell("Description"));
            row.Values.Add(new ReportCell(attachment.Description));
            data_.AddRow(row);

            row = new ReportRow();
            row.Values.Add(new ReportCell("Creation Time"));
            row.Values.Add(new ReportCell(attachment.CreationTime));
            data_.AddRow(row);

            row = new ReportRow();
            row.Values.Add(new ReportCell("File size"));
            row.Values.Add(new ReportCell(attachment.FileSize));
            data_.AddRow(row);

            foreach (KeyValuePair<PropertyCell, PropertyCell> propKeyValue in attachment.Properties)
            {
                row = new ReportRow();
                row.Values.Add(new ReportCell(propKeyValue.Key.ToString()));
                row.Values.Add(new ReportCell(propKeyValue.Value.ToString()));
                data_.AddRow(row);
            }
        }

        #region Public Properties

        /// <summary>
        /// id property accessor
        /// </summary>
        public int ID
        {
            get { return id_; }
            set { id_ = value; }
        }

        /// <summary>
        /// Name of attachment file
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName_;
            }
            set
            {
                fileName_ = value;
            }
        }

        public string UniqueFileName
        {
            get
            {
                return uniqueFileName_;
            }
            set
            {
                uniqueFileName_ = value;
            }
        }

        /// <summary>
        /// Attachment data
        /// </summary>
        public ReportTableNode AttachmentGridValue
        {
            get
            {
                return data_;
            }
            set
            {
                data_ = value;
            }
        }

        /// <summary>
        /// Kept out of XML; the source attachment stays reachable only in memory.
        /// </summary>
        [XmlIgnore]
        public Attachment Attachment
        {
            get
            {
                return attachment_;
            }
        }
        #endregion

        #region Private variables
        /// <summary>
        /// dynamically generated id for the xml
        /// </summary>
        private int id_ = -1;

        /// <summary>
        /// Name of attachment file
        /// </summary>
        private string fileName_ = String.Empty;

        /// <summary>
        /// Unique name for attachment file
        /// </summary>
        private string uniqueFileName_ = String.Empty;

        /// <summary>
        /// Data
        /// </summary>
        private ReportTableNode data_;

        /// <summary>
        /// Server attachment
        /// </summary>
        private Attachment attachment_;

        #endregion
    }
}
