using System;
using Model.Data.Storage;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Session of an import plug-in (type IMAGE): it reads the backup the user chose and adds its
	/// data to the case under a new device node.
	/// </summary>
	public class ImportSession : SourceSession
	{
		public class Summary
		{
			public string BackupType = string.Empty;
			public string SourcePath = string.Empty;
		}

		private ImportPlugin plugin_;
		private Summary summary_ = new Summary();

		public ImportSession(IStorageModel model, PluginInfo pInfo, bool pluginLog, bool serialLog)
			: base(model, pInfo, pluginLog, serialLog)
		{
			plugin_ = new ImportPlugin(pluginCore_, core_);
			summary_.BackupType = pInfo.Name;
		}

		public ImportPlugin Plugin
		{
			get { return plugin_; }
		}

		public Summary SummaryInfo
		{
			get { return summary_; }
		}

		/// <summary>
		/// Initialize, Import, Deinitialize. Any failure ends the session with Failed (or Aborted)
		/// instead of Finished.
		/// </summary>
		public override void Execute()
		{
			try
			{
				int result = plugin_.Initialize();
				if (ResultSuccess == result)
				{
					result = plugin_.Import();
				}
				// The status is read before Deinitialize, which may reset it.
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
