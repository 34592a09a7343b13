using System.Collections.Generic;

namespace Model.Data.Link2
{
	/// <summary>
	/// The contacts, calls and messages picked for the details view.
	/// </summary>
	public class DetailsData
	{
		private List<Contact> contacts_ = new List<Contact>();
		private List<CallHistory> callHistory_ = new List<CallHistory>();
		private List<Message> messages_ = new List<Message>();

		public List<Contact> Contacts
		{
			get { return contacts_; }
		}

		public List<CallHistory> CallHistory
		{
			get { return callHistory_; }
		}

		public List<Message> Messages
		{
			get { return messages_; }
		}
	}
}
