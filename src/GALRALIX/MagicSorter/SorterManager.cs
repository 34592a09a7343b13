using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Detectors;
using Model.Data;
using Model.Data.Sorter;

namespace GALRALIX.MagicSorter
{
	/// <summary>
	/// Sorts the case's binaries into the categories of the open model's sorter component by
	/// their content (Detectors.MagicDetector over the native MagicDetect library). FillSort and
	/// AdvanceSort run on a worker thread and report through the events; Sort runs on the
	/// caller's thread. Images get a 100x100 thumbnail in the sorter component's streams, keyed by
	/// the link's ThumbnailName. AdvanceSort also looks for JPEG and PNG images inside each
	/// binary and adds them as sub nodes at their offsets.
	/// </summary>
	public class SorterManager
	{
		public delegate void StartedEventHandler();
		public delegate void CompletedEventHandler();
		public delegate void FailedEventHandler(string status);
		public delegate void DetectedEventHandler(NodeLink nodeLink);
		public delegate void ProgressChangedEventHandler(int value);
		public delegate void SelectedSortedChangedEventHandler(NodeLink nodeLink);
		public delegate void SelectedCategoryChangedEventHandler(CategoryType categoryType);
		public delegate void SelectedCategorizedNodeChangedEventHandler(NodeLink nodeLink);

		public event StartedEventHandler Started;
		public event CompletedEventHandler Completed;
		public event FailedEventHandler Failed;
		public event DetectedEventHandler Detected;
		public event ProgressChangedEventHandler ProgressChanged;
		public event SelectedSortedChangedEventHandler SelectedSortedNodeChanged;
		public event SelectedCategoryChangedEventHandler SelectedCategoryChanged;
		public event SelectedCategorizedNodeChangedEventHandler SelectedCategorizedNodeChanged;

		private static readonly byte[] JpegStart = new byte[] { 0xFF, 0xD8, 0xFF };
		private static readonly byte[] JpegEnd = new byte[] { 0xFF, 0xD9 };
		private static readonly byte[] PngStart = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
		private static readonly byte[] PngEnd = new byte[] { 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };

		private Thread thread_;
		private volatile bool abort_;
		private bool acquisitionSorting_;
		private NodeLink selectedSorterNode_;
		private bool detectorInitialized_;
		private int progress_;
		private readonly ImageGalleryManager galleryManager_ = new ImageGalleryManager();

		public bool AcquisitionSorting
		{
			get { return acquisitionSorting_; }
			set { acquisitionSorting_ = value; }
		}

		public NodeLink SelectedSorterNode
		{
			get { return selectedSorterNode_; }
			set { selectedSorterNode_ = value; }
		}

		public bool IsSorting
		{
			get { return thread_ != null && thread_.IsAlive; }
		}

		#region Commands

		/// <summary>
		/// Sorts every binary under root on a worker thread.
		/// </summary>
		public void FillSort(TreeItem root)
		{
			StartThread(root, false);
		}

		/// <summary>
		/// Sorts the checked binaries under root (all of them when none is checked) on a worker
		/// thread, and looks for images inside each one.
		/// </summary>
		public void AdvanceSort(TreeItem root)
		{
			StartThread(root, true);
		}

		/// <summary>
		/// Sorts every binary under root on the caller's thread.
		/// </summary>
		public void Sort(TreeItem root)
		{
			abort_ = false;
			Run(root, false);
		}

		/// <summary>
		/// Stops a running sort and waits for its thread to end.
		/// </summary>
		public void Abort()
		{
			abort_ = true;
			Thread thread = thread_;
			if (thread != null && thread.IsAlive && thread != Thread.CurrentThread)
			{
				thread.Join();
			}
			thread_ = null;
		}

		/// <summary>
		/// Drops the sorted items of the case item with this id.
		/// </summary>
		public void DeleteNode(int nodeID)
		{
			SorterComponent sorter = GetSorter();
			if (sorter != null)
			{
				sorter.DeleteNode(nodeID);
			}
		}

