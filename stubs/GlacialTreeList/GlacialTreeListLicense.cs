// Stand-in for the licence holder of the commercial GlacialTreeList library (not served). The tree lists
// pass RegistrationCode to GlacialTreeList.Register, which only keeps it; nothing checks it.
namespace GlacialComponents.Controls.GlacialTreeList
{
	public static class GlacialTreeListLicense
	{
		public static readonly string RegistrationCode = "GLACIAL-TREELIST-REGISTRATION-CODE-PLACEHOLDER";
	}
}
