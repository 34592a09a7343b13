/*
 * Base for a window builder: creating any subclass instance stores it in
 * Common.Manager.GuiConstructor, so the most recently constructed one replaces earlier ones.
 * Subclasses supply Build and Show and assign the protected bar and view fields.
 */
using System.Windows.Forms;

namespace GALRALIX
{
	public abstract class GuiConstructor
	{
		public GuiConstructor()
		{
			Common.Manager.GuiConstructor = this;
		}

		/// <summary>
		/// Stays null unless a subclass assigns it; the getters return whatever is set.
		/// </summary>
		protected ICommandBarContainer commandBarContainer = null;
		protected IStatusBar statusBar = null;
		protected IViewContainer viewContainer = null;
		private Form parentControl = null;
		public IStatusBar StatusBar { get { return statusBar; } }
		public IViewContainer ViewContainer { get { return viewContainer; } }
		public Form ParentControl { get { return parentControl; } set { this.parentControl = value; } }
		public abstract void Build();
		public abstract void Show();
	}
}
