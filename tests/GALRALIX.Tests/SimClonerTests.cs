using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.SIMCloner.CloneWizard;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using Xunit;

namespace GALRALIX.Tests
{
	public class SimClonerTests
	{
		/// <summary>
		/// Tools > SIM cloner (FileCommands.StartSimCloner, then the manager's session and form
		/// without ShowDialog) through the source and target pages to the copy.
		/// </summary>
		private static CloneWizardForm StartCloning(string source, string target)
		{
			PluginJobs.LoadPlugins();
			Assert.NotNull(Common.SimCloningManager);
			Common.SimCloningManager.InitSession();
			CloneWizardForm form = new CloneWizardForm();
			form.Show();
			WizardControl wizard = PluginJobs.WizardOf(form);
			wizard.NextClick();
			Assert.Equal(CloneWizardForm.SourcePageCode, wizard.SelectedPage);
			PluginJobs.Find<TextBox>(form, "textBoxCard_").Text = source;
			wizard.NextClick();
			PluginJobs.Find<TextBox>(form, "textBoxCard_").Text = target;
			wizard.NextClick();
			return form;
		}

		private static void EnterPin(CloneWizardForm form, string pin)
		{
			WizardControl wizard = PluginJobs.WizardOf(form);
			PluginJobs.Pump(() => wizard.SelectedPage == CloneWizardForm.PinPageCode, () => wizard.SelectedPage);
			// Typed into the box (TextChanged as on each keystroke), then the Next button pressed as it stands.
			PluginJobs.Find<TextBox>(form, "editPin_").Text = pin;
			Button next = PluginJobs.Find<Button>(form, "buttonNext");
			Assert.True(next.Enabled);
			next.PerformClick();
		}

		private static string Tries(CloneWizardForm form)
		{
			GroupBox box = PluginJobs.Find<GroupBox>(form, "groupBoxPinCode_");
			// The whole caption, with the count, fits the box the user reads it in.
			Assert.True(TextRenderer.MeasureText(box.Text, box.Font).Width < box.Width, box.Text);
			return box.Text;
		}

		[Fact]
		public void CloningCopiesTheSourceCardsDataToTheTarget()
		{
			MainWindow.Run(delegate
			{
				string source = PluginJobs.Write(Program.TempPath("source.sim"), "PIN|1111", "TRIES|3", "ICCID|8970100000000000001", "CONTACT|Frank|+500100", "SMS|+500100|hello");
				string target = PluginJobs.Write(Program.TempPath("target.sim"), "PIN|0000");

				CloneWizardForm form = StartCloning(source, target);
				EnterPin(form, "1111");
				WizardControl wizard = PluginJobs.WizardOf(form);
				PluginJobs.Pump(() => wizard.SelectedPage == CloneWizardForm.FinishPageCode, () => wizard.SelectedPage);
				wizard.NextClick();
				Assert.True(form.IsDisposed);
				Common.SimCloningManager.DoneSession();

				Assert.Equal(new[] { "PIN\t0000", "ICCID\t8970100000000000001", "CONTACT\tFrank\t+500100", "SMS\t+500100\thello" }, File.ReadAllLines(target));
			});
		}

		[Fact]
		public void WrongPinsShowTheTriesLeftAndTheLastEndsOnTheFailedPage()
		{
			MainWindow.Run(delegate
			{
				string source = PluginJobs.Write(Program.TempPath("source.sim"), "PIN|1111", "TRIES|2", "ICCID|8970100000000000002");
				string target = PluginJobs.Write(Program.TempPath("target.sim"), "PIN|0000");

				CloneWizardForm form = StartCloning(source, target);
				EnterPin(form, "2222");
				Assert.Contains("( 2 ", Tries(form));
				EnterPin(form, "3333");
				Assert.Contains("( 1 ", Tries(form));
				WizardControl wizard = PluginJobs.WizardOf(form);
				PluginJobs.Pump(() => wizard.SelectedPage == CloneWizardForm.FailedPageCode, () => wizard.SelectedPage);
				var messages = PluginJobs.Find<MessageListBox>(form, "listboxMessage_").Items.Cast<ParseMessageEventArgs>().Select(m => m.Text).ToArray();
				Assert.Contains("The PIN is wrong; the card is blocked.", messages);
				wizard.NextClick();
				Assert.True(form.IsDisposed);
				Common.SimCloningManager.DoneSession();

				// The source card counts its tries; the target is untouched.
				Assert.Contains("TRIES\t0", File.ReadAllLines(source));
				Assert.Equal(new[] { "PIN\t0000" }, File.ReadAllLines(target));
			});
		}

		[Fact]
		public void WithNoSimClonerPluginTheMenuSaysSo()
		{
			MainWindow.Run(delegate
			{
				PluginJobs.LoadPlugins();
				// The loader as it is when its plug-in folder holds no SIM cloner, and no manager made yet.
				var plugins = (System.Collections.ArrayList)typeof(GALRALIX.PluginManager.Loader).GetField("pluginsInfos_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Common.Loader);
				var cloners = Common.Loader.SimClonerPlugins;
				FieldInfo manager = typeof(Common).GetField("simCloningManager_", BindingFlags.NonPublic | BindingFlags.Static);
				object made = manager.GetValue(null);
				foreach (var cloner in cloners)
				{
					plugins.Remove(cloner);
				}
				manager.SetValue(null, null);
				var texts = new List<string>();
				try
				{
					using (PluginJobs.AnswerMessageBoxes(DialogResult.OK, texts))
					{
						// Tools > SIM cloner.
						Common.MainLogic.FileCommands.StartSimCloner(MainWindow.Form);
					}
					Assert.Equal(new[] { Common.ResourceManager.GetString("SimCloner.PluginNotFound.Message") }, texts);
					Assert.Null(Common.SimCloningManager);
				}
				finally
				{
					plugins.AddRange(cloners);
					manager.SetValue(null, made);
				}
			});
		}
	}
}
