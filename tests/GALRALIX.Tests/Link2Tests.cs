using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALRALIX;
using Link2.MVC;
using Model.Data;
using Model.Data.Storage;
using Xunit;

namespace GALRALIX.Tests
{
	public class Link2Tests
	{
		/// <summary>
		/// File > Export to Link2 after its save dialog: the worker's own function on a thread of
		/// its own. Without Link2 installed it ends on a "not installed" box, which is closed here
		/// as the user would; returns the boxes' texts.
		/// </summary>
		private static List<string> ExportToLink2(string workspace)
		{
			List<string> boxes = new List<string>();
			Thread worker = new Thread(delegate ()
			{
				new WizardExportManager().ExportToLink2TheadFunction(new List<object> { Common.Model.Root, workspace });
			});
			worker.IsBackground = true;
			worker.Start();
			DateTime end = DateTime.Now.AddMinutes(1);
			while (!worker.Join(50) && DateTime.Now < end)
			{
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToArray())
				{
					// The box's caption and the texts it holds.
					boxes.Add(string.Join("|", new[] { box.Text }.Concat(box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
						.Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box))).Where(t => !string.IsNullOrEmpty(t))));
					box.Invoke(new MethodInvoker(box.Close));
				}
			}
			Assert.False(worker.IsAlive);
			return boxes;
		}

		private static MVC_Model Open(string workspace)
		{
			MVC_Model link2 = new MVC_Model(new MVC_IModelStub());
			Assert.True(link2.OpenWorkspace(workspace));
			return link2;
		}

		[Fact]
		public void ExportToLink2WritesAWorkspaceWithThePhonesContactsCallsAndMessages()
		{
			ExportCase.New("link2");
			var factory = Common.Model.Factory;
			// The layout the Nokia parser reads (the device's name picks the parser).
			TreeItem phone = factory.CreateTreeNode(null, "Nokia 6230", Meaning.Device);
			ExportCase.AddTable(factory.CreateTreeNode(phone, "Phonebook", Meaning.Folder), "Contacts",
				new[] { "Name", "Number" }, new[] { "Alice", "+1 555 0100" }, new[] { "Bob", "+1 555 0199" });
			ExportCase.AddTable(factory.CreateTreeNode(phone, "Call logs", Meaning.Folder), "Outgoing",
				new[] { "Number", "Date" }, new[] { "+15550100", "2026-01-01 10:00" });
			ExportCase.AddTable(factory.CreateTreeNode(phone, "SMS", Meaning.Folder), "Inbox",
				new[] { "Message type", "Sender number", "Date", "Text" }, new[] { "Deliver", "+15550199", "2026-01-02", "Hello" });
			string workspace = Program.TempPath("work.ws");

			List<string> boxes = ExportToLink2(workspace);
			Assert.Equal(Common.ResourceManager.GetString("Application.Name.Full") + "|" + Common.ResourceManager.GetString("WizardExport.Link2NotInstalled.Text"), boxes.Single());

			MVC_Model link2 = Open(workspace);
			try
			{
				Model.Data.Link2.DSCase dsCase = link2.GetCases(true).Single();
				Assert.Equal(Common.Model.GetPath(), dsCase.FilePath);
				Model.Data.Link2.AcquisitionSession session = dsCase.Sessions.Single();
				Assert.Equal("Nokia 6230", session.RootNodeName);
				Assert.Equal(Model.Data.Link2.PluginIdEnum.Nokia, session.PluginId);
				Assert.Equal(new[] { "Alice:+1 555 0100", "Bob:+1 555 0199" },
					session.Contacts.SelectMany(c => c.Numbers.Select(n => c.NameFirst + ":" + n.RawNumber)).OrderBy(s => s).ToArray());
				Assert.Equal("+15550100", session.CallHistory.Single().RawNumber);
				Model.Data.Link2.Message message = session.Messages.Single();
				Assert.Equal("Hello", message.Text);
				Assert.Equal("+15550199", message.Numbers.Single().RawNumber);
			}
			finally
			{
				link2.CloseWorkspace();
			}
		}

		[Fact]
		public void ExportToLink2ReadsAMotorolaContactsNameAndASentMessagesDate()
		{
			ExportCase.New("motorola");
			var factory = Common.Model.Factory;
			TreeItem phone = factory.CreateTreeNode(null, "Motorola V3", Meaning.Device);
			// The name comes after the location column, the date before the status column.
			ExportCase.AddTable(phone, "Phonebook", new[] { "Location", "Name", "Number" }, new[] { "SIM", "Alice", "+1 555 0100" });
			ExportCase.AddTable(factory.CreateTreeNode(phone, "SMS", Meaning.Folder), "Sent",
				new[] { "Date", "Status", "Number", "Text" }, new[] { "2026-01-03 09:00", "Sent", "+15550100", "Hi" });
			string workspace = Program.TempPath("motorola.ws");
			ExportToLink2(workspace);

			MVC_Model link2 = Open(workspace);
			try
			{
				Model.Data.Link2.AcquisitionSession session = link2.GetCases(true).Single().Sessions.Single();
				Assert.Equal(Model.Data.Link2.PluginIdEnum.MotorolaPhones, session.PluginId);
				Model.Data.Link2.Contact contact = session.Contacts.Single();
				Assert.Equal("Alice", contact.NameFirst);
				Assert.Equal("SIM", contact.Numbers.Single().NumberLocation);
				Model.Data.Link2.Message message = session.Messages.Single();
				Assert.Equal("2026-01-03 09:00", message.TimeSent);
			}
			finally
			{
				link2.CloseWorkspace();
			}
		}

		[Fact]
		public void ExportToLink2ReadsSamsungLgIPhoneAndPalmContactsWholeAndAPalmCallWithNoDuration()
		{
			ExportCase.New("parsers");
			var factory = Common.Model.Factory;
			// Samsung and LG: the memory type comes before the name; one Samsung cell holds two numbers.
			TreeItem samsung = factory.CreateTreeNode(null, "Samsung E250", Meaning.Device);
			ExportCase.AddTable(factory.CreateTreeNode(samsung, "Phonebook", Meaning.Directory), "Contacts",
				new[] { "Memory Type", "Name", "Number" }, new[] { "SIM", "Carol", "Mobile NUMBER :0123\r\nHome NUMBER :0456" });
			TreeItem lg = factory.CreateTreeNode(null, "LG KG800", Meaning.Device);
			ExportCase.AddTable(factory.CreateTreeNode(lg, "Phonebook", Meaning.Directory), "Phonebook",
				new[] { "Memory Type", "Name", "Mobile Number" }, new[] { "SIM", "Gail", "0789" });
			TreeItem iphone = factory.CreateTreeNode(null, "iPhone 3G", Meaning.Device);
			ExportCase.AddTable(factory.CreateTreeNode(iphone, "Parsed Data", Meaning.ParserData), "Address Book",
				new[] { "First Name", "Last Name", "Middle Name" }, new[] { "Dan", "Brown", "Lee" });
			// Palm: the names are the row's, and a call without a duration still counts.
			TreeItem palm = factory.CreateTreeNode(null, "PalmOS Treo", Meaning.Device);
			TreeItem parsed = factory.CreateTreeNode(palm, "Parsed Data", Meaning.Folder);
			ExportCase.AddTable(factory.CreateTreeNode(parsed, "AddressDB", Meaning.Folder), "Addresses",
				new[] { "First Name", "Last Name" }, new[] { "Eve", "Stone" }, new[] { "Finn", "Hill" });
			ExportCase.AddTable(factory.CreateTreeNode(parsed, "PhoneCallDB", Meaning.Folder), "Missed",
				new[] { "Number", "Duration" }, new[] { "+15550111", "" });
			string workspace = Program.TempPath("parsers.ws");
			ExportToLink2(workspace);

			MVC_Model link2 = Open(workspace);
			try
			{
				var sessions = link2.GetCases(true).Single().Sessions.ToDictionary(s => s.RootNodeName);
				Model.Data.Link2.Contact carol = sessions["Samsung E250"].Contacts.Single();
				Assert.Equal("Carol", carol.NameFirst);
				Assert.Equal(new[] { "0123:SIM", "0456:SIM" }, carol.Numbers.Select(n => n.RawNumber + ":" + n.NumberLocation).ToArray());
				Assert.Equal("Gail 0789:SIM", sessions["LG KG800"].Contacts.Select(c => c.NameFirst + " " + c.Numbers.Single().RawNumber + ":" + c.Numbers.Single().NumberLocation).Single());
				Model.Data.Link2.Contact dan = sessions["iPhone 3G"].Contacts.Single();
				Assert.Equal("Dan Lee Brown", dan.NameFirst + " " + dan.NameMiddle + " " + dan.NameLast);
				Assert.Equal(new[] { "Eve Stone", "Finn Hill" }, sessions["PalmOS Treo"].Contacts.Select(c => c.NameFirst + " " + c.NameLast).ToArray());
				Model.Data.Link2.CallHistory call = sessions["PalmOS Treo"].CallHistory.Single();
				Assert.Equal("+15550111", call.RawNumber);
				Assert.Equal("Missed", call.CallType);
			}
			finally
			{
				link2.CloseWorkspace();
			}
		}
	}
}
