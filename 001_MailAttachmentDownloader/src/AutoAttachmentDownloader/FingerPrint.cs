/*
 * Reads property values from WMI classes and hands text and bytes to dispatched routines for
 * hashing and formatting. Value, HashText and FormatBytes pack their input into an object array
 * and pass it with a string key to dk.asv().ajt, casting the result to string. The
 * GetHardwareIdPart methods join property values fetched through GetWmiProperty. The class and
 * property names they use come from ee.awh.
 */
using System.Management;

namespace AutoAttachmentDownloader
{
    public class FingerPrint
    {
        private static string fingerPrint = string.Empty;

        public static string Value()
        {
            // Passes null in place of an argument array because it takes no input.
            return (string)dk.asv().ajt(dk.asw(), "5Gk0LV51#d", null);
        }

        private static string HashText(string text)
        {
            object[] args = new object[1];
            args[0] = text;
            return (string)dk.asv().ajt(dk.asw(), "=hg]*V51#d", args);
        }

        private static string FormatBytes(byte[] bytes)
        {
            object[] args = new object[1];
            args[0] = bytes;
            return (string)dk.asv().ajt(dk.asw(), "7>@P2V51#d", args);
        }

        /// <summary>
        /// Returns the requested property of the first instance whose filterProperty value equals
        /// an ee.awh string, or an empty string if none matches. When a property is null, ToString
        /// throws; that exception is swallowed and the search moves on to the next instance.
        /// </summary>
        private static string GetWmiProperty(string wmiClass, string wmiProperty, string filterProperty)
        {
            string result = string.Empty;
            ManagementClass managementClass = new ManagementClass(wmiClass);
            foreach (ManagementObject managementObject in managementClass.GetInstances())
            {
                if (managementObject[filterProperty].ToString() == ee.awh(-1838823742) && result == string.Empty)
                {
                    try
                    {
                        result = managementObject[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same search without the filter: it takes the first instance whose property reads without
        /// throwing.
        /// </summary>
        private static string GetWmiProperty(string wmiClass, string wmiProperty)
        {
            string result = string.Empty;
            ManagementClass managementClass = new ManagementClass(wmiClass);
            foreach (ManagementObject managementObject in managementClass.GetInstances())
            {
                if (result == string.Empty)
                {
                    try
                    {
                        result = managementObject[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Falls back to other properties of the same class while the result is still empty. When
        /// the first two are empty, the fourth is tried only if the third is also empty, and the
        /// fifth is appended in either case.
        /// </summary>
        private static string GetHardwareIdPart1()
        {
            string result = GetWmiProperty(ee.awh(-1838823729), ee.awh(-1838823899));
            if (result == string.Empty)
            {
                result = GetWmiProperty(ee.awh(-1838823729), ee.awh(-1838823918));
                if (result == string.Empty)
                {
                    result = GetWmiProperty(ee.awh(-1838823729), ee.awh(-1838823932));
                    if (result == string.Empty)
                    {
                        result = GetWmiProperty(ee.awh(-1838823729), ee.awh(-1838823823));
                    }
                    result += GetWmiProperty(ee.awh(-1838823729), ee.awh(-1838823838));
                }
            }
            return result;
        }

        private static string GetHardwareIdPart2()
        {
            // Joins six properties of one class with no separator, so an empty property only
            // shortens the string.
            return GetWmiProperty(ee.awh(-1838823850), ee.awh(-1838823823))
                + GetWmiProperty(ee.awh(-1838823850), ee.awh(-1838823863))
                + GetWmiProperty(ee.awh(-1838823850), ee.awh(-1838823519))
                + GetWmiProperty(ee.awh(-1838823850), ee.awh(-1838823528))
                + GetWmiProperty(ee.awh(-1838823850), ee.awh(-1838823539))
                + GetWmiProperty(ee.awh(-1838823850), ee.awh(-1838823425));
        }

        private static string GetHardwareIdPart3()
        {
            return GetWmiProperty(ee.awh(-1838823443), ee.awh(-1838823485))
                + GetWmiProperty(ee.awh(-1838823443), ee.awh(-1838823823))
                + GetWmiProperty(ee.awh(-1838823443), ee.awh(-1838823473))
                + GetWmiProperty(ee.awh(-1838823443), ee.awh(-1838823617));
        }

        private static string GetHardwareIdPart4()
        {
            return GetWmiProperty(ee.awh(-1838823634), ee.awh(-1838823485))
                + GetWmiProperty(ee.awh(-1838823634), ee.awh(-1838823823))
                + GetWmiProperty(ee.awh(-1838823634), ee.awh(-1838823932))
                + GetWmiProperty(ee.awh(-1838823634), ee.awh(-1838823528));
        }

        private static string GetHardwareIdPart5()
        {
            return GetWmiProperty(ee.awh(-1838823676), ee.awh(-1838823584))
                + GetWmiProperty(ee.awh(-1838823676), ee.awh(-1838823932));
        }

        private static string GetHardwareIdPart6()
        {
            // The only part that uses the filtered overload.
            return GetWmiProperty(ee.awh(-1838823596), ee.awh(-1838824260), ee.awh(-1838824273));
        }
    }
}
