namespace RennoVia.Controls
{
	/// <summary>
	/// Direction in which <see cref="StreamTextView.SearchNext"/> moves through the hits. Each
	/// spelling of a direction has that direction's value.
	/// </summary>
	public enum SearchDirection
	{
		Down = 0,
		Forward = Down,
		Next = Down,

		Up = 1,
		Backward = Up,
		Previous = Up
	}

	/// <summary>
	/// What a stream view searches for: text or hex bytes.
	/// </summary>
	public enum TypeSearch
	{
		Text = 0,
		Hex = 1
	}

	/// <summary>
	/// How a stream view writes the byte values.
	/// </summary>
	public enum BytesView
	{
		Hexadecimal = 0,
		Decimal = 1
	}

	/// <summary>
	/// Which area a mouse selection in the hex view started in.
	/// </summary>
	public enum CurrentSelection
	{
		None = 0,
		HexStart = 1,
		BinaryStart = 2,
		PositionStart = 3
	}
}
