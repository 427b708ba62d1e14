/*
 * Holds the add-in's product constants and builds the licensing thread information it needs.
 * GetThreadInfoProperties fills an AdxThreadInfoProperties from this assembly, the localized
 * strings resource and a product icon. GetThreadInfo wraps those properties in a disposable
 * AdxThreadInfo for the length of one callback.
 */
using System;
using System.Reflection;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.XLConsolidate.Localization;

namespace ObroVik.AddIns.XLConsolidate
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class Consts
    {
        public const string LinkBuyPage = "https://www.vendor.example/go.php?to=cww15ev01&label=";
        internal const int TRIAL_MIN_DAYS_LEFT = 1;
        internal const string msgAdxThreadError = "The licensing component of the add-in could not be loaded.";
        internal const string AppBranding = "", AppBranding2 = "";
        internal enum PRODUCT_OWNER { IxneNex, Partner }
        internal const PRODUCT_OWNER ProductOwner = PRODUCT_OWNER.IxneNex;
        /// <summary>
        /// This is read once, when the class is first used, from the version of the assembly that
        /// contains this code.
        /// </summary>
        internal static readonly Version ProductVersion = Assembly.GetExecutingAssembly().GetName().Version;
        /// <summary>
        /// The dictionary is keyed by a bool; the false key gives the " trial" suffix.
        /// </summary>
        internal static readonly System.Collections.Generic.Dictionary<bool, string> RegSuffixes = new System.Collections.Generic.Dictionary<bool, string> { { true, string.Empty }, { false, " trial" } };
        /// <summary>
        /// The help path is read from the strings resource on each access and is not cached.
        /// </summary>
        internal static string ProductHelpFilePath { get { return strings.ProductHelpLink; } }

        public static void GetThreadInfo(Action<AdxThreadInfo> threadAction)
        {
            // A null callback skips building anything. Otherwise the using block disposes the
            // thread info when the callback returns or throws.
            if (threadAction != null)
            {
                using (var threadInfo = new AdxThreadInfo(GetThreadInfoProperties()))
                {
                    threadAction(threadInfo);
                }
            }
        }

        public static AdxThreadInfoProperties GetThreadInfoProperties()
        {
            AdxThreadInfoProperties properties = new AdxThreadInfoProperties();
            properties.Init(
                cdwThreadClass: typeof(AdxCDWLoader.CDWThreadClass),
                stringsResource: ObroVik.AddIns.XLConsolidate.Localization.strings.ResourceManager,
                loadingGifResource: null,
                a: Assembly.GetExecutingAssembly(),
                productIcon: AddinImages.combine_by_headers_all_16_64,
                productCode: AblebitsAddinBuyNowUrlCode.XLConsolidate);

            return properties;
        }

    }
}
