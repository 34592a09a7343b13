using System;
using Model.Data.Storage;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Acquisition from a connected device: connect, acquire each selected feature, disconnect.
	/// </summary>
	public class AcquisitionSession : BaseSession
	{
		private Feature processedFeature_;

		public AcquisitionSession(IStorageModel model, PluginInfo pInfo, bool pluginLog, bool serialLog)
			: base(model, pInfo, pluginLog, serialLog)
		{
		}

		/// <summary>
		/// Feature being acquired; the Succeeded and Failed handlers read it.
		/// </summary>
		public Feature ProcessedFeature
		{
			get { return processedFeature_; }
		}

		/// <summary>
		/// A failed Connect (no device, wrong PIN) or an abort ends the session with Fatal or
		/// Aborted; a failed feature raises Failed and the next feature is acquired.
		/// </summary>
		public override void Execute()
		{
			try
			{
				int result = Plugin.Connect();
				if (ResultSuccess != result)
				{
					Status status = GetStatus();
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

				foreach (Feature feature in Plugin.Features)
				{
					if (!feature.Selected)
					{
						continue;
					}
					processedFeature_ = feature;
					result = feature.Acquire();
					if (ResultAborted == result)
					{
						break;
					}
					OnResult(result);
				}

				Status abortStatus = (ResultAborted == result) ? GetStatus() : null;
				Plugin.Disconnect();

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
