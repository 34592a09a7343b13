using System;
using System.Collections.Generic;

using Model.Data;
using Model.Data.Link2;

namespace Model.Data.Storage.Link2
{
	/// <summary>
	/// Reads and writes the records of a Link2 workspace (see DBTemplate.Template for the tables).
	/// Every value goes in as a parameter. Inserts return the new record's ID.
	/// </summary>
	public static class DatabaseWrapper
	{
		#region Insert / Set

		public static int InsertCase(StorageModel model, string filePath, string md5, string sha1)
		{
			int id = model.NextId();
			model.Execute("INSERT INTO CASES (ID, FILE_PATH, MD5, SHA1) VALUES (@p0, @p1, @p2, @p3)",
				id, filePath, md5, sha1);
			return id;
		}

		/// <summary>
		/// Replaces the case information kept for the case; a null caseInfo keeps none.
		/// </summary>
		public static void SetCaseInfo(StorageModel model, int caseId, CaseInfo caseInfo)
		{
			model.Execute("DELETE FROM CASE_INFO WHERE CASE_ID = @p0", caseId);
			if (caseInfo == null)
			{
				return;
			}
			foreach (string field in CaseInfo.FieldNames)
			{
				model.Execute("INSERT INTO CASE_INFO (CASE_ID, FIELD, VAL) VALUES (@p0, @p1, @p2)",
					caseId, field, caseInfo[field]);
			}
		}

		public static int InsertAcquisitionSession(StorageModel model, int caseId, PluginIdEnum pluginId,
			string rootNodeName, string timeStamp, string myPhoneNumber)
		{
			int id = model.NextId();
			model.Execute("INSERT INTO SESSIONS (ID, CASE_ID, PLUGIN_ID, ROOT_NODE_NAME, TIME_STAMP, MY_PHONE_NUMBER) " +
				"VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
				id, caseId, (int)pluginId, rootNodeName, timeStamp, myPhoneNumber);
			return id;
		}

		public static int InsertContact(StorageModel model, int sessionId, Contact contact)
		{
			int id = model.NextId();
			model.Execute("INSERT INTO CONTACTS (ID, SESSION_ID, NAME_FIRST, NAME_MIDDLE, NAME_LAST) VALUES (@p0, @p1, @p2, @p3, @p4)",
				id, sessionId, contact.NameFirst, contact.NameMiddle, contact.NameLast);
			return id;
		}

		/// <summary>
		/// The ID of the short number with this text, stored now if the workspace does not have it
		/// yet.
		/// </summary>
		public static int InsertShortNumber(StorageModel model, ShortNumber shortNumber)
		{
			object found = model.Scalar("SELECT MIN(ID) FROM SHORT_NUMBERS WHERE NUM = @p0", shortNumber.Number);
			if (found != null && !(found is DBNull))
			{
				return Convert.ToInt32(found);
			}
			int id = model.NextId();
			model.Execute("INSERT INTO SHORT_NUMBERS (ID, NUM) VALUES (@p0, @p1)", id, shortNumber.Number);
			return id;
		}

		public static int InsertContactNumber(StorageModel model, int shortNumberId, int contactId, ContactNumber number)
		{
			int id = model.NextId();
			model.Execute("INSERT INTO CONTACT_NUMBERS (ID, CONTACT_ID, NUMBER_ID, RAW_NUMBER, NUMBER_LOCATION) " +
				"VALUES (@p0, @p1, @p2, @p3, @p4)",
				id, contactId, shortNumberId, number.RawNumber, number.NumberLocation);
			return id;
		}

		public static int InsertCallHistory(StorageModel model, int shortNumberId, int sessionId, CallHistory call)
		{
			int id = model.NextId();
			model.Execute("INSERT INTO CALLS (ID, SESSION_ID, NUMBER_ID, RAW_NUMBER, CALL_TYPE, TIME_START, TIME_END, DURATION) " +
				"VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
				id, sessionId, shortNumberId, call.RawNumber, call.CallType, call.TimeStart, call.TimeEnd, call.Duration);
			return id;
		}

		/// <summary>
		/// Stores the message and its numbers; each number is linked to its short number. The
		/// message and its numbers get their IDs.
		/// </summary>
		public static int InsertMessage(StorageModel model, int sessionId, ref Message message)
		{
			int id = model.NextId();
			model.Execute("INSERT INTO MESSAGES (ID, SESSION_ID, HEADER_TEXT, BODY, TIME_CREATED, TIME_RECEIVED, TIME_SENT, " +
				"FOLDER, MESSAGE_TYPE, STATUS, IS_SIM) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
				id, sessionId, message.HeaderText, message.Text, message.TimeCreated, message.TimeReceived, message.TimeSent,
				message.MessageFolder, message.MessageType, message.Status, message.IsSimMessage);
			message.ID = id;
			message.ID_Acquisition = sessionId;

			foreach (MessageNumber number in message.Numbers)
			{
				number.ID_Number = InsertShortNumber(model, new ShortNumber(number.RawNumber));
				number.ID_Message = id;
				number.ID = model.NextId();
				model.Execute("INSERT INTO MESSAGE_NUMBERS (ID, MESSAGE_ID, NUMBER_ID, RAW_NUMBER, DIRECTION) " +
					"VALUES (@p0, @p1, @p2, @p3, @p4)",
					number.ID, id, number.ID_Number, number.RawNumber, number.Direction);
			}
			return id;
		}

