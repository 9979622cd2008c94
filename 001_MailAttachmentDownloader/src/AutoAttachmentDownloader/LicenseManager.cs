/*
 * Keeps a fixed table of LicenseInfo entries and offers SKU listing, SKU lookup, and generic save
 * and load. Each operation packs its arguments into an object array and passes it with a string
 * key to dk.asv(), casting the result.
 */
using System;
using System.Collections.Generic;

namespace AutoAttachmentDownloader
{
    public class LicenseManager
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(LicenseManager));

        /// <summary>
        /// Holds 34 entries. The first is the only one with isResale true, the next 21 use the
        /// three-argument constructor, and the last 12 pass isUpgrade true. None sets
        /// sourceLicenseType, and several entries share a product id, so a product id does not
        /// identify a single entry.
        /// </summary>
        private static LicenseInfo[] licenseInfos = new LicenseInfo[]
        {
            new LicenseInfo(ee.awh(-1838824385), ee.awh(-1838824406), true),
            new LicenseInfo(ee.awh(-1838824418), ee.awh(-1838824434), false),
            new LicenseInfo(ee.awh(-1838824350), ee.awh(-1838824363), false),
            new LicenseInfo(ee.awh(-1838824375), ee.awh(-1838824363), false),
            new LicenseInfo(ee.awh(-1838824008), ee.awh(-1838824363), false),
            new LicenseInfo(ee.awh(-1838824022), ee.awh(-1838824036), false),
            new LicenseInfo(ee.awh(-1838823952), ee.awh(-1838823966), false),
            new LicenseInfo(ee.awh(-1838823978), ee.awh(-1838823966), false),
            new LicenseInfo(ee.awh(-1838824308), ee.awh(-1838823988), false),
            new LicenseInfo(ee.awh(-1838824160), ee.awh(-1838824172), false),
            new LicenseInfo(ee.awh(-1838824184), ee.awh(-1838824089), false),
            new LicenseInfo(ee.awh(-1838824102), ee.awh(-1838824172), false),
            new LicenseInfo(ee.awh(-1838824114), ee.awh(-1838824089), false),
            new LicenseInfo(ee.awh(-1838824795), ee.awh(-1838824808), false),
            new LicenseInfo(ee.awh(-1838824817), ee.awh(-1838824734), false),
            new LicenseInfo(ee.awh(-1838824743), ee.awh(-1838824734), false),
            new LicenseInfo(ee.awh(-1838824753), ee.awh(-1838824434), false),
            new LicenseInfo(ee.awh(-1838824897), ee.awh(-1838824363), false),
            new LicenseInfo(ee.awh(-1838824913), ee.awh(-1838824363), false),
            new LicenseInfo(ee.awh(-1838824929), ee.awh(-1838824363), false),
            new LicenseInfo(ee.awh(-1838824946), ee.awh(-1838824036), false),
            new LicenseInfo(ee.awh(-1838824863), ee.awh(-1838823966), false),
            new LicenseInfo(ee.awh(-1838824880), ee.awh(-1838824434), false, true),
            new LicenseInfo(ee.awh(-1838824888), ee.awh(-1838824363), false, true),
            new LicenseInfo(ee.awh(-1838824541), ee.awh(-1838824363), false, true),
            new LicenseInfo(ee.awh(-1838824550), ee.awh(-1838824363), false, true),
            new LicenseInfo(ee.awh(-1838824460), ee.awh(-1838824036), false, true),
            new LicenseInfo(ee.awh(-1838824466), ee.awh(-1838823966), false, true),
            new LicenseInfo(ee.awh(-1838824504), ee.awh(-1838823988), false, true),
            new LicenseInfo(ee.awh(-1838824671), ee.awh(-1838824172), false, true),
            new LicenseInfo(ee.awh(-1838824682), ee.awh(-1838824172), false, true),
            new LicenseInfo(ee.awh(-1838824689), ee.awh(-1838824089), false, true),
            new LicenseInfo(ee.awh(-1838824601), ee.awh(-1838824808), false, true),
            new LicenseInfo(ee.awh(-1838824609), ee.awh(-1838824734), false, true)
        };

        public static List<string> getSkus()
        {
            // Passes null in place of an argument array because it takes no input.
            return (List<string>)dk.asv().ajt(dk.asw(), "`\"\\u@V51#d", null);
        }

        public static LicenseInfo getLicenseInfoForSku(string sku)
        {
            object[] args = new object[1];
            args[0] = sku;
            return (LicenseInfo)dk.asv().ajt(dk.asw(), "U1pBsV51#d", args);
        }

        public static void Save(object t, string fileName, bool throwExceptionOnError)
        {
            object[] args = new object[3];
            // t is passed as object, so any serialisable value can be given.
            args[0] = t;
            args[1] = fileName;
            args[2] = throwExceptionOnError;
            dk.asv().arg(dk.asw(), "", args);
        }

        public static T Load<T>(string fileName)
        {
            object[] args = new object[1];
            args[0] = fileName;
            Type[] typeArgs = new Type[1];
            // typeof(T) travels in a separate Type array so the call can produce the requested T.
            // The cast on return throws if the result is not a T.
            typeArgs[0] = typeof(T);
            return (T)dk.asv().afq(dk.asw(), ">^rNCV51#d", args, typeArgs, null, null);
        }
    }
}
