/*
 * Pulls contacts, call records and text messages out of an acquisition tree into the session's
 * lists. Each public Parse method scans the given node's children for directories with a matching
 * name, then walks the tables inside them. Every row becomes one new record, which the matching
 * private ParseOne method fills before it is appended to the session. The row parsers pair the
 * i-th cell with the i-th header item, so cell order must follow header order. Each row parser
 * makes two passes over the cells; for messages, the first pass finds the folder that the second
 * pass relies on.
 */
using System.Linq;

using Model;
using Model.Data;
using Model.Data.Link2;

namespace Link2.Parsers
{
	public class CaseParser_PalmPre
	{
		public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
		{
			//LOOK UNDER THE CONTACTS NODE
			foreach (TreeItem child in node)
			{
				// Names are compared in upper case, so Contacts and contacts both match. Only
				// direct children are searched, one directory level deep.
				if (child.Meaning == Meaning.DIRECTORY && child.GetPath().FullBaseName.ToUpper() == "CONTACTS")
				{
					//PARSE EVERY TABLE NAMED "CONTACTS" UNDER THIS NODE
					foreach (TreeItem item in child)
					{
						if (item.Meaning == Meaning.TABLE && item.GetPath().FullBaseName.ToUpper() == "CONTACTS")
						{
							// An item marked as a table that is not of type Table is skipped by
							// the null check.
							Table table = item as Table;
							if (table != null)
							{
								foreach (Row row in table)
								{
									Contact contact = new Contact();
									ParseOneContact(item, row, table.Header, ref contact);
									session.Contacts.Add(contact);
								}
							}
						}
					}
				}
			}
		}

		private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
		{
			//generate the location string
			string location = "Phone Memory";

			//parse for Name data here
			int i = 0;
			foreach (Cell cell in row)
			{
				// With columns First Name and Last Name and a row of Ann and Lee, the contact gets
				// NameFirst Ann and NameLast Lee.
				string colName = header.ItemAt(i).Cell.ToString().ToUpper();
				if (colName == "FIRST NAME")
				{
					contact.NameFirst = cell.ToString();
				}
				if (colName == "MIDDLE NAME")
				{
					contact.NameMiddle = cell.ToString();
				}
				if (colName == "LAST NAME")
				{
					contact.NameLast = cell.ToString();
				}
				i++;
			}
			//parse for number data here
			i = 0;
			foreach (Cell cell in row)
			{
				string colName = header.ItemAt(i).Cell.ToString().ToUpper();
				// Every column whose title contains PHONE, such as Home Phone or Mobile Phone,
				// yields its own number. All of them get the fixed Phone Memory location, and
				// empty cells are dropped.
				if (colName.ToUpper().Contains("PHONE"))
				{
					ContactNumber cnum = new ContactNumber();

					//parse the data and assign the values
					cnum.RawNumber = cell.ToString();
					cnum.NumberLocation = location;

					//add it to the contact's list of numbers
					if (cnum.RawNumber != string.Empty)
					{
						contact.Numbers.Add(cnum);
					}
				}
				i++;
			}
			
		}

		public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
		{
			//LOOK UNDER THE CALL HISTORY NODE
			foreach (TreeItem child in node)
			{
				if (child.Meaning == Meaning.DIRECTORY && child.GetPath().FullBaseName.ToUpper() == "CALL HISTORY")
				{
					//PARSE EVERY TABLE NAMED "CALL HISTORY" UNDER THIS NODE
					foreach (TreeItem item in child)
					{
						if (item.Meaning == Meaning.TABLE && item.GetPath().FullBaseName.ToUpper() == "CALL HISTORY")
						{
							Table table = item as Table;
							if (table != null)
							{
								foreach (Row row in table)
								{
									CallHistory callHistory = new CallHistory();
									ParseOneCall(item, row, table.Header, ref callHistory);
									session.CallHistory.Add(callHistory);
								}
							}
						}
					}
				}
			}
		}

