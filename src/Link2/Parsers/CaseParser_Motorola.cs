/*
 * Converts tables from a parsed Motorola phone tree into contacts, messages and call records on an
 * acquisition session. Each public Parse method scans the start node's direct children for folders
 * or tables picked by case-insensitive name and walks every row of the matching tables. It hands
 * each row, with its table and header, to a private ParseOne method that fills a new record, which
 * the caller then appends to the session. Cells are paired with header captions by position, so
 * the nth cell of a row is read under the nth header item.
 */
using System;
using Model.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using GALRALIX;

namespace Link2.Parsers
{
    public class CaseParser_Motorola
    {
        #region Phonebook

        /// <summary>
        /// Search Motorola Phonebook
        /// </summary>
        /// <param name="node">Start Node</param>
        public static void ParsePhonebook(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {
            // Only direct children and one level of folder nesting are searched: the PHONEBOOK
            // tables inside a PHONEBOOK folder, or a PHONEBOOK table directly under the start
            // node. Names are compared after ToUpper, so "Phonebook" matches.
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Folder && item.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                {
                    foreach (TreeItem item1 in item)
                    {
                        if (item1.Meaning == Meaning.Table && item1.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                        {
                            Table tbl = item1 as Table;
                            if (tbl != null)
                            {
                                // Every row becomes a contact, even when it yields no name or
                                // number.
                                foreach (Row fRow in tbl)
                                {
                                    Model.Data.Link2.Contact contact = new Model.Data.Link2.Contact();
                                    ParseOneContact(item1, fRow, tbl.Header, ref contact);
                                    session.Contacts.Add(contact);
                                }
                            }
                        }
                    }
                }
                else if (item.Meaning == Meaning.Table && item.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                {
                    Table tbl = item as Table;
                    if (tbl != null)
                    {
                        foreach (Row fRow in tbl)
                        {
                            Model.Data.Link2.Contact contact = new Model.Data.Link2.Contact();
                            ParseOneContact(item, fRow, tbl.Header, ref contact);
                            session.Contacts.Add(contact);
                        }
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
            // Numbers default to Phone Memory unless the row has a column whose caption contains
            // LOCATION.
            string location = "Phone Memory";
            int f = 0;
            string colCaption;
            // The first pass finds the location before any number is read, so every number in the
            // row gets it whatever the column order. It stops at the location column, leaving
            // names after it to the second pass. For captions Name, Number, Location with cells
            // Ann, 555, SIM, the number 555 is stored with location SIM.
            foreach (Cell cell in row)
            {
                colCaption = header.ItemAt(f).Cell.ToString();
                if (colCaption.ToUpper().Contains("LOCATION"))
                {
                    location = cell.ToString();
                    break;
                }
                if (colCaption.ToUpper() == "NAME")
                    contact.NameFirst = cell.ToString();
                f++;
            }
            f = 0;
            string val;
            Model.Data.Link2.ContactNumber number;
            // The second pass takes the name again and turns each column captioned exactly NUMBER
            // into a contact number; empty cells are skipped.
            foreach (Cell cell in row)
            {
                val = header.ItemAt(f).Cell.ToString();
                if (val.ToUpper() == "NAME")
                    contact.NameFirst = cell.ToString();
                if (val.ToUpper() == "NUMBER")
                {
                    number = new Model.Data.Link2.ContactNumber();
                    number.RawNumber = cell.ToString();
                    number.NumberLocation = location;
                    if (number.RawNumber != string.Empty)
                        contact.Numbers.Add(number);
                }
                f++;
            }
        }
        #endregion

        #region Messages
        /// <summary>
        /// Search Motorola Messages
        /// </summary>
        /// <param name="node">Start Node</param>
        public static void ParseMessages(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {

            // Folders whose name contains SMS or MESSAGES are searched, and every table inside
            // them is read, whatever its name.
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Folder && (item.GetPath().FullBaseName.ToUpper().Contains("SMS") 
                    || item.GetPath().FullBaseName.ToUpper().Contains("MESSAGES"))) 
                {
                    foreach (TreeItem item1 in item)
                    {
                        if (item1.Meaning == Meaning.Table)
                        {
                            Table tbl = item1 as Model.Data.Table;
                            if (tbl != null)
                            {
                                foreach (Row fRow in tbl)
                                {
                                    Model.Data.Link2.Message message = new Model.Data.Link2.Message();
                                    ParseOneMessage(item1, fRow, tbl.Header, ref message);
                                    session.Messages.Add(message);
                                }
                            }
                        }
                    }
                }
            }
        }

        static void ParseOneMessage(TreeItem node, Row row, Header header, ref Model.Data.Link2.Message message)
        {
            // The folder is the table's own name in upper case; it also decides number direction
            // below.
            message.MessageFolder = node.GetPath().FullBaseName.ToUpper();
            message.IsSimMessage = 0;
            int f = 0;
            string colCaption;
            string date = null;
            foreach (Cell cell in row)
            {
                colCaption = header.ItemAt(f).Cell.ToString();
                // The Status caption is matched case-sensitively. UNSENT is tested before SENT
                // because UNSENT also contains SENT; for a cell "Unsent" this order gives Unsent
                // and Outgoing. A status with none of the three words counts as Read and Incoming.
                if (colCaption == "Status")
                {
                    if (cell.ToString().ToUpper().Contains("UNSENT"))
                    {
                        message.Status = "Unsent";
                        message.MessageType = "Outgoing";
                    }
                    else if (cell.ToString().ToUpper().Contains("SENT"))
                    {
                        message.Status = "Sent";
                        message.MessageType = "Outgoing";
                    }
                    else if (cell.ToString().ToUpper().Contains("UNREAD"))
                    {
                        message.Status = "Unread";
                        message.MessageType = "Incoming";
                    }
                    else
                    {
                        message.Status = "Read";
                        message.MessageType = "Incoming";
                    }
                }
                if (colCaption == "Message" || colCaption == "Text")
                {
                    message.Text = cell.ToString();
                }
                // Under a parent folder whose name contains MESSAGES, only sender and recipient
                // number columns count; elsewhere any caption containing NUMBER does.
                if ((node.Parent as TreeItem).GetPath().FullBaseName.ToUpper().Contains("MESSAGES"))
                {
                    // && binds tighter than ||, so a recipient number column is always taken, and
                    // a sender number column only when the table is not OUTBOX.
                    if (colCaption.ToUpper().Contains("RECIPIENT NUMBER") || colCaption.ToUpper().Contains("SENDER NUMBER") && node.GetPath().FullBaseName.ToUpper() != "OUTBOX")
                    {
                        Model.Data.Link2.MessageNumber messageNumber = new Model.Data.Link2.MessageNumber();
                        messageNumber.RawNumber = cell.ToString();
                        // Tables named SUBMIT, SENT, SAVED or OUTBOX give outgoing numbers; every
                        // other table name gives incoming ones.
                        if (node.GetPath().FullBaseName.ToUpper() == "SUBMIT" || node.GetPath().FullBaseName.ToUpper() == "SENT" ||
                            node.GetPath().FullBaseName.ToUpper() == "SAVED" || node.GetPath().FullBaseName.ToUpper() == "OUTBOX" )
                            messageNumber.Direction = "Outgoing";
                        else
                            messageNumber.Direction = "Incoming";
                        message.Numbers.Add(messageNumber);
                    }
                }
                else
                {
                    if (colCaption.ToUpper().Contains("NUMBER"))
                    {
                        Model.Data.Link2.MessageNumber messageNumber = new Model.Data.Link2.MessageNumber();
                        messageNumber.RawNumber = cell.ToString();
                        if (node.GetPath().FullBaseName.ToUpper() == "SUBMIT" || node.GetPath().FullBaseName.ToUpper() == "SENT" ||
                            node.GetPath().FullBaseName.ToUpper() == "SAVED" || node.GetPath().FullBaseName.ToUpper() == "OUTBOX" )
                            messageNumber.Direction = "Outgoing";
                        else
                            messageNumber.Direction = "Incoming";
                        message.Numbers.Add(messageNumber);
                    }
                }
                if (colCaption.ToUpper().Contains("DATE"))
                {
                    // MessageType is set only by a Status column, so the date is kept until the
                    // whole row has been read.
                    date = cell.ToString();
                }
                f++;
            }
            // With several DATE columns, the last one read is kept. A type containing OUT makes it
            // the sent time; a missing or incoming type makes it the received time.
            if (date != null)
            {
                if (message.MessageType != null && message.MessageType.ToUpper().Contains("OUT"))
                    message.TimeSent = date;
                else
                    message.TimeReceived = date;
            }
        }

        #endregion

        #region Call History
        /// <summary>
        /// Search calls
        /// </summary>
        /// <param name="node">Start Node</param>
        public static void ParseCallHistory(TreeItem node, ref Model.Data.Link2.AcquisitionSession session)
        {
            // Folders named exactly CALL LOGS or CALLS HISTORY are searched; each child that is a
            // table, whatever its name, is read row by row.
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Folder && (item.GetPath().FullBaseName.ToUpper() == "CALL LOGS" ||
                    item.GetPath().FullBaseName.ToUpper() == "CALLS HISTORY"))
                {
                    foreach (TreeItem item1 in item)
                    {
                        Table tbl = item1 as Model.Data.Table;
                        if (tbl != null)
                        {
                            foreach (Row fRow in tbl)
                            {
                                Model.Data.Link2.CallHistory callHistory = new Model.Data.Link2.CallHistory();
                                ParseOneCall(item1, fRow, tbl.Header, ref callHistory);
                                session.CallHistory.Add(callHistory);
                            }
                        }
                    }
                }
            }
        }

        static void ParseOneCall(TreeItem node, Row row, Header header, ref Model.Data.Link2.CallHistory callHistory)
        {
            // The call type comes from the table name: DIALED gives Outgoing, MISSED gives Missed,
            // and anything else gives Incoming. For a table named "Missed calls" the type is
            // Missed.
            string type = node.GetPath().FullBaseName.ToUpper();
            callHistory.CallType = "Incoming";
            if (type.Contains("DIALED")) callHistory.CallType = "Outgoing";
            else if (type.Contains("MISSED")) callHistory.CallType = "Missed";
            else callHistory.CallType = "Incoming";

            int f = 0;
            string colCaption;
            foreach (Cell cell in row)
            {
                colCaption = header.ItemAt(f).Cell.ToString();
                // Any caption containing NUMBER sets the raw number, so the last such column wins;
                // only a caption equal to DATE sets the start time.
                if (colCaption.ToUpper().Contains("NUMBER"))
                {
                    callHistory.RawNumber = cell.ToString();
                }
                if (colCaption.ToUpper() == "DATE")
                {
                    callHistory.TimeStart = cell.ToString();
                }
                f++;
            }
        }

        #endregion
    }
}
