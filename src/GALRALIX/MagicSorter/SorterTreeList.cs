using GlacialComponents.Controls.GlacialTreeList;

namespace GALRALIX.MagicSorter
{
	/// <summary>
	/// The sorter pane's tree list. ImageIndex is the image that rows without one of their own
	/// show.
	/// </summary>
	public class SorterTreeList : GlacialTreeList
	{
		private int imageIndex_ = -1;

		public SorterTreeList()
		{
			Register(GlacialTreeListLicense.RegistrationCode);
		}

		public int ImageIndex
		{
			get { return imageIndex_; }
			set { imageIndex_ = value; }
		}
	}
}
