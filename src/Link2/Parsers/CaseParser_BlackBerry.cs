/*
 * Walks a tree of TreeItem nodes from a BlackBerry acquisition and appends contacts, call records
 * and SMS messages to the session's Contacts, CallHistory and Messages lists. Each public entry
 * point looks at top-level folders whose name starts with "LOGICAL IMAGE" (then their "PARSED
 * DATA" subfolder) or "DATABASES" (then specific named subfolders). It passes each matching folder
 * to a search helper, which finds the tables by name and turns every Row into one record through a
 * per-row parser. The per-row parsers map a cell to a field by reading the header text at the same
 * column index. They make two passes, so a value read in the first pass (call type, message
 * folder) is already set when the second pass uses it, whatever the column order.
 */
using System;
using Model.Data;
using Model.Data.Link2;

namespace Link2.Parsers
{
	/// <summary>
	///  Provides parsing support :
	/// // <case-data>
	/// //    <phonebook data="Address_Book/SIMPhonebook/SIMPhonebook_1">
	/// //        <conact/> * 
	/// //        <conact/>
	/// //    </phonebook>
	/// //    <call-history data="Phone_Calls/Calls/Calls_1">
	/// //        <call-log/> *
	/// //        <call-log/>
	/// //    </call-history>
	/// //    <messages data="SMS_MMS/SMS/SMS_1">
	/// //        <message/> *
	/// //        <message/>
	/// //    </messages>
	/// //    <files data="File_System/1">
	/// //        <directory path="" oid="" name="" date-created="" date-accessed="" date-modified="">
	/// //            <directory/> *
	/// //            <file/> * 
	/// //        </directory>
	/// //    </files>
	/// // </case-data>
	/// </summary>
	/// Warning this parser is specific for BlackBerry 
	/// /////////////////////////////////////////////
	public class CaseParser_BlackBerry
	{

		//###########################################//
		//  PHONEBOOK
		//###########################################//

		public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
		{
						
			// Folder names are upper-cased before comparison, so the match ignores case; both
			// branches below can fire for different children of the same node.
			foreach (TreeItem child in node)
			{
				//Parsing on the first tree structure (logical image)
				if (child.Meaning == Meaning.Folder && child.GetPath().FullBaseName.ToUpper().StartsWith("LOGICAL IMAGE"))
				{
					
					foreach (TreeItem child2 in child)
					{
						if (child2.Meaning == Meaning.Folder && child2.GetPath().FullBaseName.ToUpper() == "PARSED DATA")
						{
							SearchContactsInParsedData(child2, ref session);
						}
					}	

				}

				//Parsing on the second tree structure (application specific database)
				if (child.Meaning == Meaning.Folder && child.GetPath().FullBaseName.ToUpper().StartsWith("DATABASES"))
				{
					
					foreach (TreeItem child2 in child)
					{
						if (child2.Meaning == Meaning.Folder)
						{
							// The folder itself is passed on, so the search helper then looks
							// inside it for children with one of these same three names.
							if (child2.GetPath().FullBaseName.ToUpper() == "ADDRESS BOOK" || child2.GetPath().FullBaseName.ToUpper() == "PHONE HOTLIST" || child2.GetPath().FullBaseName.ToUpper() == "QUICK CONTACTS")
							{
								//Found address book
								SearchContactsInParsedData(child2, ref session);
							}
						}
					}	

				}
									

			}
		}

		private static void SearchContactsInParsedData(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem child3 in node)
			{
				// Unlike the call and message searches, this does not check Meaning.Table; the
				// cast below is what skips non-table items with a matching name.
				if (child3.GetPath().FullBaseName.ToUpper() == "ADDRESS BOOK" || child3.GetPath().FullBaseName.ToUpper() == "PHONE HOTLIST" || child3.GetPath().FullBaseName.ToUpper() == "QUICK CONTACTS")
				{
					Table currentTable = child3 as Table;
					if (currentTable != null)
					{
						foreach (Row currentRow in currentTable)
						{
							Contact contact = new Contact();
							ParseOneContact(child3, currentRow, currentTable.Header, ref contact);
							session.Contacts.Add(contact);
						}
					}
				}
			}
		}

