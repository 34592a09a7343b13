using System;
using Model.Data.Storage;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Session of a stick plug-in (type CSI): for each chosen stick base it acquires the base into
	/// the case and/or deletes it from the stick. The base in work is handed to the plug-in as the
	/// source path.
	/// </summary>
	public class StickSession : SourceSession
	{
		private StickPlugin plugin_;
		private StickBaseInfo[] bases_ = new StickBaseInfo[0];
		private StickBaseInfo currentBase_;
		private bool needAcquire_;
		private bool needDelete_;

		public StickSession(IStorageModel model, PluginInfo pInfo, bool pluginLog, bool serialLog)
			: base(model, pInfo, pluginLog, serialLog)
		{
			plugin_ = new StickPlugin(pluginCore_, core_);
			RequestSourcePath += new RequestSourcePathEventHandler(OnRequestBasePath);
		}

		public StickPlugin Plugin
		{
			get { return plugin_; }
		}

		public StickBaseInfo[] Bases
		{
			get { return bases_; }
			set { bases_ = value; }
		}

		/// <summary>
		/// Base the plug-in is working on.
		/// </summary>
		public StickBaseInfo CurrentBase
		{
			get { return currentBase_; }
		}

		public bool NeedAcquire
		{
			get { return needAcquire_; }
			set { needAcquire_ = value; }
		}

		public bool NeedDelete
		{
			get { return needDelete_; }
			set { needDelete_ = value; }
		}

		private void OnRequestBasePath(ref string path, ref string name, ref string extension)
		{
			name = currentBase_.Path;
			path = System.IO.Path.GetDirectoryName(currentBase_.Path) + System.IO.Path.DirectorySeparatorChar;
			extension = System.IO.Path.GetExtension(currentBase_.Path);
		}

		/// <summary>
		/// Initialize, then per base Aquare and/or Delete, then Deinitialize. Each step raises
		/// Succeeded or Failed; an abort or a failed Initialize ends the session without Finished.
		/// </summary>
		public override void Execute()
		{
			try
			{
				int result = plugin_.Initialize();
				if (ResultSuccess != result)
				{
					Status status = GetStatus();
					plugin_.Deinitialize();
					if (ResultAborted == result)
					{
						OnSessionAborted(status);
					}
					else
					{
						OnSessionFatal(status);
					}
					return;
				}

				foreach (StickBaseInfo info in bases_)
				{
					currentBase_ = info;
					if (needAcquire_)
					{
						result = plugin_.Aquare();
						if (ResultAborted == result)
						{
							break;
						}
						OnResult(result);
					}
					if (needDelete_)
					{
						result = plugin_.Delete();
						if (ResultAborted == result)
						{
							break;
						}
						OnResult(result);
					}
				}

				Status abortStatus = (ResultAborted == result) ? GetStatus() : null;
				plugin_.Deinitialize();

				if (abortStatus != null)
				{
					OnSessionAborted(abortStatus);
				}
				else
				{
					OnSessionFinished();
				}
			}
			catch (Exception ex)
			{
				OnSessionFatal(GetStatus(ex));
			}
		}
	}
}
