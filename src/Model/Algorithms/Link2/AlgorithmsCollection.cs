using System;

namespace Model.Algorithms.Link2
{
	/// <summary>
	/// Tree algorithms of a Link2 workspace; with no case tree they only ever see an empty root.
	/// </summary>
	public class AlgorithmsCollection : Model.Algorithms.AlgorithmsCollection
	{
		private SearchItemByIdAlgorithm searchItemById_ = new SearchItemByIdAlgorithm();
		private SubNodesCountAlgorithm subNodesCount_ = new SubNodesCountAlgorithm();
		private SearchContinueAcqNodesAlgorithm searchContinueAcqNodes_ = new SearchContinueAcqNodesAlgorithm();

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
