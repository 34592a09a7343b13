using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using GALRALIX;
using GALRALIX.WizardReport;
using Model.Data;
using Model.Data.Storage;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RennoVia.Controls.Wizard;
using Xunit;
using CheckState = Model.Data.CheckState;
using Table = Model.Data.Table;

namespace GALRALIX.Tests
{
	public class ReportTests
	{
		/// <summary>
		/// File > Report through the wizard's own pages: the scheme of the type (null: preset, as
		/// Export to XML does), the whole case, the target, summary, then the process page makes
		/// the report; returns the page it ends on.
		/// </summary>
		private static int Report(string type, string target, bool selected = false)
		{
			// The schemes shipped beside the program (Tools > Options > Reports path).
			string path = Common.Options.Reports.Path;
			Common.Options.Reports.Path = Path.Combine(Path.GetDirectoryName(typeof(WizardReportManager).Assembly.Location), "Schemes");
			try
			{
				return Run(type, target, selected);
			}
			finally
			{
				Common.Options.Reports.Path = path;
			}
		}

		private static int Run(string type, string target, bool selected)
		{
			using (Form form = Manager.GUIFactory.CreateReportForm())
			{
				form.Show();
				WizardControl wizard = form.Controls.OfType<WizardControl>().Single();
				wizard.NextClick();
				if (type != null)
				{
					Assert.Equal(ReportsForm.scheme, wizard.SelectedPage);
					TreeView schemes = ExportCase.Control<TreeView>(form, "SchemesTreeView");
					schemes.SelectedNode = schemes.Nodes.Cast<TreeNode>().Single(n => n.Text == type).Nodes[0];
					Assert.True(ExportCase.Control<Button>(form, "buttonNext").Enabled);
					wizard.NextClick();
				}
				Assert.Equal(ReportsForm.mode, wizard.SelectedPage);
				if (selected)
				{
					ExportCase.Control<ComboBox>(form, "ModeComboBox").SelectedIndex = 1;
				}
				wizard.NextClick();
				Assert.Equal(ReportsForm.target, wizard.SelectedPage);
				ExportCase.Control<TextBox>(form, "targetTextBox_").Text = target;
				wizard.NextClick();
				Assert.Equal(ReportsForm.preprocess, wizard.SelectedPage);
				wizard.NextClick();
				ExportCase.WaitWhileOn(wizard, ReportsForm.process);
				return wizard.SelectedPage;
			}
		}

		/// <summary>
		/// FileCommands.Report: a new manager, then the wizard.
		/// </summary>
		private static string ReportOf(string type, string name, bool selected = false)
		{
			Common.WizardReportManager = new WizardReportManager();
			string target = Program.TempPath(name);
			Assert.Equal(ReportsForm.finish, Report(type, target, selected));
			return Common.WizardReportManager.Target;
		}

		[Fact]
		public void HtmlReportWritesTheCaseInfoTheRowsAndALinkToTheBinarysFile()
		{
			IStorageModel model = ExportCase.Build("html");
			string report = ReportOf("html", "report");
			Assert.EndsWith("report.html", report);

			string html = File.ReadAllText(report);
			Assert.Contains("CASE-42", html);
			Assert.Contains("Examiner Joe", html);
			Assert.Contains("<td>Alice</td>", html);
			Assert.Contains("<td>+1 555 0199</td>", html);
			Assert.Contains("href=\"report.html Files/photo.bin\"", html);
			Assert.Equal(ExportCase.Photo, File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(report), "report.html Files", "photo.bin")));
			// The intermediate report XML is not left behind.
			Assert.False(File.Exists(Path.ChangeExtension(report, ".xml")));

