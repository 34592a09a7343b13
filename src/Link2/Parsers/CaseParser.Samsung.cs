/*
 * Converts tables from a phone acquisition tree into the session's contacts, messages and call
 * records. Each public method scans the direct children of the given node and keeps only
 * directories whose base name matches: PHONEBOOK, anything containing SMS, or CALL LOGS / CALL
 * HISTORY. Every row of each table inside those directories goes to a private per-row parser. That
 * parser looks up each cell's column title by position through the header, so cells and header
 * items must line up index for index. Results are appended to the lists held by the
 * AcquisitionSession passed by ref.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Link2.MVC;
using Model.Data;
using Model.Data.Link2;


namespace Link2.Parsers
{
	public class CaseParser_Samsung
	{
		/// <summary>
		/// Only directories directly under node are checked, and their name must equal PHONEBOOK
		/// ignoring case; deeper nesting is not searched.
		/// </summary>
		public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem p in node)
			{
				if (p.Meaning != Meaning.DIRECTORY)
					continue;

				if (p.GetPath().FullBaseName.ToUpper() != "PHONEBOOK")
					continue;

				foreach (TreeItem t in p)
				{
	   				if (t.Meaning != Meaning.TABLE)
						continue;

					// A node whose Meaning is TABLE but which is not a Table instance gives null
					// here and is skipped.
					Table table = t as Table;

					if (table == null)
						continue;

					foreach (Row r in table)
						ParseOneContact(t,r, table.Header, ref session.Contacts);
				}
			}
		}

		private static void ParseOneContact(TreeItem node, Row row, Header header, ref List<Contact> contacts)
		{
			// Tables whose base name contains GROUP yield no contacts.
			string nodePath = node.GetPath().FullBaseName.ToUpper();
			if (nodePath.Contains("GROUP"))
			{
				return;
			}

			Contact e = new Contact();

			// This value is kept when the row has no Memory Type column.
			String numberLoc = "Phone Memory";

			// The first pass reads memory type and name before any numbers are built, so every
			// number gets the row's memory type regardless of column order.
			int count = 0;
			foreach (Cell c in row)
			{
				String headerTxt = header.ItemAt(count).Cell.ToString();

				if (headerTxt == "Memory Type")
				{
					numberLoc = c.ToString();
				}
				else if (headerTxt == "Name")
				{
					e.NameFirst = c.ToString();
				}
				count++;
			}

			count = 0;
			foreach (Cell c in row)
			{
				String headerTxt = header.ItemAt(count).Cell.ToString();
				// A column counts as a phone-number column when its title contains NUMBER, WORK,
				// HOME or CELL (ignoring case), or is exactly Fax or Other.
				if (headerTxt.ToUpper().Contains("NUMBER") || headerTxt == "Fax" || headerTxt == "Other" ||
					headerTxt == "Fax Number" ||
					headerTxt.ToUpper().Contains("WORK") ||
				    headerTxt.ToUpper().Contains("HOME") ||
				    headerTxt.ToUpper().Contains("CELL"))
				{
					String valueTxt = c.ToString();
					// One cell may hold several numbers separated by CRLF; empty pieces are
					// skipped.
					String[] bits = Regex.Split(valueTxt, "\r\n");

					foreach (String bit in bits)
					{
						if(bit == String.Empty)
							continue;

						String num = bit;
						String numStr = "NUMBER :";
						// The match is case-insensitive and the remainder is not trimmed. Example:
						// "Number :0123" matches at index 0, so the start becomes 8 and num is
						// "0123"; a piece without the label is used whole.
						int numbeIdx = bit.ToUpper().IndexOf(numStr);
						if (numbeIdx != -1)
						{
							numbeIdx = numbeIdx + numStr.Length;
							num = bit.Substring(numbeIdx);
						}

						ContactNumber cn = new ContactNumber();
						cn.RawNumber = num;
						cn.NumberLocation = numberLoc;

						// A piece that is only the label leaves an empty number, which is dropped.
						if (cn.RawNumber != String.Empty)
						{
							e.Numbers.Add(cn);
						}
					}
				}
				count++;
			}

			// The contact is added even when it has no name or numbers.
			contacts.Add(e);
		}			

		public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem p in node)
			{
				if (p.Meaning != Meaning.DIRECTORY)
					continue;

				if (!p.GetPath().FullBaseName.ToUpper().Contains("SMS"))
					continue;

				foreach (TreeItem t in p)
				{
					if (t.Meaning != Meaning.TABLE)
						continue;

					Table table = t as Table;

					if (table == null)
						continue;

					foreach (Row r in table)
						ParseOneMessage(t, r, table.Header, ref session.Messages);
				}
			}
		}
		private static void ParseOneMessage(TreeItem node, Row row, Header header, ref List<Message> messages)
		{			
			Message message = new Message();
			// The folder comes from the table's upper-cased name, which also serves as MessageType
			// until a Message Type column overwrites it.
			message.MessageFolder = node.GetPath().FullBaseName.ToUpper();
			message.MessageType = message.MessageFolder;
			
			int count = 0;

			foreach (Cell c in row)
			{
				String headerTxt = header.ItemAt(count).Cell.ToString();
				if (headerTxt == "Message" || headerTxt == "Text")
				{
					message.Text = c.ToString();
				}

				if(headerTxt == "State")
				{
					message.Status = c.ToString();
				}

				if (headerTxt == "Message Type")
				{
					message.MessageType = c.ToString();
				}				
				
				if (headerTxt == "Memory Type")
				{
					String memoryType = c.ToString();

					// Any value other than exactly "Phone Memory", including an empty one, marks
					// the message as SIM.
					if (memoryType != "Phone Memory")
					{
						message.IsSimMessage = 1;
					}
				}

				if (headerTxt.ToUpper().Contains("DATE"))
				{
				    // The table name decides which timestamp a date column fills: outgoing-style
				    // folders set TimeSent, SAVED sets TimeCreated, and every other name sets
				    // TimeReceived.
				    if ((node.GetPath().FullBaseName.ToUpper() == "DELIVERED"
				         || node.GetPath().FullBaseName.ToUpper() == "SUBMIT"
				         || node.GetPath().FullBaseName.ToUpper() == "SENT"
				         || node.GetPath().FullBaseName.ToUpper() == "OUTBOX"
				         || node.GetPath().FullBaseName.ToUpper() == "DRAFT"))
				    {
				        message.TimeSent = c.ToString();
				    }
				    else if (node.GetPath().FullBaseName.ToUpper() == "SAVED")
				    {
				        message.TimeCreated = c.ToString();
				    }
				    else
				    {
				        message.TimeReceived = c.ToString();
				    }
				}

			
				count++;
			}

			// This second pass runs once MessageType is final, so the direction below sees the
			// column value rather than the folder default.
			count = 0;
			foreach (Cell c in row)
			{
				String headerTxt = header.ItemAt(count).Cell.ToString();
				if (headerTxt.ToUpper().Contains("ADDRESS") || (headerTxt.ToUpper().Contains("NUMBER") && headerTxt.ToUpper().Contains("SENDER")))
				{
					MessageNumber mn = new MessageNumber();
					mn.RawNumber = c.ToString();


					if (message.MessageType.ToUpper().Contains("SENT")
						|| node.GetPath().FullBaseName.ToUpper() == "DRAFT")
						mn.Direction = "Outgoing";
					else
						mn.Direction = "Incoming";


					if (mn.RawNumber != String.Empty)
					{
						// The first non-empty address stays on the message itself. Each later one
						// produces a clone carrying only that number, added ahead of the original.
						// Example: address columns A and B give a clone with B, then the original
						// with A.
						if (message.Numbers.Count > 0)
						{
							Message message1  = (Message)message.Clone();
							message1.Numbers.Clear();
							message1.Numbers.Add((MessageNumber)mn.Clone());
							messages.Add(message1);
						}
						else
						{
							message.Numbers.Add(mn);
						}
					}

				}
				count++;
			}

			// The message is added even when no address column matched.
			messages.Add(message);
		}

		public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem p in node)
			{
				if (p.Meaning != Meaning.DIRECTORY)
					continue;

				if(!(p.GetPath().FullBaseName.ToUpper() == "CALL LOGS" || p.GetPath().FullBaseName.ToUpper() == "CALL HISTORY"))
					continue;


				foreach (TreeItem t in p)
				{
					if (t.Meaning != Meaning.TABLE)
						continue;

					Table table = t as Table;

					if (table == null)
						continue;

					foreach (Row r in table)
					{
						// A new record is created for each row, filled through ref, then appended.
						CallHistory call = new CallHistory();
						ParseOneCall(t, r, table.Header, ref call);
						session.CallHistory.Add(call);
					}
				}
			}
		}

		private static void ParseOneCall(TreeItem node, Row row, Header header, ref CallHistory callHistory)
		{
			string nodePath = node.GetPath().FullBaseName.ToUpper();
			// MISSED is tested after DIALLED, so a name containing both yields Missed.
			callHistory.CallType = "Incoming";
			if (nodePath.Contains("DIALLED"))
				callHistory.CallType = "Outgoing";

			if (nodePath.Contains("MISSED"))
				callHistory.CallType = "Missed";

			int count = 0;

			foreach (Cell c in row)
			{
				String headerTxt = header.ItemAt(count).Cell.ToString();

				// Empty duration cells leave Duration at its default.
				if (headerTxt.ToUpper().Contains("DURATION") && c.ToString() != String.Empty)
				{
					callHistory.Duration = ModelUtils.ParseDuration(c.ToString());
				}

				count++;
			}

			count = 0;
			foreach (Cell c in row)
			{
				String headerTxt = header.ItemAt(count).Cell.ToString();

				// If several columns match, the last one in row order wins.
				if (headerTxt.ToUpper().Contains("NUMBER"))
				{
					callHistory.RawNumber = c.ToString();
				}

				if (headerTxt.ToUpper().Contains("DATE"))
				{
					callHistory.TimeStart = c.ToString();
				}

				count++;
			}
		}
	}
}
