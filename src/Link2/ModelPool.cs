/*
 * Keeps a pool of storage models whose first entry is the current one, creating either an Old or a
 * Firebird model and raising ModelSwitched whenever that first entry changes. New and Open both go
 * through CreateOldModel or CreateFirebirdModel, which replace the static algorithm, factory,
 * component and service objects that every instance shares. Open chooses the model type from the
 * file extension and may hand back a different model through its ref parameter before opening the
 * path. Set ServiceOfModel before creating models, because each new model reads it at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Model.Data.Storage;
using Model.Data;
using Model.Data.Storage.Firebird.Factory;
using Model.Algorithms.Firebird;

namespace Link2 {
    public class ModelPool : Model.Data.Storage.ModelPool {
        private ModelSwitchedEventHandler modelSwitched_;
        private static ServiceEnum serviceOfModel_;
        private static Model.Algorithms.AlgorithmsCollection algrithmsCollection_;
        private static Model.Data.Storage.Factory.IComponentFactory componentFactory_;
        private static Model.Data.Components.Components storageComponents_;
        private static Model.Services.Services services_;

        /// <summary>
        /// Only the first model added to an empty pool becomes current and raises ModelSwitched.
        /// For example, New(Old) then New(Firebird) gives [A, B] with a single event, for A.
        /// </summary>
        public override IStorageModel New(ModelTypes type) {
            IStorageModel result = null;
            if (ModelTypes.Old == type) {
                result = CreateOldModel();
            }
            else {
                result = CreateFirebirdModel();
            }
            list_.Add(result);
            if (1 == list_.Count) {
                this.OnModelSwitched(result);
            }
            return result;
        }

        public override bool Open(ref IStorageModel model,string path) {
            bool flag = false;
            // A pooled model that is not current is taken out here and appended again below, so it
            // ends up at the end of the pool.
            if (list_.Contains(model) && list_.IndexOf(model) != 0) {
                flag = true;
                list_.Remove(model);
            }

            GALRALIX.ResourceManager manager = GALRALIX.Common.ResourceManager;
            // Paths ending in the resource's main case-file extension need a Firebird model, and
            // any other path needs an Old model.
            if (!path.EndsWith(manager.GetString("PDAConstructor.CaseFileMainExtension"))) {
                SwitchModel(ref model, ModelTypes.Old);
            }
            else {
                SwitchModel(ref model, ModelTypes.Firebirad);
            }
            if (flag) {
                int count = list_.Count;
                list_.Add(model);
                if (0 == count) {
                    this.OnModelSwitched(model);
                }
            }
            // The ref parameter may now point to a newly created model, so the caller's variable
            // is updated before the open.
            return model.Open(path);
        }

        /// <summary>
        /// A model that is not in the pool is ignored. Removing the current one promotes the next
        /// entry without raising ModelSwitched.
        /// </summary>
        public override void Remove(IStorageModel model) {
            if (list_.Contains(model)) {
                list_.Remove(model);
            }
        }

        private void SwitchModel(ref IStorageModel result, ModelTypes modelType) {
            // Whether the incoming model is current has to be recorded before it is replaced, so
            // the pool can swap its first entry afterwards.
            IStorageModel oldStorage = (list_.Count > 0) ? list_[0] : null;
            bool isCurrent = false;
            if (oldStorage == result) {
                isCurrent = true;
            }
            switch (modelType) {
                case ModelTypes.Old:
                    // A model that is already Old is kept as it is, so an existing model is
                    // replaced only when it is null or of the other type.
                    if (result == null || 
                        result is Model.Data.Storage.Firebird.StorageModel) {
                        result = CreateOldModel();
                    }
            break;
                case ModelTypes.Firebirad:
                    if (result == null ||
                        result is Model.Data.Storage.Old.StorageModel) {
                        result = CreateFirebirdModel();
                    }
                    break;
                default:
                    throw new NotImplementedException();
            }
            // When the current model is opened with the other type, the replacement takes index 0
            // and listeners are notified. For example, an Old current model opened on a
            // main-extension path becomes a new Firebird model.
            if (isCurrent) {
                if (list_.Count > 0) {
                    list_[0] = result;
                }
                this.OnModelSwitched(result);
            }
        }

        private IStorageModel CreateOldModel() {
            algrithmsCollection_ = new Model.Algorithms.Old.AlgorithmsCollection();
            componentFactory_ = new Model.Data.Storage.Old.Factory.ComponentFactory();
            storageComponents_ = new Model.Data.Components.Old.Components();
            services_ = new Model.Services.Old.Services();
            IStorageModel result = new Model.Data.Storage.Old.StorageModel(
                componentFactory_ as Model.Data.Storage.Old.Factory.ComponentFactory,
                storageComponents_ as Model.Data.Components.Old.Components,
                algrithmsCollection_,
                serviceOfModel_, services_);
            // Models of the Old type are always created read-only.
            result.ReadOnlyMode = true;
            return result;
        }

        private IStorageModel CreateFirebirdModel() {
            algrithmsCollection_ = new AlgorithmsCollection();
            componentFactory_ = new Model.Data.Storage.Firebird.Factory.ComponentFactory();
            storageComponents_ = new Model.Data.Components.Firebird.Components();
            services_ = new Model.Services.Firebird.Services();
            IStorageModel result = new Model.Data.Storage.Firebird.StorageModel(
                componentFactory_ as Model.Data.Storage.Firebird.Factory.ComponentFactory,
                storageComponents_ as Model.Data.Components.Firebird.Components,
                algrithmsCollection_, 
                serviceOfModel_, services_);
            return result;
        }

        public ServiceEnum ServiceOfModel {
            set { serviceOfModel_ = value; }
        }

        public event ModelSwitchedEventHandler ModelSwitched {
            // The Synchronized attribute serializes subscribe and unsubscribe on this instance.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                modelSwitched_ += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                modelSwitched_ -= value;
            }
        }

        public void OnModelSwitched(IStorageModel model) {
            // Invoking with no subscribers is skipped.
            if (modelSwitched_ != null) {
                modelSwitched_(model);
            }
        }

        public delegate void ModelSwitchedEventHandler(IStorageModel model);
    }
}
