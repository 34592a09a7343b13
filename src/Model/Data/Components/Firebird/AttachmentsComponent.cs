using System;
using System.Collections.Generic;
using Model.Data.Storage.Firebird;

namespace Model.Data.Components.Firebird
{
	/// <summary>
	/// Attachments kept in the case database, read on first use after a case is opened.
	/// Changes are written at once and saved with the case, so Commit and Rollback have
	/// nothing of their own to do.
	/// </summary>
	public class AttachmentsComponent : Model.Data.Components.AttachmentsComponent
	{
		private StorageModel model_ = null;
		private bool loaded_ = false;

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public void Reset()
		{
			attachments_.Clear();
			loaded_ = false;
		}

		private void Load()
		{
			if (!loaded_ && model_ != null && model_.IsOpen)
			{
				loaded_ = true;
				attachments_.AddRange(FirebirdCaseWrapper.LoadAttachments(model_));
			}
		}

		public override Attachment Add(Attachment attachment)
		{
			Load();
			if (attachment.ID < 0)
			{
				attachment.ID = model_.NextId();
			}
			FirebirdCaseWrapper.InsertAttachment(model_, attachment);
			attachments_.Add(attachment);
			OnAttachmentAdded(attachment);
			return attachment;
		}

		public override void Delete(Attachment attachment)
		{
			Load();
			FirebirdCaseWrapper.DeleteAttachment(model_, attachment);
			attachments_.Remove(attachment);
			OnAttachmentDeleted(attachment);
		}

		public override Attachment Update(Attachment attachment, string description)
		{
			Load();
			attachment.Description = description;
			FirebirdCaseWrapper.UpdateAttachment(model_, attachment);
			OnAttachmentUpdated(attachment);
			return attachment;
		}

		public override int Count
		{
			get
			{
				Load();
				return attachments_.Count;
			}
		}

		public override void Commit()
		{
		}

		public override void Rollback()
		{
		}

		protected override IEnumerator<Attachment> GetCustomEnumerator()
		{
			Load();
			return new List<Attachment>(attachments_).GetEnumerator();
		}
	}
}
