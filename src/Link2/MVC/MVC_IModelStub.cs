/*
 * Implements MVC_IModel with empty bodies, so every workspace and data-load callback returns at
 * once. It can be given wherever a listener is required but no reaction is wanted.
 */
using System.Collections.Generic;

using Model.Data.Link2;
using Model.Data.Storage.Link2;

namespace Link2.MVC
{
    public class MVC_IModelStub : MVC_IModel
    {

        #region MVC_IModel Members

        public void IModel_OnWorkspaceCreated ( )
        {
        }
        public void IModel_OnWorkspaceOpened ( )
        {
        }
        public void IModel_OnWorkspaceClosed ( )
        {
        }
        public void IModel_OnWorkspaceChanged ( List<DSCase> cases )
        {
        }
        public void IModel_TimeLineDataLoaded ( List<DSCase> cases )
        {
        }
        /// <summary>
        /// The allData flag and both lists are ignored like every other argument.
        /// </summary>
        public void IModel_GraphDataLoaded ( List<DSCase> cases, List<ShortNumber> shortNumbers, bool allData )
        {
        }
        public void IModel_StatisticsDataLoaded ( List<DSCase> cases, List<ShortNumber> shortNumbers )
        {
        }
        public void IModel_DetailsDataLoaded ( DetailsData data )
        {
        }
        #endregion
    }
}
