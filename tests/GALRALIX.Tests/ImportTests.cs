using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.WizardImport;
using Model.Data;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using Xunit;

namespace GALRALIX.Tests
{
	public class ImportTests
	{
		private const int FinishPage = 7;
		private const int FailedPage = 8;

		/// <summary>File > Import: the wizard with the plug-in of the vendor chosen on its type page.</summary>
		private static Form StartImport(string vendor)
		{
			Common.WizardBackupImportManager = new WizardBackupImportManager();
			Form form = Manager.GUIFactory.CreateImportForm();
			form.Show();
			WizardControl wizard = PluginJobs.WizardOf(form);
			wizard.NextClick();
			ComboBox types = PluginJobs.Find<ComboBox>(form, "typeComboBox_");
			Assert.Equal(new[] { "Stand-in", "Stand-in towers" }, types.Items.Cast<string>().ToArray());
			types.SelectedItem = vendor;
			wizard.NextClick();
			return form;
		}

		/// <summary>Preprocess and process pages; returns at the finish or failed page.</summary>
		private static void Run(Form form)
		{
			WizardControl wizard = PluginJobs.WizardOf(form);
			wizard.NextClick();
			Assert.Equal(5, wizard.SelectedPage);
			wizard.NextClick();
			PluginJobs.Pump(() => wizard.SelectedPage == FinishPage || wizard.SelectedPage == FailedPage, () => wizard.SelectedPage);
		}

		private static string[] FailedMessages(Form form)
		{
			return PluginJobs.Find<MessageListBox>(form, "listboxMessage_").Items.Cast<ParseMessageEventArgs>().Select(m => m.Text).ToArray();
		}

		[Fact]
		public void BackupImportAddsTheBackupsDataToTheOpenCase()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("backup");
				string backup = PluginJobs.Write(Program.TempPath("phone.bak"),
					"DEVICE|Backup of Carol",
					"PROPERTY|Owner|Carol",
					"TABLE|Phonebook|Contacts|Name|Number",
					"ROW|Carol|+200100",
					"BINARY|Files|note.txt|text:backup note");

				Form form = StartImport("Stand-in");
				Common.WizardBackupImportManager.ImportedSource = backup;
				Assert.Equal(backup, PluginJobs.Find<TextBox>(form, "sourceTextBox_").Text);
				Run(form);
				Assert.Equal(FinishPage, PluginJobs.WizardOf(form).SelectedPage);
				PluginJobs.WizardOf(form).NextClick();
				Assert.True(form.IsDisposed);

				TreeItem device = PluginJobs.Child(Common.Model.Root, "Backup of Carol");
				Assert.Equal("Carol", device.Properties["Owner"]);
				Table contacts = (Table)PluginJobs.Child(PluginJobs.Child(device, "Phonebook"), "Contacts");
				Assert.Equal(new[] { "+200100" }, PluginJobs.Column(contacts, 1));
				Binary note = (Binary)PluginJobs.Child(PluginJobs.Child(device, "Files"), "note.txt");
				Assert.Equal("backup note", System.Text.Encoding.ASCII.GetString(PluginJobs.Bytes(note)));
			});
		}

		[Fact]
		public void TowerImportAddsOnlyTheCallsInsideTheTimeWindow()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("towers");
				string towers = PluginJobs.Write(Program.TempPath("towers.csv"), "101,55.75,37.61,Center", "102,55.80,37.50,North");
				string calls = PluginJobs.Write(Program.TempPath("calls.csv"), "+300100,101,12-01-2026 10:00:00,60", "+300200,102,12-20-2026 10:00:00,30");

				Form form = StartImport("Stand-in towers");
				WizardControl wizard = PluginJobs.WizardOf(form);
				Assert.Equal(3, wizard.SelectedPage);
				Common.WizardBackupImportManager.Source = towers;
				Common.WizardBackupImportManager.Source2 = calls;
				wizard.NextClick();
				Assert.Equal(4, wizard.SelectedPage);
				// month/day/year; the window holds the first call only.
				var start = PluginJobs.Find<DateTimePicker>(form, "startDateTimePicker_");
				var end = PluginJobs.Find<DateTimePicker>(form, "endDateTimePicker_");
				end.Value = new DateTime(2026, 12, 10);
				start.Value = new DateTime(2026, 11, 30);
				Run(form);
				Assert.Equal(FinishPage, wizard.SelectedPage);
				wizard.NextClick();

				Table table = (Table)PluginJobs.Child(PluginJobs.Child(Common.Model.Root, "Towers"), "Calls");
				Assert.Equal(new[] { "+300100" }, PluginJobs.Column(table, 0));
				Assert.Equal("Center", table.ItemAt(0).ItemAt(6).ToString());

				// A window with no call in it adds an empty table.
				form = StartImport("Stand-in towers");
				wizard = PluginJobs.WizardOf(form);
				Common.WizardBackupImportManager.Source = towers;
				Common.WizardBackupImportManager.Source2 = calls;
				wizard.NextClick();
				PluginJobs.Find<DateTimePicker>(form, "endDateTimePicker_").Value = new DateTime(2027, 1, 10);
				PluginJobs.Find<DateTimePicker>(form, "startDateTimePicker_").Value = new DateTime(2027, 1, 1);
				Run(form);
				wizard.NextClick();
				Table empty = (Table)PluginJobs.Child(Common.Model.Root.Cast<TreeItem>().Last(), "Calls");
				Assert.Equal(0, empty.SubItemsCount);
			});
		}

		[Fact]
		public void NoToCancelOnTheProcessPageLetsTheOneImportGoOn()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("goon");
				string backup = PluginJobs.Write(Program.TempPath("big.bak"), new[] { "DEVICE|Backup of Dave", "TABLE|Phonebook|Contacts|Name|Number" }
					.Concat(Enumerable.Range(0, 1000).Select(i => "ROW|Dave|+" + i)).ToArray());

				Form form = StartImport("Stand-in");
				Common.WizardBackupImportManager.ImportedSource = backup;
				WizardControl wizard = PluginJobs.WizardOf(form);
				wizard.NextClick();
				wizard.NextClick();
				Assert.Equal(6, wizard.SelectedPage);
				using (PluginJobs.AnswerMessageBoxes(DialogResult.No))
				{
					wizard.CancelClick();
				}
				PluginJobs.Pump(() => wizard.SelectedPage == FinishPage || wizard.SelectedPage == FailedPage, () => wizard.SelectedPage);
				Assert.Equal(FinishPage, wizard.SelectedPage);
				wizard.NextClick();
				Assert.Equal("Backup of Dave", Common.Model.Root.Cast<TreeItem>().Single().GetPath().FullBaseName);
			});
		}

		[Fact]
		public void AnUnreadableBackupEndsOnTheFailedPageWithThePluginsStatus()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("badbackup");
				string backup = PluginJobs.Write(Program.TempPath("other.bak"), "not a backup");

				Form form = StartImport("Stand-in");
				Common.WizardBackupImportManager.ImportedSource = backup;
				Run(form);
				Assert.Equal(FailedPage, PluginJobs.WizardOf(form).SelectedPage);
				Assert.Contains("The file is not a backup this plug-in can read.", FailedMessages(form));
				PluginJobs.WizardOf(form).CancelClick();
				Assert.True(form.IsDisposed);
				Assert.Empty(Common.Model.Root.Cast<TreeItem>());
			});
		}
	}
}
