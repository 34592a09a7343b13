/*
 * Turns an acquired tree of items into session data. ParsePhonebook scans the node's direct
 * children for a directory named phonebook, and ParseMessages scans them for directories whose
 * name contains SMS history. Every table view inside a matching directory gives one contact or one
 * message per row, and each of these is appended to the session. Each cell is matched to a column
 * by its position in the table header, so cells and header items must line up in the same order.
 */
using System;
using Model.Data;
using Model.Data.Link2;

namespace Link2.Parsers
{
    public class CaseParser_iDen
    {
        
        #region People

		/// <summary>
		/// The directory name is upper-cased and then compared exactly. "Phonebook" therefore
		/// matches, but "Phonebook 2" does not. Each row adds a contact even if none of its columns
		/// are recognised.
		/// </summary>
		public static void ParsePhonebook(TreeItem node, ref AcquisitionSession session)
		{
            foreach (TreeItem item in node)
            {
                // Root Directory?
                if (item.Meaning == Meaning.Directory)
                {
                    if (item.GetPath().FullBaseName.ToUpper() == "PHONEBOOK")
                    {
                        foreach (TreeItem child in item)
                        {
                            if (child.Meaning == Meaning.View)
                            {
                                // Views that are not tables are skipped, not treated as errors.
                                Table t = child as Table;
                                if (t == null)
                                    continue;

                                foreach (Row row in t as TreeItem)
                                {
                                    Contact contact = new Contact();
                                    ParseOneContact(child, row, t.Header, ref contact);
                                    session.Contacts.Add(contact);
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Cell i is paired with header item i. The index moves forward for every cell, matched or
        /// not, so the pairing stays aligned.
        /// </summary>
        private static void ParseOneContact(TreeItem node, Row row, Header header, ref Contact contact)
        {
            string source = node.GetPath().FullBaseName;
            int index = 0;

            // Parse out the information using the header file
            foreach (Cell cell in row)
            {
                string col = header.ItemAt(index).Cell.ToString();
                // This comparison is case-sensitive: a column headed "NAME" would not set the
                // first name.
                if (col == "Name")
                {
                    contact.NameFirst = cell.ToString();
                }

                // Any column whose name contains NUMBER, in any case, adds a number. For example,
                // "Home Number" and "Mobile number" give a contact two entries. Each entry records
                // the table name as its location.
                if (col.ToUpper().Contains("NUMBER"))
                {
                    ContactNumber cnumber = new ContactNumber();
                    cnumber.RawNumber = cell.ToString();
                    cnumber.NumberLocation = source;

                    // Empty cells are not added, so a row with no numbers gives a contact with an
                    // empty number list.
                    if (cnumber.RawNumber!=string.Empty)
                        contact.Numbers.Add(cnumber);
                }

                index++;
            }
        }

        #endregion

        #region Messages

		public static void ParseMessages(TreeItem node, ref AcquisitionSession session)
		{
            // Parse out the messages
            foreach (TreeItem item in node)
            {
                // Look for SMS directory
                if (item.Meaning == Meaning.Directory)
                {
                    // This is a substring match, unlike the phonebook check, so a directory such
                    // as "SMS History Inbox" also qualifies.
                    if (item.GetPath().FullBaseName.ToUpper().Contains("SMS HISTORY"))
                    {
                        foreach (TreeItem mailbox in item)
                        {
                            if (mailbox.Meaning == Meaning.View)
                            {
                                Table t = mailbox as Table;
                                if (t == null)
                                    continue;

                                foreach (Row message in t as TreeItem)
                                {
                                    Message m = new Message();
                                    ParseOneMessage(mailbox, message, t.Header, ref m);
                                    session.Messages.Add(m);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void ParseOneMessage(TreeItem node, Row row, Header header, ref Message message)
        {
            // Extract the text message parts
            // The order is different for CDMA and GSM so the header has to be checked
            // on each one.
            message.MessageFolder = node.GetPath().FullBaseName.ToUpper();
            // The upper-cased table name is used both as the folder and as the type. The SIM flag
            // and status always get these fixed defaults.
            message.MessageType = message.MessageFolder;
            message.IsSimMessage=0;
            message.Status = "Unknown";

            int index = 0;
            foreach (Cell cell in row)
            {
                string col = header.ItemAt(index).Cell.ToString();
                if (col == "Text")
                {
                    message.Text = cell.ToString();
                }

                if (col.ToUpper().Contains("SUBJECT"))
                {
                    message.HeaderText = cell.ToString();
                }

                // FROM is matched as a substring and marks a number as incoming. Several such
                // columns add several numbers.
                if (col.ToUpper().Contains("FROM"))
                {
                    MessageNumber mnum = new MessageNumber();
                    mnum.RawNumber = cell.ToString();
                    mnum.Direction = "Incoming";
                    message.Numbers.Add(mnum);
                }

                // TO must be the whole column name. A column such as "To Address" is therefore not
                // read as an outgoing number.
                if (col.ToUpper()=="TO")
                {
                    MessageNumber mnum = new MessageNumber();
                    mnum.RawNumber = cell.ToString();
                    mnum.Direction = "Outgoing";
                    message.Numbers.Add(mnum);
                }

                index++;
            }
        }
        #endregion
    }
}
