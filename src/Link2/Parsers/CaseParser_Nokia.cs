/*
 * Turns a tree of folders and tables into contacts, messages and call-history entries that are
 * appended to an AcquisitionSession. Each public Parse method scans only the direct children of
 * the given node for a folder whose upper-cased base name matches a set name. It then passes every
 * row of the tables found to a private per-row parser. Row parsers pair each cell with
 * header.ItemAt(i) by a running index and choose the target field by matching the header text,
 * mostly after ToUpper. The three entry points do not depend on each other and only add to the
 * session's collections.
 */
using System;
using System.Collections.Generic;
using Model.Data;
using Model.Data.Link2;

namespace Link2.Parsers
{
    public class CaseParser_Nokia
    {
        #region Phonebook

        public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem item in node)
            {
                // The folder match is case-insensitive but exact. Only tables lying directly in
                // that folder are read, and every row yields a contact even when none of its
                // columns match.
                if (item.Meaning == Meaning.Folder
                    && item.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                {
                    foreach (TreeItem child in item)
                    {
                        // Check if it is a contact item
                        if (child.Meaning == Meaning.Table)
                        {
                            // An item marked as a table that is not a Table instance is skipped by
                            // the null check.
                            Table table = child as Table;  

                            if (table != null)
                            {
                                foreach (Row row in table)
                                {
                                    Contact contact = new Contact();
                                    ParseOneContact(child, row, table.Header, ref contact);
                                    session.Contacts.Add(contact);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Cell i is named by header item i, so the header must have at least as many items as the
        /// row has cells. "Name" is matched exactly and with case, and if several columns match,
        /// the last one wins. Any header containing NUMBER in any case, such as "Phone number",
        /// adds one ContactNumber whose location is the table's base name.
        /// </summary>
        static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
        {
            string location = node.GetPath().FullBaseName;
            int i = 0;
            string cellHeader;

            foreach (Cell cell in row)
            {
                // Get the cell header value
                cellHeader = header.ItemAt(i).Cell.ToString();
                if (cellHeader == "Name")
                {
                    contact.NameFirst = cell.ToString();
                }

                if (cellHeader.ToUpper().Contains("NUMBER"))
                {
                    ContactNumber number = new ContactNumber();
                    number.RawNumber = cell.ToString();
                    number.NumberLocation = location;
                    // Empty number cells are dropped, so a contact can end with no numbers.
                    if (number.RawNumber != string.Empty)
                    {
                        contact.Numbers.Add(number);
                    }
                }
                i++;
            }
        }
        #endregion

        #region Message
        public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem item in node)
            {
                // Any folder whose name contains SMS is accepted, for example "SMS Inbox". Tables
                // are read either directly inside it or one subfolder deeper.
                if (item.Meaning == Meaning.Folder
                    && item.GetPath().FullBaseName.ToUpper().Contains("SMS"))
                {
                    foreach (TreeItem child in item)
                    {
                        if (child.Meaning == Meaning.Folder)
                        {
                            foreach (TreeItem grandChild in child)
                            {
                                // Check if it is a message item
                                if (grandChild.Meaning == Meaning.Table)
                                {
                                    Table table = grandChild as Table;

                                    if (table != null)
                                    {
                                        foreach (Row row in table)
                                        {
                                            Message message = new Message();
                                            ParseOneMessage(grandChild, row, table.Header, ref message);
                                            session.Messages.Add(message);
                                        }
                                    }
                                }
                            }
                        }

                        // Check if it is a message item
                        if (child.Meaning == Meaning.Table)
                        {
                            Table table = child as Table;

                            if (table != null)
                            {
                                foreach (Row row in table)
                                {
                                    Message message = new Message();
                                    ParseOneMessage(child, row, table.Header, ref message);
                                    session.Messages.Add(message);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The folder is the table's parent upper-cased: the subfolder for nested tables, or the
        /// SMS folder itself for direct ones. The row is walked twice, so that the message type is
        /// known before any sender number needs a direction, whatever the column order.
        /// </summary>
        static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
        {
            // Get the parent of the message node - That is an SMS folder.
            message.MessageFolder = ((node.Parent) as TreeItem).GetPath().FullBaseName.ToUpper();
            // Get the message type cell.
            int i = 0;
            string cellHeader;
            foreach (Cell cell in row)
            {
                // Get the cell header value
                cellHeader = header.ItemAt(i).Cell.ToString();

                // If both type columns exist, the later column's value wins.
                if (cellHeader.ToUpper().Contains("MESSAGE TYPE") || cellHeader.ToUpper().Contains("SMS TYPE"))
                {
                    message.MessageType = cell.ToString();
                }
                i++;
            }
            // i is reset so the second pass pairs cells with headers from the first column again.
            i = 0;
            // Create the sender/receiver number
            foreach (Cell cell in row)
            {
                cellHeader = header.ItemAt(i).Cell.ToString();

                if (cellHeader.ToUpper().Contains("STATE"))
                {
                    message.Status = cell.ToString();
                }
                // Got to get text - could be 'Text' or 'Message Text'
                if (cellHeader == "Text" || cellHeader == "Message Text")
                {
                    message.Text = cell.ToString();
                }
                // Example: "Sender number" matches, while "Service center number" is excluded by
                // CENTER and SERVICE, and "Recipient number" fails because it lacks SENDER.
                // Direction follows the type: SUBMIT, SENT, SAVED or OUTBOX give Outgoing, and any
                // other type gives Incoming.
                if (cellHeader.ToUpper().Contains("NUMBER") && cellHeader.ToUpper().Contains("SENDER")
                    && !cellHeader.ToUpper().Contains("CENTER") && !cellHeader.ToUpper().Contains("SERVICE"))
                {
                    MessageNumber number = new MessageNumber();
                    number.RawNumber = cell.ToString();
                    // Determine if the number is source or destination based on the message type
                    if (message.MessageType.ToUpper() == "SUBMIT" || message.MessageType.ToUpper() == "SENT" 
                        || message.MessageType.ToUpper() == "SAVED" || message.MessageType.ToUpper() == "OUTBOX")
                    {
                        number.Direction = "Outgoing";
                    }
                    else
                    {
                        number.Direction = "Incoming";
                    }
                    message.Numbers.Add(number);
                }
                
                // Get the timestamp - the date column could be:
                // Received date
                // Sent date
                // Created date
                // Last modified date
                // Privacy date
                if (cellHeader.ToUpper().Contains("DATE"))
                {
                    if (node.GetPath().FullBaseName.ToUpper() == "DELIVERED" 
                        || node.GetPath().FullBaseName.ToUpper() == "SUBMIT" 
                        || node.GetPath().FullBaseName.ToUpper() == "SENT" 
                        || node.GetPath().FullBaseName.ToUpper() == "OUTBOX")
                    {
                        message.TimeSent = cell.ToString();
                    }
                    else if(node.GetPath().FullBaseName.ToUpper() == "SAVED")
                    {
                        message.TimeCreated = cell.ToString();
                    }
                    else
                    {
                        message.TimeReceived = cell.ToString();
                    }
                }
                // Any header containing SUBJECT fills HeaderText, and a later match overwrites an
                // earlier one.
                if (cellHeader.ToUpper().Contains("SUBJECT"))
                {
                    message.HeaderText = cell.ToString();
                }
                i++;
            }
        }
        #endregion

        #region CallHistory
        public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Folder)
                {
                    // The folder is matched case-insensitively and exactly against the two names.
                    // session.CallHistory is passed by ref so each row's entries are appended
                    // straight to it.
                    if (item.GetPath().FullBaseName.ToUpper() == "CALL LOGS" || item.GetPath().FullBaseName.ToUpper() == "CALLS")
                    {
                        foreach (TreeItem child in item)
                        {
                            // Check if it is a call log item
                            if (child.Meaning == Meaning.Table)
                            {
                                Table table = child as Table;

                                if (table != null)
                                {
                                    foreach (Row row in table)
                                    {
                                        ParseOneCall(child, row, table.Header, ref session.CallHistory);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The first pass takes the first NUMBER column with a non-empty value as a template call.
        /// The type comes from the table name: Incoming by default, Outgoing if the name contains
        /// OUTGOING, and Missed if it contains MISSED, which is checked last and so wins. The
        /// second pass adds one clone per non-empty DATE column. For example, Number "123", Date
        /// "x" and End date "y" give two entries for 123, with TimeStart x and y. With no number
        /// column, callHistory stays null and the row adds nothing.
        /// </summary>
        static void ParseOneCall(TreeItem node, Row row, Header header, ref List<CallHistory> callHistories)
        {
            CallHistory callHistory = null;
            int i = 0;
            string cellHeader;
            string callType;

            foreach (Cell cell in row)
            {
                // Get the cell header value
                cellHeader = header.ItemAt(i).Cell.ToString();

                if (cellHeader.ToUpper().Contains("NUMBER"))
                {
                    // Each number column makes a fresh template. If every number cell is empty,
                    // the template from the last such column is used, with an empty RawNumber.
                    callHistory = new CallHistory();
                    callType = node.GetPath().FullBaseName.ToUpper();

                    // Determine which call history this is: missed, incoming or outgoing
                    callHistory.CallType = "Incoming"; 
                    if (callType.Contains("OUTGOING"))
                    {
                        callHistory.CallType = "Outgoing";
                    }
                    if (callType.Contains("MISSED"))
                    {
                        callHistory.CallType = "Missed";
                    }

                    callHistory.RawNumber = cell.ToString();
                    if (callHistory.RawNumber != string.Empty)
                    {
                        // The first non-empty number ends the search. i may stop short here
                        // because the date pass resets it.
                        break;
                    }
                }
                i++;
            }
            // Find the date
            i = 0;
            CallHistory clonedCall;
            foreach (Cell cell in row)
            {
                // Get the cell header value
                cellHeader = header.ItemAt(i).Cell.ToString();

                if (cellHeader.ToUpper().Contains("DATE"))
                {
                    if (callHistory != null 
                        && cell.ToString() != string.Empty)
                    {
                        // Cloning keeps the template unchanged, so each date column yields its own
                        // entry with only TimeStart differing.
                        clonedCall = (CallHistory)callHistory.Clone();
                        clonedCall.TimeStart = cell.ToString();
                    callHistories.Add(clonedCall);
                    
                    }
                }
                i++;
            }
        }
        #endregion
    }
}
