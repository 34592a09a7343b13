namespace Model.Data
{
	/// <summary>
	/// Kind of data an item or cell holds. Names spelled two ways share one value.
	/// </summary>
	public enum DataType
	{
		Undefined = 0,
		None,
		Unknown,
		Variant,
		Text,
		TYPE_STRING = Text,
		String,
		MailText,
		RtfText,
		Rtf = RtfText,
		RtfType = RtfText,
		StartRtfSignature,
		Integer,
		TYPE_NUMBER = Integer,
		Numeric,
		Logical,
		Double,
		DateTime,
		TYPE_TICK = DateTime,
		Image,
		Img = Image,
		Graphics = Image,
		TYPE_IMAGE = Image,
		Binary,
		TYPE_FILE = Binary,
		BinaryDelete,
		Hex,
		StreamReference,
		StartStreamSignature,
		Reference,
		Member,
		TYPE_CODE,
		Line,
		// The RTF view's name for a rich-text cell (RTFViewTabPage shows a Cell value as RTF).
		Cell = RtfText,
	}
}