		#endregion

		#region Remove

		/// <summary>
		/// Removes the session with its contacts, calls and messages. Short numbers stay.
		/// </summary>
		public static void RemoveSession(StorageModel model, int sessionId)
		{
			model.Execute("DELETE FROM CONTACT_NUMBERS WHERE CONTACT_ID IN (SELECT ID FROM CONTACTS WHERE SESSION_ID = @p0)", sessionId);
			model.Execute("DELETE FROM CONTACTS WHERE SESSION_ID = @p0", sessionId);
			model.Execute("DELETE FROM CALLS WHERE SESSION_ID = @p0", sessionId);
			model.Execute("DELETE FROM MESSAGE_NUMBERS WHERE MESSAGE_ID IN (SELECT ID FROM MESSAGES WHERE SESSION_ID = @p0)", sessionId);
			model.Execute("DELETE FROM MESSAGES WHERE SESSION_ID = @p0", sessionId);
			model.Execute("DELETE FROM SESSIONS WHERE ID = @p0", sessionId);
		}

		/// <summary>
		/// Removes the case with its case information and whatever sessions it still has.
		/// </summary>
		public static void RemoveCase(StorageModel model, int caseId)
		{
			foreach (object[] row in model.Query("SELECT ID FROM SESSIONS WHERE CASE_ID = @p0", caseId))
			{
				RemoveSession(model, Convert.ToInt32(row[0]));
			}
			model.Execute("DELETE FROM CASE_INFO WHERE CASE_ID = @p0", caseId);
			model.Execute("DELETE FROM CASES WHERE ID = @p0", caseId);
		}

		#endregion

		#region Get

		/// <summary>
		/// Fills cases with the workspace's cases, their case information and sessions, without
		/// the sessions' contacts, calls and messages.
		/// </summary>
		public static void GetCases(StorageModel model, ref List<DSCase> cases)
		{
			cases.Clear();
			foreach (object[] row in model.Query("SELECT ID, FILE_PATH, MD5, SHA1 FROM CASES ORDER BY ID"))
			{
				DSCase theCase = new DSCase();
				theCase.ID = Convert.ToInt32(row[0]);
				theCase.FilePath = Text(row[1]);
				theCase.Hashes = new Hashes(Text(row[2]), Text(row[3]));
				theCase.CaseInfo = GetCaseInfo(model, theCase.ID);
				foreach (object[] sessionRow in model.Query(
					"SELECT ID, PLUGIN_ID, ROOT_NODE_NAME, TIME_STAMP, MY_PHONE_NUMBER FROM SESSIONS WHERE CASE_ID = @p0 ORDER BY ID", theCase.ID))
				{
					AcquisitionSession session = new AcquisitionSession();
					session.ID = Convert.ToInt32(sessionRow[0]);
					session.ID_Case = theCase.ID;
					session.PluginId = (PluginIdEnum)Convert.ToInt32(sessionRow[1]);
					session.RootNodeName = Text(sessionRow[2]);
					session.TimeStamp = Text(sessionRow[3]);
					session.MyPhoneNumber = Text(sessionRow[4]);
					theCase.Sessions.Add(session);
				}
				cases.Add(theCase);
			}
		}

		/// <summary>
		/// Fills cases with everything: cases, sessions and each session's contacts, calls and
		/// messages with their numbers.
		/// </summary>
		public static void GetAllData(StorageModel model, ref List<DSCase> cases)
		{
			GetCases(model, ref cases);
			foreach (DSCase theCase in cases)
			{
				foreach (AcquisitionSession session in theCase.Sessions)
				{
					foreach (object[] row in model.Query("SELECT ID FROM CONTACTS WHERE SESSION_ID = @p0 ORDER BY ID", session.ID))
					{
						session.Contacts.Add(GetContact(model, Convert.ToInt32(row[0])));
					}
					foreach (object[] row in model.Query("SELECT ID FROM CALLS WHERE SESSION_ID = @p0 ORDER BY ID", session.ID))
					{
						session.CallHistory.Add(GetCallHistory(model, Convert.ToInt32(row[0])));
					}
					foreach (object[] row in model.Query("SELECT ID FROM MESSAGES WHERE SESSION_ID = @p0 ORDER BY ID", session.ID))
					{
						session.Messages.Add(GetMessage(model, Convert.ToInt32(row[0])));
					}
				}
			}
		}

		public static void GetShortNumbers(StorageModel model, ref List<ShortNumber> shortNumbers)
		{
			foreach (object[] row in model.Query("SELECT ID, NUM FROM SHORT_NUMBERS ORDER BY ID"))
			{
				ShortNumber number = new ShortNumber(Text(row[1]));
				number.ID = Convert.ToInt32(row[0]);
				shortNumbers.Add(number);
			}
		}

