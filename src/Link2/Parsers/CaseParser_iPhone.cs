/*
 * Converts an iPhone acquisition tree into Link2 session data. Each public Parse method finds the
 * child named PARSED DATA with meaning ParserData, and a Search method then scans that node's
 * children for a named table. For each row, a ParseOne method fills one contact, call or message,
 * which is appended to the session's Contacts, CallHistory or Messages list. Row cells are matched
 * to column names by position through header.ItemAt, so each row must line up with its header.
 * Each ParseOne method makes two passes over the row.
 */
using System;
using Model.Data;
using Model.Data.Link2;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Link2.MVC;

namespace Link2.Parsers
{
    public class CaseParser_iPhone
    {
        /// <summary>
        /// If no child matches, the session is left unchanged.
        /// </summary>
        public static void ParsePhonebook ( TreeItem node, ref AcquisitionSession session )
        {
            // Get 'Parsed Data' node
            foreach ( TreeItem item in node ) {
                // The name is upper-cased before comparison, so "Parsed Data" and "PARSED DATA"
                // both match.
                if ( item.Meaning == Meaning.ParserData && item.GetPath ( ).FullBaseName.ToUpper ( ) == "PARSED DATA" ) {
                    SearchContactsInParsedData ( item, ref session );
                    // only one Parse Data node
                    break;
                }
            }
        }
        /// <summary>
        /// Every child named ADDRESS BOOK that is a Table contributes rows, and a same-named node
        /// that is not a Table is skipped. Unlike the call and SMS searches, no Meaning check is
        /// made here.
        /// </summary>
        private static void SearchContactsInParsedData ( TreeItem node, ref AcquisitionSession session )
        {
            // Find 'ADDRESS BOOK' table in Parsed Data node
            foreach ( TreeItem item in node ) {
                if ( item.GetPath ( ).FullBaseName.ToUpper () == "ADDRESS BOOK") {
                    Table table = item as Table;
                    if ( table != null ) {
                        // For each entry in table
                        foreach ( Row row in table ) {
                            Contact contact = new Contact ( );
                            ParseOneContact ( item, row, table.Header, ref contact );
                            session.Contacts.Add ( contact );
                        }
                    }
                }
            }
        }
        private static void ParseOneContact ( TreeItem node, Row row, Header header, ref Contact contact )
        {
            // Every number read from this table is tagged with this location.
            string cardLocation = "Phone Memory";
            int headerCellIndex = 0;
            // Name columns must match exactly after upper-casing, and a later column with the same
            // name overwrites an earlier one.
            foreach ( Cell cell in row ) {
                string cellName = header.ItemAt ( headerCellIndex ).Cell.ToString ( );
                if ( cellName.ToUpper ( ) == "FIRST NAME" ) {
                    contact.NameFirst = cell.ToString ( );
                }
                if ( cellName.ToUpper ( ) == "LAST NAME" ) {
                    contact.NameLast = cell.ToString ( );
                }
                if ( cellName.ToUpper ( ) == "MIDDLE NAME" ) {
                    contact.NameMiddle = cell.ToString ( );
                }
                headerCellIndex++;
            }

            headerCellIndex = 0;
            foreach ( Cell cell in row ) {
                string cellName = header.ItemAt ( headerCellIndex ).Cell.ToString ( );
                // Any column whose name contains NUMBER contributes, so "Mobile Number" and "Home
                // Number" both add numbers to the same contact.
                if ( cellName.ToUpper ( ).Contains ( "NUMBER" ) == true ) {
                    string rawNumbers = cell.ToString ( );
                    // A cell can hold several numbers on separate lines; "555\n\n777" splits into
                    // "555", "" and "777", and the empty piece is skipped, leaving two numbers.
                    string[] strArr = Regex.Split ( rawNumbers, "\n" );
                    foreach ( string number in strArr ) {
                        if ( number != string.Empty ) {
                            ContactNumber contactNumber = new ContactNumber ( );
                            contactNumber.RawNumber = number;
                            contactNumber.NumberLocation = cardLocation;
                            if ( contactNumber.RawNumber != string.Empty ) {
                                contact.Numbers.Add ( contactNumber );
                            }
                        }
                    }
                }
                headerCellIndex++;
            }
        }

