// Stand-in for Elegant.Auxilary.CollectionWithEvents from the commercial Elegant grid library (not served):
// a list that raises CollectionChanged after every add, insert, remove and clear. The grid's column and
// sort-rule collections derive from it.
using System.Collections;
using System.ComponentModel;

namespace Elegant.Auxilary
{
	public class CollectionWithEvents : CollectionBase
	{
		public event CollectionChangeEventHandler CollectionChanged;

		protected virtual void OnCollectionChanged(CollectionChangeEventArgs e)
		{
			if (CollectionChanged != null)
				CollectionChanged(this, e);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, value));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Remove, value));
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Refresh, newValue));
		}

		protected override void OnClearComplete()
		{
			OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
		}
	}
}
