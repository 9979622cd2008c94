/*
 * Holds a license record serialised with data contracts, including an optional earlier LicenseData
 * nested inside it. Its type tests, info lookup, date, limits, save and load pack this instance
 * and any other arguments into an object array, pass it with a string key to dk.asv() and cast the
 * result. Only IsSubscriptionBased is computed here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AutoAttachmentDownloader
{
    [Serializable]
    [DataContract]
    public class LicenseData
    {
        /// <summary>
        /// EmitDefaultValue = false leaves a member out of the output when it holds its type's
        /// default, such as null or 0.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string m_licenseKey;

        [DataMember(EmitDefaultValue = false)]
        public string m_emailID;

        [DataMember(EmitDefaultValue = false)]
        public string m_companyName;

        [DataMember(EmitDefaultValue = false)]
        public string m_licenseType;

        [DataMember(EmitDefaultValue = false)]
        public string m_pDateStr;

        /// <summary>
        /// Lets one record carry the one before it, forming a chain that ends at a null member.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public LicenseData m_oldLicenseData;

        [DataMember(EmitDefaultValue = false)]
        public string m_machineId;

        [DataMember(EmitDefaultValue = false)]
        public string m_validatedWithServerCode;

        [DataMember(EmitDefaultValue = false)]
        public string m_remainingV;

        [DataMember(EmitDefaultValue = false)]
        public List<string> m_extensions;

        /// <summary>
        /// New instances start at DEF_REM_DLS, which is 250. If DataContractSerializer reads a
        /// record that lacks this member, the field stays 0, because that serialiser does not run
        /// field initialisers.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int m_remainingDownloads = DEF_REM_DLS;

        /// <summary>
        /// Defaults to DateTime.MaxValue, which is later than any real time.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DateTime m_subscriptionExpirationTime = DateTime.MaxValue;

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(LicenseData));
        private static readonly string DATE_TIME_FORMAT_STR = ee.awh(-1838824289);
        /// <summary>
        /// The same ee.awh string is kept as raw text and also wrapped in a DateTimeFormat for data
        /// contract date handling.
        /// </summary>
        private static readonly DateTimeFormat DATE_TIME_FORMAT = new DateTimeFormat(ee.awh(-1838824289));
        private static readonly DateTime V2_LICENSE_EFFECTIVE_DATE = new DateTime(2015, 2, 10);
        /// <summary>
        /// Declared static readonly rather than const, so other assemblies read the value at run
        /// time.
        /// </summary>
        public static readonly int DEF_REM_DLS = 250;

        [NonSerialized]
        private static DateTime SUBSCRIPTION_START_DATETIME = new DateTime(2016, 10, 2);

        public bool IsLicenseTypeServer()
        {
            object[] args = new object[1];
            args[0] = this;
            return (bool)dk.asv().ajt(dk.asw(), "<K3`IV51#d", args);
        }

        public bool IsLicenseTypeLimited()
        {
            object[] args = new object[1];
            args[0] = this;
            return (bool)dk.asv().ajt(dk.asw(), "6'\\1=V51#d", args);
        }

        public bool IsPL()
        {
            object[] args = new object[1];
            args[0] = this;
            return (bool)dk.asv().ajt(dk.asw(), "alK1jV51#d", args);
        }

        public bool IsTrial()
        {
            object[] args = new object[1];
            args[0] = this;
            return (bool)dk.asv().ajt(dk.asw(), "NUNU9V51#d", args);
        }

        public void Save(string fileName)
        {
            // Delegates with throwExceptionOnError set to false.
            Save(fileName, false);
        }

        public LicenseInfo getLicenseInfo()
        {
            object[] args = new object[1];
            args[0] = this;
            return (LicenseInfo)dk.asv().ajt(dk.asw(), "p@4lOV51#d", args);
        }

        public DateTime getLicenseDateTime()
        {
            object[] args = new object[1];
            args[0] = this;
            return (DateTime)dk.asv().ajt(dk.asw(), "hn>eZV51#d", args);
        }

        public int getMaxEmailAccounts()
        {
            object[] args = new object[1];
            args[0] = this;
            return (int)dk.asv().ajt(dk.asw(), "#a;$XV51#d", args);
        }

        public int getMaxFilters()
        {
            object[] args = new object[1];
            args[0] = this;
            return (int)dk.asv().ajt(dk.asw(), "M>F!AV51#d", args);
        }

        public bool IsSubscriptionBased()
        {
            // Returns true for every instance without reading any field.
            return true;
        }

        public void Save(string fileName, bool throwExceptionOnError)
        {
            object[] args = new object[3];
            args[0] = this;
            args[1] = fileName;
            args[2] = throwExceptionOnError;
            dk.asv().arg(dk.asw(), "", args);
        }

        public static LicenseData Load(string fileName, string productTitle, string fullVersion)
        {
            object[] args = new object[3];
            args[0] = fileName;
            args[1] = productTitle;
            args[2] = fullVersion;
            // Static, so the three arguments are passed without an instance.
            return (LicenseData)dk.asv().ajt(dk.asw(), "NXV\\WV51#d", args);
        }
    }
}
