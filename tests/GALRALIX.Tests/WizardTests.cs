using System.Linq;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.WizardCaseInfo;
using GALRALIX.WizardWelcome;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using Xunit;

namespace GALRALIX.Tests
{
	public class WizardTests
	{
		private static void NewCase(string name)
		{
			Program.Start();
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			Common.ModelPool.New(Model.Data.Storage.ModelPool.ModelTypes.SQLite);
			Common.Model.New(Program.TempPath(name + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension")));
		}

		private static void Type(Form form, string name, string text)
		{
			form.Controls.Find(name, true).Single().Text = text;
		}

		private static WizardControl WizardOf(Form form)
		{
			return form.Controls.OfType<WizardControl>().Single();
		}

		[Fact]
		public void CaseInfoWizardWritesTheCaseFieldsThatSurviveSaveAndReopen()
		{
			NewCase("caseinfo");
			string path = Common.Model.GetPath();

			// Case > Case info, driven through the wizard's own buttons.
			CaseInfoForm form = new CaseInfoForm();
			form.Show();
			WizardControl wizard = WizardOf(form);
			Assert.Equal(0, wizard.SelectedPage);
			Type(form, "textBoxCaseNumber", "C-2026-17");
			wizard.NextClick();
			Assert.Equal(1, wizard.SelectedPage);
			Type(form, "textBoxExaminer", "J. Doe");
			wizard.BackClick();
			Assert.Equal(0, wizard.SelectedPage);
			Assert.Equal("C-2026-17", form.Controls.Find("textBoxCaseNumber", true).Single().Text);
			wizard.NextClick();
			wizard.NextClick();
			Assert.Equal(2, wizard.SelectedPage);
			MessageListBox summary = form.Controls.Find("listboxMessage", true).OfType<MessageListBox>().Single();
			Assert.Contains(summary.Items.Cast<ParseMessageEventArgs>(), m => m.Text == "J. Doe");
			wizard.NextClick();
			Assert.Equal(3, wizard.SelectedPage);
			wizard.NextClick();
			Assert.True(form.IsDisposed);

			Model.Data.CaseInfo info = Common.Model.Components.CaseInfo.GetCaseInfo();
			Assert.Equal("C-2026-17", info.CASE_NUMBER);
			Assert.Equal("J. Doe", info.EXAMINER);

			Common.MainLogic.FileCommands.Save();
			Common.MainLogic.FileCommands.Close(true);
			Common.MainLogic.FileCommands.OpenFile(path);
			info = Common.Model.Components.CaseInfo.GetCaseInfo();
			Assert.Equal("C-2026-17", info.CASE_NUMBER);
			Assert.Equal("J. Doe", info.EXAMINER);

			// The combo history kept in the configuration offers the number in the next wizard.
			CaseInfoForm again = new CaseInfoForm();
			ComboBox caseNumber = again.Controls.Find("textBoxCaseNumber", true).OfType<ComboBox>().Single();
			Assert.Contains("C-2026-17", caseNumber.Items.Cast<object>().Select(o => o.ToString()));
			again.Dispose();
		}

		[Fact]
		public void CaseInfoCancelDropsTheEditsAndFinishPageRules()
		{
			NewCase("cancel");
			Common.Model.Components.CaseInfo.GetCaseInfo().CASE_NUMBER = "kept";

			CaseInfoForm form = new CaseInfoForm();
			WizardControl wizard = WizardOf(form);
			Type(form, "textBoxCaseNumber", "dropped");
			wizard.NextClick();
			Assert.Equal("dropped", form.CaseInfo.CaseNumber);

			// Cancel reloads the case's own values and closes the (never shown) form.
			wizard.CancelClick();
			Assert.Equal("kept", form.CaseInfo.CaseNumber);
			Assert.Equal("kept", Common.Model.Components.CaseInfo.GetCaseInfo().CASE_NUMBER);
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void WizardControlFollowsThePagesCodes()
		{
			Program.Start();
			using (Form form = new Form())
			{
				WizardControl wizard = new WizardControl();
				form.Controls.Add(wizard);
				TrackingPage first = new TrackingPage();
				TrackingPage stay = new TrackingPage { Stay = true };
				TrackingPage last = new TrackingPage();
				int finished = 0;
				int cancelled = 0;
				wizard.Finish += delegate { finished++; };
				wizard.Cancel += delegate { cancelled++; };
				wizard.WelcomePage = 10;
				wizard.FinishPage = 30;
				// Sparse codes, added out of order: Next follows the order of adding.
				wizard.AddPage(10, first);
				wizard.AddPage(30, last);
				wizard.AddPage(20, stay);
				first.NextPage = 20;
				wizard.Activate();
				Assert.Equal(10, wizard.SelectedPage);
				Assert.Equal(-1, first.EnteredFrom);

				wizard.NextClick();
				Assert.Equal(20, wizard.SelectedPage);
				Assert.Equal(10, stay.EnteredFrom);
				Assert.Equal(1, first.Leaves);

				// -2 from OnNext stays on the page; Back goes to the page added before it.
				wizard.NextClick();
				Assert.Equal(20, wizard.SelectedPage);
				wizard.BackClick();
				Assert.Equal(30, wizard.SelectedPage);

				// On the finish page Next finishes; Cancel asks the page, then the form.
				wizard.NextClick();
				Assert.Equal(1, finished);
				wizard.CancelClick();
				Assert.Equal(1, last.Cancelled);
				Assert.Equal(1, cancelled);

				// ChangeWizardPage jumps without OnNext; a page may move on from OnEnterPage.
				first.JumpTo = 30;
				wizard.ChangeWizardPage(10);
				Assert.Equal(30, wizard.SelectedPage);
				Assert.Equal(10, last.EnteredFrom);
			}
		}

		[Fact]
		public void WelcomeWizardFinishesWithOk()
		{
			Program.Start();
			Assert.NotNull(Common.WizardWelcomeManager);
			WelcomeWizardForm form = new WelcomeWizardForm();
			form.Show();
			WizardControl wizard = WizardOf(form);
			Assert.Equal((int)WelcomeWizardForm.PageCodes.Start, wizard.SelectedPage);
			Assert.IsType<StartPage>(wizard.Pages.Single());
			wizard.NextClick();
			Assert.Equal(DialogResult.OK, form.DialogResult);
			Assert.True(form.IsDisposed || !form.Visible);
		}

		private class TrackingPage : InteriorPage
		{
			public bool Stay;
			public int JumpTo = -1;
			public int EnteredFrom = -100;
			public int Leaves;
			public int Cancelled;

			public override void OnEnterPage(System.EventArgs args, int PrevPage)
			{
				EnteredFrom = PrevPage;
				if (JumpTo >= 0)
				{
					int code = JumpTo;
					JumpTo = -1;
					Wizard.ChangeWizardPage(code);
				}
			}

			public override void OnLeavePage(System.EventArgs args)
			{
				Leaves++;
			}

			public override void OnNext(System.EventArgs args, ref int pageNext)
			{
				base.OnNext(args, ref pageNext);
				if (Stay)
				{
					pageNext = -2;
				}
			}

			public override void OnCancel(System.EventArgs args)
			{
				Cancelled++;
			}
		}
	}
}
