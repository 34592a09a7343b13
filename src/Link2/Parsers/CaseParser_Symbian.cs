/*
 * Turns tables from a parsed Symbian case tree into contacts, messages and call records on an
 * AcquisitionSession. Each public Parse method scans the node's direct children for a matching
 * folder, then takes each matching log file that is a Table, and hands every row with the table
 * header to a per-row helper. The helpers pair the n-th cell with the n-th header item and match
 * header names without regard to case, mostly by substring. The LOGS table feeds both messages and
 * call history, and each side keeps only the rows whose event type names it.
 */
using System;
using System.Collections.Generic;

using Model.Data.Link2;
using Model.Data;

namespace Link2.Parsers
{
    public class CaseParser_Symbian
    {
        #region Case files parsing

        /// <summary>
        /// Reads only a folder named CONTACTS, in any case, holding a log file also named CONTACTS;
        /// every row becomes one Contact, even when no header matched.
        /// </summary>
        public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
        {
            foreach(TreeItem n1 in node) 
            {
                // CONTACTS folder
                if (n1.Meaning == Meaning.LOGS_FOLDER && n1.GetPath().FullBaseName.ToUpper() == "CONTACTS")
                { 
                    foreach(TreeItem n in n1)
                    {
                        if(n.Meaning == Meaning.LOG_FILE && n.GetPath().FullBaseName.ToUpper() == "CONTACTS")
                        {
                            Table t = n as Table;
                            if (t != null) {
                                foreach (Row r in (n as TreeItem))
                                {
                                    Contact c = new Contact();
                                    ParseOneContact(n, r, t.Header, ref c);
                                    session.Contacts.Add(c);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills names and numbers by header name, in English or Russian. Each mobile or telephone
        /// column with a non-empty cell adds its own number, tagged with the file's base name as
        /// its location; e.g. headers Mobile and Telephone (home) give two numbers. A later name
        /// column overwrites an earlier one.
        /// </summary>
        private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
        {
            string loc = node.GetPath().FullBaseName;

            int ctr = 0;
            foreach (Cell c in row)
            {
                string headerName = header.ItemAt(ctr).Cell.ToString();
                if (headerName.ToUpper() == "LAST NAME" || headerName.ToUpper() == "ФАМИЛИЯ")
                    contact.NameLast = c.ToString();

                if (headerName.ToUpper() == "FIRST NAME" || headerName.ToUpper() == "ИМЯ")
                    contact.NameFirst = c.ToString();

                if (headerName.ToUpper().Contains("MOBILE") || headerName.ToUpper().Contains("TELEPHONE") || headerName.ToUpper().Contains("МОБИЛ"))
                { 
                    ContactNumber nn = new ContactNumber();
                    nn.RawNumber = c.ToString();
                    nn.NumberLocation = loc;
                    if (nn.RawNumber != String.Empty)
                        contact.Numbers.Add(nn);
                }

                ctr++;
            }
        }

        /// <summary>
        /// Reads two sources: every log file in a log folder whose name contains SMS, one Message
        /// per row; and log files with LOGS in their name under a child named LOGS, matched on name
        /// alone whatever its Meaning, where only message events are kept.
        /// </summary>
        public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
        {
            // parse messages from SMS folder
            foreach(TreeItem n in node) 
            { 
                if (n.Meaning == Meaning.LOGS_FOLDER && n.GetPath().FullBaseName.ToUpper().Contains("SMS"))
                {
                    foreach(TreeItem n1 in n)
                    {
                        if(n1.Meaning == Meaning.LOG_FILE)
                        {
                            Table t = n1 as Table;
                            if (t != null) {
                                foreach (Row r in (n1 as TreeItem))
                                {
                                    Message m = new Message();
                                    ParseOneMessage(n1, r, t.Header, ref m);
                                    session.Messages.Add(m);
                                }
                            }
                        }
                    }
                }
                if (n.GetPath().FullBaseName.ToUpper() == "LOGS")
                {
                    foreach (TreeItem n1 in n)
                    {
                        if (n1.Meaning == Meaning.LOG_FILE && n1.GetPath().FullBaseName.ToUpper().Contains("LOGS"))
                        {
                            Table t = n1 as Table;
                            if (t != null)
                            {
                                foreach (Row r in (n1 as TreeItem))
                                {
                                    ParseOneMessageFromLogs(n1, r, t.Header, ref session.Messages);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes two passes, so the type found in the first can choose the direction and the date
        /// field in the second whatever the column order. The folder is the parent folder's name in
        /// upper case, e.g. SMS Inbox becomes SMS INBOX.
        /// </summary>
        private static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
        {
            message.MessageFolder = ((node.Parent as TreeItem).GetPath().FullBaseName.ToUpper());

            int ctr = 0;
            foreach (Cell c in row)
            {
                string headerName = header.ItemAt(ctr).Cell.ToString();

                if (headerName.ToUpper().Contains("TYPE"))
                    message.MessageType = c.ToString();

                ctr++;
            }

            ctr = 0;
            foreach (Cell c in row)
            {
                string headerName = header.ItemAt(ctr).Cell.ToString();

                if (headerName.ToUpper().Contains("STATUS"))
                    message.Status = c.ToString();

                // Matches only a header exactly equal to Text, case included.
                if (headerName == "Text")
                    message.Text = c.ToString();

                if (headerName.ToUpper().Contains("SENDER"))
                {
                    MessageNumber nn = new MessageNumber();
                    nn.RawNumber = c.ToString();
                    // Types Submit, Sent, Saved, Outbox and Draft mark each sender number
                    // Outgoing; any other type, such as Deliver, marks it Incoming.
                    if (message.MessageType.ToUpper() == "SUBMIT" ||
                        message.MessageType.ToUpper() == "SENT" || 
                        message.MessageType.ToUpper() == "SAVED" ||
                        message.MessageType.ToUpper() == "OUTBOX" ||
                        message.MessageType.ToUpper() == "DRAFT")

                        nn.Direction = "Outgoing";
                    else
                        nn.Direction = "Incoming";

                    message.Numbers.Add(nn);
                }

                if (headerName.ToUpper().Contains("DATE"))
                {
                    // Example: Draft stores the date as TimeCreated, Sent as TimeSent and Inbox as
                    // TimeReceived; Delivered also goes to TimeSent.
                    if (message.MessageType.ToUpper() == "DELIVERED" || message.MessageType.ToUpper() == "SUBMIT" ||
                        message.MessageType.ToUpper() == "SENT" || message.MessageType.ToUpper() == "OUTBOX")
                        message.TimeSent = c.ToString();
                    else if (message.MessageType.ToUpper() == "SAVED" ||
                            message.MessageType.ToUpper() == "DRAFT")
                        message.TimeCreated = c.ToString();
                    else
                        message.TimeReceived = c.ToString();
                }

                if (headerName.ToUpper().Contains("SUBJECT"))
                    message.HeaderText = c.ToString();


                ctr++;
            }
        }

        /// <summary>
        /// Takes three passes: it keeps the row only if an EVENT TYPE cell mentions MESSAGE, then
        /// reads DIRECTION to set type and folder, then fills numbers, date, subject and text by
        /// that direction. A direction containing OUT, such as Outgoing, gives Outbox; anything
        /// else gives Inbox.
        /// </summary>
        private static void ParseOneMessageFromLogs(TreeItem node, Row row, Header header, ref List<Message> messages)
        {
            bool relevant = false;

            int ctr = 0;
            foreach (Cell c in row)
            {
                string headerName = header.ItemAt(ctr).Cell.ToString();

                if (headerName.ToUpper().Contains("EVENT TYPE"))
                {
                    string v = c.ToString();

                    if (v.ToUpper().Contains("MESSAGE"))
                        relevant = true;
                }

                ctr++;
            }

            if (!relevant)
                return;

            Message m = new Message();
            ctr = 0;
            foreach (Cell c in row)
            {
                string headerName = header.ItemAt(ctr).Cell.ToString();

                if (headerName.ToUpper() == "DIRECTION")
                {
                    if (c.ToString().ToUpper().Contains("OUT"))
                        m.MessageType = "Outbox";
                    else
                        m.MessageType = "Inbox";
                }

                ctr++;
            }

            if (m.MessageType.ToUpper().Contains("OUT"))
                m.MessageFolder = "Outbox";
            else
                m.MessageFolder = "Inbox";

            ctr = 0;
            foreach (Cell c in row)
            {
                string headerName = header.ItemAt(ctr).Cell.ToString();

                // Each header containing NUMBER adds its own number, so two such columns give the
                // message two numbers.
                if (headerName.ToUpper().Contains("NUMBER"))
                {
                    MessageNumber mn = new MessageNumber();
                    mn.RawNumber = c.ToString();

                    if (m.MessageType.ToUpper().Contains("OUT"))
                        mn.Direction = "Outgoing";
                    else
                        mn.Direction = "Incoming";

                    m.Numbers.Add(mn);
                }

                if (headerName.ToUpper().Contains("DATE"))
                {
                    if (m.MessageType.ToUpper().Contains("OUT"))
                        m.TimeSent = c.ToString();
                    else
                        m.TimeReceived = c.ToString();
                }

                if (headerName.ToUpper().Contains("SUBJECT"))
                    m.HeaderText = c.ToString();

                if (headerName == "Text")
                    m.Text = c.ToString();

                ctr++;
            }

            messages.Add(m);
        }

        /// <summary>
        /// Reads log files with LOGS in their name inside a log folder named exactly LOGS;
        /// ParseOneCall keeps only call events, so the same table can also feed ParseMessages.
        /// </summary>
        public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
        {
            foreach(TreeItem n in node) 
            { 
                if (n.Meaning == Meaning.LOGS_FOLDER && n.GetPath().FullBaseName.ToUpper() == "LOGS")
                {
                    foreach(TreeItem n1 in n)
                    {
                        if(n1.Meaning == Meaning.LOG_FILE && n1.GetPath().FullBaseName.ToUpper().Contains("LOGS"))
                        {
                            Table t = n1 as Table;
                            if (t != null) {
                                foreach (Row r in (n1 as TreeItem))
                                {
                                    ParseOneCall(n1, r, t.Header, ref session.CallHistory);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the row only when an EVENT TYPE cell contains CALL, e.g. Voice call. It then
        /// copies the number, the duration parsed by ModelUtils.ParseDuration, the raw direction as
        /// CallType and the date as TimeStart; unmatched columns are ignored.
        /// </summary>
        private static void ParseOneCall(TreeItem node, Row row, Header header, ref List<CallHistory> callHistories)
        {
            bool relevant = false;

            int ctr = 0;
            foreach(Cell c in row) 
            {
                string headerName = header.ItemAt(ctr).Cell.ToString();

                if (headerName.ToUpper().Contains("EVENT TYPE"))
                {
                    string v = c.ToString();

                    if (v.ToUpper().Contains("CALL"))
                        relevant = true;
                }

                ctr++;
            }

            if (!relevant)
                return;

            CallHistory callHistory = new CallHistory();

            ctr = 0;
            foreach (Cell c in row)
            {
                string headerName = header.ItemAt(ctr).Cell.ToString();

                if (headerName.ToUpper().Contains("NUMBER"))
                    callHistory.RawNumber = c.ToString();

                if (headerName.ToUpper() == "DURATION")
                    callHistory.Duration = Link2.MVC.ModelUtils.ParseDuration(c.ToString());

                if (headerName.ToUpper() == "DIRECTION")
                    callHistory.CallType = c.ToString();

                if (headerName.ToUpper().Contains("DATE"))
                    callHistory.TimeStart = c.ToString();

                ctr++;
            }

            callHistories.Add(callHistory);
        }

        #endregion // Case files parsing
    }
}
