using System;
using System.Collections;

namespace RennoVia.Controls.Common
{
	/// <summary>
	/// A collection base that reports every change: after an item is inserted or removed and after
	/// the collection is cleared.
	/// </summary>
	public class CollectionWithEvents : CollectionBase
	{
		public delegate void CollectionChangeHandler(int index, object value);

		public event EventHandler Cleared;
		public event CollectionChangeHandler Inserted;
		public event CollectionChangeHandler Removed;

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			if (this.Cleared != null)
				this.Cleared(this, EventArgs.Empty);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (this.Inserted != null)
				this.Inserted(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (this.Removed != null)
				this.Removed(index, value);
		}
	}
}
