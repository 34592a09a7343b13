/*
 * Turns an LG phone's acquired data tree into contacts, messages and call history on an
 * AcquisitionSession. Each public Parse method scans the root's direct children for a directory by
 * upper-cased name (PHONEBOOK, any name containing SMS, or CALL LOGS) and descends to the Table
 * items inside. For every row it creates a new model object, fills it through the matching private
 * ParseOne... method and appends it to the session list. The row parsers map cells to fields by
 * header text, pairing cell i with header.ItemAt(i), so the header must cover every cell of the
 * row. Upper-cased table names decide message direction, which timestamp field is filled, and the
 * call type.
 */
using System;
using Model.Data;
using Model.Data.Link2;

using Link2.MVC;

namespace Link2.Parsers
{
    public class CaseParser_LG
    {
        #region Parse Phonebook
        /// <summary>
        /// Parses the LG phonebook tables into contacts.
        /// </summary>
        /// <param name="node">TreeItem containing the acquired phone data.</param>
        /// <param name="session">Session receiving the parsed contacts.</param>
        public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
        {
            // Only direct children of node are examined. Because base names are upper-cased before
            // comparison, "Phonebook" and "PHONEBOOK" both match.
            foreach (TreeItem child in node)
            {
                if (child.Meaning == Meaning.Directory && child.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                {
                    foreach (TreeItem phoneFolder in child)
                    {
                        // Only tables named PHONEBOOK inside the PHONEBOOK directory are read, and
                        // every other item there is skipped.
                        if (phoneFolder.Meaning == Meaning.Table && phoneFolder.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                        {                           
                            // An item marked Meaning.Table that is not a Table object gives null
                            // here and is skipped.
                            Table mTableView = phoneFolder as Table;
                            if (mTableView != null)
                            {
                                foreach (Row row in mTableView)
                                {
                                    // One Contact is created per row and added even when the row
                                    // gives no name and no numbers.
                                    Contact contact = new Contact();
                                    ParseOneContact(phoneFolder, row, mTableView.Header, ref contact);                                    
                                    session.Contacts.Add(contact);
                                }
                            }
                        }                        
                    }
                }
            }
        }
        #endregion

        #region ParseOneContact
        ///  <summary>
        /// 
        ///		Parses a row ( single contact ) from the LG Phonebook
        /// 
        ///  </summary>
        /// <param name="node">TreeItem containing the table to be parsed.</param>
        ///  <param name="row">Parameter containing the row to be parsed.</param>
        ///  <param name="header">Parameter containing the header.</param>
        ///  <param name="contact">Parameter containing the Contact.</param>
        private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
        {
            // This default is used when the row has no "Memory Type" column. An empty Memory Type
            // cell still overwrites it with an empty string.
            string memoryLocation = "Phone Memory";
            
            int nCellCounter = 0;            
            string sHeader;

            // First pass reads the name and memory type so that numbers in the second pass get the
            // right location regardless of column order.
            foreach (Cell cell in row)
            {
                // Looks up the header by position, so the header must have at least as many items
                // as the row has cells. The header names in this method are matched exactly and
                // case-sensitively.
                sHeader = header.ItemAt(nCellCounter).Cell.ToString();
                if (sHeader == "Memory Type")
                {
                    memoryLocation = cell.ToString();
                }
                else if (sHeader == "Name")
                {
                    contact.NameFirst = cell.ToString();
                }

                nCellCounter++;               
            }

          

            // Reset so the second pass pairs cells with headers from the first column again.
            nCellCounter = 0;
             

            foreach (Cell cell in row)
            {
                
                sHeader = header.ItemAt(nCellCounter).Cell.ToString(); ;
                // Accepts the four fixed labels plus any header beginning with "Phone". For
                // example, "Phone 2" becomes a number, while "Other Number" does not.
                if (sHeader == "Mobile Number" || sHeader == "Home Number" || sHeader == "Work Number" || sHeader == "Fax Number" || sHeader.StartsWith("Phone"))
                {
                    ContactNumber number = new ContactNumber();
                    number.RawNumber = cell.ToString();
                    number.NumberLocation = memoryLocation;
                    // Empty cells are dropped, so a row that fills only Home Number gives the
                    // contact exactly one number, tagged with that row's memory location.
                    if (number.RawNumber != string.Empty)
                    {
                        contact.Numbers.Add(number);
                    }
                }               
                nCellCounter++;              
            }            
        }
        #endregion

        #region ParseMessages
        /// <summary>
        /// Parses the LG SMS tables into messages.
        /// </summary>
        /// <param name="node">TreeItem containing the acquired phone data.</param>
        /// <param name="session">Session receiving the parsed messages.</param>
        public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem child in node)
            {
                // Any directory whose upper-cased name contains SMS qualifies, for example "Sms
                // Inbox". Every table inside it is read regardless of the table's name.
                if (child.Meaning == Meaning.Directory && child.GetPath().FullBaseName.ToUpper().Contains("SMS"))
                {
                    foreach (TreeItem phoneFolder in child)
                    {
                        if (phoneFolder.Meaning == Meaning.Table)
                        {                           
                            Table mTableView = phoneFolder as Table;
                            if (mTableView != null)
                            {
                                foreach (Row row in mTableView)
                                {
                                    // One Message is created per row and added even when none of
                                    // its columns match.
                                    Message message = new Message();
                                    ParseOneMessage(phoneFolder, row, mTableView.Header, ref message);                                    
                                    session.Messages.Add(message);
                                }
                            }
                        }                        
                    }
                }
            }
        }
        #endregion

