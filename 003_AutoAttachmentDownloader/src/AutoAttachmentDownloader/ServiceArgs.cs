namespace AutoAttachmentDownloader
{
    using MailAttachmentDownloader;
    using System;
    using System.Runtime.Serialization;

    [DataContract, Serializable]
    public class ServiceArgs
    {
        [DataMember(EmitDefaultValue = false)]
        public bool serviceAutomatic = false;

        [DataMember(EmitDefaultValue = false)]
        public string serviceType = null;

        [DataMember(EmitDefaultValue = false)]
        public string defaultAccount = null;

        [DataMember(EmitDefaultValue = false)]
        public string[] emailAddresses = null;

        /// <summary>
        /// passwords can be null, eg if we have an oAuth2 token for authentication instead. the ith elt of this array
        /// must correspond to the ith elt in emailAddresses
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string[] passwords = null;
        
        [DataMember(EmitDefaultValue = false)]
        public string pathToCopyFrom = null;

        [DataMember(EmitDefaultValue = false)]
        public string loggedInUser = null;

        [DataMember(EmitDefaultValue = false)]
        public bool verboseLogging = false;

        [DataMember(EmitDefaultValue = false)]
        public LicenseData licenseData = null;

        [DataMember(EmitDefaultValue = false)]
        public string copyCredentialsFromLocalPath = null;

        [DataMember(EmitDefaultValue = false)]
        public bool skipValidation = false;
    }

}
