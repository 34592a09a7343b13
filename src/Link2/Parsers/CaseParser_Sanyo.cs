/*
 * Reads tables from an acquired tree and turns their rows into contact, message and call records
 * that are appended to the session's lists. Each public Parse method scans only the direct
 * children of the given node for folders with a matching upper-cased name, then those folders'
 * direct table children. Each row is handed to a per-row method, which maps a cell by the header
 * text at the same column index.
 */
namespace Link2.Parsers
{
	using System;

	using Model.Data;
	using Model.Data.Link2;


	public class CaseParser_Sanyo
	{
		/// <summary>
		/// Matches only a folder whose upper-cased name is exactly PHONEBOOK. Tables nested deeper
		/// than its direct children are ignored.
		/// </summary>
		public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem item in node)
			{
				if (item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
				{
					foreach (TreeItem item2 in item)
					{
						if (item2.Meaning == Meaning.Table)
						{
							Table table = item2 as Table;
							if (table != null)
							{
								foreach (Row row in table)
								{
									Contact contact = new Contact();
									ParseOneContact(item2, row, table.Header, ref contact);
									session.Contacts.Add(contact);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The location is always Phone Memory. For example, with headers "Name", "Home Number" and
		/// "Mobile Number", a row gives one first name and up to two numbers. Empty number cells
		/// are skipped, and if several Name columns exist the last one wins.
		/// </summary>
		private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
		{
			string strLocation = "Phone Memory";
			int nIndex = 0;

			foreach (Cell cell in row)
			{
				// Expects the header to have at least as many items as the row has cells.
				string tag = header.ItemAt(nIndex).Cell.ToString();

				if (tag == "Name")
				{
					contact.NameFirst = cell.ToString();
				}
				if (tag.ToUpper().Contains("NUMBER"))
				{
					ContactNumber number = new ContactNumber();
					number.RawNumber = cell.ToString();
					number.NumberLocation = strLocation;
					if (number.RawNumber != string.Empty)
					{
						contact.Numbers.Add(number);
					}
				}
				nIndex++;
			}
		}

		public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem item in node)
			{
				// Any folder whose name contains SMS qualifies, so several folders can feed the
				// same message list.
				if (item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper().Contains("SMS"))
				{
					foreach (TreeItem item2 in item)
					{
						if (item2.Meaning == Meaning.Table)
						{
							Table table = item2 as Table;
							if (table != null)
							{
								foreach (Row row in table)
								{
									Message message = new Message();
									ParseOneMessage(item2, row, table.Header, ref message);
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
			// The node here is the table, so the table name, such as INBOX or SENT, becomes both
			// the folder and the type.
			message.MessageFolder = node.GetPath().FullBaseName.ToUpper();
			message.MessageType = message.MessageFolder;
			message.IsSimMessage = 0;

			int nIndex = 0;

			foreach (Cell cell in row)
			{
				string tag = header.ItemAt(nIndex).Cell.ToString();

				if (tag == "Status")
				{
					message.Status = cell.ToString();
				}
				if (tag == "Message")
				{
					message.Text = cell.ToString();
				}
				if (tag.ToUpper().Contains("NUMBER"))
				{
					MessageNumber messageNumber = new MessageNumber();
					messageNumber.RawNumber = cell.ToString();
					// Only a table named INBOX marks numbers as Incoming; every other table yields
					// Outgoing.
					if (node.GetPath().FullBaseName.ToUpper() == "INBOX")
					{
						messageNumber.Direction = "Incoming";

					}
					else
					{
						messageNumber.Direction = "Outgoing";
					}
					message.Numbers.Add(messageNumber);

				}
				if (tag.ToUpper().Contains("DATE"))
				{
					// Which time field a date column fills depends on the table name. SENT goes to
					// TimeSent, SAVED goes to TimeCreated, and an unlisted name such as INBOX goes
					// to TimeReceived.
					if (node.GetPath().FullBaseName.ToUpper() == "DELIVERED"
						|| node.GetPath().FullBaseName.ToUpper() == "SUBMIT"
						|| node.GetPath().FullBaseName.ToUpper() == "SENT"
						|| node.GetPath().FullBaseName.ToUpper() == "UNSENT"
						|| node.GetPath().FullBaseName.ToUpper() == "OUTBOX")
					{
						message.TimeSent = cell.ToString();
					}
					else
						if (node.GetPath().FullBaseName.ToUpper() == "SAVED")
						{
							message.TimeCreated = cell.ToString();
						}
						else
						{
							message.TimeReceived = cell.ToString();
						}
				}

				if (tag.ToUpper().Contains("SUBJECT"))
				{
					message.HeaderText = cell.ToString();
				}
				nIndex++;
			}
		}

		public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem item in node)
			{
				if (item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper() == "CALL HISTORY")
				{
					foreach (TreeItem item2 in item)
					{
						if (item2.Meaning == Meaning.Table)
						{
							Table table = item2 as Table;
							if (table != null)
							{
								foreach (Row row in table)
								{
									CallHistory callHistory = new CallHistory();
									ParseOneCall(item2, row, table.Header, ref callHistory);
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
			// The call type defaults to Incoming. MISSED is checked after OUTGOING, so a table
			// name containing both gives Missed.
			string strTypeCall = node.GetPath().FullBaseName.ToUpper();
			callHistory.CallType = "Incoming";

			if (strTypeCall.Contains("OUTGOING"))
			{
				callHistory.CallType = "Outgoing";
			}
			if (strTypeCall.Contains("MISSED"))
			{
				callHistory.CallType = "Missed";
			}

			int nIndex = 0;
			foreach (Cell cell in row)
			{
				string tag = header.ItemAt(nIndex).Cell.ToString();
				// When several columns contain NUMBER or DATE, the last one in the row overwrites
				// the earlier ones.
				if (tag.ToUpper().Contains("NUMBER"))
				{
					callHistory.RawNumber = cell.ToString();
				}
				if (tag.ToUpper().Contains("DATE"))
				{
					callHistory.TimeStart = cell.ToString();
				}
				nIndex++;
			}
		}
	}
}
