using System;
using Model.Data.Storage.Firebird;

namespace Model.Data.Components.Firebird
{
	/// <summary>
	/// Case details kept in the case database. GetCaseInfo returns the live object; every
	/// field changed on it is written at once.
	/// </summary>
	public class CaseInfoComponent : Model.Data.Components.CaseInfoComponent
	{
		private StorageModel model_ = null;
		private CaseInfo caseInfo_ = null;

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public void Reset()
		{
			if (caseInfo_ != null)
			{
				caseInfo_.Changed -= new CaseInfo.ChangedEventHandler(CaseInfo_Changed);
			}
			caseInfo_ = null;
		}

		public override CaseInfo GetCaseInfo()
		{
			if (caseInfo_ == null)
			{
				caseInfo_ = new CaseInfo();
				if (model_ != null)
				{
					FirebirdCaseWrapper.LoadCaseInfo(model_, caseInfo_);
				}
				caseInfo_.Changed += new CaseInfo.ChangedEventHandler(CaseInfo_Changed);
			}
			return caseInfo_;
		}

		public override void Update(CaseInfo info)
		{
			CaseInfo current = GetCaseInfo();
			if (info != current)
			{
				info.CopyTo(current);
			}
		}

		private void CaseInfo_Changed(CaseInfo info, string field)
		{
			if (model_ != null && model_.IsOpen)
			{
				FirebirdCaseWrapper.SetCaseInfoField(model_, field, info[field]);
			}
		}
	}
}
