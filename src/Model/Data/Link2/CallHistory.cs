using System;

namespace Model.Data.Link2
{
	/// <summary>
	/// One call log entry. Duration is in seconds; the times are kept as the phone wrote them.
	/// </summary>
	public class CallHistory : ICloneable
	{
		private int id_ = -1;
		private int idAcquisition_ = -1;
		private int idNumber_ = -1;
		private string rawNumber_ = string.Empty;
		private string callType_ = string.Empty;
		private string timeStart_ = string.Empty;
		private string timeEnd_ = string.Empty;
		private int duration_ = 0;
		private ShortNumber shortNumber_ = null;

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

		/// <summary>
		/// Incoming, outgoing, missed ... as the phone names it.
		/// </summary>
		public string CallType
		{
			get { return callType_; }
			set { callType_ = value; }
		}

		public string TimeStart
		{
			get { return timeStart_; }
			set { timeStart_ = value; }
		}

		public string TimeEnd
		{
			get { return timeEnd_; }
			set { timeEnd_ = value; }
		}

		public int Duration
		{
			get { return duration_; }
			set { duration_ = value; }
		}

		public ShortNumber ShortNumber
		{
			get { return shortNumber_; }
			set { shortNumber_ = value; }
		}

		/// <summary>
		/// A copy with the same values; the short number is shared.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
