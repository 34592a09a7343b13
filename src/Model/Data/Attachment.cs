using System;
using System.IO;

namespace Model.Data
{
	/// <summary>
	/// A file attached to the case, with its description. Its content is read through ToStream.
	/// </summary>
	public class Attachment
	{
		protected int id_;
		protected string fileName_;
		protected string description_;
		protected byte[] data_;
		protected DateTime creationTime_;
		protected Properties properties_ = new Properties();

		public Attachment(int id, string fileName, string description, byte[] data, DateTime creationTime)
		{
			id_ = id;
			fileName_ = fileName;
			description_ = description == null ? string.Empty : description;
			data_ = data == null ? new byte[0] : data;
			creationTime_ = creationTime;
		}

		/// <summary>
		/// Reads the file at path into a new attachment named after the file.
		/// </summary>
		public Attachment(string path, string description)
			: this(-1, System.IO.Path.GetFileName(path), description, File.ReadAllBytes(path), DateTime.Now)
		{
		}

		public virtual int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public virtual string FileName
		{
			get { return fileName_; }
		}

		public virtual string Description
		{
			get { return description_; }
			set { description_ = value; }
		}

		public virtual string CreationTime
		{
			get { return creationTime_.ToString(); }
		}

		public DateTime CreationDateTime
		{
			get { return creationTime_; }
		}

		public virtual string FileSize
		{
			get { return data_.LongLength.ToString(); }
		}

		public virtual Properties Properties
		{
			get { return properties_; }
		}

		public byte[] Data
		{
			get { return data_; }
		}

		public virtual Stream ToStream()
		{
			return new MemoryStream(data_, false);
		}

		public override string ToString()
		{
			return fileName_;
		}
	}
}
