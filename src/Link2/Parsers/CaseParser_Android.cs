/*
 * Copies Android contacts, call history and messages from an acquisition tree into an
 * AcquisitionSession. Each public Parse method walks the direct children of the given node and
 * keeps Files items by base name. It then turns every row of each qualifying Table child into one
 * model object and appends it to the matching session list. The private ParseOne methods pair cell
 * i with header.ItemAt(i), so columns are found by header text rather than by fixed position.
 * ParseOneMessage reads each row twice, so the folder is known before dates and addresses are
 * assigned.
 */
using System;
using Model.Data.Link2;
using Model.Data;
namespace Link2.Parsers
{
    public class CaseParser_Android
    {

        /// <summary>
        /// Only items whose base name is exactly CONTACTS, compared case-insensitively through
        /// ToUpper, are used, both for the Files item and for its Table child. Session is only
        /// added to here and is never replaced.
        /// </summary>
        public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Files)
                {
                    if (item.GetPath().FullBaseName.ToUpper() == @"CONTACTS")
                    {
                        foreach (TreeItem item2 in item)
                        {
                            if (item2.Meaning == Meaning.Table)
                            {
                                if (item2.GetPath().FullBaseName.ToUpper() == @"CONTACTS")
                                {
                                    // The as-cast skips any item marked Meaning.Table that is not
                                    // actually a Table instance.
                                    Table table = item2 as Table;
                                    if (table != null)
                                    {
                                        foreach (Row row in table)
                                        {
                                            Contact contact = new Contact();
                                            ParseOneContact(item2, row, table.Header, ref contact);
                                            session.Contacts.Add(contact);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// The first pass copies the column whose header upper-cases to NAME into NameFirst; if
        /// there are several, the last one wins. The second pass turns each column whose header
        /// starts with "Phone" into a number. Example: headers Name, Phone 1, Phone 2 with cells
        /// "Ann", "555", "" give NameFirst "Ann" and one number, "555".
        /// </summary>
        private static void ParseOneContact(TreeItem node, Row row, Model.Data.Header header, ref Contact contact)
        {
            string numberMem = "Phone Memory";
            int i = 0;
            string val2;
                       foreach (Cell cell in row)
            {
                        val2 = header.ItemAt(i).Cell.ToString();
                if (val2.ToUpper() == @"NAME")
                    contact.NameFirst = cell.ToString();   
                i++;
            }


            i = 0;

            foreach (Cell cell in row)
            {
                val2 = header.ItemAt(i).Cell.ToString();
                // StartsWith here is case-sensitive, unlike the upper-cased NAME check above.
                if (val2.StartsWith("Phone"))
                {

                    ContactNumber number = new ContactNumber();
                    number.RawNumber = cell.ToString();
                    number.NumberLocation = numberMem;

                    // Empty cells are skipped, so blank phone columns add no entry.
                    if (number.RawNumber!=string.Empty)
                        contact.Numbers.Add(number);
                }
                i++;
            }
        }


        /// <summary>
        /// Same walk as ParsePhonebook, but both the Files item and the Table child must be named
        /// CALL HISTORY, case-insensitively.
        /// </summary>
        public static void ParseCallHistory(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Files)
                {
                    if (item.GetPath().FullBaseName.ToUpper() == @"CALL HISTORY")
                    {
                        foreach (TreeItem item2 in item)
                        {
                            if (item2.Meaning == Meaning.Table)
                            {
                                if (item2.GetPath().FullBaseName.ToUpper() == @"CALL HISTORY")
                                {
                                    Table table = item2 as Table;
                                    if (table != null)
                                    {
                                        foreach (Row row in table)
                                        {
                                            CallHistory call = new CallHistory();
                                            ParseOneCall(item2, row, table.Header, ref call);
                                            session.CallHistory.Add(call);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// TYPE, NUMBER and DATE are copied as raw text, and DURATION goes through
        /// ModelUtils.ParseDuration. Headers are matched exactly after upper-casing, and neither
        /// pass depends on the other.
        /// </summary>
        private static void ParseOneCall(TreeItem node, Row row, Model.Data.Header header, ref CallHistory callHistory)
        {


            int i = 0;
            string val2;
            foreach (Cell cell in row)
            {
                val2 = header.ItemAt(i).Cell.ToString();
                if (val2.ToUpper() == @"TYPE")
                    callHistory.CallType = cell.ToString();
                if (val2.ToUpper() == @"DURATION")
                    callHistory.Duration = Link2.MVC.ModelUtils.ParseDuration(cell.ToString());
                i++;
            }

            i = 0;

            string val3;
            foreach (Cell cell in row)
            {
                val3 = header.ItemAt(i).Cell.ToString();
                if (val3.ToUpper() == @"NUMBER")
                    callHistory.RawNumber = cell.ToString();
                if (val3.ToUpper() == @"DATE")
                    callHistory.TimeStart = cell.ToString();
                i++;
            }

        }

        /// <summary>
        /// Unlike the other two walks, the Files name only has to contain SMS or MMS, and every
        /// Table child is parsed whatever its name.
        /// </summary>
        public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
        {
            foreach (TreeItem item in node)
            {
                if (item.Meaning == Meaning.Files)
                {
                    if (item.GetPath().FullBaseName.ToUpper().Contains(@"SMS") || item.GetPath().FullBaseName.ToUpper().Contains(@"MMS"))
                    {
                        foreach (TreeItem item2 in item)
                        {
                            if (item2.Meaning == Meaning.Table)
                            {
                                Table table = item2 as Table;
                                if (table != null)
                                {
                                    foreach (Row row in table)
                                    {
                                        Message message = new Message();
                                        ParseOneMessage(item2, row, table.Header, ref message);
                                        session.Messages.Add(message);
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        private static void ParseOneMessage(TreeItem node, Row row, Model.Data.Header header, ref Message message)
        {
            int i = 0;
            string val2;
            foreach (Cell cell in row)
            {
                val2 = header.ItemAt(i).Cell.ToString();
                // "Box" is matched exactly and with case. A Type column fills folder and type only
                // while MessageFolder is still "", so a Box column that appears later overwrites
                // what Type set.
                if (val2 == "Box")
                {
                    message.MessageFolder = cell.ToString();
                    message.MessageType = cell.ToString();
                }
                else if (val2 == "Type" && message.MessageFolder == "")
                {
                    message.MessageFolder = cell.ToString();
                    message.MessageType =  cell.ToString();
                }
                    
                i++;
            }

            i = 0;
            string val21, val22;
            foreach (Cell cell in row)
            {
                val21 = header.ItemAt(i).Cell.ToString();
                // Only a cell reading YES, in any case, gives "Read"; every other value, including
                // empty, gives "Unread".
                if (val21 == "Read")
                {
                    val22 = cell.ToString();
                    if (val22.ToUpper() == "YES")
                    {                     
                        message.Status = "Read";
                    }
                    else
                    {
                        message.Status = "Unread"; 
                       
                    }
                }

                // These are substring matches, so a header containing both SUBJECT and BODY would
                // fill both fields.
                if (val21.ToUpper().Contains("SUBJECT"))
                    message.HeaderText = cell.ToString();
                if (val21.ToUpper().Contains("BODY"))
                    message.Text = cell.ToString();
                if (val21.ToUpper().Contains("DATE"))
                {
                    // This relies on MessageFolder from the first pass: INBOX in any case gives a
                    // received time, and every other folder gives a sent time. Example: Box
                    // "inbox" and Date "x" set TimeReceived to "x".
                    if (message.MessageFolder.ToUpper() == "INBOX")
                        message.TimeReceived = cell.ToString();
                    else
                        message.TimeSent = cell.ToString();
                }
                if (val21.ToUpper().Contains("ADDRESS"))
                {
                    // Each ADDRESS column adds one number whose direction follows the folder.
                    // Unlike contact numbers, empty cells are not filtered out.
                    MessageNumber number = new MessageNumber();
                    number.RawNumber = cell.ToString();
                    if (message.MessageFolder.ToUpper() == "INBOX")
                        number.Direction = "Incoming";
                    else
                        number.Direction = "Outgoing";
                    message.Numbers.Add(number);
                }
                i++;
            }


        }
    }
}
