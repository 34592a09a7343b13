using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.WizardAcquisition;
using Model.Data;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// What the acquisition, import, stick and SIM cloner tests share: the loader's plug-in part
	/// (reported before the licence is refused), a new case, and the wizards' own controls.
	/// </summary>
	internal static class PluginJobs
	{
		/// <summary>
		/// The main window's start (LoaderInit, run by MainWindow) has Common.Loader report its
		/// plug-ins before it refuses the licence, and closes its splash window then.
		/// Only inside MainWindow.Run.
		/// </summary>
		public static void LoadPlugins()
		{
			Pump(() => Common.Loader.SimClonerPlugins.Length > 0 && !Application.OpenForms.OfType<GALRALIX.GUI.MWF.SplashForm>().Any());
			Assert.False(Common.Loader.IsInitialized);
		}

		public static string NewCase(string name)
		{
			LoadPlugins();
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			Common.ModelPool.New(Model.Data.Storage.ModelPool.ModelTypes.SQLite);
			string path = Program.TempPath(name + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension"));
			Common.Model.New(path);
			return path;
		}

		/// <summary>Writes a stand-in record file: one tab-separated record per line.</summary>
		public static string Write(string path, params string[] lines)
		{
			File.WriteAllLines(path, lines.Select(l => l.Replace('|', '\t')).ToArray());
			return path;
		}

		/// <summary>Runs the message loop (the wizard's cross-thread calls) until the condition holds.</summary>
		public static void Pump(Func<bool> until, Func<object> state = null, int seconds = 60)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!until())
			{
				Assert.True(DateTime.Now < end, "timed out" + (state != null ? " at " + state() : ""));
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return parent.Controls.Find(name, true).OfType<T>().First();
		}

		public static WizardControl WizardOf(Form form)
		{
			return form.Controls.OfType<WizardControl>().Single();
		}

		public static TreeItem Child(TreeItem item, string name)
		{
			return item.Cast<TreeItem>().Single(c => c.GetPath().FullBaseName == name);
		}

		public static string[] Column(Table table, int column)
		{
			string[] values = new string[table.SubItemsCount];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = table.ItemAt(i).ItemAt(column).ToString();
			}
			return values;
		}

		public static byte[] Bytes(Binary binary)
		{
			using (Stream stream = binary.ToStream())
			using (MemoryStream memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		/// <summary>
		/// Answers the message boxes of the job's path as the user would (the acquisition asks
		/// whether to sort): a UI timer closes each one with the given answer, keeping its text.
		/// </summary>
		public static System.Windows.Forms.Timer AnswerMessageBoxes(DialogResult answer, List<string> texts = null)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (open.GetType().Name == "MessageBoxForm" && open.DialogResult == DialogResult.None)
					{
						texts?.Add((string)open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open));
						open.DialogResult = answer;
					}
				}
			};
			timer.Start();
			return timer;
		}
	}

	public class AcquisitionTests
	{
		private const int PinPageCode = 32798;
		private const int FinishPageCode = 32796;
		private const int FailedPageCode = 32797;
		private const int AcqResultPageCode = 32800;

		private static string Phones()
		{
			string folder = Path.GetDirectoryName(Program.TempPath("x"));
			PluginJobs.Write(Path.Combine(folder, "alice.phone"),
				"DEVICE|Nokia Alice",
				"MODEL|6230",
				"PIN|1234|3",
				"PROPERTY|IMEI|350000000000001",
				"FEATURE|Contacts",
				"TABLE|Phonebook|Contacts|Name|Number",
				"ROW|Alice|+100200",
				"ROW|Bob|+100300",
				"FEATURE|Call logs",
				"TABLE|Call Logs|Dialed|Number|Date",
				"ROW|+100300|2026-12-01 10:00",
				"FEATURE|Messages",
				"TABLE|SMS|Inbox|Number|Text",
				"ROW|+100300|not taken",
				"FEATURE|Files",
				"BINARY|Files|photo.jpg|text:JPEGDATA");
			PluginJobs.Write(Path.Combine(folder, "bob.phone"),
				"DEVICE|Nokia Bob",
				"MODEL|3310");
			Environment.SetEnvironmentVariable("LDR_STANDIN_PHONES", folder);
			return folder;
		}

		/// <summary>
		/// Tools > Acquisition up to the progress page: manufacturer, model, connection, features.
		/// </summary>
		private static WizardForm StartWizard(AcquisitionTypes type, string model, string connection, params string[] features)
		{
			Common.AcquisitionManager.AcquisitionType = type;
			WizardForm form = (WizardForm)Manager.GUIFactory.CreateWizardAcquisition();
			form.Show();
			return Choose(form, model, connection, features);
		}

		private static WizardForm Choose(WizardForm form, string model, string connection, params string[] features)
		{
			WizardControl wizard = PluginJobs.WizardOf(form);

			wizard.NextClick();
			var manufacturers = PluginJobs.Find<GALRALIX.Controls.RadioButtonsList>(form, "radioButtonsListManufacturers");
			Assert.Contains("Stand-in", manufacturers.Captions.Cast<string>());
			wizard.NextClick();
			// The plug-in's help.
			Assert.Contains("phone dump", PluginJobs.Find<TextBox>(form, "textBox").Text);
			wizard.NextClick();
			var models = PluginJobs.Find<GALRALIX.Controls.RadioButtonsList>(form, "radioButtonsListModels");
			Assert.Equal(new[] { "6230", "3310" }, models.Captions.Cast<string>().ToArray());
			models.CheckedIndex = models.Captions.IndexOf(model);
			wizard.NextClick();
			var connections = PluginJobs.Find<GALRALIX.Controls.RadioButtonsList>(form, "radioButtonsListConnections");
			Assert.Equal(new[] { "alice.phone", "bob.phone" }, connections.Captions.Cast<string>().ToArray());
			connections.CheckedIndex = connections.Captions.IndexOf(connection);
			wizard.NextClick();
			// The unlicensed copy locks the list; the features are ticked as a licensed copy's user would.
			var list = PluginJobs.Find<CheckedListBox>(form, "checkedListBoxFeatures");
			foreach (string feature in features)
			{
				list.SetItemChecked(list.Items.IndexOf(feature), true);
			}
			wizard.NextClick();
			return form;
		}

		/// <summary>
		/// Tools > Continue acquisition up to the progress page: the device with the cut binary, all
		/// of it, the same connection.
		/// </summary>
		private static WizardForm ContinueWizard()
		{
			Common.AcquisitionManager.AcquisitionType = AcquisitionTypes.ContinueAcquire;
			Common.AcquisitionManager.ContinueAcquireSelection = SpecifySelectionPage.Selection.All;
			WizardForm form = (WizardForm)Manager.GUIFactory.CreateWizardAcquisition();
			form.Show();
			WizardControl wizard = PluginJobs.WizardOf(form);
			wizard.NextClick();
			Assert.Equal(new[] { "Nokia Alice" }, PluginJobs.Find<ComboBox>(form, "comboBoxDevices").Items.Cast<object>().Select(o => o.ToString()).ToArray());
			wizard.NextClick();
			wizard.NextClick();
			PluginJobs.Find<GALRALIX.Controls.RadioButtonsList>(form, "radioButtonsListConnections").CheckedIndex = 0;
			wizard.NextClick();
			wizard.NextClick();
			return form;
		}

		/// <summary>The PIN page (of either mode): the PIN typed into the box, then the enabled Next pressed.</summary>
		private static void EnterPin(WizardForm form, int page, string pin)
		{
			WizardControl wizard = PluginJobs.WizardOf(form);
			PluginJobs.Pump(() => wizard.SelectedPage == page, () => wizard.SelectedPage);
			PluginJobs.Find<TextBox>(form, "editPin").Text = pin;
			Button next = PluginJobs.Find<Button>(form, "buttonNext");
			Assert.True(next.Enabled);
			next.PerformClick();
		}

		private static Binary Video()
		{
			return (Binary)PluginJobs.Child(PluginJobs.Child(PluginJobs.Child(Common.Model.Root, "Nokia Alice"), "Files"), "video.mp4");
		}

		[Fact]
		public void AcquisitionWithPinAddsTheDumpToTheCaseWhichReopens()
		{
			MainWindow.Run(delegate
			{				PluginJobs.NewCase("acquired");
				Phones();
				WizardForm form = StartWizard(AcquisitionTypes.Acquisition, "6230", "alice.phone", "Contacts", "Call logs", "Files");
				WizardControl wizard = PluginJobs.WizardOf(form);

				PluginJobs.Pump(() => wizard.SelectedPage == PinPageCode, () => wizard.SelectedPage);
				PluginJobs.Find<TextBox>(form, "editPin").Text = "1234";
				var answer = PluginJobs.AnswerMessageBoxes(DialogResult.No);
				wizard.NextClick();
				// The plug-in's result, then the finish page.
				PluginJobs.Pump(() => wizard.SelectedPage == AcqResultPageCode, () => wizard.SelectedPage);
				answer.Stop();
				Assert.Contains(form.Messages.Cast<GALRALIX.AcquisitionResult.Message>(), m => m.Text == "Nokia Alice was read from alice.phone.");
				wizard.NextClick();
				Assert.Equal(FinishPageCode, wizard.SelectedPage);
				wizard.NextClick();
				Assert.True(form.IsDisposed);

				// Saved and reopened by the wizard.
				TreeItem device = PluginJobs.Child(Common.Model.Root, "Nokia Alice");
				Table contacts = (Table)PluginJobs.Child(PluginJobs.Child(device, "Phonebook"), "Contacts");
				Assert.Equal(new[] { "Alice", "Bob" }, PluginJobs.Column(contacts, 0));
				Table dialed = (Table)PluginJobs.Child(PluginJobs.Child(device, "Call Logs"), "Dialed");
				Assert.Equal(new[] { "+100300" }, PluginJobs.Column(dialed, 0));
				Binary photo = (Binary)PluginJobs.Child(PluginJobs.Child(device, "Files"), "photo.jpg");
				Assert.Equal("JPEGDATA", System.Text.Encoding.ASCII.GetString(PluginJobs.Bytes(photo)));
				Assert.DoesNotContain(device.Cast<TreeItem>(), c => c.GetPath().FullBaseName == "SMS");
				// Case > Validate hashes: the hashes kept while the plug-in wrote the binary.
				Assert.True(Common.Model.Services.HashManager.ValidateDatabase());
			});
		}

		[Fact]
		public void AcquisitionWithNoCaseOpenKeepsTheDumpInTheDefaultCase()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.LoadPlugins();
				if (Common.Model != null)
				{
					Common.Model.Close();
					Common.ModelPool.Remove(Common.Model);
				}
				Phones();
				string cases = Path.GetDirectoryName(Program.TempPath("Cases"));
				Common.Options.Cases.Path = cases;
				// The welcome wizard's OK with no case open; its acquisition wizard driven once it shows.
				Exception error = null;
				var answer = PluginJobs.AnswerMessageBoxes(DialogResult.No);
				var timer = new System.Windows.Forms.Timer { Interval = 100 };
				timer.Tick += delegate
				{
					WizardForm form = Application.OpenForms.OfType<WizardForm>().FirstOrDefault();
					if (form == null)
						return;
					timer.Stop();
					try
					{
						EnterPin(Choose(form, "6230", "alice.phone", "Contacts"), PinPageCode, "1234");
						WizardControl wizard = PluginJobs.WizardOf(form);
						PluginJobs.Pump(() => wizard.SelectedPage == AcqResultPageCode, () => wizard.SelectedPage);
						wizard.NextClick();
						Assert.Equal(FinishPageCode, wizard.SelectedPage);
						wizard.NextClick();
					}
					catch (Exception e)
					{
						error = e;
						form.Close();
					}
				};
				timer.Start();
				Common.AcquisitionManager.StartWizardAcquisition(MainWindow.Form, AcquisitionTypes.Acquisition);
				timer.Dispose();
				answer.Dispose();
				Assert.Null(error);

				// Saved into the default case, Case1 in the Cases folder, and reopened by the wizard;
				// the next save asks for a name.
				Table contacts = (Table)PluginJobs.Child(PluginJobs.Child(PluginJobs.Child(Common.Model.Root, "Nokia Alice"), "Phonebook"), "Contacts");
				Assert.Equal(new[] { "Alice", "Bob" }, PluginJobs.Column(contacts, 0));
				Assert.Equal(Path.Combine(cases, "Case1.case"), Common.Model.GetPath());
				Assert.True(Common.Manager.CallSaveAs);
				Common.Manager.CallSaveAs = false;
			});
		}

		[Fact]
		public void WrongPinEndsOnTheFailedPageWithThePluginsStatus()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("wrongpin");
				string folder = Phones();
				PluginJobs.Write(Path.Combine(folder, "alice.phone"), "DEVICE|Nokia Alice", "MODEL|6230", "PIN|1234|1", "FEATURE|Contacts", "TABLE|Phonebook|Contacts|Name", "ROW|Alice");
				WizardForm form = StartWizard(AcquisitionTypes.Acquisition, "6230", "alice.phone", "Contacts");
				WizardControl wizard = PluginJobs.WizardOf(form);

				PluginJobs.Pump(() => wizard.SelectedPage == PinPageCode, () => wizard.SelectedPage);
				Assert.Contains("( 1 ", PluginJobs.Find<GroupBox>(form, "groupBoxPinCode").Text);
				PluginJobs.Find<TextBox>(form, "editPin").Text = "9999";
				wizard.NextClick();
				PluginJobs.Pump(() => wizard.SelectedPage == FailedPageCode, () => wizard.SelectedPage);
				var messages = PluginJobs.Find<MessageListBox>(form, "listboxMessage_").Items.Cast<ParseMessageEventArgs>().Select(m => m.Text).ToArray();
				Assert.Contains("The PIN is wrong; no tries are left.", messages);
				Assert.Contains("Unblock the SIM card with its PUK.", messages);
				wizard.CancelClick();
				Assert.True(form.IsDisposed);
				Assert.Empty(Common.Model.Root.Cast<TreeItem>());
			});
		}

		[Fact]
		public void ContinueAcquisitionResumesTheCutBinary()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("continued");
				string folder = Phones();
				PluginJobs.Write(Path.Combine(folder, "alice.phone"), "DEVICE|Nokia Alice", "MODEL|6230", "FEATURE|Files", "BINARY|Files|video.mp4|text:0123456789|partial=4");
				WizardForm form = StartWizard(AcquisitionTypes.Acquisition, "6230", "alice.phone", "Files");
				WizardControl wizard = PluginJobs.WizardOf(form);
				var answer = PluginJobs.AnswerMessageBoxes(DialogResult.No);
				PluginJobs.Pump(() => wizard.SelectedPage == AcqResultPageCode, () => wizard.SelectedPage);
				wizard.NextClick();
				wizard.NextClick();
				TreeItem device = PluginJobs.Child(Common.Model.Root, "Nokia Alice");
				Binary video = (Binary)PluginJobs.Child(PluginJobs.Child(device, "Files"), "video.mp4");
				Assert.Equal("0123", System.Text.Encoding.ASCII.GetString(PluginJobs.Bytes(video)));
				Assert.Equal("1", video.Properties["[internal]PartialAcquisition"]);

				form = ContinueWizard();
				wizard = PluginJobs.WizardOf(form);
				// The continue mode's finish page.
				PluginJobs.Pump(() => wizard.SelectedPage == 32792, () => wizard.SelectedPage);
				answer.Stop();
				wizard.NextClick();
				Assert.True(form.IsDisposed);

				device = PluginJobs.Child(Common.Model.Root, "Nokia Alice");
				video = (Binary)PluginJobs.Child(PluginJobs.Child(device, "Files"), "video.mp4");
				Assert.Equal("0123456789", System.Text.Encoding.ASCII.GetString(PluginJobs.Bytes(video)));
				Assert.Equal("0", video.Properties["[internal]PartialAcquisition"]);
			});
		}

		[Fact]
		public void ContinueAcquisitionOfAPhoneThatAsksForItsPinShowsThePinPage()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.NewCase("continuedpin");
				PluginJobs.Write(Path.Combine(Phones(), "alice.phone"), "DEVICE|Nokia Alice", "MODEL|6230", "PIN|4321|3", "FEATURE|Files", "BINARY|Files|video.mp4|text:0123456789|partial=6");
				WizardForm form = StartWizard(AcquisitionTypes.Acquisition, "6230", "alice.phone", "Files");
				var answer = PluginJobs.AnswerMessageBoxes(DialogResult.No);
				EnterPin(form, PinPageCode, "4321");
				WizardControl wizard = PluginJobs.WizardOf(form);
				PluginJobs.Pump(() => wizard.SelectedPage == AcqResultPageCode, () => wizard.SelectedPage);
				wizard.NextClick();
				wizard.NextClick();
				answer.Stop();
				Assert.Equal("012345", System.Text.Encoding.ASCII.GetString(PluginJobs.Bytes(Video())));

				// Cancel on the continue mode's PIN page aborts the session: its failed page, which Cancel closes.
				form = ContinueWizard();
				wizard = PluginJobs.WizardOf(form);
				PluginJobs.Pump(() => wizard.SelectedPage == 32794, () => wizard.SelectedPage);
				using (PluginJobs.AnswerMessageBoxes(DialogResult.Yes))
				{
					PluginJobs.Find<Button>(form, "buttonCancel").PerformClick();
				}
				PluginJobs.Pump(() => wizard.SelectedPage == 32793, () => wizard.SelectedPage);
				Assert.Contains("The session was aborted by the user.", PluginJobs.Find<MessageListBox>(form, "listboxMessage_").Items.Cast<ParseMessageEventArgs>().Select(m => m.Text));
				PluginJobs.Find<Button>(form, "buttonCancel").PerformClick();
				Assert.True(form.IsDisposed);

				answer = PluginJobs.AnswerMessageBoxes(DialogResult.No);
				form = ContinueWizard();
				// The continue mode's PIN page, then its finish page.
				EnterPin(form, 32794, "4321");
				wizard = PluginJobs.WizardOf(form);
				PluginJobs.Pump(() => wizard.SelectedPage == 32792, () => wizard.SelectedPage);
				answer.Stop();
				wizard.NextClick();
				Assert.True(form.IsDisposed);
				Assert.Equal("0123456789", System.Text.Encoding.ASCII.GetString(PluginJobs.Bytes(Video())));
				Assert.Equal("0", Video().Properties["[internal]PartialAcquisition"]);
			});
		}

		[Fact]
		public void ValidateHashesFindsABinaryChangedOnDisk()
		{
			MainWindow.Run(delegate
			{
				string path = PluginJobs.NewCase("hashes");
				var factory = Common.Model.Factory;
				Binary photo = (Binary)factory.CreateTreeNode(factory.CreateTreeNode(null, "Files", Meaning.Folder), "photo.jpg", Meaning.Binary);
				using (Stream stream = factory.CreateBinaryWriteStream(photo))
				{
					stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
				}
				Common.MainLogic.FileCommands.Save();
				Assert.True(Common.Model.Services.HashManager.ValidateDatabase());
				Common.MainLogic.FileCommands.Close(true);

				// The bytes changed in the saved case file itself, as the program's storage opens it.
				var builder = new FirebirdSql.Data.FirebirdClient.FbConnectionStringBuilder { Database = path, UserID = "SYSDBA", Charset = "UTF8",
					ServerType = FirebirdSql.Data.FirebirdClient.FbServerType.Embedded, Pooling = false, ClientLibrary = "libfbclient.so.2" };
				using (var connection = new FirebirdSql.Data.FirebirdClient.FbConnection(builder.ToString()))
				using (var command = new FirebirdSql.Data.FirebirdClient.FbCommand("UPDATE ITEMS SET DATA = @data WHERE ID = @id", connection))
				{
					connection.Open();
					command.Parameters.AddWithValue("@data", new byte[] { 1, 2, 4 });
					command.Parameters.AddWithValue("@id", photo.ID);
					Assert.Equal(1, command.ExecuteNonQuery());
				}
				Common.MainLogic.FileCommands.OpenFile(path);
				Assert.False(Common.Model.Services.HashManager.ValidateDatabase());
			});
		}
	}
}