        /// <summary>
        /// Uses the same PARSED DATA lookup as ParsePhonebook and also stops after the first match.
        /// </summary>
        public static void ParseCallHistory ( TreeItem node, ref AcquisitionSession session )
        {
            // Get 'Parsed Data' node
            foreach ( TreeItem item in node ) {
                if ( item.Meaning == Meaning.ParserData && item.GetPath ( ).FullBaseName.ToUpper ( ) == "PARSED DATA" ) {
                    SearchCallHistoryInParsedData ( item, ref session );
                    // only one Parse Data node
                    break;
                }
            }
        }
        private static void SearchCallHistoryInParsedData ( TreeItem node, ref AcquisitionSession session )
        {
            // Find 'Call History' table in Parsed Data node
            foreach ( TreeItem item in node ) {
                // The table must have meaning AddressBook as well as the name CALL HISTORY; a
                // table with that name but another meaning is ignored.
                if ( item.Meaning == Meaning.AddressBook && item.GetPath ( ).FullBaseName.ToUpper ( ) == "CALL HISTORY" ) {
                    Table table = item as Table;
                    if ( table != null ) {
                        // For each entry in table
                        foreach ( Row row in table ) {
                            CallHistory callHistory = new CallHistory ( );
                            ParseOneCall ( item, row, table.Header, ref callHistory );
                            session.CallHistory.Add ( callHistory );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the raw TYPE text and converts the DURATION text through
        /// ModelUtils.ParseDuration.
        /// </summary>
        private static void ParseOneCall ( TreeItem node, Row row, Header header, ref CallHistory callHistory )
        {
            // 'Type'
            int headerCellIndex = 0;
            foreach ( Cell cell in row ) {
                string cellName = header.ItemAt ( headerCellIndex ).Cell.ToString ( );
                if ( cellName.ToUpper ( ) == "TYPE" ) {
                    callHistory.CallType = cell.ToString ( );
                }
                if ( cellName.ToUpper ( ) == "DURATION" ) {
                    callHistory.Duration = ModelUtils.ParseDuration ( cell.ToString ( ) );
                }
                headerCellIndex++;
            }

            // 'Number'
            headerCellIndex = 0;
            foreach ( Cell cell in row ) {
                string cellName = header.ItemAt ( headerCellIndex ).Cell.ToString ( );
                // If several columns contain NUMBER, each overwrites the last, so the rightmost
                // one wins.
                if ( cellName.ToUpper ( ).Contains ( "NUMBER" ) == true ) {
                    callHistory.RawNumber = cell.ToString ( );
                }
                if ( cellName.ToUpper ( ) == "DATE" ) {
                    // The date is kept as the cell's text without parsing.
                    callHistory.TimeStart = cell.ToString ( );
                }
                headerCellIndex++;
            }
        }

        /// <summary>
        /// There is no break here, so every matching PARSED DATA child is searched, unlike the
        /// phonebook and call history lookups.
        /// </summary>
        public static void ParseMessages ( TreeItem node, ref AcquisitionSession session )
        {
            // Get 'Parsed Data' node
            foreach ( TreeItem item in node ) {
                if ( item.Meaning == Meaning.ParserData && item.GetPath ( ).FullBaseName.ToUpper ( ) == "PARSED DATA" ) {
                    SearchMessagesInParsedData ( item, ref session );
                }
            }
        }
        private static void SearchMessagesInParsedData ( TreeItem node, ref AcquisitionSession session )
        {
            // Find 'SMS History' table in Parsed Data node
            foreach ( TreeItem item in node ) {
                // Like the call history search, this requires meaning AddressBook together with
                // the SMS HISTORY name.
                if ( item.Meaning == Meaning.AddressBook && item.GetPath ( ).FullBaseName.ToUpper ( ) == "SMS HISTORY" ) {
                    Table table = item as Table;
                    if ( table != null ) {
                        // For each entry in table
                        foreach ( Row row in table ) {
                            Message message = new Message ( );
                            ParseOneMessage ( item, row, table.Header, ref message );
                            session.Messages.Add ( message );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Type column is compared case-sensitively against exactly "Type", and its text fills
        /// both the folder and the message type.
        /// </summary>
        private static void ParseOneMessage ( TreeItem node, Row row, Header header, ref Message message )
        {
            int headerCellIndex = 0;
            foreach ( Cell cell in row ) {
                string cellName = header.ItemAt ( headerCellIndex ).Cell.ToString ( );
                if ( cellName == "Type" ) {
                    message.MessageFolder = cell.ToString ( );
                    message.MessageType = cell.ToString ( );
                }
                headerCellIndex++;
            }

            // This pass depends on MessageFolder from the first pass, which decides where dates go
            // and which direction numbers get.
            headerCellIndex = 0;
            foreach ( Cell cell in row ) {
                string cellName = header.ItemAt ( headerCellIndex ).Cell.ToString ( );
                // Status is set to "Read" for every message, whatever the row holds.
                message.Status = "Read";
                if ( cellName.ToUpper ( ).Contains ( "TEXT" ) == true ) {
                    message.Text = cell.ToString ( );
                }
                if ( cellName.ToUpper ( ).Contains ( "DATE" ) == true ) {
                    // A folder containing INC, such as "Incoming", stores the date as
                    // TimeReceived; any other folder, such as "Sent", stores it as TimeSent.
                    if ( message.MessageFolder.ToUpper ( ).Contains ( "INC" ) == true ) {
                        message.TimeReceived = cell.ToString ( );
                    } else {
                        message.TimeSent = cell.ToString ( );
                    }
                }
                // Each column containing NUMBER adds one MessageNumber, marked Incoming or
                // Outgoing by the same INC test on the folder.
                if ( cellName.ToUpper ( ).Contains ( "NUMBER" ) == true ) {
                    MessageNumber messageNumber = new MessageNumber ( );
                    messageNumber.RawNumber = cell.ToString ( );
                    if ( message.MessageFolder.ToUpper ( ).Contains ( "INC" ) == true ) {
                        messageNumber.Direction = "Incoming";
                    } else {
                        messageNumber.Direction = "Outgoing";
                    }
                    message.Numbers.Add ( messageNumber );
                }
                headerCellIndex++;
            }
        }


    }
}
