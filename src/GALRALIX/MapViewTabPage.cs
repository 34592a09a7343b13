/*
 * A dockable document tab that hosts a map view control and shows a status label and a progress
 * strip over it while the control starts up or fails. The constructor builds the controls, loads
 * the icon and texts from resources, then gives the map control to the shared map view manager and
 * subscribes to its map-loaded event. The map control's events and the manager's event drive what
 * is visible. Each handler does its UI update through CrossThreadOperation.Invoke, using the
 * handle that InitializeComponent forces into existence.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.MapViewer;
using Point = System.Drawing.Point;
using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX
{
	public class MapViewTabPage : TabViewPage
	{
		#region Private members

		Label labelStatus;
		StatusStrip statusStrip;
		ToolStripProgressBar progressBar;
		ToolStripStatusLabel labelProgress;
		MapViewControl mapView;

		string textPleaseWait;
		string textInitializing;
		string textFailed;
		string textInstall;

		#endregion

		#region Constructor

		public MapViewTabPage()
		{
			InitializeComponent();
			InitializeResources();
			HookToMapViewManager();
		}

		#endregion

		#region Initialization

		private void InitializeComponent()
		{
			mapView = new MapViewControl();
			labelStatus = new Label();
			statusStrip = new StatusStrip();
			labelProgress = new ToolStripStatusLabel();
			progressBar = new ToolStripProgressBar();
			statusStrip.SuspendLayout();
			SuspendLayout();
			// 
			// mapView
			// 
			mapView.Dock = DockStyle.Fill;
			mapView.Location = new Point(0, 0);
			mapView.Name = "mapView";
			mapView.Size = new Size(387, 240);
			mapView.TabIndex = 0;
			mapView.Initializing += new MapViewControl.InitializingEventHandler(MapView_Initializing);
			mapView.Initialized += new MapViewControl.InitializedEventHandler(MapView_Initialized);
			mapView.Failed += new MapViewControl.FailedEventHandler(MapView_Failed);
			// 
			// labelStatus
			//		
			labelStatus.Dock = DockStyle.Fill;
			labelStatus.Location = new Point(0, 0);
			labelStatus.Name = "labelStatus";
			labelStatus.Size = new Size(387, 240);
			labelStatus.TabIndex = 1;
			labelStatus.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// statusStrip
			// 
			statusStrip.Items.AddRange(new ToolStripItem[] {
			labelProgress,
			progressBar});
			statusStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
			statusStrip.Location = new Point(0, 219);
			statusStrip.Name = "statusStrip";
			statusStrip.Size = new Size(387, 21);
			statusStrip.SizingGrip = false;
			statusStrip.TabIndex = 2;
			statusStrip.Visible = false;
			// 
			// labelProgress
			// 
			labelProgress.Name = "labelProgress";
			labelProgress.Overflow = ToolStripItemOverflow.Never;
			labelProgress.Size = new Size(49, 13);
			labelProgress.Text = "Progress";
			// 
			// progressBar
			// 
			progressBar.Name = "progressBar";
			progressBar.Overflow = ToolStripItemOverflow.Never;
			progressBar.Size = new Size(100, 15);
			progressBar.Style = ProgressBarStyle.Marquee;
			// 
			// MapViewTabPage
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(387, 240);			
			Controls.Add(statusStrip);
			Controls.Add(labelStatus);
			Controls.Add(mapView);
			DockAreas = DockAreas.Document;
			Name = "MapViewTabPage";
			TabText = "Map";
			statusStrip.ResumeLayout(false);
			statusStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();

			// IMPORTANT: Making sure the control has a handle, to
			// prevent deadlock or exception cross-threading.
			CreateHandle();
		}

		/// <summary>
		/// Texts are read once here and reused by every event handler; the TabText looked up here
		/// replaces the literal "Map" set in InitializeComponent.
		/// </summary>
		private void InitializeResources()
		{
			Icon = Common.ResourceManager.GetIcon(@"DockablePanels.map.ico");
			TabText = Common.ResourceManager.GetString("TabPage.View.Map");
			textPleaseWait = Common.ResourceManager.GetString("MapViewTabPage.Text.PleaseWait");
			textInitializing = Common.ResourceManager.GetString("MapViewTabPage.Text.Initializing");
			textFailed = Common.ResourceManager.GetString("MapViewTabPage.Text.CannotInitialize");
			textInstall = Common.ResourceManager.GetString("MapViewTabPage.Text.InstallGoogleEarth");
		}

		private void HookToMapViewManager()
		{
			// The manager gets the map control before the MapLoaded handler is attached, so it
			// holds the control by the time this tab first reacts to a load.
			Common.MapViewManager.MapView = mapView;
			Common.MapViewManager.MapLoaded += new MapViewManager.MapLoadedEventHandler(MapViewManager_MapLoaded);
		}

		/// <summary>
		/// The strip's visibility follows progressVisible. A null text leaves the current label
		/// text unchanged, while string.Empty clears it. A failed status is drawn in red and any
		/// other status in black.
		/// </summary>
		private void ShowInfo(bool statusVisible, bool statusFailed, string statusText,
			bool progressVisible, string progressText)
		{
			statusStrip.Visible = progressVisible;
			if (progressText != null)
				labelProgress.Text = progressText;
			if (statusText != null)
				labelStatus.Text = statusText;
			labelStatus.ForeColor = statusFailed ? Color.Red : Color.Black;
			labelStatus.Visible = statusVisible;
		}

		#endregion
		
		#region MapView events

		private void MapView_Initializing()
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				ShowInfo(true, false, textPleaseWait, true, textInitializing);
			});
		}

		private void MapView_Initialized()
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				ShowInfo(false, false, string.Empty, false, string.Empty);
			});
		}

		private void MapView_Failed(bool isCOMFailed)
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				// isCOMFailed picks the install message over the generic failure text; either way
				// the label turns red and the progress strip is hidden.
				ShowInfo(true, true, isCOMFailed ? textInstall : textFailed, false, string.Empty);
			});
		}

		#endregion

		private void MapViewManager_MapLoaded(MapWrapper wrapper)
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				// A null wrapper disables the menu entry and hides the tab. Otherwise the menu
				// entry is enabled, and the tab is shown again only if IsCustomHidden is false and
				// it is not already visible.
				if (wrapper == null)
				{
					OnMenuStatusChanged(false);
					Hide();
				}
				else
				{
					OnMenuStatusChanged(true);
					if (!IsCustomHidden && !Visible)
						Show();
				}
			});
		}
	}
}
