/*
 * Builds the About window as an auto-sized dialog whose controls stack top to bottom in one panel.
 * The protected constructor adds the product name, licence state, three links and a Close button,
 * and trialForm reuses it with the product name as its caption. The public constructors call it
 * first, then put a version label right after the name and may center the window on a given
 * control when it loads.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.AddIns.Templates
{
    /// <summary>The product's About window: name, version, licence state and links.</summary>
    internal class aboutForm : Form
    {
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };

        internal aboutForm(RegistratorInfo info) : this(info, (Control)null)
        {
        }

        /// <summary>Centered on centerInControl when one is given, else on the screen.</summary>
        internal aboutForm(RegistratorInfo info, Control centerInControl) : this(info, "About " + info.ProductName)
        {
            // The base constructor has already added the name at index 0, so the version label is
            // appended last and then moved to index 1, just above the licence state.
            panel.Controls.SetChildIndex(AddLabel("Version " + info.ProductVersion, false), 1);
            if (centerInControl != null)
            {
                StartPosition = FormStartPosition.Manual;
                Load += (s, e) =>
                {
                    Rectangle r = centerInControl.RectangleToScreen(centerInControl.ClientRectangle);
                    // For example, a control at left 100 and 800 wide with a form 300 wide gives
                    // left 100 + (800 - 300) / 2 = 350.
                    Location = new Point(r.Left + (r.Width - Width) / 2, r.Top + (r.Height - Height) / 2);
                };
            }
        }

        protected aboutForm(RegistratorInfo info, string caption)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(panel);
            AddLabel(info.ProductName, true);
            AddLabel(info.LicenceState, true);
            AddLink("Product page", info.SiteUrl);
            AddLink("Buy now", info.BuyUrl);
            AddLink("Contact support", info.SupportMail);
            Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            panel.Controls.Add(close);
            // Enter and Escape both close the window with DialogResult.Cancel.
            AcceptButton = CancelButton = close;
        }

        protected Label AddLabel(string text, bool bold)
        {
            Label label = new Label { Text = text, AutoSize = true, Margin = new Padding(3, 3, 3, 6) };
            if (bold) label.Font = new Font(label.Font, FontStyle.Bold);
            panel.Controls.Add(label);
            return label;
        }

        private void AddLink(string text, string target)
        {
            LinkLabel link = new LinkLabel { Text = text, AutoSize = true };
            // Each link captures its own target string and starts whatever it holds.
            link.LinkClicked += (s, e) => Process.Start(target);
            panel.Controls.Add(link);
        }
    }
}
