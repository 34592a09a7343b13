using System;
using System.Collections.Generic;

namespace Model.Data.Link2
{
	/// <summary>
	/// One SMS, MMS or e-mail with its numbers. IsSimMessage is 1 for a message kept on the SIM.
	/// </summary>
	public class Message : ICloneable
	{
		private int id_ = -1;
		private int idAcquisition_ = -1;
		private string headerText_ = string.Empty;
		private string text_ = string.Empty;
		private string timeCreated_ = string.Empty;
		private string timeReceived_ = string.Empty;
		private string timeSent_ = string.Empty;
		private string messageFolder_ = string.Empty;
		private string messageType_ = string.Empty;
		private string status_ = string.Empty;
		private int isSimMessage_ = 0;
		private List<MessageNumber> numbers_ = new List<MessageNumber>();

		public int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public int ID_Acquisition
		{
			get { return idAcquisition_; }
			set { idAcquisition_ = value; }
		}

		public string HeaderText
		{
			get { return headerText_; }
			set { headerText_ = value; }
		}

		public string Text
		{
			get { return text_; }
			set { text_ = value; }
		}

		public string TimeCreated
		{
			get { return timeCreated_; }
			set { timeCreated_ = value; }
		}

		public string TimeReceived
		{
			get { return timeReceived_; }
			set { timeReceived_ = value; }
		}

		public string TimeSent
		{
			get { return timeSent_; }
			set { timeSent_ = value; }
		}

		public string MessageFolder
		{
			get { return messageFolder_; }
			set { messageFolder_ = value; }
		}

		/// <summary>
		/// Inbox, sent, draft, incoming ... as the phone names it.
		/// </summary>
		public string MessageType
		{
			get { return messageType_; }
			set { messageType_ = value; }
		}

		public string Status
		{
			get { return status_; }
			set { status_ = value; }
		}

		public int IsSimMessage
		{
			get { return isSimMessage_; }
			set { isSimMessage_ = value; }
		}

		public List<MessageNumber> Numbers
		{
			get { return numbers_; }
		}

		/// <summary>
		/// A copy with the same values and its own list of the same numbers, so numbers added to or
		/// cleared from the copy do not touch the original's list.
		/// </summary>
		public object Clone()
		{
			Message copy = (Message)MemberwiseClone();
			copy.numbers_ = new List<MessageNumber>(numbers_);
			return copy;
		}
	}
}
