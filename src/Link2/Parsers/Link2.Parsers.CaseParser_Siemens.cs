/*
 * Turns the tables of a Siemens phone acquisition tree into contacts, messages and call records
 * added to an AcquisitionSession. Each public method scans the direct children of the given node
 * for a folder chosen by its uppercased base name, then takes each child of that folder that is
 * sequential data and a Table, and builds one object per row. The private helpers pair each cell
 * with the header entry at the same position, so cell order must follow header order, and pick
 * values by column name. Folder and table names also set the storage location, message folder and
 * call direction.
 */
using System;
using Model.Data;
using Model.Data.Link2;
using GALRALIX;
using TreeItem = Model.Data.TreeItem;

namespace Link2.Parsers
{
	/// <summary>
	/// Parse functionality for case analyse
	/// </summary>
	public class CaseParser_Siemens
	{
        /// <summary>
        /// Show contacts in acquisition item
        /// </summary>
        /// <param name="node">Current node in logical tree</param>
        /// <param name="session">Current Acquisition Session in Analysis mode</param>
        public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
        {
            // The phonebook folder must be named exactly PHONEBOOK in any letter case; only its
            // direct children that are tables are read.
            foreach (TreeItem item in node)
            {
                // Phone book folder
                if(item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                {
                    foreach (TreeItem ti in item)
                    {
                        if (ti.Meaning == Meaning.SequentialData)
                        {
                            Table table = ti as Table;
                            if(table != null)
                            {
                                foreach (Row row in table as TreeItem)
                                {
                                    Contact currentContact = new Contact();
                                    ParseOneContact(ti, row, table.Header, ref currentContact);
                                    // Every row adds a contact, even one where no Name or number
                                    // column gave a value.
                                    session.Contacts.Add(currentContact);                                    
                                }
                            }
                        }
                    }
                }
            }
        }
                
        private static void ParseOneContact(TreeItem node, Row row, 
                                            Header header, ref Contact contact)
        {
            // Numbers default to phone memory; a table whose name contains SIM in any letter case
            // labels them with its own name in its original casing.
            string currentLocation = "Phone Memory";
            if(node.GetPath().FullBaseName.ToUpper().Contains("SIM"))
                currentLocation = node.GetPath().FullBaseName;

            
            int index = 0;
            foreach (Cell cell in row)
            {
                // The header entry at the same position names this cell's column.
                string columnName = header.ItemAt(index).Cell.ToString();

                // Only a column named exactly Name fills NameFirst; a later such column overwrites
                // an earlier one.
                if(columnName == "Name")
                    contact.NameFirst = cell.ToString();

                // Each column whose name contains NO. yields its own number, so a row with Mobile
                // No. and Home No. columns produces two numbers; empty cells are dropped.
                if(columnName.ToUpper().Contains("NO."))
                {
                    ContactNumber cn = new ContactNumber();
                    cn.RawNumber = cell.ToString();  
                    cn.NumberLocation = currentLocation;
                    if (cn.RawNumber != string.Empty)
	                    contact.Numbers.Add(cn);
                }                
                ++index;
            }
        }
        #region Message
        /// <summary>
        /// Show messages in acquisition item
        /// </summary>
        /// <param name="node">Current node in logical tree</param>
        /// <param name="session">Current Acquisition Session in Analysis mode</param>
        public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
        {
            // Unlike the phonebook, any folder whose name contains SMS matches, so several folders
            // can each add their messages.
            foreach (TreeItem item in node)
            {
                // Message
                if(item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper().Contains("SMS"))
                {
                    foreach (TreeItem ti in item)
                    {
                        if (ti.Meaning == Meaning.SequentialData)
                        {
                            Table table = ti as Table;
                            if(table != null)
                            {
                                foreach (Row row in table as TreeItem)
                                {
                                    Message message = new Message();
                                    ParseOneMessage(ti, row, table.Header, ref message);
                                    session.Messages.Add(message);                                    
                                }
                            }
                        }
                    }
                }
            }
        }
        
        private static void ParseOneMessage(TreeItem node, Row row, 
                                            Header header, ref Message message)
        {
            // The folder is stored uppercased; SIM in the name sets IsSimMessage to 1, otherwise
            // it keeps its default.
            message.MessageFolder = node.GetPath().FullBaseName.ToUpper();
            if(node.GetPath().FullBaseName.ToUpper().Contains("SIM"))
                message.IsSimMessage = 1;
            // The first pass only finds the Message Type, because the direction and time decisions
            // in the second pass depend on it whatever column order the table uses.
            int index = 0;
            
            foreach (Cell cell in row)
            {
                string columnName = header.ItemAt(index).Cell.ToString();
                if(columnName == "Message Type")                    
                    message.MessageType = cell.ToString();
                ++index;
            }


            index = 0;
            foreach (Cell cell in row)
            {
                string columnName = header.ItemAt(index).Cell.ToString();
                if(columnName == "State")                    
                    message.Status = cell.ToString(); 
                   
                if(columnName == "Text")
                    message.Text = cell.ToString();
                    
                // A sender number column must mention both NUMBER and SENDER; each such column
                // adds a number.
                if(columnName.ToUpper().Contains("NUMBER") 
                    && columnName.ToUpper().Contains("SENDER"))
                {
                    MessageNumber mn = new MessageNumber();
                    mn.RawNumber = cell.ToString();  
                    
                    // Types containing SUBMIT, SENT, SAVED or OUTBOX mark the number outgoing;
                    // everything else is incoming. Example: "SMS-SUBMIT" gives Outgoing,
                    // "SMS-DELIVER" gives Incoming.
                    if(message.MessageType.ToUpper().Contains("SUBMIT") ||
                       message.MessageType.ToUpper().Contains("SENT") ||
                       message.MessageType.ToUpper().Contains("SAVED") ||
                       message.MessageType.ToUpper().Contains("OUTBOX"))
                        mn.Direction = "Outgoing";
                    else
                        mn.Direction = "Incoming";
                    
                    message.Numbers.Add(mn);
                }
                // DELIV and the outgoing types of the direction test above count as sent time.
                // Each column containing DATE overwrites the earlier value.
                if(columnName.ToUpper().Contains("DATE"))
                {                      
                    // Example: a type containing DELIV has an Incoming number but its date lands
                    // in TimeSent, while a type matching none of these words stores its date as
                    // TimeReceived.
                    if(message.MessageType.ToUpper().Contains("DELIV") ||
                       message.MessageType.ToUpper().Contains("SUBMIT") ||
                       message.MessageType.ToUpper().Contains("SENT") ||
                       message.MessageType.ToUpper().Contains("SAVED") ||
                       message.MessageType.ToUpper().Contains("OUTBOX"))
                        message.TimeSent = cell.ToString(); 
                    else
                        message.TimeReceived = cell.ToString();      
                }
            ++index;
            }
        }
        #endregion
        
        /// <summary>
        /// Show call history in acquisition item
        /// </summary>
        /// <param name="node">Current node in logical tree</param>
        /// <param name="session">Current Acquisition Session in Analysis mode</param>
        public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
        {
            // The call folder must be named exactly CALL LOGS in any letter case.
            foreach (TreeItem item in node)
            {
                // Call HIstory folder
                if(item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper() == "CALL LOGS")
                {
                    foreach (TreeItem ti in item)
                    {
                        if (ti.Meaning == Meaning.SequentialData)
                        {
                            Table table = ti as Table;

                            if(table != null)
                            {
                                foreach (Row row in table as TreeItem)
                                {
                                    CallHistory currentCallHistory = new CallHistory();
                                    ParseOneCall(ti, row, table.Header, ref currentCallHistory);
                                    session.CallHistory.Add(currentCallHistory);                                   
                                }
                            }
                        }
                    }
                }
            }
       }
                
        private static void ParseOneCall(TreeItem node, Row row, 
                                            Header header, ref CallHistory callHistory)
        {
            // Direction comes from the table name alone: a name containing DIALING gives Outgoing,
            // any other table Incoming.
            string location = node.GetPath().FullBaseName.ToUpper();
            callHistory.CallType = "Incoming";
            if(location.ToUpper().Contains("DIALING"))
                callHistory.CallType = "Outgoing";
            else
                callHistory.CallType = "Incoming";
  
            int index = 0;
            foreach (Cell cell in row)
            {
                string columnName = header.ItemAt(index).Cell.ToString();
                              
                // Each column containing NO. overwrites RawNumber, so with several such columns
                // the last one wins; unlike contacts, empty values are kept.
                if(columnName.ToUpper().Contains("NO."))
                {
                    callHistory.RawNumber = cell.ToString();  
                }
                ++index;
            }
        }   
	}
}
