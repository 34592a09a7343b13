using System;
using Model.Data.Storage.Firebird;

namespace Model.Algorithms.Firebird
{
	/// <summary>
	/// Tree algorithms over a case of the main storage.
	/// </summary>
	public class AlgorithmsCollection : Model.Algorithms.AlgorithmsCollection
	{
		private StorageModel model_ = null;
		private SearchItemByIdAlgorithm searchItemById_ = new SearchItemByIdAlgorithm();
		private SubNodesCountAlgorithm subNodesCount_ = new SubNodesCountAlgorithm(null);
		private SearchContinueAcqNodesAlgorithm searchContinueAcqNodes_ = new SearchContinueAcqNodesAlgorithm();

		public void SetModel(StorageModel model)
		{
			model_ = model;
			subNodesCount_.SetModel(model);
		}

		public override Model.Algorithms.SearchItemByIdAlgorithm SearchItemByIdAlgorithm
		{
			get { return searchItemById_; }
		}

		public override Model.Algorithms.SubNodesCountAlgorithm SubNodesCountAlgorithm
		{
			get { return subNodesCount_; }
		}

		public override Model.Algorithms.SearchContinueAcqNodesAlgorithm SearchContinueAcqNodesAlgorithm
		{
			get { return searchContinueAcqNodes_; }
		}
	}
}
