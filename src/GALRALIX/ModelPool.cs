/*
 * Keeps the application's list of storage models, with list_[0] as the active one, and builds
 * models of two kinds, Old or Firebird. Each kind gets its own algorithms collection, component
 * factory, components and services. New creates a model by type and appends it. Open picks the
 * kind from the file extension, replaces the passed model when its kind doesn't match, then asks
 * that model's updater before opening. ModelSwitched is raised whenever the active model is set or
 * replaced. The static fields are overwritten by every creation, so they always describe the most
 * recently created model.
 */
using Model.Algorithms;
using Model.Algorithms.Firebird;
using Model.Algorithms.Old;
using Model.Data;
using Model.Data.Components;
using Model.Data.Components.Firebird;
using Model.Data.Components.Old;
using Model.Data.Storage;
using Model.Data.Storage.Factory;
using Model.Data.Storage.Firebird;
using Model.Data.Storage.Firebird.Factory;
using Model.Data.Storage.Old;
using Model.Data.Storage.Old.Factory;
using Model.Services;
using Model.Services.Firebird;
using Model.Services.Old;
using System;
using System.Collections.Generic;
using Common = GALRALIX.Common;

namespace GALRALIX
{
    public class ModelPool : Model.Data.Storage.ModelPool
    {

        /// <summary>
        /// Set only through ServiceOfModel and passed to every model created after that.
        /// </summary>
        private static ServiceEnum serviceOfModel_;

        private static Model.Algorithms.AlgorithmsCollection algrithmsCollection_;
        private static Model.Data.Storage.Factory.IComponentFactory componentFactory_;
        private static Model.Data.Components.Components storageComponents_;
        private static Model.Services.Services services_;

        /// <summary>
        /// Creates a new storage model and places it onto the list.
        /// If there is only one available model, it will be set as the default one.
        /// </summary>
        public override IStorageModel New(ModelTypes type)
        {
            IStorageModel created = null;

            // Any type other than Old, including Temporary, yields a Firebird model.
            if (ModelTypes.Old == type)
            {
                created = CreateOldModel();
            }
            else
            {
                created = CreateFirebirdModel();
            }

            list_.Add(created);

            // Only a model added to an empty list becomes active here; later models are appended
            // without a switch.
            if (list_.Count == 1)
            {
                OnModelSwitched(created);
            }

            // A temporary model (an acquisition with no case open) becomes the default case,
            // Case1, Case2, ... in the Cases folder, saved through Save As later.
            if (ModelTypes.Temporary == type)
            {
                Common.Manager.CreateDefaultCase = true;
                Common.Manager.OnCreateDefaultCase();
            }

            return created;
        }

