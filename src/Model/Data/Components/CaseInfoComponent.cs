using System;

namespace Model.Data.Components
{
	/// <summary>
	/// The case details of the open case. GetCaseInfo returns the live object; changes made
	/// to it are kept by the backend.
	/// </summary>
	public abstract class CaseInfoComponent
	{
		public abstract CaseInfo GetCaseInfo();

		/// <summary>
		/// Stores the given details as the case's details.
		/// </summary>
		public abstract void Update(CaseInfo info);
	}
}
