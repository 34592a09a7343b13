namespace Model.Data
{
	/// <summary>
	/// Name, version and web site of the program, printed in reports.
	/// </summary>
	public class ProductInfo
	{
		public string ProductName = string.Empty;
		public string ProductVersion = string.Empty;
		public string ProductSite = string.Empty;
	}
}
