using Model.Data;
using Model.Data.Storage;

namespace GALRALIX.WizardBurn
{
	/// <summary>
	/// What the burn wizard's pages reach as Common: the program's shared objects they use.
	/// </summary>
	public static class Common
	{
		public static IStorageModel Model
		{
			get { return GALRALIX.Common.Model; }
		}

		public static ResourceManager ResourceManager
		{
			get { return GALRALIX.Common.ResourceManager; }
		}

		public static ServiceEnum Service
		{
			get { return GALRALIX.Common.Service; }
		}

		public static WizardBurnManager WizardBurnManager
		{
			get { return GALRALIX.Common.WizardBurnManager; }
		}
	}
}