        #region ParseOneMessage
        ///  <summary>
        /// 
        ///		Parses a row ( single Message ) from the LG Texts
        /// 
        ///  </summary>
        /// <param name="node">TreeItem containing the table to be parsed.</param>
        ///  <param name="row">Parameter containing the row to be parsed.</param>
        ///  <param name="header">Parameter containing the header.</param>
        ///  <param name="message">Parameter containing the Message.</param>
        private static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
        {
            // The table's own name, upper-cased, becomes the folder label and drives the direction
            // and timestamp choices below; a table named "Sent" gives "SENT".
            message.MessageFolder = node.GetPath().FullBaseName.ToUpper();
            int nCellCounter = 0;
            string sHeader;
            foreach (Cell cell in row)
            {
                sHeader = header.ItemAt(nCellCounter).Cell.ToString();
                // These checks are independent ifs over the same header. State, Type, Memory
                // Location and Text match exactly, and the later checks use upper-cased substring
                // tests.
                if (sHeader == "State")
                {
                    message.Status = cell.ToString();
                }
                if (sHeader == "Type")
                {
                    message.MessageType = cell.ToString();
                }
                if (sHeader == "Memory Location")
                {
                    string data = cell.ToString();
                    // Any value other than exactly "Phone Memory", including an empty cell, marks
                    // the message as stored on the SIM. Otherwise IsSimMessage keeps the value it
                    // already had.
                    if (data != "Phone Memory")
                    {
                        message.IsSimMessage = 1;
                    }                   
                }              
                if (sHeader == "Text")
                {
                    message.Text = cell.ToString();                  
                }

                // A number column becomes a MessageNumber only if its header also mentions sender
                // or recipient, such as "Sender Number". A header of just "Number" is ignored.
                if (sHeader.ToUpper().Contains("NUMBER"))
                {
                    if (sHeader.ToUpper().Contains("SENDER") || sHeader.ToUpper().Contains("RECIPIENT"))
                    {
                        MessageNumber number = new MessageNumber();
                        number.RawNumber = cell.ToString();
                        // Tables named SUBMIT, SENT, SAVED or OUTBOX give outgoing numbers. Every
                        // other table name, DELIVERED included, gives incoming.
                        if (node.GetPath().FullBaseName.ToUpper() == "SUBMIT" || node.GetPath().FullBaseName.ToUpper() == "SENT" ||
                            node.GetPath().FullBaseName.ToUpper() == "SAVED" || node.GetPath().FullBaseName.ToUpper() == "OUTBOX")
                        {
                            number.Direction = "Outgoing";
                        }
                        else
                        {
                            number.Direction = "Incoming";
                        }
                        message.Numbers.Add(number);
                    }                    
                }
                
                if (sHeader.ToUpper().Contains("DATE"))
                {
                    // Any header containing DATE fills TimeSent for DELIVERED, SUBMIT, SENT and
                    // OUTBOX, TimeCreated for SAVED, and TimeReceived for every other table. If
                    // several date columns exist, the last one wins.
                    if (node.GetPath().FullBaseName.ToUpper() == "DELIVERED" ||
                        node.GetPath().FullBaseName.ToUpper() == "SUBMIT" || node.GetPath().FullBaseName.ToUpper() == "SENT" ||
                            node.GetPath().FullBaseName.ToUpper() == "OUTBOX")
                    {
                       message.TimeSent = cell.ToString();
                    }
                    else if (node.GetPath().FullBaseName.ToUpper() == "SAVED")
                    {
                        message.TimeCreated = cell.ToString();
                    }
                    else
                    {
                        message.TimeReceived = cell.ToString();
                    }
                }

                if (sHeader.ToUpper().Contains("SUBJECT"))
                {
                    // A header containing SUBJECT fills HeaderText, so "Subject" and "Msg Subject"
                    // both land here.
                    message.HeaderText = cell.ToString();
                }
               
                nCellCounter++;
            }
        }
        #endregion

