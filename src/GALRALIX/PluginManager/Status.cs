namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Outcome of a plug-in session step: what was done, what came of it and what the user can
	/// do. Each is a resource key or plain text.
	/// </summary>
	public class Status
	{
		private string action_;
		private string result_;
		private string advice_;

		public Status(string action, string result, string advice)
		{
			action_ = action;
			result_ = result;
			advice_ = advice;
		}

		public string Action
		{
			get { return action_; }
		}

		public string Result
		{
			get { return result_; }
		}

		public string Advice
		{
			get { return advice_; }
		}
	}
}
