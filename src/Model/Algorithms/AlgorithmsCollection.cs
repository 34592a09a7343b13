using System;

namespace Model.Algorithms
{
	/// <summary>
	/// Algorithms that run over the tree of one storage model.
	/// </summary>
	public abstract class AlgorithmsCollection
	{
		public abstract SearchItemByIdAlgorithm SearchItemByIdAlgorithm { get; }
		public abstract SubNodesCountAlgorithm SubNodesCountAlgorithm { get; }
		public abstract SearchContinueAcqNodesAlgorithm SearchContinueAcqNodesAlgorithm { get; }
	}
}
