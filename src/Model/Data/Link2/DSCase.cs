using System.Collections.Generic;

namespace Model.Data.Link2
{
	/// <summary>
	/// One case file brought into a Link2 workspace: its path and hashes, its case information and
	/// one acquisition session per device node.
	/// </summary>
	public class DSCase
	{
		private int id_ = -1;
		private string filePath_ = string.Empty;
		private CaseInfo caseInfo_ = null;
		private Hashes hashes_ = new Hashes();
		private List<AcquisitionSession> sessions_ = new List<AcquisitionSession>();

		public int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public string FilePath
		{
			get { return filePath_; }
			set { filePath_ = value; }
		}

		public CaseInfo CaseInfo
		{
			get { return caseInfo_; }
			set { caseInfo_ = value; }
		}

		public Hashes Hashes
		{
			get { return hashes_; }
			set { hashes_ = value; }
		}

		public List<AcquisitionSession> Sessions
		{
			get { return sessions_; }
		}
	}
}
