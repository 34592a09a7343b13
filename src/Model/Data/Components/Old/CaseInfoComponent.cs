using System;

namespace Model.Data.Components.Old
{
	/// <summary>
	/// Case details of an old-format case, kept in memory for the session.
	/// </summary>
	public class CaseInfoComponent : Model.Data.Components.CaseInfoComponent
	{
		private CaseInfo caseInfo_ = new CaseInfo();

		public override CaseInfo GetCaseInfo()
		{
			return caseInfo_;
		}

		public override void Update(CaseInfo info)
		{
			if (info != caseInfo_)
			{
				info.CopyTo(caseInfo_);
			}
		}
	}
}
