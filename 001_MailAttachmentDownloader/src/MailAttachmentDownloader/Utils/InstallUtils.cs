/*
 * Exposes install-date and countdown lookups as static methods that each pass their arguments
 * unchanged to Util and return its result, so their behaviour lives there. The class also declares
 * P/Invoke entry points into msi.dll, the Windows Installer library, along with a few static
 * fields.
 */
using System;
using log4net;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace MailAttachmentDownloader.Utils
{
    public class InstallUtils
    {
        /// <summary>
        /// len is in and out: on entry it is the buffer size in characters, and on return it is the
        /// value's length. Both functions return a Windows error code, where zero means success.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string product, string property,
        [Out] StringBuilder valueBuf, ref int len);

        [DllImport("msi.dll", SetLastError = true)]
        private static extern Int32 MsiEnumProducts(int iProductIndex, StringBuilder lpProductBuf);

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(FileHelper));

        private static DateTime installDate = DateTime.MinValue;

        public static DateTime GetInstalledDate(string productName)
        {
            return Util.GetInstalledDate(productName);
        }

        public static DateTime GetAppInstalledDate(string productNameToCheck)
        {
            return Util.GetAppInstalledDate(productNameToCheck);
        }



        static readonly object m_lockInitialCount = new object();

        static readonly object m_lockNormalCount = new object();

        static List<DateTime> timesRun = new List<DateTime>();

        public static int GetCountDownSeconds(bool isExchange, bool isWindowsServer, int runCount, string productName)
        {
            return Util.GetCountDownSeconds(isExchange, isWindowsServer, runCount, productName);
        }
    }
}
