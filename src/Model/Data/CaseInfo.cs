using System;

namespace Model.Data
{
	/// <summary>
	/// Details of the case and its examiner. Every change raises Changed so the owning storage
	/// can keep it and mark the case as modified.
	/// </summary>
	public class CaseInfo
	{
		public delegate void ChangedEventHandler(CaseInfo info, string field);
		public event ChangedEventHandler Changed;

		private string caseNumber_ = string.Empty;
		private string evidenceNumber_ = string.Empty;
		private string deviceInformation_ = string.Empty;
		private string company_ = string.Empty;
		private string examiner_ = string.Empty;
		private string address1_ = string.Empty;
		private string address2_ = string.Empty;
		private string city_ = string.Empty;
		private string state_ = string.Empty;
		private string zip_ = string.Empty;
		private string country_ = string.Empty;
		private string phone_ = string.Empty;
		private string fax_ = string.Empty;
		private string email_ = string.Empty;
		private string examinerInfo_ = string.Empty;

		/// <summary>
		/// Names of the fields as the storages keep them, in this order.
		/// </summary>
		public static readonly string[] FieldNames = new string[] {
			"CASE_NUMBER", "EVIDENCE_NUMBER", "DEVICE_INFORMATION", "COMPANY", "EXAMINER",
			"ADDRESS1", "ADDRESS2", "CITY", "STATE", "ZIP", "COUNTRY", "PHONE", "FAX", "EMAIL", "EXAMINERINFO" };

		/// <summary>
		/// Number of fields, which is the number of rows a report lists them in.
		/// </summary>
		public int SubItemsCount
		{
			get { return FieldNames.Length; }
		}

		public string CASE_NUMBER { get { return caseNumber_; } set { Set(ref caseNumber_, value, "CASE_NUMBER"); } }
		public string EVIDENCE_NUMBER { get { return evidenceNumber_; } set { Set(ref evidenceNumber_, value, "EVIDENCE_NUMBER"); } }
		public string DEVICE_INFORMATION { get { return deviceInformation_; } set { Set(ref deviceInformation_, value, "DEVICE_INFORMATION"); } }
		public string COMPANY { get { return company_; } set { Set(ref company_, value, "COMPANY"); } }
		public string EXAMINER { get { return examiner_; } set { Set(ref examiner_, value, "EXAMINER"); } }
		public string ADDRESS1 { get { return address1_; } set { Set(ref address1_, value, "ADDRESS1"); } }
		public string ADDRESS2 { get { return address2_; } set { Set(ref address2_, value, "ADDRESS2"); } }
		public string CITY { get { return city_; } set { Set(ref city_, value, "CITY"); } }
		public string STATE { get { return state_; } set { Set(ref state_, value, "STATE"); } }
		public string ZIP { get { return zip_; } set { Set(ref zip_, value, "ZIP"); } }
		public string COUNTRY { get { return country_; } set { Set(ref country_, value, "COUNTRY"); } }
		public string PHONE { get { return phone_; } set { Set(ref phone_, value, "PHONE"); } }
		public string FAX { get { return fax_; } set { Set(ref fax_, value, "FAX"); } }
		public string EMAIL { get { return email_; } set { Set(ref email_, value, "EMAIL"); } }
		public string EXAMINERINFO { get { return examinerInfo_; } set { Set(ref examinerInfo_, value, "EXAMINERINFO"); } }

		/// <summary>
		/// Field by its storage name (see FieldNames).
		/// </summary>
		public string this[string field]
		{
			get
			{
				switch (field)
				{
					case "CASE_NUMBER": return CASE_NUMBER;
					case "EVIDENCE_NUMBER": return EVIDENCE_NUMBER;
					case "DEVICE_INFORMATION": return DEVICE_INFORMATION;
					case "COMPANY": return COMPANY;
					case "EXAMINER": return EXAMINER;
					case "ADDRESS1": return ADDRESS1;
					case "ADDRESS2": return ADDRESS2;
					case "CITY": return CITY;
					case "STATE": return STATE;
					case "ZIP": return ZIP;
					case "COUNTRY": return COUNTRY;
					case "PHONE": return PHONE;
					case "FAX": return FAX;
					case "EMAIL": return EMAIL;
					case "EXAMINERINFO": return EXAMINERINFO;
				}
				throw new ArgumentOutOfRangeException("field");
			}
			set
			{
				switch (field)
				{
					case "CASE_NUMBER": CASE_NUMBER = value; break;
					case "EVIDENCE_NUMBER": EVIDENCE_NUMBER = value; break;
					case "DEVICE_INFORMATION": DEVICE_INFORMATION = value; break;
					case "COMPANY": COMPANY = value; break;
					case "EXAMINER": EXAMINER = value; break;
					case "ADDRESS1": ADDRESS1 = value; break;
					case "ADDRESS2": ADDRESS2 = value; break;
					case "CITY": CITY = value; break;
					case "STATE": STATE = value; break;
					case "ZIP": ZIP = value; break;
					case "COUNTRY": COUNTRY = value; break;
					case "PHONE": PHONE = value; break;
					case "FAX": FAX = value; break;
					case "EMAIL": EMAIL = value; break;
					case "EXAMINERINFO": EXAMINERINFO = value; break;
					default: throw new ArgumentOutOfRangeException("field");
				}
			}
		}

		/// <summary>
		/// Copies every field onto the other object through its setters.
		/// </summary>
		public void CopyTo(CaseInfo other)
		{
			foreach (string field in FieldNames)
			{
				other[field] = this[field];
			}
		}

		private void Set(ref string field, string value, string name)
		{
			if (value == null)
			{
				value = string.Empty;
			}
			if (field == value)
			{
				return;
			}
			field = value;
			if (Changed != null)
			{
				Changed(this, name);
			}
		}
	}
}
