using Model.Data;
using Model.Data.Storage.Firebird;

namespace Model.Algorithms.Firebird
{
  /// <summary>
  /// Class representing algorithm searching through tree and counting significant files and folders
  /// </summary>
  public class SubNodesCountAlgorithm : Algorithms.SubNodesCountAlgorithm
  {
    #region Fields
    protected bool isAborted_ = false;

    private StorageModel model_ = null;
    #endregion //Fields

    #region Constructing
    public SubNodesCountAlgorithm(StorageModel model)
    {
      model_ = model;
    } 
    #endregion //Constructing

    #region Methods

    #region Public

    #region Data Manipulation

    /// <summary>
    /// Execute algorithm 
    /// </summary>
    /// <param name="root">Root TreeItem to search</param>
    /// <returns>Significant subnodes count</returns>
    public override int Execute(TreeItem root)
    {
      // OnStarted is raised before the query so that every Started event is paired with the
      // Finished event raised in the finally block.
      OnStarted();
      try
      {
        return FirebirdCaseWrapper.GetSignificantSubItemsCount(model_, root);
      }
      finally
      {
        // This runs even when the count query throws, so listeners always see the algorithm
        // finish.
        OnFinished();
      }
    }

    /// <summary>
    /// This replaces the model used by later Execute calls; a call already in progress keeps the
    /// model it started with.
    /// </summary>
    public void SetModel(StorageModel model)
    {
      model_ = model;
    }

    #endregion //Data Manipulation

    /// <summary>
    /// Abort algorithm execution and raise Aborted event
    /// </summary>
    public override void Abort()
    {
      // The flag is only set here and is not checked by Execute, which runs one blocking count
      // call.
      isAborted_ = true;
      OnAborted();
    }
    #endregion //Public

    #endregion //Methods
  }
}
