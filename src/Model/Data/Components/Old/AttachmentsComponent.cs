/*
 * Attachment list that supports only adding to an in-memory list and enumerating it; the other
 * members throw NotSupportedException. When a storage model is set, enumeration goes through
 * AttachmentsEnumerator over the same list; otherwise it uses the list's own enumerator.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Model.Data.Components.Old
{
	public class AttachmentsComponent : Model.Data.Components.AttachmentsComponent
	{
		protected Model.Data.Storage.Old.StorageModel model_;

		public AttachmentsComponent(Model.Data.Storage.Old.StorageModel model)
		{
			this.model_ = model;
		}
		
		public override Model.Data.Attachment Add(Model.Data.Attachment attachment)
		{
			// No duplicate check; the base added event fires after the list is updated.
			attachments_.Add(attachment);
			base.OnAttachmentAdded(attachment);
			return attachment;
		}

		public override void Delete(Model.Data.Attachment attachment)
		{
			throw new NotSupportedException();
		}

		public override Model.Data.Attachment Update(Model.Data.Attachment attachment, string description)
		{
			throw new NotSupportedException();
		}

		protected override System.Collections.Generic.IEnumerator<Model.Data.Attachment> GetCustomEnumerator()
		{
			if (this.model_ != null)
			{
				// The enumerator keeps the same list object, so attachments added during
				// enumeration become visible to it.
				return new AttachmentsEnumerator(this.model_, ref this.attachments_);
			}
			else
			{
				return this.attachments_.GetEnumerator();
			}
		}

		public override int Count
		{
			get { throw new NotSupportedException(); }
		}

		public override void Commit()
		{
			throw new NotSupportedException();
		}

		public override void Rollback()
		{
			throw new NotSupportedException();
		}

		public void SetModel(Model.Data.Storage.Old.StorageModel model)
		{
			this.model_ = model;
		}
	}

	public class AttachmentsEnumerator : IEnumerator<Attachment>
	{
		List<Attachment> list_;
		Model.Data.Storage.Old.StorageModel model_;
		private int currentPosition_ = -1;

		public AttachmentsEnumerator(Model.Data.Storage.Old.StorageModel model, ref List<Attachment> children)
		{
			model_ = model;
			list_ = children;
		}

		#region IEnumerator<Attachment> Members

		public Attachment Current
		{
			get { return list_[currentPosition_]; }
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		#region IEnumerator Members

		object IEnumerator.Current
		{
			get { return this.Current; }
		}

		/// <summary>
		/// Advances first, then reports whether the position lies inside the list; an empty list
		/// returns false at once. Current is valid only after MoveNext returns true, and at
		/// position -1 it throws.
		/// </summary>
		public bool MoveNext()
		{
			bool res = false;

			currentPosition_++;
			if (list_.Count == 0)
			{
				return false;
			}

			if (currentPosition_ < list_.Count)
			{
				res = true;
			}
			return res;
		}

		public void Reset()
		{
			currentPosition_ = -1;
		}

		#endregion
	}
}
