/*
 * Plain holder for a license type, an analytics product id, and resale, upgrade and source-type
 * values, filled by three constructors.
 */
namespace AutoAttachmentDownloader
{
    public class LicenseInfo
    {
        public string licenseType;
        public string analyticsProductId;
        public bool isResale;
        public string sourceLicenseType;
        public bool isUpgrade;

        /// <summary>
        /// Sets isUpgrade to false and leaves sourceLicenseType null.
        /// </summary>
        public LicenseInfo(string licenseType, string analyticsProductId, bool isResale)
        {
            this.licenseType = licenseType;
            this.analyticsProductId = analyticsProductId;
            this.isResale = isResale;
            isUpgrade = false;
        }

        /// <summary>
        /// Leaves sourceLicenseType null.
        /// </summary>
        public LicenseInfo(string licenseType, string analyticsProductId, bool isResale, bool isUpgrade)
        {
            this.licenseType = licenseType;
            this.analyticsProductId = analyticsProductId;
            this.isResale = isResale;
            this.isUpgrade = isUpgrade;
        }

        /// <summary>
        /// The only constructor that sets sourceLicenseType; it sets isUpgrade to false.
        /// </summary>
        public LicenseInfo(string licenseType, string analyticsProductId, bool isResale, string sourceLicenseType)
        {
            this.licenseType = licenseType;
            this.analyticsProductId = analyticsProductId;
            this.isResale = isResale;
            this.sourceLicenseType = sourceLicenseType;
            isUpgrade = false;
        }
    }
}
