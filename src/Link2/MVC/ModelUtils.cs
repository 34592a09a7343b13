/*
 * Turns acquired phone data into case sessions, report tables and database rows. ReadCaseData
 * walks the children of a root tree item, and ReadAcquisionSession gets a parser family for each
 * one from DetectPlugin, which matches the item name and then its property keys.
 * ReadDeviceSeizureCaseData then fills the session's contacts, calls and messages. The grid
 * methods flatten cases, sessions or lists into ReportTableNode columns and rows.
 * SaveWorkspaceToDatabase inserts the case, then its sessions and their contents, parent before
 * child, and the short-number IDs it assigns are what CreateStatisticsGrid matches on.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Model;
using Model.Data;
using Model.Data.Link2;
using Model.Services;
using Model.Data.Storage;
using Model.Data.Storage.Link2.DBTemplate;
using Model.Data.Storage.Link2;
using ExportLibrary;

namespace Link2.MVC {
    /// <summary>
    /// Содержит методы, выполняющие различные специфические функции модели
    /// </summary>
    public class ModelUtils {
        /// <summary>
        /// Пересчитывает строку, содержащую продолжительность (вида: 12:24:23)
        /// в количество секунд.
        /// </summary>
        /// <param name="duration">строка, содержащая продолжительность</param>
        /// <returns>количество секунд</returns>
        public static int ParseDuration(string duration) {
            // Fields are read right-aligned, with the token count deciding which unit the first
            // token is: "12:24:23" gives 12*3600 + 24*60 + 23 = 44663, "5:30" gives 5*60 + 30 =
            // 330, and "45" gives 45 seconds.
            int result = 0;
            // A null duration fails at Trim, and a token that is not a whole number makes
            // Convert.ToInt32 throw, so callers must pass digits separated by colons.
            string[] tokens = Regex.Split(duration.Trim(), ":");
            int itemDuration = 0;

            // itemDuration is the unit slot for the next token: 0 is hours, 1 minutes, 2 seconds;
            // with three or more tokens it starts at 0.
            if (tokens.GetLength(0) == 1) {
                itemDuration = 2;
            } else if (tokens.GetLength(0) < 3) {
                itemDuration++;
            }

            // Empty tokens are skipped without advancing the slot, although the starting slot was
            // chosen from a count that includes them; tokens past the third reach slot 3 or
            // higher, match no case and add nothing.
            foreach (string token in tokens) {
                if (token != string.Empty) {
                    switch (itemDuration) {
                        case 0:
                            result += Convert.ToInt32(token) * 3600;
                            break;
                        case 1:
                            result += Convert.ToInt32(token) * 60;
                            break;
                        case 2:
                            result += Convert.ToInt32(token);
                            break;
                    }
                    itemDuration++;
                }
            }
            return result;
        }

        /// <summary>
        /// Пересчитывает количество секунд в строку, содержащую
        /// продолжительность (вида: 12:24:23).
        /// </summary>
        /// <param name="seconds">количество секунд</param>
        /// <returns>строка, содержащая продолжительность</returns>
        private static string FormatDuration(int seconds) {
            // Builds hh:mm:ss by integer division, padding each part below 10 with a leading zero;
            // 3725 seconds is 1 h, 2 min, 5 s, giving "01:02:05". Hours are not wrapped at 24, so
            // 100000 gives "27:46:40".
            string durationString = "";

            int hours = seconds / 3600;
            if (hours < 10) {
                durationString += "0";
            }
            durationString = durationString + Convert.ToString(hours.ToString()) + ":";

            // Minutes and seconds are the remainders left after removing whole hours and then
            // whole minutes, so for non-negative input each falls in 0..59.
            int minutes = (seconds - hours * 3600) / 60;
            if (minutes < 10) {
                durationString += "0";
            }
            durationString = durationString + Convert.ToString(minutes.ToString()) + ":";

            int secs = seconds - hours * 3600 - minutes * 60;
            if (secs < 10) {
                durationString += "0";
            }
            durationString += Convert.ToString(secs.ToString());

            return durationString;
        }
        
        /// <summary>
        /// Creates a time line grid.
        /// </summary>
        /// <param name="cases">Case list.</param>
        /// <param name="allItems">What contacts to use (all or just checked).</param>
        /// <returns>Table grid for HTML report</returns>
        public static ReportTableNode CreateTimeLineGrid(List<DSCase> cases, bool allItems) {
            // Each row below adds eight cells in the same order as these eight columns, so a
            // change to the columns needs the same change in both the call branch and the message
            // branch.
            ReportTableNode table = new ReportTableNode();

            table.Columns.Add(new ReportColumn("Event"));
            table.Columns.Add(new ReportColumn("Event type"));
            table.Columns.Add(new ReportColumn("Status"));
            table.Columns.Add(new ReportColumn("Time Start"));
            table.Columns.Add(new ReportColumn("Time End"));
            table.Columns.Add(new ReportColumn("Duration (hh:mm:ss)"));
            table.Columns.Add(new ReportColumn("From"));
            table.Columns.Add(new ReportColumn("To"));

            // Rows follow input order, case by case and session by session, with all calls of a
            // session before its messages; nothing is sorted by time. A session is used only when
            // CheckedForTimeLine is set or allItems is true.
            foreach (DSCase dsCase in cases) {
                foreach (AcquisitionSession session in dsCase.Sessions) {
                    if (session.CheckedForTimeLine || allItems) {
                        //Calls
                        foreach (CallHistory call in session.CallHistory) {
                            ReportRow row = new ReportRow();
                            table.Rows.Add(row);
                            row.Values.Add(new ReportCell("Call"));
                            row.Values.Add(new ReportCell(call.CallType));
                            // Calls have no status, so the third cell stays empty.
                            row.Values.Add(new ReportCell(""));
                            row.Values.Add(new ReportCell(call.TimeStart));
                            row.Values.Add(new ReportCell(call.TimeEnd));
                            row.Values.Add(new ReportCell(FormatDuration(call.Duration)));
                            // The placeholder is written into the call object itself, so later
                            // reports and saves over the same objects see "[Unknown number]"
                            // instead of an empty string; a null RawNumber is not replaced.
                            if (call.RawNumber == string.Empty) {
                                call.RawNumber = "[Unknown number]";
                            }
                            // Direction comes from the call type text, case-insensitively: a type
                            // containing INCOMING or MISSED puts the number under From, any other
                            // type puts it under To, and the other cell stays empty.
                            if (call.CallType.ToUpper().Contains("INCOMING")
                                || call.CallType.ToUpper().Contains("MISSED")) 
                            {
                                row.Values.Add(new ReportCell(call.RawNumber));
                                row.Values.Add(new ReportCell(""));
                            } else {
                                row.Values.Add(new ReportCell(""));
                                row.Values.Add(new ReportCell(call.RawNumber));
                            }
                        }
                        //Messages
                        foreach (Message message in session.Messages) {
                            ReportRow row = new ReportRow();
                            table.Rows.Add(row);
                            row.Values.Add(new ReportCell("Message"));
                            row.Values.Add(new ReportCell(message.MessageType));
                            row.Values.Add(new ReportCell(message.Status));
                            // The start time depends on direction: received types use
                            // TimeReceived, others use TimeSent, falling back to TimeCreated when
                            // TimeSent is an empty string.
                            if (message.MessageType.ToUpper().Contains("INBOX") ||
                                message.MessageType.ToUpper().Contains("INCOM")) 
                            {
                                row.Values.Add(new ReportCell(message.TimeReceived));
                            } else if (message.TimeSent == "") {
                                row.Values.Add(new ReportCell(message.TimeCreated));
                            } else {
                                row.Values.Add(new ReportCell(message.TimeSent));
                            }
                            // Messages have no end time or length, so Time End is empty and
                            // Duration is a fixed 00:00:00.
                            row.Values.Add(new ReportCell(""));
                            row.Values.Add(new ReportCell("00:00:00"));
                            if (message.Numbers.Count == 0) {
                                row.Values.Add(new ReportCell(""));
                                row.Values.Add(new ReportCell(""));
                            } else {
                                string tmpFrom = "";
                                string tmpTo = "";
                                // Each number fills From when its Direction contains INCOMING and
                                // To otherwise, so with several numbers the last one of each
                                // direction wins: outgoing A then outgoing B gives To = B and an
                                // empty From. Empty numbers are replaced in the message data
                                // itself.
                                foreach (MessageNumber number in message.Numbers) {
                                    if (number.RawNumber == string.Empty) {
                                        number.RawNumber = "[Unknown number]";
                                    }
                                    if (number.Direction.ToUpper().Contains("INCOMING")) {
                                        tmpFrom = number.RawNumber;
                                    } else {
                                        tmpTo = number.RawNumber;
                                    }
                                }
                                row.Values.Add(new ReportCell(tmpFrom));
                                row.Values.Add(new ReportCell(tmpTo));
                            }
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Creates a statistics grid.
        /// </summary>
        /// <param name="cases">Case list.</param>
        /// <param name="shortNumbers">The list of short numbers.</param>
        /// <param name="allItems">What contacts to use (all or just checked).</param>
        /// <returns>Table grid for HTML report.</returns>
        public static ReportTableNode CreateStatisticsGrid(List<DSCase> cases, List<ShortNumber> shortNumbers, bool allItems) {
            // Produces at most one row per short number, with its display number and four counters
            // gathered across all selected sessions of all cases; the data is scanned once per
            // short number, so the cost grows with short numbers times all calls, messages and
            // contacts.
            ReportTableNode table = new ReportTableNode();

            table.Columns.Add(new ReportColumn("Number"));
            table.Columns.Add(new ReportColumn("Incoming calls"));
            table.Columns.Add(new ReportColumn("Outgoing calls"));
            table.Columns.Add(new ReportColumn("Incoming messages"));
            table.Columns.Add(new ReportColumn("Outgoing messages"));

            // The counters and display number restart for every short number; associated records
            // whether anything matched it.
            foreach (ShortNumber number in shortNumbers) {
                string tmpNumber = string.Empty;
                int tmpIncCall = 0;
                int tmpOutcCall = 0;
                int tmpInMes = 0;
                int tmpOutMes = 0;
                bool associated = false;

                foreach (DSCase dsCase in cases) {
                    foreach (AcquisitionSession session in dsCase.Sessions) {
                        if (session.CheckedForStatistics || allItems) {
                            //Calls
                            foreach (CallHistory call in session.CallHistory) {
                                // Matching is by ID: ID_Number on calls, message numbers and
                                // contact numbers is compared with the short number's ID, which
                                // SaveWorkspaceToDatabase assigns when it inserts short numbers.
                                if (call.ID_Number == number.ID) {
                                    // The first non-empty raw number found becomes the display
                                    // text; an empty one leaves tmpNumber empty, so a later match
                                    // can still fill it.
                                    if (tmpNumber == string.Empty) {
                                        tmpNumber = call.RawNumber;
                                    }
                                    if (call.CallType.ToUpper().Contains("INCOMING")
                                        || call.CallType.ToUpper().Contains("MISSED")) {
                                        tmpIncCall++;
                                    } else {
                                        tmpOutcCall++;
                                    }
                                    associated = true;
                                }
                            }
                            //Messages
                            foreach (Message message in session.Messages) {
                                // Counting is per matching entry in Numbers, so a message that
                                // lists the same short number twice adds two to its counter.
                                foreach (MessageNumber messNumber in message.Numbers) {
                                    if (messNumber.ID_Number == number.ID) {
                                        if (tmpNumber == string.Empty) {
                                            tmpNumber = messNumber.RawNumber;
                                        }
                                        // "INBOX" and "INCOM" types count as incoming here, as in
                                        // the timeline.
                                        if (message.MessageType.ToUpper().Contains("INBOX") ||
                                            message.MessageType.ToUpper().Contains("INCOM")) {
                                            tmpInMes++;
                                        } else {
                                            tmpOutMes++;
                                        }
                                        associated = true;
                                    }
                                }
                            }
                            //Find number in contacts
                            if (tmpNumber == string.Empty) {
                                // Contacts are searched only while no call or message has supplied
                                // a number, checked session by session; a contact match marks the
                                // number as associated without counting anything, so a number
                                // known only from contacts gets a row of zeros. The last matching
                                // contact number in the session wins.
                                foreach (Contact con in session.Contacts) {
                                    foreach (ContactNumber conNumber in con.Numbers) {
                                        if (conNumber.ID_Number == number.ID) {
                                            tmpNumber = conNumber.RawNumber;
                                            associated = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // A row is added only for numbers that matched something, and an empty display
                // number falls back to the same placeholder the timeline uses.
                if (associated) {
                    ReportRow row = new ReportRow();
                    table.Rows.Add(row);
                    if (tmpNumber == string.Empty) {
                        tmpNumber = "[Unknown number]";
                    }
                    row.Values.Add(new ReportCell(tmpNumber));
                    row.Values.Add(new ReportCell(Convert.ToString(tmpIncCall)));
                    row.Values.Add(new ReportCell(Convert.ToString(tmpOutcCall)));
                    row.Values.Add(new ReportCell(Convert.ToString(tmpInMes)));
                    row.Values.Add(new ReportCell(Convert.ToString(tmpOutMes)));
                }
            }

            return table;
        }

        /// <summary>
        /// Creates a contacts grid.
        /// </summary>
        /// <param name="contacts">List of contacts.</param>
        /// <returns>Table grid for HTML report.</returns>
        public static ReportTableNode CreateContactsGrid(List<Contact> contacts) {
            // Lays out one row per contact: three name cells, then a number cell and a location
            // cell for each of the contact's numbers, widening the table as needed.
            ReportTableNode table = new ReportTableNode();

            table.Columns.Add(new ReportColumn("First Name"));
            table.Columns.Add(new ReportColumn("Middle Name"));
            table.Columns.Add(new ReportColumn("Last Name"));
            ReportColumn numberColumn = new ReportColumn("Number");
            ReportColumn locationColumn = new ReportColumn("Number Location");
            table.Columns.Add(numberColumn);
            table.Columns.Add(locationColumn);
            // These lists only track how many number/location column pairs exist; their Count
            // decides when a new pair must be added.
            List<ReportColumn> numberColumns = new List<ReportColumn>();
            List<ReportColumn> locationColumns = new List<ReportColumn>();
            numberColumns.Add(numberColumn);
            locationColumns.Add(locationColumn);

            foreach (Contact contact in contacts) {
                ReportRow row = new ReportRow();
                table.Rows.Add(row);
                row.Values.Add(new ReportCell(contact.NameFirst));
                row.Values.Add(new ReportCell(contact.NameMiddle));
                row.Values.Add(new ReportCell(contact.NameLast));

                // i is the index of the contact's current number; when it reaches the number of
                // pairs so far, a pair named from that index is appended, so a second number adds
                // "Number #1" and "Number #1 Location".
                int i = 0;
                foreach (ContactNumber number in contact.Numbers) {
                    if (i >= numberColumns.Count) {
                        ReportColumn number1 = new ReportColumn("Number #" + Convert.ToString(i));
                        table.Columns.Add(number1);
                        numberColumns.Add(number1);
                        ReportColumn locationNumber = new ReportColumn("Number #" + Convert.ToString(i) + " Location");
                        table.Columns.Add(locationNumber);
                        locationColumns.Add(locationNumber);
                    }
                    // Rows are not padded: a contact with fewer numbers than the widest one has
                    // fewer cells than the table has columns, and a contact with no numbers has
                    // only its three name cells. For example, a first contact with one number
                    // gives a 5-cell row, then a contact with three numbers adds two pairs, making
                    // 9 columns while the first row keeps 5 cells.
                    row.Values.Add(new ReportCell(number.RawNumber));
                    row.Values.Add(new ReportCell(number.NumberLocation));
                    i++;
                }
            }

            return table;
        }
        
        /// <summary>
        /// Creates a call histories grid.
        /// </summary>
        /// <param name="callHistory">The call history list.</param>
        /// <returns>Table grid for HTML report.</returns>
        public static ReportTableNode CreateCallHistoriesGrid(List<CallHistory> callHistory) {
            // Builds one five-cell row per call in list order, converting Duration from seconds
            // with FormatDuration; unlike the timeline, empty numbers are shown as they are and
            // the call objects are left unchanged.
            ReportTableNode table = new ReportTableNode();

            table.Columns.Add(new ReportColumn("Number"));
            table.Columns.Add(new ReportColumn("Type"));
            table.Columns.Add(new ReportColumn("Time Start"));
            table.Columns.Add(new ReportColumn("Time End"));
            table.Columns.Add(new ReportColumn("Duration"));

            foreach (CallHistory call in callHistory) {
                ReportRow row = new ReportRow();
                table.Rows.Add(row);
                row.Values.Add(new ReportCell(call.RawNumber));
                row.Values.Add(new ReportCell(call.CallType));
                row.Values.Add(new ReportCell(call.TimeStart));
                row.Values.Add(new ReportCell(call.TimeEnd));
                row.Values.Add(new ReportCell(FormatDuration(call.Duration)));
            }

            return table;
        }

        /// <summary>
        /// Creates the messages grid.
        /// </summary>
        /// <param name="messages">Message list.</param>
        /// <returns>Table grid for HTML report.</returns>
        public static ReportTableNode CreateMessagesGrid(List<Message> messages) {
            // Builds one eight-cell row per message in list order, without modifying the message
            // data.
            ReportTableNode table = new ReportTableNode();

            table.Columns.Add(new ReportColumn("Number"));
            table.Columns.Add(new ReportColumn("Header"));
            table.Columns.Add(new ReportColumn("Body"));
            table.Columns.Add(new ReportColumn("Time"));
            table.Columns.Add(new ReportColumn("Folder"));
            table.Columns.Add(new ReportColumn("Type"));
            table.Columns.Add(new ReportColumn("Status"));
            table.Columns.Add(new ReportColumn("Location"));

            foreach (Message message in messages) {
                ReportRow row = new ReportRow();
                table.Rows.Add(row);
                // Only the last entry in Numbers is shown, whatever its direction; a message with
                // no numbers gets an empty cell.
                if (message.Numbers.Count > 0) {
                    string tmpNumber = "";
                    foreach (MessageNumber number in message.Numbers) {
                        tmpNumber = number.RawNumber;
                    }
                    row.Values.Add(new ReportCell(tmpNumber));
                } else {
                    row.Values.Add(new ReportCell(""));
                }
                row.Values.Add(new ReportCell(message.HeaderText));
                row.Values.Add(new ReportCell(message.Text));
                // "INBOX" and "INCOM" types use the received time, as in the timeline.
                if (message.MessageType.ToUpper().Contains("INBOX") ||
                    message.MessageType.ToUpper().Contains("INCOM")) {
                    row.Values.Add(new ReportCell(message.TimeReceived));
                } else if (message.TimeSent == "") {
                    row.Values.Add(new ReportCell(message.TimeCreated));
                } else {
                    row.Values.Add(new ReportCell(message.TimeSent));
                }
                row.Values.Add(new ReportCell(message.MessageFolder));
                row.Values.Add(new ReportCell(message.MessageType));
                row.Values.Add(new ReportCell(message.Status));
                // An IsSimMessage value of exactly 1 means SIM storage; any other value, including
                // 0, is reported as phone memory.
                if (message.IsSimMessage == 1) {
                    row.Values.Add(new ReportCell("SIM"));
                } else {
                    row.Values.Add(new ReportCell("Phone Memory"));
                }
            }

            return table;
        }

        /// <summary>
        /// Определяет, к какому плагину разбора программы LINK2
        /// стоит подключить данный узел для разбора.
        /// </summary>
        /// <param name="node">Узел
        /// для анализа.</param>
        /// <returns>Предполагаемый идентификатор плагина для разбора
        /// данного узла.</returns>
        public static PluginIdEnum DetectPlugin(TreeItem node) {
            // Name checks come first and are ordered: the earliest matching substring of the
            // upper-cased FullBaseName wins, so a name containing both LG and SAMSUNG maps to
            // LGWindows. Matching is a plain substring search, so a keyword can also match inside
            // a longer word.
            PluginIdEnum result = PluginIdEnum.NONE;
            //Check on title
            if (node.GetPath().FullBaseName.ToUpper().Contains("LG")) {
                return PluginIdEnum.LGWindows;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("RIM")) {
                // A RIM name that also contains BACKUP selects the backup parser; any other RIM
                // name selects the low-level one.
                if (node.GetPath().FullBaseName.ToUpper().Contains("BACKUP")) {
                    return PluginIdEnum.RIMBackup;
                } else {
                    return PluginIdEnum.RIMLowLevel;
                }
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("GSM SIM")) {
                return PluginIdEnum.GSMCardReader;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("IPHONE")) {
                return PluginIdEnum.iPhone;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("MOTOROLA")
                    && !node.GetPath().FullBaseName.ToUpper().Contains("IDEN")) {
                // Names containing IDEN are excluded here so they reach the MotorolaiDen branch
                // below, even when they also contain MOTOROLA.
                return PluginIdEnum.MotorolaPhones;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("IDEN")) {
                return PluginIdEnum.MotorolaiDen;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("SANYO")) {
                return PluginIdEnum.SanyoSCP7400;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("SIEMENS")) {
                return PluginIdEnum.Siemens;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("NOKIA")
                    && !node.GetPath().FullBaseName.ToUpper().Contains("SYMBIAN")) {
                // In the same way, Nokia names that mention SYMBIAN skip this branch and map to
                // SymbianJP.
                return PluginIdEnum.Nokia;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("SYMBIAN")) {
                return PluginIdEnum.SymbianJP;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("SAMSUNG")) {
                return PluginIdEnum.Samsung;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("PALM PRE")) {
                return PluginIdEnum.PalmPreWebOS;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("PALMOS")) {
                return PluginIdEnum.PalmPhysical;
            } else if (node.GetPath().FullBaseName.ToUpper().Contains("SONYERICSSON")) {
                return PluginIdEnum.SonyEricsson;
            }

            if (result != PluginIdEnum.NONE) {
                return result;
            }

            //Check on properties
            List<string> properties = new List<string>();
            // Property keys are collected upper-cased for the checks below, but the Manufacturer
            // key is compared case-sensitively; a manufacturer value containing LG returns
            // LGWindows at once.
            foreach (System.Collections.Generic.KeyValuePair<PropertyCell, PropertyCell> pair in node.Properties) {
                PropertyCell key = pair.Key;
                PropertyCell value = pair.Value;
                properties.Add(key.ToString().ToUpper());
                if (key.ToString() == "Manufacturer") {
                    if (value.ToString().ToUpper().Contains("LG")) {
                        return PluginIdEnum.LGWindows;
                    }
                }
            }

            // Android needs all four keys; Windows Mobile needs VENDOR and DEVICE and is tested
            // second, so an item carrying both key sets ends up as WindowsMobile.
            if (properties.Contains("DEVICE SOFTWARE VERSION")
                && properties.Contains("NETWORK TYPE")
                && properties.Contains("BOARD")
                && properties.Contains("BRAND")) {
                result = PluginIdEnum.Android;
            }

            if (properties.Contains("VENDOR")
                && properties.Contains("DEVICE")) {
                result = PluginIdEnum.WindowsMobile;
            }

            // NONE is returned when nothing matched, and ReadDeviceSeizureCaseData treats it as
            // unsupported.
            return result;
        }

        /// <summary>
        /// Fills session with the contacts, call history and messages of node by calling the parser
        /// family that matches session.PluginId, in phonebook, call history, messages order. It
        /// returns false only for an unrecognised id, including NONE, after showing an error box;
        /// exceptions thrown by a parser are not caught here.
        /// </summary>
        public static bool ReadDeviceSeizureCaseData(TreeItem node, ref AcquisitionSession session) {
            bool success = true;
            //Investigate session type
            switch (session.PluginId) {
                case PluginIdEnum.LGWindows:
                // SamsungLG uses the same LG parsers.
                case PluginIdEnum.SamsungLG: {
                        //Load LG data
                        Parsers.CaseParser_LG.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_LG.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_LG.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.RIMLowLevel:
                case PluginIdEnum.RIMBackup: {
                        //Load Blackberry data
                        Parsers.CaseParser_BlackBerry.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_BlackBerry.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_BlackBerry.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.Android: {
                        //Load Android data
                        Parsers.CaseParser_Android.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_Android.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_Android.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.GSMCardReader: {
                        //Load SIM/USIM card data
                        Parsers.CaseParser_CardReader.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_CardReader.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_CardReader.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.iPhone: {
                        //Load iPhone data
                        Parsers.CaseParser_iPhone.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_iPhone.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_iPhone.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.MotorolaPhones: {
                        //Load Motorola data
                        Parsers.CaseParser_Motorola.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_Motorola.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_Motorola.ParseMessages(node, ref session);
                    }
                    break;
                // The iDEN path reads only the phonebook and messages, so its sessions keep no
                // call history.
                case PluginIdEnum.MotorolaiDen: {
                        //Load iDEN data
                        Parsers.CaseParser_iDen.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_iDen.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.SanyoSCP7400: {
                        //Load Sanyo data
                        Parsers.CaseParser_Sanyo.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_Sanyo.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_Sanyo.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.Siemens: {
                        //Load Siemens data
                        Parsers.CaseParser_Siemens.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_Siemens.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_Siemens.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.Nokia: {
                        //Load Nokia data
                        Parsers.CaseParser_Nokia.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_Nokia.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_Nokia.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.SymbianJP: {
                        //Load Symbian data
                        Parsers.CaseParser_Symbian.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_Symbian.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_Symbian.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.Samsung: {
                        //Load Samsung data
                        Parsers.CaseParser_Samsung.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_Samsung.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_Samsung.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.PalmPreWebOS: {
                        //Load data
                        Parsers.CaseParser_PalmPre.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_PalmPre.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_PalmPre.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.PalmPhysical: {
                        //Load data
                        Parsers.CaseParser_PalmPhysical.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_PalmPhysical.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_PalmPhysical.ParseMessages(node, ref session);
                    }
                    break;
                case PluginIdEnum.WindowsMobile: {
                        //Load WM data
                        Parsers.CaseParser_WindowsMobile.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_WindowsMobile.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_WindowsMobile.ParseMessages(node, ref session);
                    }
                    break;

                case PluginIdEnum.SonyEricsson: {
                        //Load data
                        Parsers.CaseParser_SonyEricsson.ParsePhonebook(node, ref session);
                        Parsers.CaseParser_SonyEricsson.ParseCallHistory(node, ref session);
                        Parsers.CaseParser_SonyEricsson.ParseMessages(node, ref session);
                    }
                    break;
                default: {
                        string text = string.Format(" Item \"{0}\" in this case does not contains any data " +
                            "to analyze or does not supported by Zenvador's Link2.", node.GetPath().FullBaseName);
                        // The message names the item by its FullBaseName, so the user can tell
                        // which child of the case was skipped.
                        Foundation.SystemClass.ShowMessageBox(text, "Error", System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        success = false;
                    }
                    break;
            }
            return success;
        }
        /// <summary>
        /// Reads a session from the given node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>The acquistion session</returns>
        public static AcquisitionSession ReadAcquisionSession(TreeItem node) {
            // Sets the name and plugin id first, because the property loop and the parser dispatch
            // both depend on PluginId, then parses the data; a null result means the item was
            // unsupported.
            AcquisitionSession session = new AcquisitionSession();
            //Get node name
            session.RootNodeName = node.GetPath().FullBaseName;
            //Ditect plugin id
            session.PluginId = DetectPlugin(node);
            foreach (System.Collections.Generic.KeyValuePair<PropertyCell, PropertyCell> pair in node.Properties) {
                PropertyCell key = pair.Key;
                PropertyCell value = pair.Value;
                // Property keys are matched exactly and case-sensitively; the phone number is
                // taken only for SIM card reader items, and a repeated key leaves the last value.
                if (key.ToString() == "Program timestamp") {
                    session.TimeStamp = value.ToString();
                } else if (key.ToString() == "Phone number" && session.PluginId == PluginIdEnum.GSMCardReader) {
                    session.MyPhoneNumber = value.ToString();
                }
            }
            //Parse data
            if (!ReadDeviceSeizureCaseData(node, ref session)) {
                return null;
            }
            return session;
        }

        /// <summary>
        /// Reads a case data from the given node.
        /// </summary>
        /// <param name="model">The Model.</param>
        /// <param name="dsCase">The Case.</param>
        /// <param name="rootNode">The node.</param>
        public static void ReadCaseData(IStorageModel model, DSCase dsCase, TreeItem rootNode) {
            // The status message is posted before the null check, so it is sent even when the call
            // then throws.
            model.Services.OperationsManager.OnSetMessage("Application.Workspace.ImportingData",
                OperationsManager.MessageLevel.Debug);
            if (rootNode == null) {
                throw new Exception("Root node is NULL");
            }
            // Each child of the root becomes one session, appended to dsCase.Sessions without
            // clearing it, so reading the same tree twice adds its sessions twice; unsupported
            // children are skipped after their error message.
            if (rootNode.SubItemsCount > 0) {
                foreach (TreeItem node in rootNode) {
                    AcquisitionSession session = ModelUtils.ReadAcquisionSession(node);
                    if (session != null) {
                        dsCase.Sessions.Add(session);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the workspace to database.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="currentCase">The current case.</param>
        public static void SaveWorkspaceToDatabase(DSCase currentCase, StorageModel model) {
            ((IStorageModel)model).Services.OperationsManager.OnSetMessage("Application.Workspace.SavingWorkspace",
                Model.Services.OperationsManager.MessageLevel.Debug);
            //Create new case
            currentCase.ID = DatabaseWrapper.InsertCase(model, currentCase.FilePath, currentCase.Hashes.MD5, currentCase.Hashes.SHA1);
            //Add case info
            DatabaseWrapper.SetCaseInfo(model, currentCase.ID, currentCase.CaseInfo);
            //Add acquisition sessions
            for (int i = 0; i < currentCase.Sessions.Count; i++) {
                // Inserts run parent first: the case, then each session, then its contacts,
                // numbers, calls and messages, each insert taking the parent ID returned just
                // before. The IDs are written back into the in-memory objects as they come back.
                AcquisitionSession session = currentCase.Sessions[i];
                session.ID = DatabaseWrapper.InsertAcquisitionSession(model, currentCase.ID, session.PluginId, session.RootNodeName,
                    session.TimeStamp, session.MyPhoneNumber);
                //Add contacts
                foreach (Contact contact in session.Contacts) {
                    // InsertContact receives the session ID as an argument; ID_Acquisition is set
                    // on the object only afterwards.
                    contact.ID = DatabaseWrapper.InsertContact(model, session.ID, contact);
                    contact.ID_Acquisition = session.ID;
                    foreach (ContactNumber number in contact.Numbers) {
                        // Contact numbers are normalized with NumbersParser.FindNumber before a
                        // ShortNumber is made from them, and that ShortNumber's database ID
                        // becomes ID_Number, the key CreateStatisticsGrid matches on.
                        Parsers.NumbersParser np = new Parsers.NumbersParser();
                        string formatedNumber = np.FindNumber(number.RawNumber);
                        number.ShortNumber = new ShortNumber(formatedNumber);
                        number.ShortNumber.ID = DatabaseWrapper.InsertShortNumber(model, number.ShortNumber);
                        number.ID_Number = number.ShortNumber.ID;
                        // ID_Number and ID_Contact are set before InsertContactNumber, which also
                        // receives both IDs directly.
                        number.ID_Contact = contact.ID;
                        number.ID = DatabaseWrapper.InsertContactNumber(model, number.ShortNumber.ID, contact.ID, number);
                    }
                }
                //Add call histories
                foreach (CallHistory call in session.CallHistory) {
                    // Call numbers are wrapped as they are, without the normalization applied to
                    // contact numbers, so the same phone number written differently in a call and
                    // in a contact reaches InsertShortNumber as different text.
                    call.ShortNumber = new ShortNumber(call.RawNumber);
                    call.ShortNumber.ID = DatabaseWrapper.InsertShortNumber(model, call.ShortNumber);
                    call.ID_Number = call.ShortNumber.ID;
                    call.ID = DatabaseWrapper.InsertCallHistory(model, call.ShortNumber.ID, session.ID, call);
                    call.ID_Acquisition = session.ID;
                }
                //Add messages
                for (int j = 0; j < session.Messages.Count; j++) {
                    Message message = session.Messages[j];
                    // The message is passed by reference to InsertMessage, and the ID it returns
                    // is stored on the message.
                    message.ID = DatabaseWrapper.InsertMessage(model, session.ID, ref message);
                }
            }
        }
    }
}
