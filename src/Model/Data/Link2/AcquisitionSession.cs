using System.Collections.Generic;

namespace Model.Data.Link2
{
	/// <summary>
	/// What the Link2 parser of one phone family read from one device node: contacts, call
	/// history and messages.
	/// </summary>
	public class AcquisitionSession
	{
		private int id_ = -1;
		private int idCase_ = -1;
		private PluginIdEnum pluginId_ = PluginIdEnum.NONE;
		private string rootNodeName_ = string.Empty;
		private string timeStamp_ = string.Empty;
		private string myPhoneNumber_ = string.Empty;
		private bool checkedForTimeLine_ = true;
		private bool checkedForStatistics_ = true;

		public int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public int ID_Case
		{
			get { return idCase_; }
			set { idCase_ = value; }
		}

		public PluginIdEnum PluginId
		{
			get { return pluginId_; }
			set { pluginId_ = value; }
		}

		/// <summary>
		/// Title of the device node the session was read from.
		/// </summary>
		public string RootNodeName
		{
			get { return rootNodeName_; }
			set { rootNodeName_ = value; }
		}

		public string TimeStamp
		{
			get { return timeStamp_; }
			set { timeStamp_ = value; }
		}

		/// <summary>
		/// The phone number of the device itself (SIM card sessions).
		/// </summary>
		public string MyPhoneNumber
		{
			get { return myPhoneNumber_; }
			set { myPhoneNumber_ = value; }
		}

		public bool CheckedForTimeLine
		{
			get { return checkedForTimeLine_; }
			set { checkedForTimeLine_ = value; }
		}

		public bool CheckedForStatistics
		{
			get { return checkedForStatistics_; }
			set { checkedForStatistics_ = value; }
		}

		// Fields rather than properties: the parsers hand the lists on by ref.
		public List<Contact> Contacts = new List<Contact>();
		public List<CallHistory> CallHistory = new List<CallHistory>();
		public List<Message> Messages = new List<Message>();
	}
}
