using ObroVik.AddIns.Common;

namespace ObroVik.AddIns.Templates
{
    /// <summary>What the About and trial windows show: product, links and the licensing component.</summary>
    internal class RegistratorInfo
    {
        internal string ProductName { get; private set; }
        internal string SupportMail { get; private set; }
        internal string SiteUrl { get; private set; }
        internal string BuyUrl { get; private set; }
        /// <summary>The version for the About window, the product's id for the trial window.</summary>
        internal string ProductVersion { get; private set; }
        internal IxneNex.CDWThreadClass AppObject { get; private set; }

        internal RegistratorInfo(string productName, string supportMail, string siteUrl, string buyUrl,
            string productVersion, string helpFilePath, IxneNex.CDWThreadClass appObject)
        {
            ProductName = productName;
            SupportMail = supportMail;
            SiteUrl = siteUrl;
            BuyUrl = buyUrl;
            ProductVersion = productVersion;
            AppObject = appObject;
        }

        /// <summary>The licence state in words; a missing component counts as an expired trial.</summary>
        internal string LicenceState
        {
            get
            {
                if (AppObject == null) return AdxThreadInfoCheck.GetStateText(false, false, 0);
                return AdxThreadInfoCheck.GetStateText(AppObject.Property3, AppObject.Property4, AppObject.Property7)
                    ?? "Registered to " + AppObject.Property5;
            }
        }
    }
}
