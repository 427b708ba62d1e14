using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ObroVik.AddIns.Templates
{
    public delegate void ProgressMethod(ProgressValueArgs e);

    /// <summary>
    /// What a job and its progress dialog share: the job sets the text and the position, the
    /// dialog's Cancel button sets Cancel, which the job checks.
    /// </summary>
    [ComVisible(false)]
    public class ProgressValueArgs
    {
        private volatile bool cancel;
        private volatile string text;
        private int maxValue, pos;

        public object DataObj { get; internal set; }
        public bool Cancel { get { return this.cancel; } set { this.cancel = value; } }
        public string Text { get { return this.text; } set { this.text = value; } }
        public int MaxValue { get { return this.maxValue; } set { this.maxValue = value; } }
        public int position { get { return this.pos; } }

        public void UpdatePosition()
        {
            Interlocked.Increment(ref this.pos);
        }

        public void UpdatePosition(int newPosition)
        {
            this.pos = newPosition;
        }
    }

    /// <summary>
    /// Runs a job on a worker thread behind a modal dialog that shows its progress and can cancel it.
    /// </summary>
    [ComVisible(false)]
    public class ProgressForm : Form
    {
        /// <summary>
        /// The dialog's caption, unless the call names another.
        /// </summary>
        public static string Caption;

        /// <summary>
        /// Set once the dialog is up (at once when no dialog is shown), so a job may wait for it.
        /// </summary>
        public static readonly ManualResetEvent DialogShown = new ManualResetEvent(false);

        private readonly ProgressValueArgs args;
        private readonly Label label = new Label();
        private readonly ProgressBar bar = new ProgressBar();
        private readonly Button cancelButton = new Button();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private bool finished;

        /// <summary>
        /// Runs the job with the data object and returns OK, or Cancel when the user cancelled it.
        /// Without showDialog the job runs at once on this thread. An exception of the job is
        /// thrown again here.
        /// </summary>
        public static DialogResult DialogExecuteThread(ProgressMethod method, bool showDialog, object dataObj = null, string caption = null)
        {
            ProgressValueArgs e = new ProgressValueArgs { DataObj = dataObj };
            DialogShown.Reset();
            if (!showDialog)
            {
                DialogShown.Set();
                method(e);
            }
            else
            {
                Exception error = null;
                using (ProgressForm form = new ProgressForm(e, caption ?? Caption))
                {
                    form.Shown += delegate
                    {
                        Thread worker = new Thread(() =>
                        {
                            try { method(e); }
                            catch (Exception ex) { error = ex; }
                            form.BeginInvoke(new MethodInvoker(form.finish));
                        });
                        worker.IsBackground = true;
                        worker.Start();
                        DialogShown.Set();
                    };
                    form.ShowDialog();
                }
                if (error != null)
                    ExceptionDispatchInfo.Capture(error).Throw();
            }
            return e.Cancel ? DialogResult.Cancel : DialogResult.OK;
        }

        private ProgressForm(ProgressValueArgs args, string caption)
        {
            this.args = args;
            this.Text = caption;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
            this.ClientSize = new Size(380, 110);
            this.label.SetBounds(12, 12, 356, 20);
            this.bar.SetBounds(12, 38, 356, 20);
            this.cancelButton.SetBounds(293, 72, 75, 25);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += delegate { this.cancelJob(); };
            this.Controls.AddRange(new Control[] { this.label, this.bar, this.cancelButton });
            this.timer.Interval = 100;
            this.timer.Tick += delegate { this.showProgress(); };
            this.timer.Start();
        }

        private void showProgress()
        {
            this.label.Text = this.args.Text;
            this.bar.Maximum = Math.Max(1, this.args.MaxValue);
            this.bar.Value = Math.Max(0, Math.Min(this.args.position, this.bar.Maximum));
        }

        private void cancelJob()
        {
            this.args.Cancel = true;
            this.cancelButton.Enabled = false;
        }

        private void finish()
        {
            this.finished = true;
            this.timer.Stop();
            this.Close();
        }

        /// <summary>
        /// Closing the window while the job runs cancels the job; the dialog closes when it stops.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!this.finished)
            {
                e.Cancel = true;
                this.cancelJob();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
