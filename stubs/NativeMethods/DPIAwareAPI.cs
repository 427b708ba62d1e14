// Stands in for the Windows API wrapper for per-thread DPI awareness (user32
// SetThreadDpiAwarenessContext). Mono runs every window at the system DPI, so there is no
// awareness to switch: a dialog is shown as it is.
using System.Windows.Forms;

namespace ObroVik.NativeMethods
{
    public static class DPIAwareAPI
    {
        public enum DPIAwarenessContext
        {
            DPI_AWARENESS_CONTEXT_SYSTEM_AWARE = -2,
        }

        /// <summary>Shows the dialog in the given DPI awareness context.</summary>
        public static DialogResult ShowDialogEx(this CommonDialog dialog, DPIAwarenessContext context)
        {
            return dialog.ShowDialog();
        }
    }
}
