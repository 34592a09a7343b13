namespace RennoVia.Controls
{
	/// <summary>
	/// Kind of a message shown in a <see cref="MessageListBox"/>. Plug-ins send these numbers, so
	/// the values must not change; each spelling of a kind has that kind's value.
	/// </summary>
	public enum ParseMessageType
	{
		None = 0,
		NONE = None,

		Info = 1,

		Success = 2,

		Error = 3,
		ERROR = Error,

		Failed = 4,
		failed = Failed,

		Default = 5
	}
}
