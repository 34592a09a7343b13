using System;

namespace Model.Utils
{
	/// <summary>
	/// Failure of a model operation. The message is a resource key (FormattedMessage); when a
	/// parameter is given, the looked-up text is a format string that takes it.
	/// </summary>
	public class ModelException : Exception
	{
		private string key_;
		private string param_;

		public ModelException(string key)
			: this(key, null)
		{
		}

		public ModelException(string key, string param)
			: base(key)
		{
			key_ = key;
			param_ = param;
		}

		public ModelException(string key, string param, Exception innerException)
			: base(key, innerException)
		{
			key_ = key;
			param_ = param;
		}

		public string FormattedMessage
		{
			get { return key_; }
		}

		public bool IsParametrized
		{
			get { return param_ != null; }
		}

		public string Param
		{
			get { return param_; }
		}
	}
}