		/// <summary>
		/// The contact with its numbers, or null when there is no contact with that ID.
		/// </summary>
		public static Contact GetContact(StorageModel model, int id)
		{
			List<object[]> rows = model.Query("SELECT SESSION_ID, NAME_FIRST, NAME_MIDDLE, NAME_LAST FROM CONTACTS WHERE ID = @p0", id);
			if (rows.Count == 0)
			{
				return null;
			}
			Contact contact = new Contact();
			contact.ID = id;
			contact.ID_Acquisition = Convert.ToInt32(rows[0][0]);
			contact.NameFirst = Text(rows[0][1]);
			contact.NameMiddle = Text(rows[0][2]);
			contact.NameLast = Text(rows[0][3]);
			foreach (object[] row in model.Query(
				"SELECT CN.ID, CN.NUMBER_ID, CN.RAW_NUMBER, CN.NUMBER_LOCATION, SN.NUM FROM CONTACT_NUMBERS CN " +
				"LEFT JOIN SHORT_NUMBERS SN ON SN.ID = CN.NUMBER_ID WHERE CN.CONTACT_ID = @p0 ORDER BY CN.ID", id))
			{
				ContactNumber number = new ContactNumber();
				number.ID = Convert.ToInt32(row[0]);
				number.ID_Contact = id;
				number.ID_Number = Convert.ToInt32(row[1]);
				number.RawNumber = Text(row[2]);
				number.NumberLocation = Text(row[3]);
				number.ShortNumber = new ShortNumber(Text(row[4]));
				number.ShortNumber.ID = number.ID_Number;
				contact.Numbers.Add(number);
			}
			return contact;
		}

		/// <summary>
		/// The call, or null when there is no call with that ID.
		/// </summary>
		public static CallHistory GetCallHistory(StorageModel model, int id)
		{
			List<object[]> rows = model.Query(
				"SELECT C.SESSION_ID, C.NUMBER_ID, C.RAW_NUMBER, C.CALL_TYPE, C.TIME_START, C.TIME_END, C.DURATION, SN.NUM " +
				"FROM CALLS C LEFT JOIN SHORT_NUMBERS SN ON SN.ID = C.NUMBER_ID WHERE C.ID = @p0", id);
			if (rows.Count == 0)
			{
				return null;
			}
			object[] row = rows[0];
			CallHistory call = new CallHistory();
			call.ID = id;
			call.ID_Acquisition = Convert.ToInt32(row[0]);
			call.ID_Number = Convert.ToInt32(row[1]);
			call.RawNumber = Text(row[2]);
			call.CallType = Text(row[3]);
			call.TimeStart = Text(row[4]);
			call.TimeEnd = Text(row[5]);
			call.Duration = Convert.ToInt32(row[6]);
			call.ShortNumber = new ShortNumber(Text(row[7]));
			call.ShortNumber.ID = call.ID_Number;
			return call;
		}

		/// <summary>
		/// The message with its numbers, or null when there is no message with that ID.
		/// </summary>
		public static Message GetMessage(StorageModel model, int id)
		{
			List<object[]> rows = model.Query(
				"SELECT SESSION_ID, HEADER_TEXT, BODY, TIME_CREATED, TIME_RECEIVED, TIME_SENT, FOLDER, MESSAGE_TYPE, STATUS, IS_SIM " +
				"FROM MESSAGES WHERE ID = @p0", id);
			if (rows.Count == 0)
			{
				return null;
			}
			object[] row = rows[0];
			Message message = new Message();
			message.ID = id;
			message.ID_Acquisition = Convert.ToInt32(row[0]);
			message.HeaderText = Text(row[1]);
			message.Text = Text(row[2]);
			message.TimeCreated = Text(row[3]);
			message.TimeReceived = Text(row[4]);
			message.TimeSent = Text(row[5]);
			message.MessageFolder = Text(row[6]);
			message.MessageType = Text(row[7]);
			message.Status = Text(row[8]);
			message.IsSimMessage = Convert.ToInt32(row[9]);
			foreach (object[] numberRow in model.Query(
				"SELECT ID, NUMBER_ID, RAW_NUMBER, DIRECTION FROM MESSAGE_NUMBERS WHERE MESSAGE_ID = @p0 ORDER BY ID", id))
			{
				MessageNumber number = new MessageNumber();
				number.ID = Convert.ToInt32(numberRow[0]);
				number.ID_Message = id;
				number.ID_Number = Convert.ToInt32(numberRow[1]);
				number.RawNumber = Text(numberRow[2]);
				number.Direction = Text(numberRow[3]);
				message.Numbers.Add(number);
			}
			return message;
		}

		#endregion

		private static CaseInfo GetCaseInfo(StorageModel model, int caseId)
		{
			List<object[]> rows = model.Query("SELECT FIELD, VAL FROM CASE_INFO WHERE CASE_ID = @p0", caseId);
			if (rows.Count == 0)
			{
				return null;
			}
			CaseInfo caseInfo = new CaseInfo();
			foreach (object[] row in rows)
			{
				caseInfo[Text(row[0])] = Text(row[1]);
			}
			return caseInfo;
		}

		private static string Text(object value)
		{
			return value == null ? string.Empty : value.ToString();
		}
	}
}
