using System.Threading;
using System.Windows.Forms;
using ObroVik.AddIns.XLConsolidate;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// The licence check: a registered and activated copy, or one with trial days left, may run;
    /// any other is refused with the trial window.
    /// </summary>
    internal class AdxThreadInfoCheck
    {
        internal enum DialogueMode { WarningMessageBox, WarningNonBlocking }

        /// <summary>
        /// isCollection tells a check for an add-in of a collection; the licence terms are the
        /// same, so the check does not differ.
        /// </summary>
        internal AdxThreadInfoCheck(bool isCollection)
        {
        }

        /// <summary>The licence state in words, or null for a registered and activated copy.</summary>
        internal static string GetStateText(bool registered, bool activated, int trialDays)
        {
            if (registered && activated) return null;
            if (trialDays >= Consts.TRIAL_MIN_DAYS_LEFT) return string.Format("Fully functional trial version: {0} days left", trialDays);
            return "Your trial period has expired.";
        }

        private static bool Admitted(AdxThreadInfo info)
        {
            return (info.RegisteredVersion && info.ActivatedVersion) || info.TrialDays >= Consts.TRIAL_MIN_DAYS_LEFT;
        }

        /// <summary>
        /// The gate before a wizard starts: true when the copy may run; otherwise the trial window
        /// is shown and false returned. The usage counters play no part in the decision.
        /// </summary>
        internal bool Execute(AdxThreadInfoProperties properties, global::AddIns.Templates.Statistic.Statistic statistic)
        {
            using (AdxThreadInfo info = new AdxThreadInfo(properties))
            {
                bool finish;
                return Execute(info, out finish);
            }
        }

        /// <summary>finish is true when the copy may not run; the trial window has then been shown.</summary>
        internal bool Execute(AdxThreadInfo info, out bool finish)
        {
            finish = !Admitted(info);
            if (finish) info.ShowTrialForm();
            return !finish;
        }

        /// <summary>
        /// Warns of a trial copy (days left, or expired), at most as often as parameters allow.
        /// WarningMessageBox shows the box at once; WarningNonBlocking posts it, so the caller
        /// goes on first.
        /// </summary>
        internal void Execute(AdxThreadInfoProperties properties, DialogueMode mode, DisplayModeParameters parameters)
        {
            string message;
            using (AdxThreadInfo info = new AdxThreadInfo(properties))
                message = GetStateText(info.RegisteredVersion, info.ActivatedVersion, info.TrialDays);
            if (message == null || (parameters != null && !parameters.TakeWarningTurn())) return;
            string caption = properties.StringsResource.GetString("ProductName");
            SendOrPostCallback show = state => MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            SynchronizationContext context = SynchronizationContext.Current;
            if (mode == DialogueMode.WarningNonBlocking && context != null) context.Post(show, null);
            else show(null);
        }
    }
}
