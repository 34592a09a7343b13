using System;
using System.Collections;
using System.Collections.Generic;

namespace Model.Data.Components
{
	/// <summary>
	/// Files attached to the case. Backends keep them in their storage.
	/// </summary>
	public abstract class AttachmentsComponent : IEnumerable<Attachment>, IEnumerable
	{
		public delegate void AttachmentEventHandler(Attachment attachment);
		public event AttachmentEventHandler AttachmentAdded;
		public event AttachmentEventHandler AttachmentUpdated;
		public event AttachmentEventHandler AttachmentDeleted;

		protected List<Attachment> attachments_ = new List<Attachment>();

		public abstract Attachment Add(Attachment attachment);
		public abstract void Delete(Attachment attachment);
		public abstract Attachment Update(Attachment attachment, string description);
		public abstract int Count { get; }
		public abstract void Commit();
		public abstract void Rollback();
		protected abstract IEnumerator<Attachment> GetCustomEnumerator();

		public IEnumerator<Attachment> GetEnumerator()
		{
			return GetCustomEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetCustomEnumerator();
		}

		protected void OnAttachmentAdded(Attachment attachment)
		{
			if (AttachmentAdded != null)
			{
				AttachmentAdded(attachment);
			}
		}

		protected void OnAttachmentUpdated(Attachment attachment)
		{
			if (AttachmentUpdated != null)
			{
				AttachmentUpdated(attachment);
			}
		}

		protected void OnAttachmentDeleted(Attachment attachment)
		{
			if (AttachmentDeleted != null)
			{
				AttachmentDeleted(attachment);
			}
		}
	}
}