        #region ParseCallHistory
        /// <summary>
        /// Parses the LG call log tables into call history entries.
        /// </summary>
        /// <param name="node">TreeItem containing the acquired phone data.</param>
        /// <param name="session">Session receiving the parsed calls.</param>
        public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem child in node)
            {
                // Call logs sit two levels below this directory. Each child is treated as a
                // log-type folder, and inside it only tables whose names contain CALL are read.
                if (child.Meaning == Meaning.Directory && child.GetPath().FullBaseName.ToUpper() == "CALL LOGS")
                {
                    foreach (TreeItem logTypeFolder in child)
                    {
                        foreach (TreeItem historyFile in logTypeFolder)
                        {
                            if (historyFile.Meaning == Meaning.Table && historyFile.GetPath().FullBaseName.ToUpper().Contains("CALL"))
                            {
                                Table mTableView = historyFile as Table;
                                if (mTableView != null)
                                {
                                    foreach (Row row in mTableView)
                                    {
                                        CallHistory call = new CallHistory();
                                        ParseOneCall(historyFile, row, mTableView.Header, ref call);
                                        session.CallHistory.Add(call);
                                    }
                                }
                            }                            
                        }
                    }
                }
            }
        }
        #endregion

        #region ParseOneCall
        ///  <summary>
        /// 
        ///		Parses a row ( single phone number ) from the LG Call Log
        /// 
        ///  </summary>
        /// <param name="node">TreeItem containing the table to be parsed.</param>
        ///  <param name="row">Parameter containing the row to be parsed.</param>
        ///  <param name="header">Parameter containing the header.</param>
        ///  <param name="callHistory">Parameter containing the CallHistory.</param>
        private static void ParseOneCall(TreeItem node, Row row, Header header, ref CallHistory callHistory)
        {
            // The call type comes only from the table name. It defaults to Incoming, OUTGOING
            // overrides that, and MISSED is checked last, so a name containing both gives Missed.
            // For example, "OUTGOING CALLS" gives Outgoing.
            string sFileName = node.GetPath().FullBaseName.ToUpper();
            callHistory.CallType = "Incoming";
            
            if (sFileName.Contains("OUTGOING"))
            {
                callHistory.CallType = "Outgoing";                
            }
            if (sFileName.Contains("MISSED"))
            {
                callHistory.CallType = "Missed";                
            }

            int nCellCounter = 0;
            string sHeader;
            foreach (Cell cell in row)
            {
                sHeader = header.ItemAt(nCellCounter).Cell.ToString();

                // Empty duration cells are skipped, so Duration keeps its default. Non-empty cells
                // are converted by ModelUtils.ParseDuration.
                if (sHeader.ToUpper().Contains("DURATION") && cell.ToString() != string.Empty)
                {
                    callHistory.Duration = ModelUtils.ParseDuration(cell.ToString());                    
                }
                nCellCounter++;
            }

            // Reset for the second pass so cell i again lines up with header item i.
            nCellCounter = 0;

            foreach (Cell cell in row)
            {
                sHeader = header.ItemAt(nCellCounter).Cell.ToString();

                // Any header containing NUMBER sets RawNumber. When several columns match, the
                // last one wins.
                if (sHeader.ToUpper().Contains("NUMBER"))
                {
                    callHistory.RawNumber = cell.ToString();
                }
                // This date test is an exact match after upper-casing, so "Date/Time" does not
                // fill TimeStart, unlike the DATE substring test used for messages.
                if (sHeader.ToUpper() == "DATE")
                {
                    callHistory.TimeStart = cell.ToString();  
                }
                
                nCellCounter++;
            }
        }
        #endregion
    }
}
