using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using GALRALIX.MagicSorter;
using Model.Data;
using Model.Data.Sorter;
using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX
{
	/// <summary>
	/// The image gallery: the case's images as 100x100 thumbnails, taken from the sorter's Image
	/// category (the images found inside binaries by the advanced sorter too). The thumbnails
	/// come from the sorter's stored thumbnails through the image cache, or are made from the
	/// image when none is stored. The list on the left names each image; choosing an image in
	/// either selects its item in the case.
	/// </summary>
	public class ImageGalleryTabPage : TabViewPage
	{
		private SplitContainer splitContainer_;
		private TreeView treeView_;
		private ListView listView_;
		private ImageGalleryManager galleryManager_ = new ImageGalleryManager();
		private bool selecting_;

		public ImageGalleryTabPage()
		{
			InitializeGallery();
			this.Icon = Common.ResourceManager.GetIcon("DockablePanels.images.ico");
			this.Text = Common.ResourceManager.GetString("TabPage.ImageGallery");
			Common.SorterManager.Completed += new SorterManager.CompletedEventHandler(SorterManager_Completed);
			Common.SorterManager.Started += new SorterManager.StartedEventHandler(SorterManager_Started);
			Common.SorterManager.SelectedCategoryChanged += new SorterManager.SelectedCategoryChangedEventHandler(SorterManager_SelectedCategoryChanged);
			Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
		}

		/// <summary>
		/// The image scaled to fit width x height, keeping its proportions, centred on a
		/// background of the given colour.
		/// </summary>
		public static Image FixedSize(Image image, int width, int height, Color background)
		{
			float scale = Math.Min((float)width / image.Width, (float)height / image.Height);
			int newWidth = Math.Max(1, (int)(image.Width * scale));
			int newHeight = Math.Max(1, (int)(image.Height * scale));
			Bitmap result = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.Clear(background);
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, (width - newWidth) / 2, (height - newHeight) / 2, newWidth, newHeight);
			}
			return result;
		}

		private void InitializeGallery()
		{
			this.splitContainer_ = new SplitContainer();
			this.treeView_ = new TreeView();
			this.listView_ = new ListView();
			this.splitContainer_.SuspendLayout();
			this.SuspendLayout();
			this.splitContainer_.Dock = DockStyle.Fill;
			// The list of names keeps its width when the pane grows; the thumbnails get the rest.
			this.splitContainer_.FixedPanel = FixedPanel.Panel1;
			this.splitContainer_.SplitterDistance = 180;
			this.splitContainer_.Panel1.Controls.Add(this.treeView_);
			this.splitContainer_.Panel2.Controls.Add(this.listView_);
			this.treeView_.Dock = DockStyle.Fill;
			this.treeView_.HideSelection = false;
			this.treeView_.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
			this.listView_.Dock = DockStyle.Fill;
			this.listView_.View = System.Windows.Forms.View.LargeIcon;
			this.listView_.MultiSelect = false;
			this.listView_.HideSelection = false;
			this.listView_.BackColor = Color.WhiteSmoke;
			this.listView_.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);
			this.Controls.Add(this.splitContainer_);
			this.Name = "ImageGalleryTabPage";
			this.splitContainer_.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void Common_ModelSwitched(Model.Data.Storage.IStorageModel model)
		{
			if (model == null)
			{
				return;
			}
			model.DatabaseOpened += new Model.Data.Storage.IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
			model.DatabaseClosing += new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
		}

		private void Model_DatabaseOpened(string fileName)
		{
			Repopulate();
		}

		private void Model_DatabaseClosing()
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				ClearGallery();
			});
		}

		private void SorterManager_Started()
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				ClearGallery();
			});
		}

		/// <summary>
		/// Choosing the sorter's Image category shows the gallery, as the viewers show when their
		/// content applies.
		/// </summary>
		private void SorterManager_SelectedCategoryChanged(CategoryType categoryType)
		{
			if (categoryType == CategoryType.Image && !IsCustomHidden && !Visible)
			{
				Show(Common.Manager.DockPanel, DockState.Document);
			}
		}

		private void SorterManager_Completed()
		{
			Repopulate();
		}

		private void ClearGallery()
		{
			listView_.Items.Clear();
			treeView_.Nodes.Clear();
			listView_.LargeImageList = null;
			ImageCasheSystem.ClearCashesList();
		}

		/// <summary>
		/// Rebuilds the gallery from the sorter's Image category.
		/// </summary>
		public override void Repopulate()
		{
			CrossThreadOperation.Invoke(this, delegate ()
			{
				ClearGallery();
				if (Common.Model == null || Common.Model.Components.Sorter == null)
				{
					return;
				}
				Category images = Common.Model.Components.Sorter.GetCategory(CategoryType.Image);
				if (images == null)
				{
					return;
				}
				ImageCashe cashe = ImageCasheSystem.CreateCashe(CategoryType.Image, Common.Model);
				listView_.LargeImageList = cashe.ImageList;
				listView_.BeginUpdate();
				foreach (NodeLink link in images.Nodes)
				{
					AddImage(cashe, link);
				}
				foreach (Category category in Common.Model.Components.Sorter)
				{
					foreach (NodeLink link in category.Nodes)
					{
						foreach (NodeLink sub in link.SubNodes)
						{
							AddImage(cashe, sub);
						}
					}
				}
				listView_.EndUpdate();
			});
		}

		private void AddImage(ImageCashe cashe, NodeLink link)
		{
			if (link.TreeNode == null)
			{
				return;
			}
			int index = GetImageIndex(cashe, link);
			if (index < 0)
			{
				return;
			}
			ListViewItem item = new ListViewItem(link.Name, index);
			item.Tag = link;
			listView_.Items.Add(item);
			ImageGellaryTreeNode treeNode = new ImageGellaryTreeNode(link.TreeNode);
			treeNode.Text = link.Name;
			treeNode.Tag = item;
			treeView_.Nodes.Add(treeNode);
		}

		/// <summary>
		/// The thumbnail's place in the cache: the sorter's stored thumbnail, else one made from
		/// the image itself (stored in the cache under the link's name); -1 when neither works.
		/// </summary>
		private int GetImageIndex(ImageCashe cashe, NodeLink link)
		{
			try
			{
				if (Common.Model.Components.Sorter.ContainsStream(link.ThumbnailName))
				{
					return cashe.GetImageById(link.ThumbnailName);
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Gallery can't read a thumbnail");
			}
			Binary binary = link.TreeNode as Binary;
			if (binary == null)
			{
				return -1;
			}
			Stream stream = null;
			try
			{
				stream = binary.ToStream();
				Stream image = stream;
				if (link.Parent != null)
				{
					MemoryStream part = new MemoryStream();
					Utils.Utils.Copy(stream, link.DetectInfo.StreamLocation.offset, part, link.DetectInfo.StreamLocation.length);
					part.Position = 0;
					image = part;
				}
				cashe.AddImage(link.ThumbnailName, galleryManager_.CreateThumbnail(image));
				return cashe.GetImageById(link.ThumbnailName);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Gallery can't make a thumbnail");
				return -1;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		private void SelectLink(NodeLink link)
		{
			if (link == null || selecting_)
			{
				return;
			}
			selecting_ = true;
			try
			{
				Common.Manager.SelectedNode = link.TreeNode;
				Common.SorterManager.OnSelectedSortedNodeChanged(link);
			}
			finally
			{
				selecting_ = false;
			}
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listView_.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem item = listView_.SelectedItems[0];
			foreach (TreeNode node in treeView_.Nodes)
			{
				if (node.Tag == item && treeView_.SelectedNode != node)
				{
					treeView_.SelectedNode = node;
					break;
				}
			}
			SelectLink(item.Tag as NodeLink);
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			ListViewItem item = e.Node.Tag as ListViewItem;
			if (item != null && !item.Selected)
			{
				item.Selected = true;
				item.EnsureVisible();
			}
		}
	}
}
