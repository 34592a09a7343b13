using System;
using System.Collections.Generic;
using Model.Data;
using Model.Data.Link2;

namespace Link2.Parsers
{
    /// <summary>
    /// Reads a Windows Mobile acquisition (Pocket Outlook) into the session: the CONTACTS
    /// tables, the CALL HISTORY / CALL LOG tables and the tables of the SMS, MESSAGES or MAIL
    /// folders. Folders are matched by name among the direct children of the device node, tables
    /// inside them by being tables; columns by header text, ignoring case.
    /// </summary>
    public class CaseParser_WindowsMobile
    {
        private static bool IsFolder(TreeItem item)
        {
            return item.Meaning == Meaning.Folder || item.Meaning == Meaning.Directory || item.Meaning == Meaning.Files;
        }

        /// <summary>
        /// The tables among the device node's children whose upper-case name contains one of
        /// names, and the tables under such folders (one level deeper for message stores).
        /// </summary>
        private static List<Table> FindTables(TreeItem node, string[] names)
        {
            List<Table> tables = new List<Table>();
            foreach (TreeItem item in node)
            {
                string title = item.GetPath().FullBaseName.ToUpper();
                bool matches = false;
                foreach (string name in names)
                {
                    if (title.Contains(name))
                    {
                        matches = true;
                        break;
                    }
                }
                if (!matches)
                {
                    continue;
                }
                if (item is Table)
                {
                    tables.Add(item as Table);
                }
                else if (IsFolder(item))
                {
                    foreach (TreeItem child in item)
                    {
                        if (child is Table)
                        {
                            tables.Add(child as Table);
                        }
                        else if (IsFolder(child))
                        {
                            foreach (TreeItem grandChild in child)
                            {
                                if (grandChild is Table)
                                {
                                    tables.Add(grandChild as Table);
                                }
                            }
                        }
                    }
                }
            }
            return tables;
        }

        #region Contacts

        public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
        {
            foreach (Table table in FindTables(node, new string[] { "CONTACTS" }))
            {
                foreach (Row row in table)
                {
                    Contact contact = new Contact();
                    ParseOneContact(table, row, table.Header, ref contact);
                    session.Contacts.Add(contact);
                }
            }
        }

        /// <summary>
        /// Every column whose name contains PHONE, MOBILE or NUMBER adds a number, located by the
        /// column's name ("Mobile Telephone", "Home Telephone" ...).
        /// </summary>
        private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
        {
            int i = 0;
            foreach (Cell cell in row)
            {
                string col = header.ItemAt(i).Cell.ToString();
                string upper = col.ToUpper();
                if (upper == "FIRST NAME" || upper == "NAME")
                    contact.NameFirst = cell.ToString();
                else if (upper == "MIDDLE NAME")
                    contact.NameMiddle = cell.ToString();
                else if (upper == "LAST NAME")
                    contact.NameLast = cell.ToString();
                else if (upper.Contains("PHONE") || upper.Contains("MOBILE") || upper.Contains("NUMBER"))
                {
                    ContactNumber number = new ContactNumber();
                    number.RawNumber = cell.ToString();
                    number.NumberLocation = col;
                    if (number.RawNumber != string.Empty)
                        contact.Numbers.Add(number);
                }
                i++;
            }
        }

        #endregion

        #region Call history

        public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
        {
            foreach (Table table in FindTables(node, new string[] { "CALL HISTORY", "CALL LOG", "CALLS" }))
            {
                foreach (Row row in table)
                {
                    CallHistory call = new CallHistory();
                    ParseOneCall(table, row, table.Header, ref call);
                    session.CallHistory.Add(call);
                }
            }
        }

        private static void ParseOneCall(TreeItem node, Row row, Header header, ref CallHistory call)
        {
            int i = 0;
            foreach (Cell cell in row)
            {
                string col = header.ItemAt(i).Cell.ToString().ToUpper();
                if (col.Contains("NUMBER") || col.Contains("PHONE"))
                    call.RawNumber = cell.ToString();
                else if (col == "TYPE" || col.Contains("CALL TYPE") || col.Contains("DIRECTION"))
                    call.CallType = cell.ToString();
                else if (col.Contains("START") || col == "DATE" || col == "TIME")
                    call.TimeStart = cell.ToString();
                else if (col.Contains("END"))
                    call.TimeEnd = cell.ToString();
                else if (col.Contains("DURATION") && cell.ToString() != string.Empty)
                    call.Duration = Link2.MVC.ModelUtils.ParseDuration(cell.ToString());
                i++;
            }
        }

        #endregion

        #region Messages

        public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
        {
            foreach (Table table in FindTables(node, new string[] { "SMS", "MESSAGES", "MAIL" }))
            {
                foreach (Row row in table)
                {
                    Message message = new Message();
                    message.MessageFolder = table.GetPath().FullBaseName;
                    ParseOneMessage(table, row, table.Header, ref message);
                    session.Messages.Add(message);
                }
            }
        }

        /// <summary>
        /// A From column makes an incoming number, a To column an outgoing one; without a Type
        /// column the folder name is the type (Inbox, Sent Items ...).
        /// </summary>
        private static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
        {
            int i = 0;
            foreach (Cell cell in row)
            {
                string col = header.ItemAt(i).Cell.ToString().ToUpper();
                string value = cell.ToString();
                if (col == "FROM" || col.Contains("SENDER"))
                {
                    AddNumber(message, value, "Incoming");
                }
                else if (col == "TO" || col.Contains("RECIPIENT"))
                {
                    AddNumber(message, value, "Outgoing");
                }
                else if (col.Contains("SUBJECT"))
                    message.HeaderText = value;
                else if (col.Contains("BODY") || col.Contains("TEXT") || col == "MESSAGE")
                    message.Text = value;
                else if (col.Contains("RECEIVED"))
                    message.TimeReceived = value;
                else if (col.Contains("SENT"))
                    message.TimeSent = value;
                else if (col.Contains("CREATED") || col == "DATE" || col == "TIME")
                    message.TimeCreated = value;
                else if (col == "TYPE")
                    message.MessageType = value;
                else if (col.Contains("STATUS") || col == "READ")
                    message.Status = value;
                i++;
            }
            if (message.MessageType == string.Empty)
                message.MessageType = message.MessageFolder;
        }

        private static void AddNumber(Message message, string value, string direction)
        {
            if (value == string.Empty)
                return;
            MessageNumber number = new MessageNumber();
            number.RawNumber = value;
            number.Direction = direction;
            message.Numbers.Add(number);
        }

        #endregion
    }
}
