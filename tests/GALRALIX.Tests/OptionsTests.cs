using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.MWF;
using GALRALIX.OptionsComponents;
using GALRALIX.PluginManager;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// Tools > Options and Language, Help > How-to and context help, Registration and About.
	/// </summary>
	public class OptionsTests
	{
		private static T Find<T>(Control form, string name) where T : Control
		{
			return form.Controls.Find(name, true).OfType<T>().Single();
		}

		[Fact]
		public void OptionsOkKeepsTheReportsPathAndColourForTheNextStart()
		{
			Program.Start();
			Options before = new Options(Common.Options);
			try
			{
				// Tools > Options: the form edits the copy that its ShowDialog(parent) gives it.
				OptionForm form = (OptionForm)Manager.GUIFactory.CreateOptionsForm();
				Options edited = new Options(Common.Options);
				typeof(OptionForm).GetField("options", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, edited);
				form.Show();
				string reports = Path.GetDirectoryName(Program.TempPath("schemes"));
				Color colour = Color.FromArgb(255, 10, 120, 30);
				edited.Reports.Path = reports;    // the folder dialog's OK
				edited.SearchColor = colour;      // the colour dialog's OK
				Find<Button>(form, "buttonOk").PerformClick();
				Assert.Equal(DialogResult.OK, form.DialogResult);
				Common.Options = new Options(edited);
				Assert.Equal(colour.ToArgb(), Common.Options.SearchColor.ToArgb());

				// The next start reads the .csconfig written by OK.
				Common.Configuration.LoadConfiguration();
				Options restarted = new Options();
				Assert.Equal(reports, restarted.Reports.Path);
				Assert.Equal(colour.ToArgb(), restarted.SearchColor.ToArgb());
			}
			finally
			{
				Common.Options = new Options(before);
				Common.Options.Save();
			}
		}

		[Fact]
		public void LanguageMenuSwitchesTheMenuTextsAtTheNextStart()
		{
			MainWindow.Run(delegate
			{
				Options before = new Options(Common.Options);
				var answer = PluginJobs.AnswerMessageBoxes(DialogResult.OK);
				try
				{
					foreach (var step in new[] { Tuple.Create("menuItemRussian", Language.RU, "Справка"), Tuple.Create("menuItemEnglish", Language.EN, "Help") })
					{
						// Tools > Language stores the choice; the exit saves the configuration.
						MainWindow.Pane<ToolStripMenuItem>(step.Item1).PerformClick();
						Common.Configuration.SaveConfiguration();

						// The next start reads it and builds the menus from that language's tables.
						Common.Configuration.LoadConfiguration();
						Options restarted = new Options();
						Assert.Equal(step.Item2, restarted.Language);
						GALRALIX.ResourceManager.Initialize(restarted.Language, Common.Service);
						Assert.Equal(step.Item3, Common.ResourceManager.GetString("Menu.Help"));
						// A text the Russian table lacks comes from English.
						Assert.Equal("The file was not found.", Common.ResourceManager.GetString("DBConverter.MainForm.Convert.FileNotFound"));
					}
				}
				finally
				{
					answer.Dispose();
					GALRALIX.ResourceManager.Initialize(before.Language, Common.Service);
					Common.Options = new Options(before);
					Common.Options.Save();
				}
			});
		}

		[Fact]
		public void RestoreLayoutPutsHiddenAndMovedPanesBack()
		{
			MainWindow.Run(delegate
			{
				Form form = Views.Form;
				DockContent properties = MainWindow.Pane<DockContent>("dockContentProperties");
				DockContent bookmarks = MainWindow.Pane<DockContent>("bookmarkTabPage");
				ToolStrip toolbar = MainWindow.Pane<ToolStrip>("toolBarMain");
				// View > Windows > Properties and View > Toolbar hide them; the bookmarks are dragged right.
				MainWindow.Pane<ToolStripMenuItem>("menuItemDockContentProperties").PerformClick();
				MainWindow.Pane<ToolStripMenuItem>("menuItemToollbar").PerformClick();
				bookmarks.DockState = DockState.DockRight;
				Application.DoEvents();
				Assert.True(properties.IsHidden);
				Assert.False(toolbar.Visible);

				// View > Restore layout.
				MainWindow.Pane<ToolStripMenuItem>("menuItemDefaultLayout").PerformClick();
				Application.DoEvents();
				Assert.Equal(DockState.DockLeft, properties.DockState);
				Assert.Equal(DockState.DockBottom, bookmarks.DockState);
				Assert.True(toolbar.Visible);
				Assert.True(MainWindow.Pane<ToolStripMenuItem>("menuItemDockContentProperties").Checked);
			});
		}

		[Fact]
		public void PalmEmulatorStartsTheEmulatorBesideTheProgram()
		{
			MainWindow.Run(delegate
			{
				// The emulator ships beside the exe; the running program here is the test host.
				string folder = Application.StartupPath + Common.ResourceManager.GetString("Application.PalmEmulatorDirectory");
				string emulator = Application.StartupPath + Common.ResourceManager.GetString("Application.PalmEmulatorPath");
				bool placed = !Directory.Exists(folder);
				if (placed)
				{
					Directory.CreateDirectory(folder);
					File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Common).Assembly.Location), "PalmEmulator", "PalmEmulator"), emulator);
				}
				string log = Path.Combine(folder, "PalmEmulator.log");
				File.Delete(log);
				try
				{
					// The item is enabled once a case is open and the emulator is found.
					PluginJobs.NewCase("palm");
					ToolStripMenuItem item = MainWindow.Pane<ToolStripMenuItem>("menuItemPalmEmulator");
					PluginJobs.Pump(() => item.Enabled);
					item.PerformClick();
					PluginJobs.Pump(() => File.Exists(log));
					Assert.StartsWith("Palm emulator stand-in started", File.ReadAllText(log));
				}
				finally
				{
					if (placed)
					{
						Directory.Delete(folder, true);
					}
				}
			});
		}

		[Fact]
		public void RegistrationRefusesAnyKeyAndInstallsNothing()
		{
			Program.Start();
			KeyLicenseInfo current = Common.KeyLicenseManager.KeyLicenseInfo;
			using (Form form = Manager.GUIFactory.CreateRegistartionForm())
			{
				Assert.EndsWith(Common.ResourceManager.GetString("RegistartionForm.Label.TrialState.InvalidKey"), Find<Label>(form, "labelRegStatus").Text);

				// What Register checks with the typed name, company and key.
				KeyLicenseInfo typed = new KeyLicenseInfo(current.HardwareID, current.Days, current.Executes, "John Smith", "Example Agency", "AAAA-BBBB-CCCC-DDDD", current.IsRegistered, current.LicenseStatus);
				Assert.False(Common.Loader.CheckKeyLicense(typed));
			}
			Assert.Same(current, Common.KeyLicenseManager.KeyLicenseInfo);
			Assert.False(Common.KeyLicenseManager.KeyLicenseInfo.IsRegistered);
			Assert.False(Common.Loader.IsInitialized);
		}

		[Fact]
		public void AboutShowsTheVersionAndTheLoadersLicenceLine()
		{
			Program.Start();
			GALRALIX.Logic.AboutForm about = new GALRALIX.Logic.AboutForm();
			IAboutForm box = (IAboutForm)typeof(GALRALIX.Logic.AboutForm).GetField("aboutForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(about);
			Assert.IsType<AboutFormDS>(box);
			using (Form form = (Form)box)
			{
				Assert.Equal(Common.Loader.Registration.LicenseInfo, box.License);
				Assert.NotEqual("", box.License);
				Version version = typeof(Common).Assembly.GetName().Version;
				Assert.Contains(string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision), Find<Label>(form, "labelVersion").Text);
			}
		}

		[Fact]
		public void HelpAndHowToOfTheEditionAreShippedDocuments()
		{
			Program.Start();
			Type helpUtils = typeof(Common).Assembly.GetType("GALRALIX.Help.HelpUtils");
			foreach (string method in new[] { "GetHelpFullPath", "GetHowToFullPath" })
			{
				// Help/<edition>.html beside the running program (here the test host): look beside the exe.
				string path = (string)helpUtils.GetMethod(method).Invoke(null, null);
				Assert.StartsWith(Path.GetDirectoryName(Application.ExecutablePath), path);
				string shipped = Path.Combine(Path.GetDirectoryName(typeof(Common).Assembly.Location), "Help", Path.GetFileName(path));
				Assert.Contains("<html", File.ReadAllText(shipped));
			}
		}
	}
}