        /// <summary>
        /// Open a storage model.
        /// The kind of model is chosen by the file extension; if the file is in an older
        /// format, the user is asked whether it should be updated before opening.
        /// </summary>
        public override bool Open(ref IStorageModel model, string path)
        {
            bool mustSwitchModels = false;
            // A model at any position but 0 is taken out here and appended again below, possibly
            // as its replacement. The active model at index 0 stays in place, and SwitchModel
            // replaces it there.
            if ((list_.Contains(model)) && (list_.IndexOf(model) != 0))
            {
                mustSwitchModels = true;
                list_.Remove(model);
            }

            // Any path that doesn't end with the main case-file extension opens as an Old model.
            if (!path.EndsWith(Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension")))
            {
                SwitchModel(ref model, ModelTypes.Old);
            }
            else
            {
                SwitchModel(ref model, ModelTypes.Firebird);
            }

            if (mustSwitchModels)
            {
                // The count is taken before appending, so a switch is raised only if the list was
                // empty.
                int listCount = list_.Count;
                list_.Add(model);

                if (listCount == 0)
                {
                    OnModelSwitched(model);
                }
            }

            // This check uses the updater of the model chosen above, so the model's kind must be
            // settled first. On a refusal or a declined update, false is returned without opening,
            // and the model stays in the list.
            if(!model.Services.Updater.CanUpdate(path))
            {
                System.Windows.Forms.MessageBox.Show(Common.ResourceManager.GetString("Model.Error.CannotUpdate"), Common.ResourceManager.GetString("Application.Name.Full"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            else if(model.Services.Updater.NeedToUpdate(path))
            {
                var dialogResult = System.Windows.Forms.MessageBox.Show(Common.ResourceManager.GetString("DBConverter.UpdateToLatestFormat.Question"), Common.ResourceManager.GetString("Application.Name.Full"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                {
                    model.Services.Updater.Run(path);
                }
                else
                {
                    return false;
                }
            }

            return model.Open(path);
        }

        /// <summary>
        /// Remove model from pool.
        /// </summary>
        /// <param name="model"></param>
        public override void Remove(IStorageModel model)
        {
            // OnModelRemoved is raised even when the model wasn't in the list, and removing
            // list_[0] raises no ModelSwitched.
            if (list_.Contains(model))
            {
                list_.Remove(model);
            }
            Common.OnModelRemoved(model);
        }

        /// <summary>
        /// Switch between models according to required model type.
        /// </summary>
        /// <param name="result">Model to switch; replaced by a new model of the required type if needed.</param>
        /// <param name="modelType">Firebird or Old model.</param>
        private void SwitchModel(ref IStorageModel result, ModelTypes modelType)
        {
            // Example: if result is list_[0] and is a Firebird model while Old is required, a new
            // Old model replaces it at index 0 and ModelSwitched fires. An Old model that is
            // already active is kept, but ModelSwitched still fires with it.
            IStorageModel active = list_.Count > 0 ? list_[0] : null;
            bool isActiveModelRequired = false;

            if(active == result)
            {
                isActiveModelRequired = true;
            }

            switch (modelType)
            {
                case ModelTypes.Old:
                    // A null result also gets a new model; a result of any other class is left
                    // unchanged.
                    if (result == null || result is Model.Data.Storage.Firebird.StorageModel)
                    {
                        result = CreateOldModel();
                    }
                    break;
                case ModelTypes.Firebird:
                    if (result == null || result is Model.Data.Storage.Old.StorageModel)
                    {
                        result = CreateFirebirdModel();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("modelType");
            }

            if (isActiveModelRequired)
            {
                if (list_.Count > 0)
                {
                    list_[0] = result;
                }
                OnModelSwitched(result);
            }
        }

        private IStorageModel CreateOldModel()
        {
            algrithmsCollection_ = new Model.Algorithms.Old.AlgorithmsCollection();
            componentFactory_ = new Model.Data.Storage.Old.Factory.ComponentFactory();
            storageComponents_ = new Model.Data.Components.Old.Components();
            services_ = new Model.Services.Old.Services();

            IStorageModel result = new Model.Data.Storage.Old.StorageModel((Model.Data.Storage.Factory.IComponentFactory)(componentFactory_ as Model.Data.Storage.Old.Factory.ComponentFactory),
                                                                          (Model.Data.Components.Components)(storageComponents_ as Model.Data.Components.Old.Components),
                                                                          algrithmsCollection_,
                                                                          serviceOfModel_,
                                                                          services_);
            // Models of the Old kind are always created read-only.
            result.ReadOnlyMode = true;
            return result;
        }

        private IStorageModel CreateFirebirdModel()
        {
            algrithmsCollection_ = new Model.Algorithms.Firebird.AlgorithmsCollection();
            componentFactory_ = new Model.Data.Storage.Firebird.Factory.ComponentFactory();
            storageComponents_ = new Model.Data.Components.Firebird.Components();
            services_ = new Model.Services.Firebird.Services();

            IStorageModel result = new Model.Data.Storage.Firebird.StorageModel(componentFactory_ as Model.Data.Storage.Firebird.Factory.ComponentFactory,
                                                                               (Model.Data.Components.Components)(storageComponents_ as Model.Data.Components.Firebird.Components),
                                                                               algrithmsCollection_,
                                                                               serviceOfModel_,
                                                                               services_);
            return result;
        }

        public ServiceEnum ServiceOfModel { set { serviceOfModel_ = value; } }

        public event ModelSwitchedEventHandler ModelSwitched;

        /// <summary>
        /// Public so other code can raise the switch; it does nothing when there are no
        /// subscribers.
        /// </summary>
        public void OnModelSwitched(IStorageModel model)
        {
            if (ModelSwitched != null)
            {
                ModelSwitched.Invoke(model);
            }
        }
    }
}
