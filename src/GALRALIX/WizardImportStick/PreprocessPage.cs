/*
 * Shows the import summary page of a stick-import wizard and decides where Back leads. On entry
 * the message list is rebuilt from the shared import-stick manager: the source kind, the stick
 * names and whether a delete follows. On Back the target page is chosen from the same import type.
 */
using System;
using System.Text;
using RennoVia.Controls;

namespace GALRALIX.WizardImportStick
{
public partial class PreprocessPage : RennoVia.Controls.Wizard.InteriorPage
{
	/// <summary>Page code in ImportStickForm.</summary>
	public static int Id { get { return 2; } }

	public PreprocessPage()
	{
		InitializeComponent();
		UpdateResource();
	}

	public override void OnEnterPage(System.EventArgs args, int PrevPage)
	{
		base.OnEnterPage(args, PrevPage);

		this.listboxMessage.Items.Clear();

		ParseMessageEventArgs newmsg;

		// Only the File type gets the file text; Device and any other value get the device text.
		if (Common.WizardImportStickManager.ImportType == ImportStickType.File)
		{
			newmsg = new ParseMessageEventArgs(
				ParseMessageType.Info,
				Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.DeviceModel"),
				Common.ResourceManager.GetString("WizardImportStick.SummaryPage.MessageText.File"));
		}
		else
		{
			newmsg = new ParseMessageEventArgs(
				ParseMessageType.Info,
				Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.DeviceModel"),
				Common.ResourceManager.GetString("WizardImportStick.SummaryPage.MessageText.Device"));
		}

		this.listboxMessage.Items.Add(newmsg);

		string files = System.String.Empty;

		foreach (GALRALIX.PluginManager.StickBaseInfo sbi in Common.WizardImportStickManager.WorkedStickBaseInfo)
		{
			// Folder and extension are stripped and each name ends with CR LF, so two sticks give
			// "X\r\nY\r\n" and none gives an empty text.
			files += System.IO.Path.GetFileNameWithoutExtension(sbi.Path) + "\r\n";
		}

		newmsg = new ParseMessageEventArgs(
			ParseMessageType.Info,
			Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.Acquire"),
			files);

		this.listboxMessage.Items.Add(newmsg);

		// NeedDelete only chooses the wording of the additional-action line; nothing is deleted
		// here.
		if (Common.WizardImportStickManager.NeedDelete)
		{
			newmsg = new ParseMessageEventArgs(
				ParseMessageType.Info,
				Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.AdditionalAction"),
				Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.NeedDelete"));
		}
		else
		{
			newmsg = new ParseMessageEventArgs(
				ParseMessageType.Info,
				Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.AdditionalAction"),
				Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.MessageType.None"));
		}

		this.listboxMessage.Items.Add(newmsg);
	}

	public override void OnBack(System.EventArgs args, ref int pageBack)
	{
		// The switch always replaces whatever the base set: Device goes back to page 7, File to
		// page 8 and any other type to page 1.
		base.OnBack(args, ref pageBack);
		switch (Common.WizardImportStickManager.ImportType)
		{
			case ImportStickType.Device: pageBack = 7; break;
			case ImportStickType.File: pageBack = 8; break;
			default: pageBack = 1; break;
		}
	}

	private void UpdateResource()
	{
		Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
		Title = Common.ResourceManager.GetString("Wizard.PreprocessPage.Title");
		Subtitle = Common.ResourceManager.GetString("WizardImportStick.PreprocessPage.Subtitle");
	}
}
}