		private static void ParseOneCall(TreeItem node, Row row, Header header, ref CallHistory callHistory)
		{
			//parse the data here
			int i = 0;
			foreach (Cell cell in row)
			{
				string colName = header.ItemAt(i).Cell.ToString().ToUpper();
				// The type cell is copied and its first letter upper-cased, so missed becomes
				// Missed; an empty cell stays empty.
				if (colName.ToUpper() == "TYPE")
				{
					callHistory.CallType = cell.ToString();
					//capitalize the first letter
					if (callHistory.CallType.Length > 0)
					{
						string firstChar = callHistory.CallType[0].ToString().ToUpper();
						callHistory.CallType = firstChar + callHistory.CallType.Substring(1, callHistory.CallType.Length - 1);
					}
				}
				// The title is matched with Contains, so if several columns match, the rightmost
				// one overwrites the others; the same holds for TIME below.
				if (colName.ToUpper().Contains("DURATION"))
				{
					callHistory.Duration = Link2.MVC.ModelUtils.ParseDuration(cell.ToString());
				}
				i++;
			}
			
			i = 0;
			foreach (Cell cell in row)
			{
				string colName = header.ItemAt(i).Cell.ToString().ToUpper();
				if (colName.ToUpper() == "NUMBER")
				{
					callHistory.RawNumber = cell.ToString();
				}
				if (colName.ToUpper().Contains("TIME"))
				{
					callHistory.TimeStart = cell.ToString();
				}
				i++;
			}

		}

		public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
		{
			//LOOK UNDER THE SMS PROFILE NODE
			foreach (TreeItem child in node)
			{
				// Any directory whose name contains SMS qualifies, and every table in it is parsed
				// whatever its name.
				if (child.Meaning == Meaning.DIRECTORY && child.GetPath().FullBaseName.ToUpper().Contains("SMS"))
				{
					//PARSE EVERY TABLE UNDER THIS NODE
					foreach (TreeItem item in child)
					{
						if (item.Meaning == Meaning.TABLE)
						{
							Table table = item as Table;
							if (table != null)
							{
								foreach (Row row in table)
								{
									Message message = new Message();
									ParseOneMessage(item, row, table.Header, ref message);
									session.Messages.Add(message);
								}
							}
						}
					}
				}
			}
		}

		private static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
		{
			//parse the message folder
			int i = 0;
			foreach (Cell cell in row)
			{
				// Unlike the other titles, Folder is matched exactly and case-sensitively.
				string colName = header.ItemAt(i).Cell.ToString();
				if (colName == "Folder")
				{
					message.MessageFolder = cell.ToString();
				}
				i++;
			}

			//based on the folder, determine the sent or received state
			if (message.MessageFolder.ToUpper().Contains("INBOX"))
			{
				message.MessageType = "Incoming";
			}
			else
			{
				message.MessageType = "Outgoing";
			}
			
			//now parse the rest
			i = 0;
			foreach (Cell cell in row)
			{
				string colName = header.ItemAt(i).Cell.ToString().ToUpper();
				if (colName.ToUpper().Contains("MESSAGE TEXT"))
				{
					message.Text = cell.ToString();
				}
				if (colName.ToUpper().Contains("TIMESTAMP"))
				{
					// A folder containing OUT or SENT, such as Outbox or Sent, stores the
					// timestamp as TimeSent; any other folder stores it as TimeReceived.
					if (message.MessageFolder.ToUpper().Contains("OUT") || message.MessageFolder.ToUpper().Contains("SENT"))
					{
						message.TimeSent = cell.ToString();
					}
					else
					{
						message.TimeReceived = cell.ToString();
					}
				}
				if (colName.ToUpper().Contains("ADDRESS"))
				{
					// Each ADDRESS column adds one more number, so a row with two address columns
					// gives the message two numbers.
					MessageNumber msgnum = new MessageNumber();
					msgnum.RawNumber = cell.ToString();
					//set the direction based on the message folder
					if (message.MessageFolder.ToUpper().Contains("OUT") || message.MessageFolder.ToUpper().Contains("SENT"))
					{
						msgnum.Direction = "Outgoing";
					}
					else
					{
						msgnum.Direction = "Incoming";
					}
					message.Numbers.Add(msgnum);
				}
				i++;
			}
			
		}
	}
}