		/// <summary>
		/// Relies on header column N describing cell N of the row, since ColumnNbr advances once
		/// per cell in both loops.
		/// </summary>
		private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
		{
			string numberLocation = "Phone Memory";
			int ColumnNbr = 0;
			// Parsing headers in order to find NAME information
			foreach (Cell cell in row)
			{
				string Header = header.ItemAt(ColumnNbr).Cell.ToString();
				                

				// Matches ignore case; if a row has both a NAME and a FULL NAME column, the later
				// column wins because each match overwrites NameFirst.
				if (Header.ToUpper() == "NAME" || Header.ToUpper() == "FULL NAME")
				{
					contact.NameFirst = cell.ToString();
				}
				ColumnNbr++;


			}

			// The column index is reset because the second pass walks the same row from its first
			// cell again.
			ColumnNbr = 0;
			// Parsing headers in order to find numbers information
			foreach (Cell cell in row)
			{
				string Header = header.ItemAt(ColumnNbr).Cell.ToString();
				// Unlike the name check, this match is case-sensitive: "Number" must match
				// exactly, and the others are prefixes, so "Home 2" or "Work Fax" also count.
				if (Header == "Number" || Header.StartsWith("Home") || Header.StartsWith("Work") || Header.StartsWith("Mobile") || Header.StartsWith("Pager") || Header.StartsWith("Fax"))
				{
					ContactNumber contactNumber = new ContactNumber();
					contactNumber.RawNumber = cell.ToString();
					contactNumber.NumberLocation = numberLocation;
					// Empty cells are dropped, so a contact gets one number per non-empty phone
					// column, each tagged "Phone Memory".
					if (contactNumber.RawNumber != String.Empty)
					{
						contact.Numbers.Add(contactNumber);
					}
				}





				ColumnNbr++;

			}



		}
				


		//###########################################//
		//  CALL HISTORY
		//###########################################//

		public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
		{

			foreach (TreeItem child in node)
			{
				//Parsing on the first tree structure (logical image)
				if (child.Meaning == Meaning.Folder && child.GetPath().FullBaseName.ToUpper().StartsWith("LOGICAL IMAGE"))
				{

					foreach (TreeItem child2 in child)
					{
						if (child2.Meaning == Meaning.Folder && child2.GetPath().FullBaseName.ToUpper() == "PARSED DATA")
						{
							SearchCallHistoryInParsedData(child2, ref session);
						}
					}

				}

				//Parsing on the second tree structure (application specific database)
				if (child.Meaning == Meaning.Folder && child.GetPath().FullBaseName.ToUpper().StartsWith("DATABASES"))
				{

					foreach (TreeItem child2 in child)
					{
						if (child2.Meaning == Meaning.Folder && child2.GetPath().FullBaseName.ToUpper() == "PHONE CALL LOGS")
						{

							SearchCallHistoryInParsedData(child2, ref session);
							
						}
					}

				}


			}
		}

