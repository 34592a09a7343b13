using System;
using Model.Data.Storage;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Session of a SIM-cloner plug-in (type SIMCLONER). The plug-in takes the source and target
	/// cards through the source and target requests and asks the source card's PIN; Initialize
	/// opens and reads the source, Execute writes the target. It has the import plug-in's entry
	/// points.
	/// </summary>
	public class SimClonerSession : SourceSession
	{
		private ImportPlugin plugin_;

		public SimClonerSession(IStorageModel model, PluginInfo pInfo, bool pluginLog, bool serialLog)
			: base(model, pInfo, pluginLog, serialLog)
		{
			plugin_ = new ImportPlugin(pluginCore_, core_);
		}

		public ImportPlugin Plugin
		{
			get { return plugin_; }
		}

		public override void Execute()
		{
			try
			{
				int result = plugin_.Initialize();
				if (ResultSuccess == result)
				{
					result = plugin_.Import();
				}
				Status status = (ResultSuccess == result) ? null : GetStatus();
				plugin_.Deinitialize();

				if (ResultSuccess == result)
				{
					OnSessionFinished();
				}
				else if (ResultAborted == result)
				{
					OnSessionAborted(status);
				}
				else
				{
					OnSessionFailed(status);
				}
			}
			catch (Exception ex)
			{
				OnSessionFatal(GetStatus(ex));
			}
		}
	}
}
