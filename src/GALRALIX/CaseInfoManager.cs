/*
 * Tracks whether case information is still pending after a database is created. Each model switch
 * re-attaches the database-created handler to the current model. That handler clears the saved
 * flag, and CheckSaveState then shows the case-info dialog once.
 */
namespace GALRALIX {
  using WizardCaseInfo;

  public class CaseInfoManager {
    private bool isSaved = true;

    public CaseInfoManager() {
      Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
    }

    private void Common_ModelSwitched(Model.Data.Storage.IStorageModel model) {
      // Detaching first keeps the handler from being attached twice to the same model.
      Unhook();
      Hook();
    }

    private void Hook() {
      Common.Model.DatabaseCreated += new Model.Data.Storage.IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
    }

    private void Unhook() {
      Common.Model.DatabaseCreated -= new Model.Data.Storage.IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
    }

    private void Model_DatabaseCreated(string filename) {
      isSaved = false;
    }


    public void ChangeSavedState(bool value) {
      isSaved = value;
    }

    public void CheckSaveState() {
      if(!isSaved) {
        CaseInfoForm caseInfo = new CaseInfoForm();
        caseInfo.ShowDialog();
        isSaved = true;
      }
      
    }
  }
}
