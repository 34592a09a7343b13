using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.WizardCleanStick;
using GALRALIX.WizardImportStick;
using Model.Data;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using Xunit;

namespace GALRALIX.Tests
{
	public class StickTests
	{
		/// <summary>A stand-in stick: a folder of stick-base files, named by LDR_STANDIN_STICK.</summary>
		private static string Stick()
		{
			string folder = Path.GetDirectoryName(Program.TempPath("x"));
			PluginJobs.Write(Path.Combine(folder, "first.base"), "DEVICE|Stick phone one", "TABLE|Phonebook|Contacts|Name", "ROW|Dave");
			PluginJobs.Write(Path.Combine(folder, "second.base"), "DEVICE|Stick phone two", "TABLE|Phonebook|Contacts|Name", "ROW|Erin");
			System.Environment.SetEnvironmentVariable("LDR_STANDIN_STICK", folder);
			return folder;
		}

		/// <summary>Stick > Import up to its type page (FileCommands.ImportStick without ShowDialog).</summary>
		private static ImportStickForm StartImport(bool fromFile)
		{
			Common.WizardImportStickManager = new WizardImportStickManager();
			ImportStickForm form = new ImportStickForm();
			form.Show();
			WizardControl wizard = PluginJobs.WizardOf(form);
			wizard.NextClick();
			Assert.Equal(TypePage.Id, wizard.SelectedPage);
			PluginJobs.Find<RadioButton>(form, fromFile ? "radioFile" : "radioDevice").Checked = true;
			wizard.NextClick();
			return form;
		}

		/// <summary>Preprocess, then process until the run ends.</summary>
		private static void Run(Form form, int preprocess, params int[] ends)
		{
			WizardControl wizard = PluginJobs.WizardOf(form);
			Assert.Equal(preprocess, wizard.SelectedPage);
			wizard.NextClick();
			PluginJobs.Pump(() => ends.Contains(wizard.SelectedPage), () => wizard.SelectedPage);
		}

		private static void ChooseFile(Form form, string path)
		{
			// What the source page's browse button does once its dialog returns the file.
			PluginJobs.Find<TextBox>(form, "sourceTextBox_").Text = path;
			Common.WizardImportStickManager.SetImportStickFile(path);
			PluginJobs.WizardOf(form).NextClick();
		}

		private static string[] Devices()
		{
			return Common.Model.Root.Cast<TreeItem>().Select(i => i.GetPath().FullBaseName).ToArray();
		}

		[Fact]
		public void ImportFromAStickFileAddsBothBases()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("stickfile");
				string stk = PluginJobs.Write(Program.TempPath("two.stk"),
					"BASE|one", "DEVICE|Stick phone one", "TABLE|Phonebook|Contacts|Name", "ROW|Dave",
					"BASE|two", "DEVICE|Stick phone two", "TABLE|Call Logs|Missed|Number", "ROW|+400100");

				ImportStickForm form = StartImport(true);
				Assert.Equal(GALRALIX.WizardImportStick.SourcePage.Id, PluginJobs.WizardOf(form).SelectedPage);
				ChooseFile(form, stk);
				Run(form, GALRALIX.WizardImportStick.PreprocessPage.Id, ImportStickForm.FinishPagetId, GALRALIX.WizardImportStick.AcqResultPage.Id, ImportStickForm.FailedPagetId);
				Assert.NotEqual(ImportStickForm.FailedPagetId, PluginJobs.WizardOf(form).SelectedPage);
				form.Close();

