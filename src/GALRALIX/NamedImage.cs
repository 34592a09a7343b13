/*
 * Holds an image together with the file name, tree item and node id it came from, plus an optional
 * thumbnail name; the image, id and thumbnail name are fixed after construction, while the file
 * name and tree item can be reassigned.
 */
using System;
using Model.Data;
using System.Drawing;

namespace GALRALIX
{
    public class NamedImage
    {
        TreeItem node_;	
        string thumbnailName_ = String.Empty;
        Image image_;
        string filename_ = String.Empty;
		int nodeId_ = -1;

		public NamedImage(string filename, Image image, TreeItem node, int nodeId, string thumbnailName)
		{
			this.filename_ = filename;
			this.image_ = image;
			this.node_ = node;
			thumbnailName_ = thumbnailName;
			nodeId_ = nodeId;
		}

		/// <summary>
		/// Leaves ThumbnailName empty.
		/// </summary>
		public NamedImage(string filename, Image image, TreeItem node, int nodeId)
		{
			this.filename_ = filename;
			this.image_ = image;
			this.node_ = node;
			thumbnailName_ = "";
			nodeId_ = nodeId;            
		}

        public Image Image
        {
            get { return image_; }
        }
		public string FileName
        {
            get { return filename_; }
			set { filename_ = value; }
        }
		public TreeItem Node {
			get { return node_; }
			set { node_ = value; }
		}

		public int NodeId {
			get { return nodeId_; }
		}

		public String ThumbnailName {
			get { return thumbnailName_; }
		}
    }
}
