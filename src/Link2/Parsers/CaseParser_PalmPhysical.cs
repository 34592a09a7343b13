/*
 * Reads contacts, call logs and messages for a Palm device from the parsed-data part of a device
 * tree into an acquisition session. Each public Parse method looks under children whose name
 * starts with PARSED DATA for one named database folder: ADDRESSDB, PHONECALLDB or MESSAGES
 * DATABASE. A SearchXInParsedData method then walks every table in that folder, and a ParseOne
 * method turns each row into a record. Contacts and calls are created and added by the search
 * methods; messages are created and added by ParseOneMessage itself, which can drop a row.
 */
using System;
using System.Collections.Generic;
using Model.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using GALRALIX;

namespace Link2.Parsers
{
    public class CaseParser_PalmPhysical
    {
        #region Phonebook

        /// <summary>
        /// Search Palm Phonebook
        /// </summary>
        /// <param name="node">Start Node</param>
        public static void ParsePhonebook(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {
            // Name tests use ToUpper, so folder names match case-insensitively; the prefix test
            // lets any folder beginning with PARSED DATA qualify.
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper().StartsWith("PARSED DATA"))
                {
                    foreach (TreeItem item1 in item)
                    {
                        if (item1.Meaning == Meaning.Folder && item1.GetPath().FullBaseName.ToUpper() == "ADDRESSDB")
                        {
                            SearchContactsInParsedData(item1, ref session);
                        }
                    }
                }
            }
        }