				Assert.Equal(new[] { "Stick phone one", "Stick phone two" }, Devices());
				Table missed = (Table)PluginJobs.Child(PluginJobs.Child(PluginJobs.Child(Common.Model.Root, "Stick phone two"), "Call Logs"), "Missed");
				Assert.Equal(new[] { "+400100" }, PluginJobs.Column(missed, 0));
			});
		}

		[Fact]
		public void ImportFromTheStickListsItsBasesAndImportsTheChosenOne()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("stickdevice");
				string folder = Stick();

				ImportStickForm form = StartImport(false);
				Assert.Equal(GALRALIX.WizardImportStick.EntriesPage.Id, PluginJobs.WizardOf(form).SelectedPage);
				CheckedListBoxEx bases = PluginJobs.Find<CheckedListBoxEx>(form, "checkedlistboxOptions");
				Assert.Equal(new[] { "first", "second" }, bases.Items.Select(i => i.Text).ToArray());
				bases.SetItemChecked(1, true);
				PluginJobs.WizardOf(form).NextClick();
				Run(form, GALRALIX.WizardImportStick.PreprocessPage.Id, ImportStickForm.FinishPagetId, GALRALIX.WizardImportStick.AcqResultPage.Id, ImportStickForm.FailedPagetId);
				Assert.NotEqual(ImportStickForm.FailedPagetId, PluginJobs.WizardOf(form).SelectedPage);
				form.Close();

				Assert.Equal(new[] { "Stick phone two" }, Devices());
				Assert.True(File.Exists(Path.Combine(folder, "second.base")));
			});
		}

		[Fact]
		public void CleanErasesTheChosenBaseFromTheStick()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("clean");
				string folder = Stick();

				// Stick > Clean (FileCommands.CleanStick without ShowDialog).
				Common.WizardImportStickManager = new WizardImportStickManager();
				Common.WizardImportStickManager.ImportType = ImportStickType.Device;
				CleanStickForm form = new CleanStickForm();
				form.Show();
				WizardControl wizard = PluginJobs.WizardOf(form);
				wizard.NextClick();
				CheckedListBox bases = PluginJobs.Find<CheckedListBox>(form, "checkedListBoxBases");
				Assert.Equal(new[] { "first", "second" }, bases.Items.Cast<string>().ToArray());
				bases.SetItemChecked(0, true);
				wizard.NextClick();
				Run(form, 2, CleanStickForm.FinishPagetId, CleanStickForm.FailedPagetId);
				Assert.Equal(CleanStickForm.FinishPagetId, wizard.SelectedPage);
				wizard.NextClick();
				Assert.True(form.IsDisposed);

				Assert.False(File.Exists(Path.Combine(folder, "first.base")));
				Assert.True(File.Exists(Path.Combine(folder, "second.base")));
				Assert.Empty(Devices());
			});
		}

		[Fact]
		public void AStickFileWithNoBasesEndsOnTheFailedPage()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("emptystick");
				string stk = PluginJobs.Write(Program.TempPath("empty.stk"), "# no bases");

				ImportStickForm form = StartImport(true);
				ChooseFile(form, stk);
				Run(form, GALRALIX.WizardImportStick.PreprocessPage.Id, ImportStickForm.FinishPagetId, ImportStickForm.FailedPagetId);
				Assert.Equal(ImportStickForm.FailedPagetId, PluginJobs.WizardOf(form).SelectedPage);
				// The failed page says why in words, not in the string table's keys.
				string[] messages = PluginJobs.Find<MessageListBox>(form, "listboxMessage_").Items.Cast<ParseMessageEventArgs>().Select(m => m.Text).ToArray();
				Assert.Contains("No stick bases were found to import.", messages);
				form.Close();
				Assert.Empty(Devices());
			});
		}

		/// <summary>
		/// Answers the file dialog that the form opens with the given path, as the user typing it
		/// and pressing its Open or Save button.
		/// </summary>
		private static System.Windows.Forms.Timer AnswerFileDialog(FileDialog dialog, string path)
		{
			// Mono's dialog opens on ~/Desktop, and where that folder is missing it stops on a message first.
			dialog.InitialDirectory = Path.GetDirectoryName(path);
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += delegate
			{
				Form open = (Form)typeof(FileDialog).GetField("form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
				if (open != null && open.Visible)
				{
					timer.Stop();
					((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = path;
					((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
				}
			};
			timer.Start();
			return timer;
		}

		[Fact]
		public void UpdateStickSavesNoHardwareIdAndRefusesTheKey()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.LoadPlugins();
				// Stick > Update (FileCommands.UpdateStick without ShowDialog), then each of its buttons.
				using (Form form = Manager.GUIFactory.CreateUpdateStickForm())
				{
					form.Show();
					var texts = new List<string>();
					var answer = PluginJobs.AnswerMessageBoxes(DialogResult.OK, texts);
					string hardwareId = Program.TempPath("stick.hid");
					string key = PluginJobs.Write(Program.TempPath("stick.key"), "KEY|0123456789ABCDEF");
					foreach (var action in new[] { Tuple.Create("buttonHardwareId_", "saveFileDialog_", hardwareId), Tuple.Create("buttonInstallKey_", "openFileDialog_", key) })
					{
						FileDialog dialog = (FileDialog)form.GetType().GetField(action.Item2, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
						using (AnswerFileDialog(dialog, action.Item3))
						{
							PluginJobs.Find<Button>(form, action.Item1).PerformClick();
						}
					}
					answer.Dispose();

					// The licence stand-in binds no hardware and accepts no key.
					Assert.Equal(new[] { Common.ResourceManager.GetString("UpdateStickForm.HardwareIdFailed.Message"), Common.ResourceManager.GetString("UpdateStickForm.KeyInvalid.Message") }, texts);
					Assert.False(File.Exists(hardwareId));
					Assert.Same(PluginJobs.Find<Button>(form, "buttonClose_"), form.CancelButton);
				}
			});
		}
	}
}
