/*
 * Turns a Sony Ericsson phone extraction, held as a tree of folders and spreadsheet tables, into
 * contacts, messages and call records added to an AcquisitionSession. Each public Parse method
 * scans the given node's child folders for a name match, then every xlsTable item inside them, and
 * hands each row to a private helper that fills one new record. The helpers pair cells with column
 * headers by position, using a running index into the table header, and pick fields by header
 * text. Context such as number location, message folder or call type comes from the table's own
 * name rather than from cells.
 */
using System;

using Model.Data;
using Model.Data.Link2;

namespace Link2.Parsers
{
    public class CaseParser_SonyEricsson
    {
        public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem ti in node)
            {
                // Only a folder named exactly PHONEBOOK in any letter case matches, unlike the
                // substring tests used for the message and call log folders.
                if (ti.Meaning == Meaning.folder && ti.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                {
                    foreach (TreeItem tii in ti)
                    {
                        if (tii.Meaning == Meaning.xlsTable)
                        {
                            // Items marked xlsTable that are not Table objects are skipped rather
                            // than failing the cast.
                            Table table = tii as Table;
                            if (table != null)
                            {
                                foreach (Row row in table)
                                {
                                    Contact contact = new Contact();
                                    ParseOneContact(tii, row, table.Header, ref contact);
                                    session.Contacts.Add(contact);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
        {
            // store location
            string numberLocation = node.GetPath().FullBaseName;
            // Location is the table's base name, except that any name containing OWN in any case
            // is recorded as Phone Memory.
            if (node.GetPath().FullBaseName.ToUpper().Contains("OWN"))
                numberLocation = "Phone Memory";

            // parse our contact entry from our spreadsheet
            int decPlaces = 0;
            foreach (Cell cell in row)
            {
                // decPlaces counts the cells seen so far, so it is the position of this cell's
                // column in the header.
                string columnHeader = header.ItemAt(decPlaces).Cell.ToString();

                // This match is exact and case-sensitive, while number columns below match any
                // header containing NO. in any case.
                if (columnHeader == "Name")
                    contact.NameFirst = cell.ToString();

                // Every such column yields its own number: headers Name, Mobile No., Home No. with
                // cells Ann, 555 and empty give one contact named Ann with one number.
                if (columnHeader.ToUpper().Contains("NO."))
                {
                    ContactNumber number = new ContactNumber();
                    number.RawNumber = cell.ToString();
                    number.NumberLocation = numberLocation;
                    // Empty cells add no number, though the ContactNumber is still built.
                    if(number.RawNumber != string.Empty)
                        contact.Numbers.Add(number);
                }
                decPlaces++;
            }
        }

        public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem ti in node)
            {
                if (ti.Meaning == Meaning.folder && ti.GetPath().FullBaseName.ToUpper().Contains("SMS"))
                {
                    foreach (TreeItem tii in ti)
                    {
                        if (tii.Meaning == Meaning.xlsTable)
                        {
                            Table table = tii as Table;
                            if (table != null)
                            {
                                foreach (Row row in table)
                                {
                                    Message evsMessage = new Message();
                                    ParseOneMessage(tii, row, table.Header, ref evsMessage);
                                    session.Messages.Add(evsMessage);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
        {
            // store folder we are located in
            message.MessageFolder = node.GetPath().FullBaseName.ToUpper();

            //parse the status of the message
            int decPlaces = 0;
            // A first pass reads only the State column, because the number and date columns
            // handled below are classified by status and may come before State in the row.
            foreach (Cell cell in row)
            {
                string columnHeader = header.ItemAt(decPlaces).Cell.ToString();
                if (columnHeader == "State")
                    message.Status = cell.ToString();
                decPlaces++;
            }
            // set status of message
            if (message.Status.ToUpper() == "SUBMIT" ||
                message.Status.ToUpper() == "SENT" ||
                message.Status.ToUpper() == "UNSENT" ||
                message.Status.ToUpper() == "SAVED" ||
                message.Status.ToUpper() == "OUTBOX" ||
                message.Status.ToUpper() == "DELIVERED")
                message.MessageType = "Outbox";
            else
                message.MessageType = "Inbox";

            // reinitialize decPlaces
            decPlaces = 0;

            // parse the rest
            foreach (Cell cell in row)
            {
                string columnHeader = header.ItemAt(decPlaces).Cell.ToString();
                if (columnHeader == "Memory Type")
                {
                    string type = cell.ToString();
                    // Any memory type other than exactly Phone Memory marks the message as a SIM
                    // message; otherwise IsSimMessage keeps its initial value.
                    if (type != "Phone Memory")
                        message.IsSimMessage = 1;
                }

                if (columnHeader == "Text")
                    message.Text = cell.ToString();

                if (columnHeader.ToUpper().Contains("NUMBER"))
                {
                    // The header must contain NUMBER and also SENDER or RECIPIENT; each such
                    // column adds one MessageNumber.
                    if (columnHeader.ToUpper().Contains("SENDER") ||
                        columnHeader.ToUpper().Contains("RECIPIENT"))
                    {
                        MessageNumber msgNumber = new MessageNumber();
                        msgNumber.RawNumber = cell.ToString();
                        // This list leaves out DELIVERED, so a DELIVERED message is filed as
                        // Outbox while its numbers get Direction Incoming.
                        if (message.Status.ToUpper() == "SUBMIT" ||
                            message.Status.ToUpper() == "SENT" ||
                            message.Status.ToUpper() == "UNSENT" ||
                            message.Status.ToUpper() == "SAVED" ||
                            message.Status.ToUpper() == "OUTBOX")
                            msgNumber.Direction = "Outgoing";
                        else
                            msgNumber.Direction = "Incoming";
                        message.Numbers.Add(msgNumber);
                    }
                }

                if (columnHeader.ToUpper().Contains("DATE"))
                {
                    // The date goes to TimeSent for DELIVERED, SUBMIT, SENT or OUTBOX, to
                    // TimeCreated for UNSENT, and to TimeReceived otherwise, so a SAVED message
                    // stores it as received; with several date columns the last one wins.
                    if (message.Status.ToUpper() == "DELIVERED" ||
                        message.Status.ToUpper() == "SUBMIT" ||
                        message.Status.ToUpper() == "SENT" ||
                        message.Status.ToUpper() == "OUTBOX")
                        message.TimeSent = cell.ToString();
                    else if (message.Status.ToUpper() == "UNSENT")
                        message.TimeCreated = cell.ToString();
                    else
                        message.TimeReceived = cell.ToString();
                }
                if (columnHeader.ToUpper().Contains("SUBJECT"))
                    message.HeaderText = cell.ToString();
                decPlaces++;
            }
        }

        public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem ti in node)
            {
                if (ti.Meaning == Meaning.folder && ti.GetPath().FullBaseName.ToUpper().Contains("CALL LOGS"))
                {
                    foreach (TreeItem tii in ti)
                    {
                        if (tii.Meaning == Meaning.xlsTable)
                        {
                            Table table = tii as Table;
                            if (table != null)
                            {
                                foreach (Row row in table)
                                {
                                    CallHistory callHistory = new CallHistory();
                                    ParseOneCall(tii, row, table.Header, ref callHistory);
                                    session.CallHistory.Add(callHistory);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void ParseOneCall(TreeItem node, Row row, Header header, ref CallHistory callHistory)
        {
            // store folder whether we are missed, dialed, or received
            string callFolder = node.GetPath().FullBaseName.ToUpper();

            // set type of call
            callHistory.CallType = "Incoming";
            if (callFolder.Contains("DIALED") || callFolder.Contains("LAST DIALLING"))
                callHistory.CallType = "Outgoing";
            // Checked after the dialed test, so a name containing both MISSED and DIALED ends as
            // Missed; names matching neither stay Incoming.
            if (callFolder.Contains("MISSED"))
                callHistory.CallType = "Missed";

            // parse our call history entry from our spreadsheet
            int decPlaces = 0;
            foreach (Cell cell in row)
            {
                string columnHeader = header.ItemAt(decPlaces).Cell.ToString();

                // Both fields are overwritten by each matching column, so the rightmost NO. and
                // DATE columns win.
                if (columnHeader.ToUpper().Contains("NO."))
                    callHistory.RawNumber = cell.ToString();
                if (columnHeader.ToUpper().Contains("DATE"))
                    callHistory.TimeStart = cell.ToString();
                
                decPlaces++;
            }
        }
    }
}