		/// <summary>
		/// The detection the last sort recorded for this item, or null if it was not sorted.
		/// </summary>
		public DetectInfo GetNodeType(TreeItem node)
		{
			SorterComponent sorter = GetSorter();
			if (sorter == null || node == null)
			{
				return null;
			}
			foreach (Category category in sorter)
			{
				foreach (NodeLink link in category.Nodes)
				{
					if (link.TreeNode != null && link.TreeNode.ID == node.ID)
					{
						return link.DetectInfo;
					}
				}
			}
			return null;
		}

		#endregion

		#region Raisers

		public void OnSelectedCategoryChanged(CategoryType categoryType)
		{
			if (SelectedCategoryChanged != null)
			{
				SelectedCategoryChanged(categoryType);
			}
		}

		public void OnSelectedCategoriredNodeChanged(NodeLink nodeLink)
		{
			if (SelectedCategorizedNodeChanged != null)
			{
				SelectedCategorizedNodeChanged(nodeLink);
			}
		}

		public void OnSelectedSortedNodeChanged(NodeLink nodeLink)
		{
			selectedSorterNode_ = nodeLink;
			if (SelectedSortedNodeChanged != null)
			{
				SelectedSortedNodeChanged(nodeLink);
			}
		}

		protected void OnStarted()
		{
			if (Started != null)
			{
				Started();
			}
		}

		protected void OnCompleted()
		{
			if (Completed != null)
			{
				Completed();
			}
		}

		protected void OnFailed(string status)
		{
			if (Failed != null)
			{
				Failed(status);
			}
		}

		protected void OnDetected(NodeLink nodeLink)
		{
			if (Detected != null)
			{
				Detected(nodeLink);
			}
		}

		protected void OnProgressChanged(int value)
		{
			if (ProgressChanged != null)
			{
				ProgressChanged(value);
			}
		}

		#endregion

		#region Sorting

		private void StartThread(TreeItem root, bool advanced)
		{
			Abort();
			abort_ = false;
			thread_ = new Thread(delegate () { Run(root, advanced); });
			thread_.IsBackground = true;
			thread_.Name = "Sorter";
			thread_.Start();
		}

		private SorterComponent GetSorter()
		{
			if (Common.Model == null)
			{
				return null;
			}
			return Common.Model.Components.Sorter;
		}

		/// <summary>
		/// Loads the native detector once and makes sure the component holds its categories.
		/// </summary>
		private void PrepareCategories(SorterComponent sorter)
		{
			if (!detectorInitialized_)
			{
				SorterWrapper.Initialize();
				detectorInitialized_ = true;
			}
			int count = SorterWrapper.GetCategoryCount();
			for (int i = 1; i <= count; i++)
			{
				sorter.AddCategory((CategoryType)i, SorterWrapper.GetCategoryName((CategoryType)i));
			}
		}

		private void Run(TreeItem root, bool advanced)
		{
			try
			{
				SorterComponent sorter = GetSorter();
				if (sorter == null || root == null)
				{
					OnFailed("No case is open.");
					return;
				}
				PrepareCategories(sorter);
				sorter.ClearNodes();
				progress_ = 0;
				OnStarted();

				List<TreeItem> binaries = new List<TreeItem>();
				CollectBinaries(root, binaries, advanced && HasCheckedItems(root));
				MagicDetector detector = new MagicDetector();
				foreach (TreeItem node in binaries)
				{
					if (abort_)
					{
						break;
					}
					SortNode(sorter, detector, node, advanced);
				}
				if (abort_)
				{
					OnFailed("Aborted.");
				}
				else
				{
					OnCompleted();
				}
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Exception in SorterManager");
				OnFailed(e.Message);
			}
		}

