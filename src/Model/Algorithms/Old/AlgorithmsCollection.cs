using System;
using Model.Data.Storage.Old;

namespace Model.Algorithms.Old
{
	/// <summary>
	/// Tree algorithms over an old-format case; they walk the in-memory tree.
	/// </summary>
	public class AlgorithmsCollection : Model.Algorithms.AlgorithmsCollection
	{
		private StorageModel model_ = null;
		private SearchItemByIdAlgorithm searchItemById_ = new SearchItemByIdAlgorithm();
		private SubNodesCountAlgorithm subNodesCount_ = new SubNodesCountAlgorithm();
		private SearchContinueAcqNodesAlgorithm searchContinueAcqNodes_ = new SearchContinueAcqNodesAlgorithm();

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public override SearchItemByIdAlgorithm SearchItemByIdAlgorithm
		{
			get { return searchItemById_; }
		}

		public override SubNodesCountAlgorithm SubNodesCountAlgorithm
		{
			get { return subNodesCount_; }
		}

		public override SearchContinueAcqNodesAlgorithm SearchContinueAcqNodesAlgorithm
		{
			get { return searchContinueAcqNodes_; }
		}
	}
}
