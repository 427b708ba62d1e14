/*
 * A base wizard page that draws a step indicator and gives a host wizard default answers for its
 * buttons, captions and checks, which subclasses override. The constructor that takes a wizard and
 * tab id builds the StepsPainter from that wizard's steps, and OnPaint hands painting to it
 * outside design mode. DPI reads the global value until it is set; setting it refreshes the
 * painter, calls OnDPIChanged and repaints.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [ToolboxItem(false)]
    public class CustomTab : UserControl
    {
        internal ObroVik.AddIns.Common.StepsPainter StepsPainter;
        protected CwwWizard owner = null;
        private System.ComponentModel.IContainer components;

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int DPI
        {
            get 
            {
                // -1 means no DPI has been set, so the global DPIUtils.DPI value is converted to
                // int and returned; once a value is set, it is returned as is.
                if (dpi == -1)
                    return Convert.ToInt32(ObroVik.AddIns.Common.DPIUtils.DPI);

                return dpi;
            }
            set
            {
                // Returning early on an equal value avoids a needless painter update, hook call
                // and repaint.
                if (dpi == value)
                    return;

                dpi = value;

                // StepsPainter is null for a tab built with the parameterless constructor, so the
                // painter is only updated when one exists.
                if (StepsPainter != null)
                    StepsPainter.UpdateDPI();

                // The hook runs after the field is updated, so overrides that read DPI see the new
                // value.
                OnDPIChanged();
                this.Invalidate();
            }
        }
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public float DPIFactor
        {
            get
            {
                return dpiFactor;
            }

            set
            {
                if (dpiFactor == value)
                    return;

                // Only the field is stored; unlike DPI, no repaint or hook follows.
                dpiFactor = value;
            }
        }

        private int dpi = -1;
        private float dpiFactor = 1.000f;
        public CustomTab()
        {
            InitializeComponent();
            // ResizeRedraw repaints the whole control on every resize, so the step indicator is
            // redrawn at the new size.
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public virtual void OnDPIChanged()
        {

        }

        public CustomTab(CwwWizard wizard, WizardTabId wizardTabId)
            : this()
        {
            owner = wizard;
            Id = wizardTabId;
            // The painter gets this control, the step matching this tab's id from owner.Step, and
            // the wizard's full step list.
            this.StepsPainter = new ObroVik.AddIns.Common.StepsPainter(this, owner.Step(wizardTabId), owner.Steps, true);
        }

        internal virtual void Initialize()
        {
        }

        /// <summary>
        /// By default a page always passes validation.
        /// </summary>
        internal virtual bool Validate()
        {
            return true;
        }

        internal virtual bool IsPopupActive()
        {
            return false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // In the designer there is no owning wizard, so step painting runs only at run time.
            if (!this.DesignMode)
                this.StepsPainter.OnPaint(e);
        }

        [ToolboxItem(false)]
        public WizardTabId Id { get; set; }
        public virtual bool SelectionManagerEnabled
        {
            get { return true; }
        }
        public virtual string CaptionBackButton
        {
            get { return Localization.ui.btnBack; }
        }
        public virtual string CaptionNextButton
        {
            get { return Localization.ui.btnNext; }
        }
        public virtual string CaptionCancelButton
        {
            get { return Localization.ui.btnCancel; }
        }
        public virtual bool BackButtonVisible
        {
            get { return true; }
        }
        public virtual bool NextButtonVisible
        {
            get { return true; }
        }
        public virtual bool CancelButtonVisible
        {
            get { return true; }
        }
        public virtual bool BarVisible
        {
            get { return true; }
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so it can be null here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = Color.FromArgb(250, 250, 250);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "CustomTab";
            this.Size = new Size(606, 427);
            this.ResumeLayout(false);
        }
    }
}