		private bool HasCheckedItems(TreeItem node)
		{
			foreach (AbstractItemModel child in node)
			{
				TreeItem item = child as TreeItem;
				if (item == null)
				{
					continue;
				}
				if (item.CheckState == Model.Data.CheckState.Checked)
				{
					return true;
				}
				if (!(item is Binary) && HasCheckedItems(item))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Walks the tree below node, counting every item for the progress, and gathers the
		/// binaries (only checked ones when checkedOnly).
		/// </summary>
		private void CollectBinaries(TreeItem node, List<TreeItem> binaries, bool checkedOnly)
		{
			foreach (AbstractItemModel child in node)
			{
				if (abort_)
				{
					return;
				}
				TreeItem item = child as TreeItem;
				if (item == null)
				{
					continue;
				}
				if (item is Binary)
				{
					if (!checkedOnly || item.CheckState == Model.Data.CheckState.Checked)
					{
						binaries.Add(item);
					}
				}
				else
				{
					CollectBinaries(item, binaries, checkedOnly);
				}
			}
		}

		private void SortNode(SorterComponent sorter, MagicDetector detector, TreeItem node, bool advanced)
		{
			Binary binary = node as Binary;
			Stream stream = null;
			try
			{
				stream = binary.ToStream();
				List<DetectInfo> detected = detector.Check(stream);
				DetectInfo info = detected.Count > 0 ? detected[0] : new DetectInfo(0, CategoryType.Unknown, 0, stream.Length);
				string thumbnailName = node.ID.ToString();
				NodeLink link = new NodeLink(node.ID, node, null, node.GetPath().FullBaseName, info, thumbnailName, sorter);
				if (info.CategoryID == CategoryType.Image)
				{
					stream.Position = 0;
					StoreThumbnail(sorter, thumbnailName, stream);
				}
				if (advanced)
				{
					FindEmbeddedImages(sorter, link, stream);
				}
				if (sorter.Add(link))
				{
					OnDetected(link);
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Sorter can't detect " + node.GetPath().FullBaseName);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
				OnProgressChanged(++progress_);
			}
		}

		private void StoreThumbnail(SorterComponent sorter, string name, Stream image)
		{
			try
			{
				using (Image thumbnail = galleryManager_.CreateThumbnail(image))
				using (Stream target = sorter.GetWriteStream(name))
				{
					thumbnail.Save(target, ImageFormat.Png);
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Sorter can't make a thumbnail");
			}
		}

		/// <summary>
		/// Adds a sub node for each JPEG or PNG image that starts after the beginning of the
		/// stream (an image at offset 0 is the binary itself).
		/// </summary>
		private void FindEmbeddedImages(SorterComponent sorter, NodeLink parent, Stream stream)
		{
			stream.Position = 0;
			byte[] data;
			using (MemoryStream ms = new MemoryStream())
			{
				Utils.Utils.Copy(stream, ms);
				data = ms.ToArray();
			}
			List<ImageInfo> images = new List<ImageInfo>();
			FindImages(data, JpegStart, JpegEnd, ImageFormat.Jpeg, images);
			FindImages(data, PngStart, PngEnd, ImageFormat.Png, images);
			int index = 0;
			foreach (ImageInfo info in images)
			{
				string name = parent.ThumbnailName + "." + (++index).ToString();
				DetectInfo detect = new DetectInfo(0, CategoryType.All, info.StreamOffset, info.StreamLength);
				new NodeLink(parent.ID, parent.TreeNode, parent,
					string.Format("{0} [{1}, {2}]", parent.Name, info.StreamOffset, info.StreamLength), detect, name, sorter);
				using (MemoryStream part = new MemoryStream(data, (int)info.StreamOffset, (int)info.StreamLength, false))
				{
					StoreThumbnail(sorter, name, part);
				}
			}
		}

		private static void FindImages(byte[] data, byte[] start, byte[] end, ImageFormat format, List<ImageInfo> images)
		{
			int pos = IndexOf(data, start, 1);
			while (pos > 0)
			{
				int stop = IndexOf(data, end, pos + start.Length);
				if (stop < 0)
				{
					break;
				}
				long length = stop + end.Length - pos;
				images.Add(new ImageInfo(pos, length, format));
				pos = IndexOf(data, start, stop + end.Length);
			}
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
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

		#endregion
	}
}