			// Selected mode with Alice's row unchecked: only Bob's row is reported.
			Table contacts = ExportCase.Find<Table>(model.Root, "Contacts");
			contacts.Parent.Parent.CheckState = contacts.Parent.CheckState = contacts.CheckState = CheckState.Checked;
			contacts.Cast<Row>().Last().CheckState = CheckState.Checked;
			html = File.ReadAllText(ReportOf("html", "selected", true));
			Assert.Contains("<td>Bob</td>", html);
			Assert.DoesNotContain("Alice", html);
		}

		[Fact]
		public void PdfReportWritesAPdfWhoseTextHoldsTheCase()
		{
			ExportCase.Build("pdf");
			string report = ReportOf("PDF", "report");
			Assert.EndsWith("report.pdf", report);

			Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + report + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
			string text = pdftotext.StandardOutput.ReadToEnd();
			pdftotext.WaitForExit();
			Assert.Contains("CASE-42", text);
			Assert.Contains("Examiner Joe", text);
			Assert.Contains("Alice", text);
			Assert.Contains("+1 555 0100", text);
			Assert.Contains("photo.bin", text);
		}

		[Fact]
		public void XlsReportWritesTheCaseInformationAndTheTablesSheets()
		{
			IStorageModel model = ExportCase.Build("xls");
			// Binaries with different properties: b.bin has no Size.
			TreeItem folder = ExportCase.Find<TreeItem>(model.Root, "Phonebook");
			foreach (string[] file in new[] { new[] { "a.bin", "Size", "10" }, new[] { "a.bin", "Date", "2020-01-01" }, new[] { "b.bin", "Date", "2021-02-02" } })
			{
				TreeItem binary = ExportCase.Find<Binary>(model.Root, file[0]) ?? model.Factory.CreateTreeNode(folder, file[0], Meaning.Binary);
				binary.Properties.Add(model.Factory.CreatePropertyCell(file[1]), model.Factory.CreatePropertyCell(file[2]));
			}
			string report = ReportOf("XLS", "report");
			Assert.EndsWith("report.xls", report);

			using (FileStream stream = File.OpenRead(report))
			{
				HSSFWorkbook book = new HSSFWorkbook(stream);
				Assert.Contains("CASE-42", Texts(book.GetSheet("Case Information")));
				Assert.Contains("Examiner Joe", Texts(book.GetSheet("Case Information")));
				string[] contacts = Texts(book.GetSheet("Contacts"));
				Assert.Contains("Alice", contacts);
				Assert.Contains("+1 555 0199", contacts);
				// The file listing puts each value under its own header.
				ISheet storage = book.GetSheet("Case Storage");
				IRow b = Enumerable.Range(0, storage.LastRowNum + 1).Select(storage.GetRow).First(r => r != null && r.Cells.Any(c => c.ToString().EndsWith("b.bin")));
				int date = storage.GetRow(3).Cells.Single(c => c.ToString() == "Date").ColumnIndex;
				Assert.Equal("2021-02-02", b.GetCell(date).ToString());
			}
		}

		[Fact]
		public void TextAndCsvReportsWriteTheirFiles()
		{
			ExportCase.Build("text");
			string report = ReportOf("TEXT", "report");
			Assert.EndsWith("report.txt", report);
			string text = File.ReadAllText(report);
			Assert.Contains("Examiner Joe", text);
			Assert.Contains("Alice | +1 555 0100", text);

			report = ReportOf("CSV", "report");
			Assert.EndsWith("report.csv", report);
			string csv = File.ReadAllText(report);
			Assert.Contains("\"Case Number\",\"CASE-42\"", csv);
			Assert.Contains("\"Bob\",\"+1 555 0199\"", csv);
		}

		[Fact]
		public void ExportToXmlWritesTheReportXmlWithTheBinarysFolder()
		{
			ExportCase.Build("xml");
			// File > Export to XML: the report wizard preset to the XML scheme skips the scheme page.
			Common.WizardReportManager = new WizardReportManager();
			Common.WizardReportManager.SelectedScheme = new Scheme("XML", "", new FileInfo("any_file"), new string[0], true, false, false);
			Common.WizardReportManager.SelectedType = "XML";
			string target = Program.TempPath("case");
			Assert.Equal(ReportsForm.finish, Report(null, target));
			Assert.Equal(target + ".xml", Common.WizardReportManager.Target);

			XElement root = XElement.Load(target + ".xml");
			Assert.Equal("Node", root.Name.LocalName);
			Assert.Equal("case.XML Files", root.Element("Link").Value);
			Assert.Contains(root.Descendants("CaseInfos").Descendants("Title"), t => t.Value == "CASE-42");
			Assert.Contains(root.Descendants("Title"), t => t.Value == "Alice");
			// The root's property rows pair each marker with its folder.
			string[][] rows = root.Element("Property").Element("Rows").Elements("Row")
				.Select(r => r.Descendants("Value").Select(v => v.Element("Title").Value).ToArray()).ToArray();
			Assert.Contains(new[] { "~~~###HTMLDIRNAME###~~~", "case.XML Files" }, rows);
			// The preset scheme saves no binary nodes; the folder holds the attachments.
			Assert.Equal("examiner note", File.ReadAllText(Path.Combine(Path.GetDirectoryName(target), "case.XML Files", "note.txt")));
			Assert.Equal("note.txt", root.Element("Attachments").Element("Attachment").Element("UniqueFileName").Value);
		}

		[Fact]
		public void SchemesFolderWithoutADescribedSchemeListsNoneAndNextStaysOff()
		{
			ExportCase.Build("noscheme");
			string schemes = Path.GetDirectoryName(Program.TempPath("x"));
			// A sheet without its .dio description is no scheme.
			Directory.CreateDirectory(Path.Combine(schemes, "PDF"));
			File.WriteAllText(Path.Combine(schemes, "PDF", "Bare.xslt"), "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"/>");
			string path = Common.Options.Reports.Path;
			Common.Options.Reports.Path = schemes;
			try
			{
				Common.WizardReportManager = new WizardReportManager();
				using (Form form = Manager.GUIFactory.CreateReportForm())
				{
					form.Show();
					WizardControl wizard = form.Controls.OfType<WizardControl>().Single();
					wizard.NextClick();
					Assert.Equal(ReportsForm.scheme, wizard.SelectedPage);
					TreeView tree = ExportCase.Control<TreeView>(form, "SchemesTreeView");
					Assert.Equal(new[] { "(None)" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
					Assert.False(tree.Enabled);
					Assert.False(ExportCase.Control<Button>(form, "buttonNext").Enabled);
					Assert.Null(Common.WizardReportManager.SelectedScheme);
				}
			}
			finally
			{
				Common.Options.Reports.Path = path;
			}
		}

		/// <summary>
		/// An HTML report over more rows than a page takes, with the shipped scheme: the page shown
		/// is its number in bold with no link, on the first page and on the last.
		/// </summary>
		[Fact]
		public void APagedHtmlReportShowsTheCurrentPageUnlinked()
		{
			string xml = Program.TempPath("report.xml");
			File.WriteAllText(xml, "<Node><Nodes><Node><Rows>" + string.Concat(Enumerable.Repeat("<Row/>", 2001)) + "</Rows></Node></Nodes></Node>");
			string html = Path.Combine(Path.GetDirectoryName(xml), "report.html");
			var report = new Export.HTMLReportDS();
			report.SetConfiguration(Path.Combine(Path.GetDirectoryName(typeof(WizardReportManager).Assembly.Location), "Schemes", "html", "Standard.xslt"), xml, html, null);
			report.Generate();
			Assert.Contains("<b>1</b>", File.ReadAllText(html));
			string last = File.ReadAllText(Path.Combine(html + " Files", "report(3).html"));
			Assert.Contains("<b>3</b>", last);
			Assert.DoesNotContain("(3).html\"", last);
		}

		private static string[] Texts(ISheet sheet)
		{
			Assert.NotNull(sheet);
			return Enumerable.Range(sheet.FirstRowNum, sheet.LastRowNum - sheet.FirstRowNum + 1)
				.Select(sheet.GetRow).Where(r => r != null)
				.SelectMany(r => r.Cells).Select(c => c.ToString()).ToArray();
		}
	}
}
