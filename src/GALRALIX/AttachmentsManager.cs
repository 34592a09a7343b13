using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GALRALIX.GUI.MWF;
using GALRALIX.Logic;
using Model.Data;

namespace GALRALIX
{
	/// <summary>
	/// Adds, describes, deletes, opens and exports the attachments of the open case (its
	/// attachments component); the selected one is Common.Manager.SelectedAttachment.
	/// </summary>
	public class AttachmentsManager
	{
		/// <summary>
		/// With isNew asks for a file and a description and attaches it; otherwise edits the
		/// description of the selected attachment. Nothing changes when the dialog is cancelled.
		/// </summary>
		public void ShowAttachmentDialog(Form parent, bool isNew)
		{
			if (Common.Model == null || Common.Model.ReadOnlyMode)
			{
				return;
			}
			Attachment selected = Common.Manager.SelectedAttachment;
			if (!isNew && selected == null)
			{
				return;
			}
			using (AttachmentDialog dialog = isNew
				? new AttachmentDialog(true, string.Empty, string.Empty)
				: new AttachmentDialog(false, selected.FileName, selected.Description))
			{
				if (dialog.ShowDialog(parent) != DialogResult.OK)
				{
					return;
				}
				if (isNew)
				{
					AddAttachment(dialog.FileName, dialog.Description);
				}
				else
				{
					Common.Model.Components.Attachments.Update(selected, dialog.Description);
					Common.Model.IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Stores the file in the case; returns null when no file is given or it does not exist.
		/// </summary>
		public Attachment AddAttachment(string path, string description)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return null;
			}
			Attachment attachment = Common.Model.Components.Attachments.Add(new Attachment(path, description));
			Common.Model.IsDirty = true;
			return attachment;
		}

		public void DeleteAttachment(Attachment attachment)
		{
			if (attachment == null)
			{
				return;
			}
			Common.Model.Components.Attachments.Delete(attachment);
			if (Common.Manager.SelectedAttachment == attachment)
			{
				Common.Manager.SelectedAttachment = null;
			}
			Common.Model.IsDirty = true;
		}

		/// <summary>
		/// Writes the selected attachment's bytes to path.
		/// </summary>
		public void ExportFile(string path)
		{
			Attachment attachment = Common.Manager.SelectedAttachment;
			if (attachment == null)
			{
				return;
			}
			using (Stream source = attachment.ToStream())
			using (FileStream target = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				Utils.Utils.Copy(source, target);
			}
		}

		/// <summary>
		/// Writes the selected attachment to a temporary file under its own name and opens it
		/// with the program the system associates with it.
		/// </summary>
		public void OpenFile()
		{
			Attachment attachment = Common.Manager.SelectedAttachment;
			if (attachment == null)
			{
				return;
			}
			string folder = Path.Combine(Path.GetTempPath(), Path.Combine("GALRALIX", "Attachments"));
			Directory.CreateDirectory(folder);
			string fileName = Path.Combine(folder, Path.GetFileName(attachment.FileName));
			using (Stream source = attachment.ToStream())
			{
				FileProcess.OpenFile(fileName, source);
			}
		}

		public void ShowAttachmentProperties()
		{
			Attachment attachment = Common.Manager.SelectedAttachment;
			if (attachment == null)
			{
				return;
			}
			string text = string.Format("{0}: {1}\r\n{2}: {3}\r\n{4}: {5}\r\n{6}: {7}",
				Common.ResourceManager.GetString("AttachmentDialog.Properties.FileName"), attachment.FileName,
				Common.ResourceManager.GetString("AttachmentDialog.Properties.FileSize"), attachment.FileSize,
				Common.ResourceManager.GetString("AttachmentDialog.Properties.CreationTime"), attachment.CreationTime,
				Common.ResourceManager.GetString("AttachmentDialog.Properties.Description"), attachment.Description);
			MessageBox.Show(Manager.GUIFactory.MainForm, text, Common.ResourceManager.GetString("AttachmentDialog.Properties.Caption"),
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// The small picture shown beside an attachment in the list.
		/// </summary>
		public Image GetImage(Attachment attachment)
		{
			return Common.ResourceManager.GetImage("Attachment.ico");
		}
	}
}