		private static void SearchCallHistoryInParsedData(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem child in node)
			{
				// Only items that are tables and are named "PHONE CALL LOGS" (in any case) are
				// read; other children of the folder are ignored.
				if (child.Meaning == Meaning.Table && child.GetPath().FullBaseName.ToUpper() == "PHONE CALL LOGS")
				{
					Table currentTable = child as Table;
					if (currentTable != null)
					{
						foreach (Row currentRow in currentTable)
						{
							CallHistory callHistory = new CallHistory();
							ParseOneCall(child, currentRow, currentTable.Header, ref callHistory);
							session.CallHistory.Add(callHistory);
						}
					}

				}
			}
		}

		/// <summary>
		/// The first pass stores the raw TYPE text and the duration; the second pass rewrites
		/// CallType once the NUMBER column is reached, so the raw type must already be present
		/// whatever the column order.
		/// </summary>
		private static void ParseOneCall(TreeItem node, Row row, Header header, ref CallHistory callHistory)
		{
			int ColumnNbr = 0;
			// Parsing headers in order to find Type and Duration information
			foreach (Cell cell in row)
			{
				string Header = header.ItemAt(ColumnNbr).Cell.ToString();

				if (Header.ToUpper() == "TYPE")
				{
					callHistory.CallType = cell.ToString();
					
				}
				
				if (Header.ToUpper() == "DURATION")
				{
					callHistory.Duration = ParseDuration(cell.ToString());

				}

				ColumnNbr++;

			}

			ColumnNbr = 0;
			// Parsing headers in order to find information about number and direction
			foreach (Cell cell in row)
			{
				string Header = header.ItemAt(ColumnNbr).Cell.ToString();
								
				if (Header.ToUpper() == "NUMBER")
				{
					callHistory.RawNumber = cell.ToString();
					// Normalises the raw type: text containing "MISSED" becomes "Missed", text
					// containing "RECEIVED" becomes "Incoming", and anything else, including
					// "Placed" or an unknown value, becomes "Outgoing".
					if (callHistory.CallType.ToUpper().Contains("MISSED"))
					{          
						callHistory.CallType = "Missed"; 
					}
					else if (callHistory.CallType.ToUpper().Contains("RECEIVED"))
					{
						callHistory.CallType = "Incoming";
					}
					else{
						callHistory.CallType = "Outgoing";
					}
					
				}
				if (Header.ToUpper() == "DATE")
				{
					// The date is kept as the cell's text; no date parsing is done here.
					callHistory.TimeStart = cell.ToString();

				}

				ColumnNbr++;

			}

		}


		//###########################################//
		//  MESSAGES
		//###########################################//

		public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
		{

			foreach (TreeItem child in node)
			{
				//Parsing on the first tree structure (logical image)
				if (child.Meaning == Meaning.Folder && child.GetPath().FullBaseName.ToUpper().StartsWith("LOGICAL IMAGE"))
				{

					foreach (TreeItem child2 in child)
					{
						if (child2.Meaning == Meaning.Folder && child2.GetPath().FullBaseName.ToUpper() == "PARSED DATA")
						{
							SearchMessagesInParsedData(child2, ref session);
						}
					}

				}

				//Parsing on the second tree structure (application specific database)
				if (child.Meaning == Meaning.Folder && child.GetPath().FullBaseName.ToUpper().StartsWith("DATABASES"))
				{

					foreach (TreeItem child2 in child)
					{
						if (child2.Meaning == Meaning.Folder && child2.GetPath().FullBaseName.ToUpper() == "SMS MESSAGES")
						{
							SearchMessagesInParsedData(child2, ref session);

						}
					}

				}


			}
		}

		private static void SearchMessagesInParsedData(TreeItem node, ref AcquisitionSession session)
		{
			foreach (TreeItem child in node)
			{
				if (child.Meaning == Meaning.Table && child.GetPath().FullBaseName.ToUpper() == "SMS MESSAGES")
				{
					Table currentTable = child as Table;
					if (currentTable != null)
					{
						foreach (Row currentRow in currentTable)
						{
							Message message = new Message();
							ParseOneMessage(child, currentRow, currentTable.Header, ref message);
							session.Messages.Add(message);
						}
					}

				}
			}
		}

		/// <summary>
		/// The first pass reads the Type column into both MessageFolder and MessageType, because
		/// the second pass needs the folder to choose each number's direction.
		/// </summary>
		private static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
		{
			

			// Is not a sim message
			message.IsSimMessage = 0;

			int ColumnNbr = 0;
			// Parsing headers in order to find MessageType and MessageFolder information
			foreach (Cell cell in row)
			{
				string Header = header.ItemAt(ColumnNbr).Cell.ToString();

				// These header matches (Type, Status, Text) are case-sensitive, while the
				// received, sent and number checks below ignore case.
				if (Header == "Type")
				{
					message.MessageFolder = cell.ToString();
					message.MessageType = cell.ToString();
				}

				ColumnNbr++;

			}

			ColumnNbr = 0;
			// Parsing headers in order to find information about number, status and direction
			foreach (Cell cell in row)
			{
				string Header = header.ItemAt(ColumnNbr).Cell.ToString();

				if (Header == "Status")
				{
					message.Status = cell.ToString();
				}
				if (Header == "Text")
				{
					message.Text = cell.ToString();
				}
				// These are substring checks, so a header containing both words would set both
				// times, and any header containing "NUMBER" adds a number.
				if (Header.ToUpper().Contains("RECEIVED"))
				{
					message.TimeReceived = cell.ToString();
				}
				if (Header.ToUpper().Contains("SENT"))
				{
					message.TimeSent = cell.ToString();
				}
				
				if (Header.ToUpper().Contains("NUMBER"))
				{

					MessageNumber messageNumber = new MessageNumber();
					messageNumber.RawNumber = cell.ToString();
					// Only a folder exactly equal to "Inbox" gives "Incoming"; any other value, or
					// a row with no Type column, gives "Outgoing".
					if (message.MessageFolder == "Inbox")
					{
						messageNumber.Direction = "Incoming";
					}
					else
					{
						messageNumber.Direction = "Outgoing";
					}
					// One MessageNumber is added per matching column, so a message can carry
					// several numbers.
					message.Numbers.Add(messageNumber);

				}

				ColumnNbr++;

			}


		}


		//####################################//
		//   UTILS                            //
		//####################################//

		private static int ParseDuration(string duration)
		{
			// Converts text such as "2 min 30 sec" into seconds; when neither unit is found, the
			// result stays 0.
			int resultatInSeconde = 0;
			string minString = "MIN";
			string secString = "SEC";
			duration = duration.ToUpper();
			int i = duration.IndexOf(minString);
			string tmp;
			// Requires i > 0, so a "MIN" at the very start has no number before it and is ignored;
			// Convert.ToInt32 throws FormatException if the text before the unit is not an
			// integer.
			if (i > 0)
			{
				tmp = duration.Substring(0, i);
				tmp = tmp.Trim();
				resultatInSeconde = resultatInSeconde + 60 * Convert.ToInt32(tmp);

			}
			int j = duration.IndexOf(secString);
			if (j > 0)
			{
				// Seconds are read from just after "MIN", or from the start when there is no
				// minutes part. Example: "2 MIN 30 SEC" gives i=2 and 120, then j=9, start=5,
				// length 4, " 30 " trimmed to 30, for a total of 150; "45 SEC" gives start 0 and
				// 45.
				int start = (i > 0) ? i + minString.Length : 0;
				int taille = j - start;
				string tmp2 = duration.Substring(start,taille);
				tmp2 = tmp2.Trim();
				resultatInSeconde = resultatInSeconde + Convert.ToInt32(tmp2);

			}

			return resultatInSeconde;


		}

		
	}
}
