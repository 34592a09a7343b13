using System;
using Model.Data.Storage;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Session of a SIM-cloner plug-in (type SIMCLONER). The plug-in takes the source and target
	/// cards through the source and target requests and asks the source card's PIN; Initialize
	/// opens and reads the source, Execute writes the target. It has the import plug-in's entry
	/// points, and runs them as an import session does.
	/// </summary>
	public class SimClonerSession : ImportSession
	{
		public SimClonerSession(IStorageModel model, PluginInfo pInfo, bool pluginLog, bool serialLog)
			: base(model, pInfo, pluginLog, serialLog)
		{
		}
	}
}
