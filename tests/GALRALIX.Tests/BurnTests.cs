using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.WizardBurn;
using Model.Data;
using Model.Data.Storage;
using RennoVia.Controls.Wizard;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// File > Burn case: the burn wizard (BurnForm and its pages, WizardBurnManager) on the IMAPI2
	/// stand-in, whose disc is an ISO 9660 image at IMAPI2_IMAGE_PATH.
	/// </summary>
	public class BurnTests
	{
		private const int RecordersPage = 1, ProcessPage = 4, FinishPage = 5, FailedPage = 6;

		[Fact]
		public void TheWizardBurnsTheSavedCaseToTheDiscAndReopensIt()
		{
			string iso = UseDisc();
			string casePath = NewSavedCase("burned");
			Common.WizardBurnManager.EraseMedia = false;

			using (BurnForm form = new BurnForm())
			{
				WizardControl wizard = Show(form);
				wizard.NextClick();
				Assert.Equal(RecordersPage, wizard.SelectedPage);
				ListBox recorders = Find<ListBox>(wizard.Pages[RecordersPage]);
				Assert.Equal(1, recorders.Items.Count);
				Assert.Equal(0, recorders.SelectedIndex);

				Burn(wizard);

				Assert.Equal(FinishPage, wizard.SelectedPage);
			}
			Assert.Equal("BURNED.CASE", IsoFile(iso).Key);
			Assert.Equal(File.ReadAllBytes(casePath), IsoFile(iso).Value);
			Assert.Equal(casePath, Common.Model.GetPath());
			Assert.Equal("Calls", ((TreeItem)Common.Model.Root.First()).GetPath().FullBaseName);
		}

		[Fact]
		public void WithEraseChosenTheEarlierImageIsReplaced()
		{
			string iso = UseDisc();
			File.WriteAllBytes(iso, Encoding.ASCII.GetBytes("an earlier disc"));
			string casePath = NewSavedCase("second");
			Common.WizardBurnManager.EraseMedia = true;
			int erased = 0;
			WizardBurnManager.EraseProgressChangedEventHandler counter = delegate { erased++; };
			Common.WizardBurnManager.EraseProgressChanged += counter;
			try
			{
				using (BurnForm form = new BurnForm())
				{
					Burn(Show(form));
				}
			}
			finally
			{
				Common.WizardBurnManager.EraseMedia = false;
				Common.WizardBurnManager.EraseProgressChanged -= counter;
			}
			Assert.True(erased > 0);
			Assert.Equal("SECOND.CASE", IsoFile(iso).Key);
			Assert.Equal(File.ReadAllBytes(casePath), IsoFile(iso).Value);
		}

		/// <summary>
		/// Cancel during the burn (the Yes of the process page's question calls CancelWrite) ends
		/// on the failed page with no image, and the case open again.
		/// </summary>
		[Fact]
		public void CancellingDuringTheBurnLeavesNoImageAndTheCaseOpen()
		{
			string iso = UseDisc();
			string casePath = NewSavedCase("cancelled");
			Common.WizardBurnManager.EraseMedia = false;
			WizardBurnManager.WriteProgressChangedEventHandler cancel = delegate { Common.WizardBurnManager.CancelWrite(); };
			Common.WizardBurnManager.WriteProgressChanged += cancel;
			try
			{
				using (BurnForm form = new BurnForm())
				{
					WizardControl wizard = Show(form);
					Burn(wizard);
					Assert.Equal(FailedPage, wizard.SelectedPage);
					Assert.Equal(string.Empty, Common.WizardBurnManager.LastError);
				}
			}
			finally
			{
				Common.WizardBurnManager.WriteProgressChanged -= cancel;
			}
			Assert.False(File.Exists(iso));
			Assert.Equal(casePath, Common.Model.GetPath());
		}

		private static string UseDisc()
		{
			Program.Start();
			string iso = Program.TempPath("disc.iso");
			Environment.SetEnvironmentVariable("IMAPI2_IMAGE_PATH", iso);
			return iso;
		}

		private static string NewSavedCase(string name)
		{
			Common.Manager.SelectedNode = null;
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			Common.ModelPool.New(ModelPool.ModelTypes.SQLite);
			string path = Program.TempPath(name + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension"));
			Common.Model.New(path);
			Common.Model.Factory.CreateTreeNode(null, "Calls", Meaning.Folder);
			Common.Model.Save();
			return path;
		}

		private static WizardControl Show(BurnForm form)
		{
			form.Show();
			Application.DoEvents();
			return form.Controls.OfType<WizardControl>().Single();
		}

		/// <summary>
		/// Next from the start page through recorders, options and the summary to the process
		/// page, then waits until the burn leaves it.
		/// </summary>
		private static void Burn(WizardControl wizard)
		{
			while (wizard.SelectedPage < ProcessPage)
			{
				wizard.NextClick();
			}
			DateTime end = DateTime.Now.AddSeconds(30);
			while (wizard.SelectedPage == ProcessPage && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		private static T Find<T>(Control parent) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				if (control is T)
				{
					return (T)control;
				}
			}
			return null;
		}

		/// <summary>
		/// The first file in the root directory of an ISO 9660 image: its name (without the ";1"
		/// version) and its bytes.
		/// </summary>
		private static System.Collections.Generic.KeyValuePair<string, byte[]> IsoFile(string iso)
		{
			byte[] image = File.ReadAllBytes(iso);
			int pvd = 16 * 2048;
			Assert.Equal("CD001", Encoding.ASCII.GetString(image, pvd + 1, 5));
			int rootLba = BitConverter.ToInt32(image, pvd + 156 + 2);
			int rootSize = BitConverter.ToInt32(image, pvd + 156 + 10);
			int offset = rootLba * 2048;
			while (offset < rootLba * 2048 + rootSize)
			{
				int length = image[offset];
				if (length == 0)
				{
					offset = (offset / 2048 + 1) * 2048;
					continue;
				}
				if ((image[offset + 25] & 2) == 0)
				{
					string name = Encoding.ASCII.GetString(image, offset + 33, image[offset + 32]).Split(';')[0];
					byte[] data = new byte[BitConverter.ToInt32(image, offset + 10)];
					Array.Copy(image, BitConverter.ToInt32(image, offset + 2) * 2048, data, 0, data.Length);
					return new System.Collections.Generic.KeyValuePair<string, byte[]>(name, data);
				}
				offset += length;
			}
			return new System.Collections.Generic.KeyValuePair<string, byte[]>(null, null);
		}
	}
}
