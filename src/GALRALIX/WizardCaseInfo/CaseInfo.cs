/*
 * Holds the case details entered in the case-information wizard as fifteen string properties. Each
 * property is backed by its own field, with no checks or conversion. A new instance leaves every
 * field null until it is set or Clear is called. The wizard's summary page reads the properties
 * back to list them.
 */
namespace GALRALIX.WizardCaseInfo
{
    public class CaseInfo
    {
        private string caseNumber;

        public string CaseNumber
        {
            get { return caseNumber; }
            set { caseNumber = value; }
        }

        private string propertyEvidenceNumber;

        public string PropertyEvidenceNumber
        {
            get { return propertyEvidenceNumber; }
            set { propertyEvidenceNumber = value; }
        }

        private string deviceInfo;

        public string DeviceInfo
        {
            get { return deviceInfo; }
            set { deviceInfo = value; }
        }

        private string companyAgency;

        public string CompanyAgency
        {
            get { return companyAgency; }
            set { companyAgency = value; }
        }

        private string examiner;

        public string Examiner
        {
            get { return examiner; }
            set { examiner = value; }
        }

        /// <summary>
        /// The address is split over two fields, which the summary page shows as separate rows.
        /// </summary>
        private string address1;

        public string Address1
        {
            get { return address1; }
            set { address1 = value; }
        }

        private string address2;

        public string Address2
        {
            get { return address2; }
            set { address2 = value; }
        }

        private string city;

        public string City
        {
            get { return city; }
            set { city = value; }
        }

        private string state;

        public string State
        {
            get { return state; }
            set { state = value; }
        }

        private string zip;

        public string Zip
        {
            get { return zip; }
            set { zip = value; }
        }

        private string country;

        public string Country
        {
            get { return country; }
            set { country = value; }
        }

        private string phone;

        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }

        private string fax;

        public string Fax
        {
            get { return fax; }
            set { fax = value; }
        }

        private string email;

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// Kept apart from Examiner and listed as its own, last row on the summary page.
        /// </summary>
        private string examinerInfo;

        public string ExaminerInfo
        {
            get { return examinerInfo; }
            set { examinerInfo = value; }
        }

        /// <summary>
        /// Sets all fifteen fields to an empty string rather than null, so a cleared instance can
        /// be read and shown without null checks.
        /// </summary>
        public void Clear()
        {
            caseNumber = string.Empty;
            propertyEvidenceNumber = string.Empty;
            deviceInfo = string.Empty;
            companyAgency = string.Empty;
            examiner = string.Empty;
            address1 = string.Empty;
            address2 = string.Empty;
            city = string.Empty;
            state = string.Empty;
            zip = string.Empty;
            country = string.Empty;
            phone = string.Empty;
            fax = string.Empty;
            email = string.Empty;
            examinerInfo = string.Empty;
        }
    }
}
