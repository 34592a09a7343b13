using System;
using Model.Data;
using Model.Data.Link2;

namespace Link2.Parsers
{
    /// <summary>
    /// Reads a GSM SIM card reader acquisition into the session: the phone book files (ADN, FDN,
    /// SDN, or a folder named PHONEBOOK or CONTACTS), the last numbers dialled (LND) as outgoing
    /// calls, and the SMS file. Folders are matched by name among the direct children of the
    /// device node, tables inside them by being tables; columns by header text, ignoring case.
    /// Everything read is kept on the SIM, which is the number location and marks the messages.
    /// </summary>
    public class CaseParser_CardReader
    {
        private const string simLocation_ = "SIM";

        private static bool IsFolder(TreeItem item)
        {
            return item.Meaning == Meaning.Folder || item.Meaning == Meaning.Directory
                || item.Meaning == Meaning.SIM_File || item.Meaning == Meaning.LOGS_FOLDER;
        }

        private static bool IsTable(TreeItem item)
        {
            return item is Table;
        }

        /// <summary>
        /// The tables under every folder whose upper-case name contains one of names, and the
        /// tables among the device node's children whose name does.
        /// </summary>
        private static System.Collections.Generic.List<Table> FindTables(TreeItem node, string[] names)
        {
            System.Collections.Generic.List<Table> tables = new System.Collections.Generic.List<Table>();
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
                if (IsTable(item))
                {
                    tables.Add(item as Table);
                }
                else if (IsFolder(item))
                {
                    foreach (TreeItem child in item)
                    {
                        if (IsTable(child))
                        {
                            tables.Add(child as Table);
                        }
                    }
                }
            }
            return tables;
        }

        #region Phone book

        public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
        {
            foreach (Table table in FindTables(node, new string[] { "ADN", "FDN", "SDN", "PHONEBOOK", "CONTACTS" }))
            {
                foreach (Row row in table)
                {
                    Contact contact = new Contact();
                    ParseOneContact(table, row, table.Header, ref contact);
                    session.Contacts.Add(contact);
                }
            }
        }

        private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
        {
            int i = 0;
            foreach (Cell cell in row)
            {
                string col = header.ItemAt(i).Cell.ToString().ToUpper();
                if (col.Contains("NAME"))
                {
                    contact.NameFirst = cell.ToString();
                }
                else if (col.Contains("NUMBER") || col.Contains("PHONE"))
                {
                    ContactNumber number = new ContactNumber();
                    number.RawNumber = cell.ToString();
                    number.NumberLocation = simLocation_;
                    if (number.RawNumber != string.Empty)
                        contact.Numbers.Add(number);
                }
                i++;
            }
        }

        #endregion

        #region Call history

        /// <summary>
        /// A SIM keeps only the numbers last dialled, so every call is outgoing.
        /// </summary>
        public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
        {
            foreach (Table table in FindTables(node, new string[] { "LND", "LAST NUMBER", "DIALLED", "DIALED" }))
            {
                foreach (Row row in table)
                {
                    CallHistory call = new CallHistory();
                    call.CallType = "Outgoing";
                    ParseOneCall(table, row, table.Header, ref call);
                    if (call.RawNumber != string.Empty)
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
                else if (col.Contains("DATE") || col.Contains("TIME"))
                    call.TimeStart = cell.ToString();
                else if (col.Contains("DURATION") && cell.ToString() != string.Empty)
                    call.Duration = Link2.MVC.ModelUtils.ParseDuration(cell.ToString());
                i++;
            }
        }

        #endregion

        #region Messages

        public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
        {
            foreach (Table table in FindTables(node, new string[] { "SMS" }))
            {
                foreach (Row row in table)
                {
                    Message message = new Message();
                    message.IsSimMessage = 1;
                    message.MessageFolder = table.GetPath().FullBaseName;
                    ParseOneMessage(table, row, table.Header, ref message);
                    session.Messages.Add(message);
                }
            }
        }

        /// <summary>
        /// The status decides the direction: a received (read or unread) message comes from its
        /// number and is of type Inbox, any other is sent to it (type Outbox).
        /// </summary>
        private static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
        {
            string number = string.Empty;
            string date = string.Empty;
            int i = 0;
            foreach (Cell cell in row)
            {
                string col = header.ItemAt(i).Cell.ToString().ToUpper();
                if (col.Contains("STATUS"))
                    message.Status = cell.ToString();
                else if (col.Contains("NUMBER") || col.Contains("FROM") || col.Contains("TO") || col.Contains("ADDRESS"))
                {
                    if (number == string.Empty)
                        number = cell.ToString();
                }
                else if (col.Contains("DATE") || col.Contains("TIME"))
                    date = cell.ToString();
                else if (col.Contains("TEXT") || col.Contains("MESSAGE") || col.Contains("BODY"))
                    message.Text = cell.ToString();
                i++;
            }

            string status = message.Status.ToUpper();
            bool incoming = status.Contains("READ") || status.Contains("RECEIV") || status == string.Empty;
            message.MessageType = incoming ? "Inbox" : "Outbox";
            if (incoming)
                message.TimeReceived = date;
            else
                message.TimeSent = date;

            if (number != string.Empty)
            {
                MessageNumber messageNumber = new MessageNumber();
                messageNumber.RawNumber = number;
                messageNumber.Direction = incoming ? "Incoming" : "Outgoing";
                message.Numbers.Add(messageNumber);
            }
        }

        #endregion
    }
}
