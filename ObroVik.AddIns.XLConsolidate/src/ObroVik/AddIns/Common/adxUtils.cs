using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using ObroVik.AddIns.XL;

namespace ObroVik.AddIns.Common
{
    [ComVisible(false)]
    public static class adxUtils
    {
        /// <summary>
        /// Releases only a real COM object; a managed object (or null) is left to the garbage collector.
        /// </summary>
        public static void ReleaseComObject(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
                Marshal.ReleaseComObject(obj);
        }
    }

    [ComVisible(false)]
    public static class adxAddinUtils
    {
        /// <summary>
        /// The culture of the host's user interface language, or the thread's UI culture before the
        /// host is known or when its language has no culture.
        /// </summary>
        public static CultureInfo AddinCulture
        {
            get
            {
                try
                {
                    if (adxExcelUtils.Application != null)
                        return new CultureInfo(adxExcelUtils.Application.excelApp.LanguageSettings.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI));
                }
                catch (Exception)
                {
                }
                return CultureInfo.CurrentUICulture;
            }
        }
    }

    [ComVisible(false)]
    public static class adxOfficeUtils
    {
        public static string GetNotSupportedVersionMessage(string addinName, string addinVersion)
        {
            return string.Format("{0} {1} does not support this version of Microsoft Excel ({2}).",
                addinName, addinVersion, adxExcelUtils.Application.ProductVersion);
        }

        public static string GetNotSupportedVersionCollectionMessage(string addinName, string addinVersion)
        {
            return string.Format("The add-ins of {0} {1} do not support this version of Microsoft Excel ({2}).",
                addinName, addinVersion, adxExcelUtils.Application.ProductVersion);
        }
    }

    [ComVisible(false)]
    public static class adxHtmlHelp
    {
        /// <summary>
        /// Opens the help page in the browser; a "{0}" in the link takes the host's version.
        /// </summary>
        public static void ShowHelpWithHostVersion(string helpLink, string hostVersion)
        {
            Process.Start(string.Format(helpLink, hostVersion));
        }
    }
}
