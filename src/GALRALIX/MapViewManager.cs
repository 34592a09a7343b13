/*
 * Shows map-type nodes (.gps or .kml files) in a map view and a placemark tree, loading and
 * parsing them off the UI thread. On a change of selected value, the views are cleared, or the
 * node's stream is loaded into a wrapper behind a waiting form unless the cache already holds it.
 * MapLoaded marks the wrapper as selected, caches it, and starts a parse thread if it has no root
 * yet. MapParsed then fills the map view, or parks the wrapper as pending until the view reports
 * Initialized or Failed. lock_ guards the control fields and the selected wrapper, and UI work
 * goes through CrossThreadOperation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Data;
using Model.Data;

using Common = GALRALIX.Common;
using System.Runtime.CompilerServices;
using CrossThreadOperation = GALRALIX.CrossThreadOperation;
using WaitingForm = GALRALIX.GUI.MWF.WaitingForm;


namespace GALRALIX
{
    public class MapViewManager
    {
        public delegate void MapLoadedEventHandler(GALRALIX.MapViewer.MapWrapper wrapper);
        public delegate void MapParsedEventHandler(GALRALIX.MapViewer.MapWrapper wrapper);

        public event MapLoadedEventHandler MapLoaded;
        public event MapParsedEventHandler MapParsed;

        /// <summary>
        /// Wrappers already loaded, looked up by node ID, so reselecting a map skips loading;
        /// cleared when the database closes.
        /// </summary>
        GALRALIX.MapViewer.MapViewCache mapViewCache_ = new GALRALIX.MapViewer.MapViewCache();

        /// <summary>
        /// Wrapper whose file the map view shows now; ClearMapView deletes that file when it is
        /// replaced.
        /// </summary>
        GALRALIX.MapViewer.MapWrapper mapWrapper_ = null;
        /// <summary>
        /// Parsed wrapper waiting for the map view to finish initializing; read and written on the
        /// map view's thread.
        /// </summary>
        GALRALIX.MapViewer.MapWrapper mapWrapperPending_ = null;
        /// <summary>
        /// Latest wrapper passed to MapLoaded. Parse results for any other wrapper are dropped, so
        /// a slow parse of an older selection can't overwrite a newer one.
        /// </summary>
        volatile GALRALIX.MapViewer.MapWrapper mapWrapperSelected_ = null;

        GALRALIX.MapViewer.MapViewControl mapView_ = null;
        GALRALIX.MapViewer.MapTreeViewControl mapTreeView_ = null;

        /// <summary>
        /// Set when the map view reports failure, so a parsed wrapper still goes to the tree view
        /// even though the map can't show it; cleared before each Initialize.
        /// </summary>
        volatile bool mapViewFailed_ = false;

        /// <summary>
        /// event to stop workings with thread loading map from stream
        /// </summary>
        System.Threading.ManualResetEvent stopLoadEvent_ = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// event to stop workings with thread parsing map from stream
        /// </summary>
        System.Threading.ManualResetEvent stopParseEvent_ = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// Thread running ParseFunction for the latest wrapper; ParseStart replaces it without
        /// waiting for the previous one.
        /// </summary>
        System.Threading.Thread parseThread_ = null;

        #region sync
        readonly object lock_ = new object();
        #endregion

        #region accessors
        public GALRALIX.MapViewer.MapViewControl MapView
        {
            get
            {
                GALRALIX.MapViewer.MapViewControl view = null;

                lock (lock_)
                {
                    view = mapView_;
                }

                return view;
            }
            set
            {
                lock (lock_)
                {
                    // Handlers move from the old control to the new one under lock_, so a replaced
                    // control no longer raises Initialized or Failed into this manager.
                    UnhookFromMapView();

                    mapView_ = value;

                    HookToMapView();
                }
            }
        }
        public GALRALIX.MapViewer.MapTreeViewControl MapTreeView
        {
            get
            {
                GALRALIX.MapViewer.MapTreeViewControl view = null;

                lock (lock_)
                {
                    view = mapTreeView_;
                }

                return view;
            }
            set
            {
                lock (lock_)
                {
                    UnhookFromMapTreeView();

                    mapTreeView_ = value;

                    HookToMapTreeView();
                }
            }
        }
        #endregion

        #region ctor, init, init handlers
        /// <summary>
        /// Subscribes to model switches, so DatabaseClosing is hooked on each new model. It also
        /// subscribes to selection changes and to its own MapLoaded and MapParsed events, which
        /// carry the main flow.
        /// </summary>
        public MapViewManager()
        {
            // wiring
            Common.ModelPool.ModelSwitched += Common_ModelSwitched;

            // inits
            HookToManager();
            HookToSelf();
        }

        private void Common_ModelSwitched(Model.Data.Storage.IStorageModel model)
        {
            HookToModel();
        }

        private void HookToSelf()
        {
            this.MapLoaded += this.MapViewManager_MapLoaded;
            this.MapParsed += this.MapViewManager_MapParsed;
        }
        private void HookToManager()
        {
            Common.Manager.SelectedValueChanged += this.Manager_SelectedValueChanged;
        }
        private void HookToModel()
        {
            // Unsubscribing first keeps a single handler even when the same model is switched to
            // twice.
            Common.Model.DatabaseClosing -= Model_DatabaseClosing;
            Common.Model.DatabaseClosing += Model_DatabaseClosing;
        }
        private void HookToMapView()
        {
            if (mapView_ != null)
            {
                mapView_.Initialized += this.MapView_Initialized;
                mapView_.Failed += this.MapView_Failed;
            }
        }
        private void UnhookFromMapView()
        {
            if (mapView_ != null)
            {
                mapView_.Initialized -= this.MapView_Initialized;
                mapView_.Failed -= this.MapView_Failed;
            }
        }
        private void HookToMapTreeView()
        {
            if (mapTreeView_ != null)
            {
                mapTreeView_.NodeSelected += this.MapTreeView_NodeSelected;
                mapTreeView_.NodeChecked += this.MapTreeView_NodeChecked;
            }
        }
        private void UnhookFromMapTreeView()
        {
            if (mapTreeView_ != null)
            {
                mapTreeView_.NodeSelected -= this.MapTreeView_NodeSelected;
                mapTreeView_.NodeChecked -= this.MapTreeView_NodeChecked;
            }
        }
        #endregion

        public bool CanView(TreeItem node)
        {
            return (null != DetectWrapper(node));
        }

        /// <summary>
        /// Returns a new, unloaded wrapper for Map nodes, chosen by file extension with case
        /// ignored: .gps gives a GPSWrapper, .kml a KMLWrapper, anything else null. The wrapper
        /// takes the node's ID, which is its cache key. E.g. a Map node named Track.KML gets a
        /// KMLWrapper; a .gpx file gets null, so CanView is false.
        /// </summary>
        private GALRALIX.MapViewer.MapWrapper DetectWrapper(TreeItem node)
        {
            GALRALIX.MapViewer.MapWrapper wrapper = null;

            if (node == null || node.Meaning != Meaning.Map)
                return wrapper;

            if (node.GetPath().FullBaseName.EndsWith(".gps", StringComparison.CurrentCultureIgnoreCase))
            {
                wrapper = new GALRALIX.MapViewer.GPSWrapper();
                wrapper.ID = node.ID;
            }
            else if (node.GetPath().FullBaseName.EndsWith(".kml", StringComparison.CurrentCultureIgnoreCase))
            {
                wrapper = new GALRALIX.MapViewer.KMLWrapper();
                wrapper.ID = node.ID;
            }
            
            return wrapper;
        }

        #region loading and parsing

        /// <summary>
        /// Runs as the operations manager's thread function behind the waiting form. It reads the
        /// node as Binary into a stream, clears the stop event and loads the wrapper with progress
        /// reporting. Any exception, including a stop through LoadCallback, is traced and ends the
        /// load without raising MapLoaded.
        /// </summary>
        private void LoadFunction(object nodeObject)
        {
            if (nodeObject == null) return;
            
            TreeItem node = nodeObject as TreeItem;
            GALRALIX.MapViewer.MapWrapper wrapper = DetectWrapper(node);
            if (wrapper == null) return;

            Stream stream = Stream.Null;
            try
            {
                stream = (node as Binary).ToStream();

                stopLoadEvent_.Reset();
                wrapper.Load(stream, LoadCallback);
            }
            catch (Exception ex)
            {
                Foundation.Diagnostics.Tracer.WriteLine(ex, "Exception while loading map stream.");
                return;
            }
            finally
            {
                // Stream.Null means ToStream was never reached, so only a stream that was actually
                // opened is closed.
                if (stream != Stream.Null)
                    stream.Close();
            }

            this.OnMapLoaded(wrapper);
        }
        /// <summary>
        /// Checks the stop event without blocking; once Model_DatabaseClosing sets it, the thrown
        /// exception unwinds the wrapper's Load into LoadFunction's catch. Progress values are cast
        /// to int, and the maximum is re-sent with each step.
        /// </summary>
        private void LoadCallback(long progressCurrent, long progressMaximum)
        {
            if (stopLoadEvent_.WaitOne(0, false))
                throw new System.Threading.ThreadInterruptedException();

            Common.Model.Services.OperationsManager.OnInitProgress((int)progressMaximum);
            Common.Model.Services.OperationsManager.OnSetProgress((int)progressCurrent);
        }

        /// <summary>
        /// Parses on parseThread_ and raises MapParsed from that thread; a failure, or a stop
        /// through ParseCallback, is traced and raises nothing.
        /// </summary>
        private void ParseFunction(object wrapperObject)
        {
            if (wrapperObject == null) return;
            
            GALRALIX.MapViewer.MapWrapper wrapper = wrapperObject as GALRALIX.MapViewer.MapWrapper;

            try
            {
                wrapper.Parse(ParseCallback);
            }
            catch (Exception ex)
            {
                Foundation.Diagnostics.Tracer.WriteLine(ex, "Exception while parsing map stream.");
                return;
            }
            
            this.OnMapParsed(wrapper);
        }
        /// <summary>
        /// Reports no progress; it only turns a set stop event into an exception that ends the
        /// parse.
        /// </summary>
        private void ParseCallback(long progressCurrent, long progressMaximum)
        {
            if (stopParseEvent_.WaitOne(0, false))
                throw new System.Threading.ThreadInterruptedException();
        }

        private void ParseStart(GALRALIX.MapViewer.MapWrapper wrapper)
        {
            stopParseEvent_.Reset();

            parseThread_ = new System.Threading.Thread(ParseFunction);
            parseThread_.Start(wrapper);
        }
        /// <summary>
        /// Asks a running parse to stop through the event, which takes effect at its next
        /// ParseCallback, and waits up to one second before aborting the thread.
        /// </summary>
        private void ParseAbort()
        {
            if (parseThread_ != null && parseThread_.IsAlive)
            {
                stopParseEvent_.Set();
                if (false == parseThread_.Join(1000))
                {
                    parseThread_.Abort();
                }
            }
        }

        #endregion

        #region view operational

        /// <summary>
        /// Detaches the shown wrapper: Rebase is called, the view loads empty with the old path,
        /// and then that file is deleted. The path is read before the wrapper is dropped because it
        /// names the file to delete.
        /// </summary>
        private void ClearMapView()
        {
            if (mapWrapper_ != null)
            {
                string path = mapWrapper_.Path;
                mapWrapper_.Rebase();
                mapWrapper_ = null;

                mapView_.LoadEmpty(path);

                File.Delete(path);
            }
        }
        /// <summary>
        /// On failure a warning is shown and mapWrapper_ stays null, since ClearMapView has already
        /// run.
        /// </summary>
        private void LoadMapView(GALRALIX.MapViewer.MapWrapper wrapper)
        {           
            ClearMapView();
            
            if (mapView_.LoadFile(wrapper.Path))
            {
                mapWrapper_ = wrapper;
            }
            else
            {
                MessageBox.Show(Common.ResourceManager.
                                    GetString("MapViewTabPage.Text.CannotLoad"), 
                                Common.ResourceManager.
                                    GetString("Application.ErrorOperation"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return;
            }
        }

        private void LoadMapTreeView(GALRALIX.MapViewer.MapWrapper wrapper)
        {
            if (mapTreeView_.Nodes.Count > 0)
            {
                mapTreeView_.Clear();
            }

            if (false == mapTreeView_.Load(wrapper.Root))
            {
                MessageBox.Show(Common.ResourceManager.
                                    GetString("MapTreeViewTabPage.Text.CannotLoad"),
                                Common.ResourceManager.
                                    GetString("Application.ErrorOperation"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Restores each placemark's default visibility, depth first, so a wrapper taken from the
        /// cache starts from its defaults again.
        /// </summary>
        private void ResetVisibility(GALRALIX.MapViewer.Placemark root)
        {
            root.IsVisible = root.IsVisibleDefault;
            foreach (GALRALIX.MapViewer.Placemark child in root.Childrens)
            {
                ResetVisibility(child);
            }
        }

        #endregion


        #region event handlers

        /// <summary>
        /// Stops any load and parse, clears the views through MapLoaded(null) and empties the cache
        /// while the model's database closes.
        /// </summary>
        private void Model_DatabaseClosing()
        {
            this.stopLoadEvent_.Set();
            this.ParseAbort();

            this.OnMapLoaded(null);

            mapViewCache_.Clear();
        }

        /// <summary>
        /// For a node with no wrapper, a running parse is stopped and the views are cleared.
        /// Otherwise a cached wrapper is raised directly; if none is cached, LoadFunction and the
        /// node go to the operations manager. The waiting form then runs it modally, and
        /// LoadFunction raises MapLoaded on success.
        /// </summary>
        private void Manager_SelectedValueChanged(object sender, EventArgs args)
        {
            if (DetectWrapper(Common.Manager.SelectedNode) == null)
            {
                ParseAbort();

                this.OnMapLoaded(null);

                return;
            }
            else
            {
                GALRALIX.MapViewer.MapWrapper wrapper = mapViewCache_.Get(Common.Manager.SelectedNode.ID);
                if (wrapper == null)
                {
                    WaitingForm waitingForm = new WaitingForm();
                    Common.Model.Services.OperationsManager.ThreadFunc = LoadFunction;
                    Common.Model.Services.OperationsManager.Parameter = Common.Manager.SelectedNode;
                    waitingForm.ShowDialog(Manager.GUIFactory.MainForm);
                }
                else
                {
                    this.OnMapLoaded(wrapper);
                }
            }
        }

        private void MapViewManager_MapLoaded(GALRALIX.MapViewer.MapWrapper wrapper)
        {
            // Runs under lock_ on whichever thread raised MapLoaded. Null hides the map's balloons
            // and leaves the selected wrapper null, so later parse results are ignored.
            lock (lock_)
            {
                mapWrapperSelected_ = wrapper;

                if (wrapper == null)
                {
                    if (mapView_ != null)
                    {
                        CrossThreadOperation.Invoke(this.mapView_, delegate()
                        {
                            this.mapView_.HideDescriptionBalloons();
                        });
                    }

                    return;
                }

                if (mapTreeView_ != null)
                {
                    CrossThreadOperation.Invoke(this.mapTreeView_, delegate()
                    {
                        this.mapTreeView_.Clear();
                    });
                }

                if (mapView_ != null)
                {
                    // A ready view drops its old map now. A view that isn't ready is initialized,
                    // and its Initialized or Failed event later takes the pending wrapper.
                    CrossThreadOperation.Invoke(this.mapView_, delegate()
                    {
                        if (this.mapView_.IsReady)
                        {
                            this.ClearMapView();
                        }
                        else
                        {
                            this.mapViewFailed_ = false;
                            this.mapView_.Initialize();
                        }
                    });
                }
                
                mapViewCache_.Set(wrapper);

                // A wrapper without a root is parsed on a new thread; a cached wrapper that is
                // already parsed is shown at once, with visibility reset.
                if (wrapper.Root == null)
                {
                    ParseStart(wrapper);
                }
                else
                {
                    ResetVisibility(wrapper.Root);

                    OnMapParsed(wrapper);
                }
            }
        }
        /// <summary>
        /// Copies the controls under lock_ but works on them outside it, so no UI call is waited on
        /// while lock_ is held. Each UI step checks mapWrapperSelected_ again, because a newer
        /// selection may have arrived in between.
        /// </summary>
        private void MapViewManager_MapParsed(GALRALIX.MapViewer.MapWrapper wrapper)
        {
            GALRALIX.MapViewer.MapViewControl mapView = null;
            GALRALIX.MapViewer.MapTreeViewControl mapTreeView = null;

            lock (lock_)
            {
                if (wrapper == null || wrapper != mapWrapperSelected_) return;

                mapView = mapView_;
                mapTreeView = mapTreeView_;
            }

                // isReady decides whether the tree view is filled now. It stays true when there is
                // no map view or the map was loaded, becomes false when the selection changed, and
                // otherwise takes whether the map view already failed. Example: an uninitialized
                // view that hasn't failed parks the wrapper and leaves the tree empty until
                // Initialized or Failed fills it.
                bool isReady = true;

                if (mapView != null)
                {
                    CrossThreadOperation.Invoke(mapView, delegate()
                    {
                        if (wrapper != mapWrapperSelected_)
                        {
                            isReady = false;
                        }
                        else if (mapView.IsReady)
                        {
                            this.LoadMapView(wrapper);
                            mapWrapperPending_ = null;
                        }
                        else
                        {
                            isReady = mapViewFailed_;
                            mapWrapperPending_ = wrapper;
                        }
                    });
                }
                if (mapTreeView != null)
                {
                    if (isReady)
                    {
                        CrossThreadOperation.Invoke(mapTreeView, delegate()
                        {
                            if (wrapper == mapWrapperSelected_)
                                this.LoadMapTreeView(wrapper);
                        });
                    }
                }
        }

        /// <summary>
        /// Shows the pending wrapper in both the map and tree views once the map control has
        /// initialized; nothing happens when none is pending.
        /// </summary>
        private void MapView_Initialized()
        {
            GALRALIX.MapViewer.MapViewControl mapView = mapView_;
            if (mapView == null) return;

            // MapParsed sets the pending wrapper on the UI thread, so it is taken there too, without
            // lock_: a thread holding lock_ never waits for the UI thread here.
            CrossThreadOperation.Invoke(mapView, delegate()
            {
                GALRALIX.MapViewer.MapWrapper pending = mapWrapperPending_;
                mapWrapperPending_ = null;
                if (pending == null) return;

                this.LoadMapView(pending);
                if (mapTreeView_ != null)
                    this.LoadMapTreeView(pending);
            });
        }
        /// <summary>
        /// Records the failure for later MapParsed calls and gives any pending wrapper to the tree
        /// view alone, since the map view can't show it.
        /// </summary>
        private void MapView_Failed(bool isCOMFailed)
        {
            mapViewFailed_ = true;

            GALRALIX.MapViewer.MapViewControl mapView = mapView_;
            if (mapView == null) return;

            CrossThreadOperation.Invoke(mapView, delegate()
            {
                GALRALIX.MapViewer.MapWrapper pending = mapWrapperPending_;
                mapWrapperPending_ = null;
                if (pending != null && mapTreeView_ != null)
                    this.LoadMapTreeView(pending);
            });
        }

        /// <summary>
        /// A placemark is highlighted by its tag, and the view looks at its first coordinate if it
        /// has one. A point is looked at directly, an int list goes to Highlight as it is, and
        /// other senders are ignored.
        /// </summary>
        private void MapTreeView_NodeSelected(object sender)
        {
            lock (lock_)
            {
                if (mapView_ != null && sender != null)
                {
                    if (sender is GALRALIX.MapViewer.Placemark)
                    {
                        GALRALIX.MapViewer.Placemark placemark = sender as GALRALIX.MapViewer.Placemark;

                        mapView_.Highlight(placemark.Tag);

                        if (placemark.Coordinates.Count > 0)
                        {
                            GALRALIX.MapViewer.Point c = placemark.Coordinates[0];
                            mapView_.LookAt(c.Longitude, c.Latitude, c.Altitude);
                        }
                    }
                    else if (sender is GALRALIX.MapViewer.Point)
                    {
                        GALRALIX.MapViewer.Point point = sender as GALRALIX.MapViewer.Point;

                        mapView_.LookAt(point.Longitude, point.Latitude, point.Altitude);
                    }
                    else if (sender is List<int>)
                    {
                        mapView_.Highlight(sender);
                    }
                }
            }
        }
        /// <summary>
        /// Shows or hides a placemark by its tag, or an int list as given, to match the tree check
        /// box.
        /// </summary>
        private void MapTreeView_NodeChecked(object sender, bool isChecked)
        {
            lock (lock_)
            {
                    if (mapView_ != null && sender != null)
                    {
                        if (sender is GALRALIX.MapViewer.Placemark)
                        {
                            GALRALIX.MapViewer.Placemark placemark = sender as GALRALIX.MapViewer.Placemark;

                            mapView_.SetVisible(placemark.Tag, isChecked);
                        }
                        else if (sender is List<int>)
                        {
                            mapView_.SetVisible(sender, isChecked);
                        }
                    }
                }
            }
        #endregion
        #region event invokers

        /// <summary>
        /// Runs handlers on the calling thread: LoadFunction's thread after a load, or the thread
        /// that raised a selection change or database close.
        /// </summary>
        private void OnMapLoaded(GALRALIX.MapViewer.MapWrapper wrapper)
        {
            if (MapLoaded != null)
            {
                this.MapLoaded(wrapper);
            }
        }
        private void OnMapParsed(GALRALIX.MapViewer.MapWrapper wrapper)
        {
            if (MapParsed != null)
            {
                this.MapParsed(wrapper);
            }
        }

        #endregion
    }
}
