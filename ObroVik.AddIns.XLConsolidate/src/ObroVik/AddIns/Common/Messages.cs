using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// The add-in's message boxes. The icon is the caller's window icon; a plain message box shows
    /// its standard symbol instead.
    /// </summary>
    [ComVisible(false)]
    public static class Messages
    {
        public static void ShowWarning(Icon icon, string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowMessage(Icon icon, string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static void ShowInformation(IWin32Window owner, Icon icon, string text, string caption)
        {
            MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult ShowQuestion(Icon icon, string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons, MessageBoxIcon.Question);
        }
    }
}
