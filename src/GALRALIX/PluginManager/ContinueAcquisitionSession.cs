using System;
using System.Collections.Generic;
using Model.Data;
using Model.Data.Storage;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Resumes partial acquisitions: each saved partial binary node under the chosen device is
	/// handed back to the first feature able to continue, which appends the missing data to it.
	/// </summary>
	public class ContinueAcquisitionSession : BaseSession
	{
		private Feature processedFeature_;
		private List<TreeItem> contAcqNodes_ = new List<TreeItem>();

		public ContinueAcquisitionSession(IStorageModel model, PluginInfo pInfo, bool pluginLog, bool serialLog)
			: base(model, pInfo, pluginLog, serialLog)
		{
		}

		public Feature ProcessedFeature
		{
			get { return processedFeature_; }
		}

		/// <summary>
		/// Partial nodes to resume; set before Execute.
		/// </summary>
		public List<TreeItem> ContAcqNodes
		{
			get { return contAcqNodes_; }
			set { contAcqNodes_ = value; }
		}

		/// <summary>
		/// The partial binaries among and under the nodes to resume (those the plug-in marked with
		/// INodeWrapper.PartialAcquisitionProperty = "1").
		/// </summary>
		private List<TreeItem> GetPartialBinaries()
		{
			List<TreeItem> result = new List<TreeItem>();
			foreach (TreeItem node in contAcqNodes_)
			{
				CollectPartialBinaries(node, result);
			}
			return result;
		}

		private static void CollectPartialBinaries(TreeItem node, List<TreeItem> result)
		{
			if (node == null)
			{
				return;
			}
			if (node is Binary)
			{
				if (node.Properties[INodeWrapper.PartialAcquisitionProperty] == "1")
				{
					result.Add(node);
				}
				return;
			}
			if (node is Table)
			{
				return;
			}
			foreach (AbstractItemModel child in node)
			{
				CollectPartialBinaries(child as TreeItem, result);
			}
		}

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

				Feature continueFeature = null;
				foreach (Feature feature in Plugin.Features)
				{
					if (feature.IsContinueAcquisition)
					{
						continueFeature = feature;
						break;
					}
				}

				if (continueFeature != null)
				{
					foreach (TreeItem node in GetPartialBinaries())
					{
						processedFeature_ = continueFeature;
						result = continueFeature.ContinueAcquire(currentModel_, node);
						if (ResultAborted == result)
						{
							break;
						}
						OnResult(result);
					}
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
