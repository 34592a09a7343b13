/*
 * Fills this wizard page's message list on each entry with a summary of the cleaning step. The
 * summary has a fixed device line, the names of the sticks held by the shared import-stick
 * manager, and a line saying no further action follows. The constructor builds the designer
 * controls first and then sets the page icon and texts from the resource manager.
 */
using System;
using System.Text;
using RennoVia.Controls;

namespace GALRALIX.WizardCleanStick
{
public partial class PreprocessPage : RennoVia.Controls.Wizard.InteriorPage
{
	public PreprocessPage()
	{
		InitializeComponent();
		UpdateResource();
	}

	public override void OnEnterPage(System.EventArgs args, int PrevPage)
	{
		// Clearing first keeps repeated visits to the page from stacking duplicate summaries.
		this.listboxMessage.Items.Clear();

		ParseMessageEventArgs newmsg = new ParseMessageEventArgs(
			ParseMessageType.Info,
			Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.DeviceModel"),
			"CSI Stick Device");

		this.listboxMessage.Items.Add(newmsg);

		string files = System.String.Empty;

		// Each name ends with CR LF, so paths "a\X.stk" and "b\Y.stk" give "X\r\nY\r\n"; an empty
		// list leaves an empty text.
		foreach (GALRALIX.PluginManager.StickBaseInfo sbi in Common.WizardImportStickManager.WorkedStickBaseInfo)
		{
			files += System.IO.Path.GetFileNameWithoutExtension(sbi.Path) + "\r\n";
		}

		newmsg = new ParseMessageEventArgs(
			ParseMessageType.Info,
			Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.NeedDelete"),
			files);

		this.listboxMessage.Items.Add(newmsg);

		newmsg = new ParseMessageEventArgs(
				ParseMessageType.Info,
				Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.AdditionalAction"),
				Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.None"));

		this.listboxMessage.Items.Add(newmsg);

		base.OnEnterPage(args, PrevPage);
	}

	private void UpdateResource()
	{
		Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
		Title = Common.ResourceManager.GetString("Wizard.PreprocessPage.Title");
		Subtitle = Common.ResourceManager.GetString("WizardCleanStick.PreprocessPage.Subtitle");
	}
}
}
