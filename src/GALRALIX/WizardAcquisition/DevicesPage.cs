/*
 * Lets the wizard user pick a continuous-acquisition device and routes the wizard on from that
 * choice. Entering the page fills the drop-down from the acquisition manager's device list, and
 * the Next button tracks whether a device is selected. Pressing Next branches to the selection
 * page or the failure page, depending on whether any node of the device carries a loaded
 * acquisition plugin's id. Leaving the page starts a continuous-acquire session for the matching
 * plugin. It then records the plugin's vendor and the chosen device on the manager's current
 * session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GALRALIX.PluginManager;
using Model.Data;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
  /// <summary>
  /// Wizard page for choosing a continuous acquisition device.
  /// </summary>
  public class DevicesPage : InteriorPage
  {
    private System.Windows.Forms.Label labelInfo;
    private System.Windows.Forms.ComboBox comboBoxDevices;

    private System.ComponentModel.Container components = null;

    int prevPage;

    private void InitializeComponent()
    {
      this.labelInfo = new System.Windows.Forms.Label();
      this.comboBoxDevices = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // labelInfo
      // 
      this.labelInfo.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( ( System.Byte )( 204 ) ) );
      this.labelInfo.Location = new System.Drawing.Point( 77, 138 );
      this.labelInfo.Name = "labelInfo";
      this.labelInfo.Size = new System.Drawing.Size( 224, 20 );
      this.labelInfo.TabIndex = 0;
      this.labelInfo.Text = "WizardAcquisition.DevicesPage.labelInfo.Text";
      this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // comboBoxDevices
      // 
      this.comboBoxDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxDevices.Location = new System.Drawing.Point( 80, 160 );
      this.comboBoxDevices.Name = "comboBoxDevices";
      this.comboBoxDevices.Size = new System.Drawing.Size( 344, 21 );
      this.comboBoxDevices.TabIndex = 0;
      this.comboBoxDevices.SelectedIndexChanged +=new EventHandler(ComboDevicesSelectedIndexChanged);

      // 
      // DevicesPage
      // 
      this.Controls.Add( this.comboBoxDevices );
      this.Controls.Add( this.labelInfo );
      this.Name = "DevicesPage";
      this.VisibleWizardPage = true;
      this.Controls.SetChildIndex( ( ( System.Windows.Forms.Control )( this.labelInfo ) ), 0 );
      this.Controls.SetChildIndex( ( ( System.Windows.Forms.Control )( this.comboBoxDevices ) ), 0 );
      this.ResumeLayout( false );

    }

    /// <summary>
    /// With DropDownList style the text stays empty until an item is selected, so Next is disabled
    /// whenever the list is empty or nothing is chosen.
    /// </summary>
    private void SetupNextButton()
    {
      Wizard.EnableButton(WizardButtons.Btn_next, !comboBoxDevices.Text.Equals(string.Empty));
    }


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    public override void OnEnterPage( EventArgs args, int PrevPage )
    {
      prevPage = PrevPage;
      // Clearing on every entry keeps devices from being listed twice when the wizard comes back
      // to this page. For any acquisition type other than ContinueAcquire the list stays empty and
      // Next stays disabled.
      comboBoxDevices.Items.Clear();
      // fill the combo box with continuous acquisition devices
      if ( Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire )
      {
        TreeItem[] nodes = Common.AcquisitionManager.GetContAcqDevices();
        foreach ( TreeItem node in nodes )
        {
          comboBoxDevices.Items.Add( node );
        }
        // A single device is preselected, e.g. one device found gives SelectedIndex 0 and Next
        // enabled at once; with two or more the user must choose.
        if ( comboBoxDevices.Items.Count == 1 )
        {
          comboBoxDevices.SelectedIndex = 0;
        }
      }

      comboBoxDevices.Focus();
      // Runs after any preselection so the button state matches the final selection.
      SetupNextButton();
      base.OnEnterPage( args, PrevPage );
    }

    public override void OnLeavePage( EventArgs args )
    {
      // Check for PluginId and init acquisition session
      if ( ( TreeItem )comboBoxDevices.SelectedItem != null )
      {
        TreeItem item = ( ( TreeItem )comboBoxDevices.SelectedItem );
        if ( item != null )
        {
          // The device's nodes decide which plugin is used; a device with no nodes starts no
          // session.
          List<TreeItem> list = Common.AcquisitionManager.GetContAcqNodes( item );
          if ( list.Count != 0 )
          {
            // The first node with a loaded plugin chooses it, as CheckPluginForDevice accepts a
            // match on any node.
            TreeItem node = list.Find( n => Array.Exists( Common.Loader.AcquisitionPlugins, plugin => plugin.Id == n.InternalInfo.PluginId ) ) ?? list[ 0 ];
            // If no node has a loaded plugin, the fallback first node's id matches nothing in the
            // loop below, so no session is created.
            int pluginId = node.InternalInfo.PluginId;
            foreach ( PluginInfo info in Common.Loader.AcquisitionPlugins )
            {
              if ( info.Id == pluginId )
              {
                Common.AcquisitionManager.InitContinueAcquireSession( info );
                Common.AcquisitionManager.CurrentSession.SummaryInfo.Manufacturer = info.Vendor;
                Common.AcquisitionManager.CurrentSession.DeviceNode = item;
              }
            }
          }
        }
      }

      base.OnLeave( args );
    }


    /// <summary>
    /// Returns true as soon as any node of the device carries the id of a loaded acquisition
    /// plugin, and false for a device with no nodes.
    /// </summary>
    private bool CheckPluginForDevice( TreeItem node )
    {
      List<TreeItem> list = Common.AcquisitionManager.GetContAcqNodes( node );
      foreach ( TreeItem item in list )
      {
        foreach ( PluginInfo info in Common.Loader.AcquisitionPlugins )
        {
          if ( item.InternalInfo.PluginId == info.Id )
          {
            return true;
          }
        }
      }
      return false;
    }

    public override void OnBack( EventArgs args, ref int pageBack )
    {
      base.OnBack( args, ref pageBack );
    }

    public override void OnNext( EventArgs args, ref int pageNext )
    {
      TreeItem item = ( TreeItem )comboBoxDevices.SelectedItem;

      // With nothing selected, NextPage keeps whatever value it already had.
      if ( item != null )
      {
        if ( !CheckPluginForDevice( item ) )
        {
          // Sends the wizard to the failure page when no loaded plugin serves any node of the
          // device.
          NextPage = (int)Wizards.WizardPage.CONTINUE_ACQUIRE_FAILED;
        }
        else
        {
          NextPage = (int)Wizards.WizardPage.CONTINUE_ACQUIRE_SELECTION;
        }
      }

      base.OnNext( args, ref pageNext );
    }

    public override void OnCancel( EventArgs e )
    {
      base.OnCancel( e );
    }

    private void ComboDevicesSelectedIndexChanged( object sender, EventArgs e )
    {
      SetupNextButton();
    }

    public DevicesPage()
    {
      // This call is required by the Windows Form Designer.
      InitializeComponent();

      //text labels
      labelInfo.Text = Common.ResourceManager.GetString( "WizardAcquisition.DevicesPage.comboBoxDevices.Text" );
      // set window parameters
      Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
      Title = Common.ResourceManager.GetString( "WizardAcquisition.DevicesPage.Title" );
      Subtitle = Common.ResourceManager.GetString("WizardAcquisition.DevicesPage.Subtitle");
    }



  }
}
