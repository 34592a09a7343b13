using System;

namespace Model.Data.Link2
{
	/// <summary>
	/// A sender or recipient of a message: Direction "Incoming" for the sender, anything else for a
	/// recipient.
	/// </summary>
	public class MessageNumber : ICloneable
	{
		private int id_ = -1;
		private int idMessage_ = -1;
		private int idNumber_ = -1;
		private string rawNumber_ = string.Empty;
		private string direction_ = string.Empty;

		public int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public int ID_Message
		{
			get { return idMessage_; }
			set { idMessage_ = value; }
		}

		/// <summary>
		/// ID of the short number.
		/// </summary>
		public int ID_Number
		{
			get { return idNumber_; }
			set { idNumber_ = value; }
		}

		public string RawNumber
		{
			get { return rawNumber_; }
			set { rawNumber_ = value; }
		}

		public string Direction
		{
			get { return direction_; }
			set { direction_ = value; }
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
