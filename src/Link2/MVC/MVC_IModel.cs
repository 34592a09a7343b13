using System.Collections.Generic;

using Model.Data.Link2;

namespace Link2.MVC
{
    /// <summary>
    /// Listener of an MVC_Model: told when a workspace is created, opened, closed or changed, and
    /// when the data of a view has been loaded.
    /// </summary>
    public interface MVC_IModel
    {
        void IModel_OnWorkspaceCreated ( );
        void IModel_OnWorkspaceOpened ( );
        void IModel_OnWorkspaceClosed ( );
        void IModel_OnWorkspaceChanged ( List<DSCase> cases );
        void IModel_TimeLineDataLoaded ( List<DSCase> cases );
        void IModel_GraphDataLoaded ( List<DSCase> cases, List<ShortNumber> shortNumbers, bool allData );
        void IModel_StatisticsDataLoaded ( List<DSCase> cases, List<ShortNumber> shortNumbers );
        void IModel_DetailsDataLoaded ( DetailsData data );
    }
}
