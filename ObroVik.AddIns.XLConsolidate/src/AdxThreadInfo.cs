/*
 * Wraps a COM object created from a type supplied in the constructor's properties: it is
 * initialised on construction and shut down and released on dispose. Its state flags and trial day
 * count are read through typed properties that fall back to false or zero when the object could
 * not be created, while two string values are read late-bound through reflection. The same object,
 * with a mailto link built from add-in, Excel and OS details, is handed to the about and trial
 * dialogs, which are shown modally. Dispose nulls the object, so it belongs after every other
 * call.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using ObroVik.AddIns.Templates;
using ObroVik.AddIns.XL;
using ObroVik.NativeMethods;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Wraps the licensing component that reports registration, activation and trial state
    /// </summary>
    internal class AdxThreadInfo : IDisposable
    {
        /// <summary>
        /// Null when creation or initialisation failed in the constructor, and again after Dispose;
        /// the bool and int properties below check for this.
        /// </summary>
        private IxneNex.CDWThreadClass appObject = null;
        internal IxneNex.CDWThreadClass AppObject
        {
            get { return appObject; }
        }

        /// <summary>
        /// Read by member name through InvokeMember with GetProperty, not through the typed class,
        /// and the result is cast to string.
        /// </summary>
        internal string InfRec
        {
            get { return (string)appObject.GetType().InvokeMember("Property5",
                BindingFlags.GetProperty, null, appObject, null); }
        }

        internal string DataPtr
        {
            get { return (string)appObject.GetType().InvokeMember("Property6",
                BindingFlags.GetProperty, null, appObject, null); }
        }

        /// <summary>
        /// False when no object exists, so a failed creation reads as not activated.
        /// </summary>
        internal bool ActivatedVersion
        {
            get { return (appObject != null) ? appObject.Property4 : false; }
        }

        internal bool RegisteredVersion
        {
            get { return (appObject != null) ? appObject.Property3 : false; }
        }

        /// <summary>
        /// Zero when no object exists.
        /// </summary>
        internal int TrialDays
        {
            get { return (appObject != null) ? appObject.Property7 : 0; }
        }

        internal AdxThreadInfo(Common.AdxThreadInfoProperties properties)
        {
            // An exception from CreateInstance or Method1 lands in the catch, which shows an error
            // box and leaves appObject null so the add-in keeps running on the fallback values
            // above.
            try
            {
                appObject = (IxneNex.CDWThreadClass)Activator.CreateInstance(properties.CdwThreadClass);
                if (appObject != null)
                {
                    appObject.Method1(@"Add-in Express\Consolidate Worksheets Wizard for Excel", "ECNW2");
                }
            }
            catch
            {
                MessageBox.Show(Consts.msgAdxThreadError, "Consolidate Worksheets Wizard for Microsoft Excel", MessageBoxButtons.OK, MessageBoxIcon.Error);
                appObject = null;
            }
        }
        /// <summary>
        /// Explicit interface implementation, so callers dispose through IDisposable, for example
        /// with a using block. Method3 runs before the COM reference is released, and nulling the
        /// field makes a second Dispose do nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (appObject != null)
            {
                appObject.Method3();
                ObroVik.AddIns.Common.adxUtils.ReleaseComObject(appObject);
                appObject = null;
            }
        }

        /// <summary>
        /// Returns a mailto URI whose subject reads "name version X/Y", where X is the add-in
        /// version plus a suffix and Y is Excel's version, and whose body adds Excel's name,
        /// bitness, service pack, UI culture, the OS version and the user's locale. Subject and
        /// body are escaped with Uri.EscapeUriString, and adxExcelUtils.Application must already be
        /// available.
        /// </summary>
        internal string GenerateSupportMail()
        {
            // When branding is set the name becomes "AppBranding (AppBranding2)"; otherwise a
            // fixed product name is used.
            string productName = (!string.IsNullOrEmpty(Consts.AppBranding))
                ? string.Concat(Consts.AppBranding, " (", Consts.AppBranding2, ")")
                : "IxneNex.com Consolidate Worksheets Wizard for Microsoft Excel";

            string supportmail = string.Empty;
            // Read once so the subject and body use the same suffix, looked up in RegSuffixes by
            // this bool.
            bool activatedVersion = this.ActivatedVersion;
            // The recipient depends on Consts.ProductOwner, and "MUI Pack " is added when Excel's
            // UI language ID differs from its help language ID.
            supportmail = string.Format("mailto:{0}?subject={1}&body={2}",
                (Consts.ProductOwner == Consts.PRODUCT_OWNER.IxneNex) ? "support@vendor-one.example" : "support@vendor-two.example",
                Uri.EscapeUriString(string.Format("{0} version {1}/{2}",
                    productName, Consts.ProductVersion.ToString() + Consts.RegSuffixes[activatedVersion],
                    adxExcelUtils.Application.ProductVersion)),
                Uri.EscapeUriString(string.Format("{0} ({1})\n{2}{3} ({4}) {5}, {6}Locale - {7}\n{8}, User locale - {9}",
                    productName, Consts.ProductVersion.ToString() + Consts.RegSuffixes[activatedVersion],
                    adxExcelUtils.Application.ProductName, adxExcelUtils.Application.Is64bit? " 64-bit" : string.Empty,
                    adxExcelUtils.Application.ProductVersion, adxExcelUtils.Application.ProductServicePack,
                    (adxExcelUtils.Application.excelApp.LanguageSettings.get_LanguageID(Office.MsoAppLanguageID.msoLanguageIDUI)
                        != adxExcelUtils.Application.excelApp.LanguageSettings.get_LanguageID(Office.MsoAppLanguageID.msoLanguageIDHelp))? "MUI Pack " : string.Empty,
                    adxExcelUtils.Application.excelCulture.EnglishName,
                    Environment.OSVersion.VersionString,
                    new System.Globalization.CultureInfo(WinAPI.GetUserDefaultLCID()).EnglishName)));

            return supportmail;
        }
        internal DialogResult ShowAboutForm(bool firstStartCollection)
        {
            return ShowAboutForm(firstStartCollection, null);
        }
        /// <summary>
        /// Packs the product name, support link, site and purchase links, version, help path and
        /// the licensing object into a RegistratorInfo and shows the about dialog, centred on
        /// centerInControl when one is given.
        /// </summary>
        internal DialogResult ShowAboutForm(bool firstStartCollection, Control centerInControl)
        {
            RegistratorInfo rInfo = new RegistratorInfo(

                "IxneNex.com Consolidate Worksheets Wizard for Microsoft Excel",
                GenerateSupportMail(),
                "http://www.vendor-one.example/consolidate-worksheets-excel/index.php?r1=visitsite&r2=xl-consolidate-worksheets&r3=about",
                "http://www.vendor-one.example/purchase/index.php?r1=purchase&r2=xl-consolidate-worksheets&r3=about",
                Consts.ProductVersion.ToString(), Consts.ProductHelpFilePath, appObject
                );

            aboutForm dialog = null;
            if (centerInControl != null)
            {
                dialog = new aboutForm(rInfo, centerInControl);
            }
            else
            {
                dialog = new aboutForm(rInfo);
            }
            // ShowDialog blocks until the dialog closes, and its result goes back to the caller.
            DialogResult result = dialog.ShowDialog();
            dialog = null;
            return result;
        }
        /// <summary>
        /// Like ShowAboutForm, but passes a fixed GUID string where the about form gets the
        /// version, and shows the trial dialog.
        /// </summary>
        internal DialogResult ShowTrialForm()
        {
            RegistratorInfo rInfo = new RegistratorInfo(
                "IxneNex.com Consolidate Worksheets Wizard for Microsoft Excel",
                GenerateSupportMail(),
                "http://www.vendor-one.example/consolidate-worksheets-excel/index.php?r1=visitsite&r2=xl-consolidate-worksheets&r3=about",
                "http://www.vendor-one.example/purchase/index.php?r1=purchase&r2=xl-consolidate-worksheets&r3=about",
                "{C6BEDFD3-8E26-4E33-995F-AF442B115C9F}", Consts.ProductHelpFilePath, appObject
                );

            trialForm dialog = new trialForm(rInfo);
            DialogResult result = dialog.ShowDialog();
            dialog = null;
            return result;
        }
    }
}