        static void SearchContactsInParsedData(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {
            Table table;
            Model.Data.Link2.Contact contact;
            foreach (TreeItem item in node)
            {
                
                // Children are tested only by casting to Table, so non-table items are skipped and
                // every table in ADDRESSDB is read.
                table = item as Model.Data.Table;
                if (table != null)
                {
                    foreach (Row row in table)
                    {
                        contact = new Model.Data.Link2.Contact();
                        ParseOneContact(item, row, table.Header, ref contact);
                        session.Contacts.Add(contact);
                    }
                }
            }
        }

        /// <summary>
        /// Parse One Contact
        /// </summary>
        /// <param name="node"></param>
        /// <param name="row"></param>
        /// <param name="header"></param>
        /// <param name="contact"></param>
        static void ParseOneContact(TreeItem node, Row row, Header header, ref Model.Data.Link2.Contact contact)
        {
            // No column is read for the location, so every number gets Phone Memory.
            string location = "Phone Memory";
            string colCaption;
            // The name fields are the row's cells under the name columns; the header is read by
            // position.
            int f = 0;
            foreach (Cell cell in row)
            {
                colCaption = header.ItemAt(f).Cell.ToString();
                // Both tests use Contains, so a caption such as "Contact First Name" also fills
                // the name; a later matching column overwrites an earlier one.
                if (colCaption.ToUpper().Contains("FIRST NAME"))
                    contact.NameFirst = cell.ToString();
                if (colCaption.ToUpper().Contains("LAST NAME"))
                    contact.NameLast = cell.ToString();
                f++;
            }
            string val;
            Model.Data.Link2.ContactNumber number;
            // This pass tests each cell's own text, not its caption. A cell equal to Number, or
            // starting with Home, Work, Mobile, Pager or Fax (case included), is stored whole as
            // the raw number. A cell "Mobile" matches; a cell "mobile" does not.
            foreach (Cell cell in row)
            {
                val = cell.ToString();
                if (val == "Number" || val.StartsWith("Home") || val.StartsWith("Work") || val.StartsWith("Mobile") || val.StartsWith("Pager") || val.StartsWith("Fax"))
                {
                    number = new Model.Data.Link2.ContactNumber();
                    number.RawNumber = cell.ToString();
                    number.NumberLocation = location;
                    if (number.RawNumber != string.Empty)
                        contact.Numbers.Add(number);
                }
            }
        }
        #endregion

        #region Call History
        /// <summary>
        /// Search Palm Call History
        /// </summary>
        /// <param name="node">Start Node</param>
        public static void ParseCallHistory(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper().StartsWith("PARSED DATA"))
                {
                    foreach (TreeItem item1 in item)
                    {
                        if (item1.Meaning == Meaning.Folder && item1.GetPath().FullBaseName.ToUpper() == "PHONECALLDB")
                        {
                            SearchCallHistoryInParsedData(item1, ref session);
                        }
                    }
                }
            }
        }

        static void SearchCallHistoryInParsedData(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {
            Table table;
            Model.Data.Link2.CallHistory callHistory;
            foreach (TreeItem item in node)
            {
                // Unlike the contact search, this one also requires the item's Meaning to be Table
                // before casting.
                if (item.Meaning == Meaning.Table)
                {
                    table = item as Model.Data.Table;
                    if (table != null)
                    {
                        foreach (Row row in table)
                        {
                            callHistory = new Model.Data.Link2.CallHistory();
                            ParseOneCall(item, row, table.Header, ref callHistory);
                            session.CallHistory.Add(callHistory);
                        }
                    }
                }
            }
        }

        static void ParseOneCall(TreeItem node, Row row, Header header, ref Model.Data.Link2.CallHistory callHistory)
        {
            // The table name is stored first and mapped to a type only when a column captioned
            // exactly NUMBER is met. For a table "Received Calls" the type becomes Incoming. A
            // name with none of MISSED, RECEIVED or INCOM gives Outgoing. A row with no NUMBER
            // column keeps the raw table name. A second NUMBER column maps to the same value
            // again, since Missed and Incoming still contain their keywords.
            callHistory.CallType = node.GetPath().FullBaseName;
            int f = 0;
            string colCaption;
            foreach (Cell cell in row)
            {
                colCaption = header.ItemAt(f).Cell.ToString();
                if (colCaption.ToUpper() == "NUMBER")
                {
                    callHistory.RawNumber = cell.ToString();
                    if (callHistory.CallType.ToUpper().Contains("MISSED"))
                        callHistory.CallType = "Missed";
                    else if (callHistory.CallType.ToUpper().Contains("RECEIVED") ||
                        callHistory.CallType.ToUpper().Contains("INCOM"))
                        callHistory.CallType = "Incoming";
                    else
                        callHistory.CallType = "Outgoing";
                } 
                // Every caption containing DATE overwrites the start time, so the last such column
                // is kept.
                if (colCaption.ToUpper().Contains("DATE"))
                {
                    callHistory.TimeStart = cell.ToString();
                }
                if (colCaption.ToUpper().Contains("DURATION"))
                {
                    // A value that is not a number, or an empty one, leaves the duration at 0.
                    int duration;
                    int.TryParse(cell.ToString(), out duration);
                    callHistory.Duration = duration;
                }
                f++;
            }
        }

        #endregion

        #region Messages
        /// <summary>
        /// Search Palm Messages
        /// </summary>
        /// <param name="node">Start Node</param>
        public static void ParseMessages(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper().StartsWith("PARSED DATA"))
                {
                    foreach (TreeItem item1 in item)
                    {
                        if (item1.Meaning == Meaning.Folder && item1.GetPath().FullBaseName.ToUpper() == "MESSAGES DATABASE")
                        {
                            SearchMessagesInParsedData(item1, ref session);
                        }
                    }
                 }
            }
        }

        static void SearchMessagesInParsedData(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {
            Table table;
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Table)
                {
                    table = item as Model.Data.Table;
                    if (table != null)
                    {
                        foreach (Row row in table)
                        {
                            // The session's message list is passed by reference, so
                            // ParseOneMessage decides whether the row is added.
                            ParseOneMessage(item, row, table.Header, ref session.Messages);
                        }
                    }
                }
            }
        }

        static void ParseOneMessage(TreeItem node, Row row, Header header, ref List<Model.Data.Link2.Message> messages)
        {
            Model.Data.Link2.Message message = new Model.Data.Link2.Message();
            message.IsSimMessage = 0;
            message.MessageFolder = node.GetPath().FullBaseName;
            // Tables whose name contains UNPARSED are skipped before anything is added.
            if (message.MessageFolder.ToUpper().Contains("UNPARSED")) return;

            // The type follows the table name: INBOX anywhere in it gives Inbox, and any other
            // name gives Outbox, which the date step reads as outgoing.
            if (message.MessageFolder.ToUpper().Contains("INBOX") )
                message.MessageType = "Inbox";
            else
                message.MessageType = "Outbox";

            bool dateFound = false;
            int f = 0;
            string colCaption;
            foreach (Cell cell in row)
            {
                colCaption = header.ItemAt(f).Cell.ToString();
                if (colCaption == "Text")
                {
                    message.Text = cell.ToString();
                }
                // Only the first DATE column is used; later ones are ignored. For an Outbox table
                // it becomes the sent time, for an Inbox table the received time.
                if (colCaption.ToUpper().Contains("DATE") && !dateFound)
                {
                    if (message.MessageType.ToUpper().Contains("OUT"))
                        message.TimeSent = cell.ToString();
                    else
                        message.TimeReceived = cell.ToString();
                    dateFound = true;
                }
                if (colCaption.ToUpper().Contains("NUMBER"))
                {
                    Model.Data.Link2.MessageNumber messageNumber = new Model.Data.Link2.MessageNumber();
                    messageNumber.RawNumber = cell.ToString();
                    // Direction compares the folder name with "Inbox" exactly, case included,
                    // whereas the type test above ignores case and accepts the word anywhere in
                    // the name.
                    if (message.MessageFolder == "Inbox")
                        messageNumber.Direction = "Incoming";
                    else
                        messageNumber.Direction = "Outgoing";
                    message.Numbers.Add(messageNumber);
                }
                f++;
            }
            messages.Add(message);
        }
        #endregion
    }
}
