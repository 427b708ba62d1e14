/*
 * Custom WinForms and DevExpress controls: an invisible form, a tree list that shifts row content
 * right by DPI-scaled amounts, and owner-drawn, caption-with-picture, link, range and line
 * controls. PaintControl and PaintCheckbox are not windows; they hook an owner control's mouse
 * events, switch between up, focused and pressed within their Bounds, and raise ControlUpdated so
 * the owner can repaint through Paint. ToolTipControl subclasses build their caption control in
 * the virtual InitControls during construction and re-run the layout after each change or resize.
 * Sizes and sprite frames follow the current DPI.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Borderless form with zero opacity and zero size, kept out of the taskbar, so showing it
    /// displays nothing.
    /// </summary>
    [ComVisible(false)]
    class ShadowForm : Form
    {

        public ShadowForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            Opacity = 0;
            this.Size = new Size(0, 0);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Adds the Win32 tool-window extended style (0x80), which also keeps the window
                // out of the Alt+Tab list.
                cp.ExStyle |= 0x80;
                return cp;
            }
        }
    }

    /// <summary>
    /// Tree list whose one change is building its view info from CustomDXTreeListViewInfo, which
    /// moves row content to the right.
    /// </summary>
    [ComVisible(false)]
    public class CustomDXTreeList : TreeList
    {
        public CustomDXTreeList()
        {
        }
        protected override TreeListViewInfo CreateViewInfo()
        {
            return new CustomDXTreeListViewInfo(this);
        }
    }
    [ComVisible(false)]
    public class CustomDXTreeListViewInfo : TreeListViewInfo
    {
        public CustomDXTreeListViewInfo(TreeList treeList)
            : base(treeList)
        {
        }
        /// <summary>
        /// Moves each node's data area right by 4 logical pixels, scaled to the current DPI by
        /// GetSizeFromDpiInt.
        /// </summary>
        protected override Point GetDataBoundsLocation(TreeListNode node, int top)
        {
            Point result = base.GetDataBoundsLocation(node, top);
            result.X = result.X + ObroVik.AddIns.Common.DPIUtils.GetSizeFromDpiInt(4);
            return result;
        }
        /// <summary>
        /// The base computes the indent first; only the check box is then moved 3 scaled pixels
        /// right, keeping its vertical position.
        /// </summary>
        protected override void CalcRowIndentInfo(RowInfo ri)
        {
            base.CalcRowIndentInfo(ri);
            ri.CheckBounds.Location = new Point(ri.CheckBounds.Location.X + ObroVik.AddIns.Common.DPIUtils.GetSizeFromDpiInt(3), ri.CheckBounds.Location.Y);
        }

    }

    /// <summary>
    /// Visual state of a painted control; PaintCheckbox uses it to pick the sprite frame it draws.
    /// </summary>
    enum ControlState { isUp, isFocused, isPressed }
    /// <summary>
    /// Base for controls painted onto an owner control rather than being windows themselves. Bounds
    /// are in the owner's coordinates and drive hit-testing, and Visible, Enabled and State changes
    /// raise ControlUpdated with null event args so the owner knows to repaint.
    /// </summary>
    class PaintControl
    {
        protected Image drawImage;
        protected Rectangle bounds = Rectangle.Empty;

        private Boolean enabled = true;
        private EventHandler controlUpdated;

        private bool visible;

        private ControlState state;


        public event EventHandler ControlUpdated
        {
            // Lock-free subscription: the combined delegate is swapped in with CompareExchange and
            // the step is retried if another thread changed the field in between.
            add { EventHandler handler = this.controlUpdated; EventHandler comparand; do { comparand = handler; EventHandler handler2 = (EventHandler)Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.controlUpdated, handler2, comparand); } while (handler != comparand); }
            remove { EventHandler handler = this.controlUpdated; EventHandler comparand; do { comparand = handler; EventHandler handler2 = (EventHandler)Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.controlUpdated, handler2, comparand); } while (handler != comparand); }
        }

        internal Rectangle Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }
        internal Boolean Visible
        {
            get { return visible; }
            // ControlUpdated is raised only when the value actually changes.
            set { if (visible != value) { visible = value; if (controlUpdated != null) controlUpdated(this, null); } }
        }
        internal Boolean Enabled 
        {
            get { return enabled; }
            // Toggling Enabled also resets the state field to isUp directly, so a control disabled
            // while pressed is not left drawn pressed; only one notification is raised.
            set { if (enabled != value) { enabled = value; state = ControlState.isUp; if (controlUpdated != null) controlUpdated(this, null);} }
        }

        protected ControlState State
        {
            get { return state; }
            // While disabled any requested state is stored as isUp. The change test compares with
            // the requested value, so setting isFocused on a disabled control already at isUp
            // stores isUp again and still raises ControlUpdated.
            set { if (state != value) { state = Enabled ? value : ControlState.isUp; if (controlUpdated != null) controlUpdated(this, null);} }
        }

        /// <summary>
        /// InitImage runs before the owner's events are hooked, so a subclass override sets its
        /// image and bounds first. With a null owner no mouse events are hooked and the state never
        /// changes from user input.
        /// </summary>
        public PaintControl(Control owner)
        {
            InitImage();
            if (owner != null)
            {
                owner.MouseDown += new MouseEventHandler(owner_MouseDown);
                owner.MouseUp += new MouseEventHandler(OnMouseUp);
                owner.MouseMove += new MouseEventHandler(OnMouseMove);
                owner.MouseLeave += new EventHandler(OnMouseLeave);
            }
        }

        protected virtual void InitImage()
        {
        }
        protected void DoControlUpdated()
        {
            if (controlUpdated != null) controlUpdated(this, null);
        }
        /// <summary>
        /// Hover tracking is skipped while pressed, so moving out of Bounds during a press keeps
        /// the pressed look until release.
        /// </summary>
        protected virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (Enabled && Visible && State != ControlState.isPressed)
            {
                if (bounds.Contains(e.Location))
                {
                    State = ControlState.isFocused;
                }
                else
                {
                    State = ControlState.isUp;
                }
            }
        }
        /// <summary>
        /// Leaving the owner returns to isUp, wherever the pointer was pressed.
        /// </summary>
        protected virtual void OnMouseLeave(object sender, EventArgs e)
        {
            State = ControlState.isUp;
        }
        protected virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
            State = ControlState.isUp;
        }

        /// <summary>
        /// Only presses inside Bounds start the pressed state; the release is handled in OnMouseUp.
        /// </summary>
        private void owner_MouseDown(object sender, MouseEventArgs e)
        {
            if (Enabled && Visible && bounds.Contains(e.Location))
            {
                State = ControlState.isPressed;
            }
        }
        /// <summary>
        /// Draws nothing here; subclasses paint into the Graphics the owner passes in.
        /// </summary>
        public virtual void Paint(System.Drawing.Graphics dc)
        {

        }
    }
    /// <summary>
    /// Three-state check box painted from one sprite strip holding up, focused, pressed and
    /// check-mark frames side by side, with the frame size chosen by DPI. It starts Indeterminate.
    /// </summary>
    class PaintCheckbox:PaintControl
    {
        

        private CheckState checkState = CheckState.Indeterminate;
        private Action<CheckState> checkedChanged;
        public event Action<CheckState> CheckedChanged
        {
            add { Action<CheckState> handler = this.checkedChanged; Action<CheckState> comparand; do { comparand = handler; Action<CheckState> handler2 = (Action<CheckState>)Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange<Action<CheckState>>(ref this.checkedChanged, handler2, comparand); } while (handler != comparand); }
            remove { Action<CheckState> handler = this.checkedChanged; Action<CheckState> comparand; do { comparand = handler; Action<CheckState> handler2 = (Action<CheckState>)Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange<Action<CheckState>>(ref this.checkedChanged, handler2, comparand); } while (handler != comparand); }
        }

        internal CheckState Checked
        {
            get { return checkState; }
            // A real change repaints and then raises CheckedChanged; SetCheckState below repaints
            // without raising it.
            set { if (checkState != value) { checkState = value; DoControlUpdated(); DoCheckedChanged(); } }
        }
        private void DoCheckedChanged()
        {
            if (checkedChanged != null)
            {
                checkedChanged(checkState);
            }
        }
        internal void SetCheckState(CheckState state)
        {
            // Assigns even when the value is unchanged and raises only ControlUpdated, never
            // CheckedChanged.
            checkState = state;
            DoControlUpdated();
        }

        internal PaintCheckbox(Control owner) : base(owner){}

        /// <summary>
        /// The size follows the DPI thresholds 192, 144 and 120, falling back to 13x13 below 120;
        /// e.g. DPI 150 gives 20x20. The location stays at 0,0 until the owner assigns Bounds.
        /// </summary>
        protected override void InitImage()
        {
            drawImage = ObroVik.AddIns.Common.DPIImages.exCheckbox;
            if (Common.DPIUtils.DPI >= 192)
                bounds = new Rectangle(0, 0, 26, 26);
            else if (Common.DPIUtils.DPI >= 144)
                bounds = new Rectangle(0, 0, 20, 20);
            else if (Common.DPIUtils.DPI >= 120)
                bounds = new Rectangle(0, 0, 17, 17);
            else
                bounds = new Rectangle(0, 0, 13, 13);
        }
        /// <summary>
        /// A release inside Bounds cycles the value: Indeterminate and Unchecked both go to
        /// Checked, and Checked goes to Unchecked, so clicking never returns to Indeterminate. The
        /// base call then sets the state back to isUp.
        /// </summary>
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (Enabled && Visible && bounds.Contains(e.Location))
            {
                switch (checkState)
                {
                    case CheckState.Indeterminate:
                        Checked = CheckState.Checked;
                        break;
                    case CheckState.Checked:
                        Checked = CheckState.Unchecked;
                        break;
                    case CheckState.Unchecked:
                        Checked = CheckState.Checked;
                        break;
                }
            }
            base.OnMouseUp(sender, e);
        }

        public override void Paint(Graphics dc)
        {
            if (Visible)
            {
                // When disabled, the color matrix scales alpha (Matrix33) to 0.5, so the sprite is
                // drawn half transparent.
                ImageAttributes attr = new ImageAttributes();
                if (!Enabled)
                {
                    ColorMatrix cm = new ColorMatrix();
                    cm.Matrix33 = 0.5f;
                    attr.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                }
                // Each frame is as wide as Bounds with a one-pixel gap between frames; e.g. below
                // 120 DPI the frames start at x 1, 15, 29 and 43, each 13 pixels wide, and at 192
                // DPI at 1, 28, 55 and 82, each 26 wide.
                Rectangle src = Rectangle.Empty;
                switch(State)
                {
                    case ControlState.isUp:
                        if (ObroVik.AddIns.Common.DPIUtils.DPI >= 192)
                            src = Rectangle.FromLTRB(1, 1, 27, 27);
                        else if (ObroVik.AddIns.Common.DPIUtils.DPI >= 144)
                                src = Rectangle.FromLTRB(1, 1, 21, 21);
                        else if (ObroVik.AddIns.Common.DPIUtils.DPI >= 120)
                            src = Rectangle.FromLTRB(1, 1, 18, 18);
                        else
                            src = Rectangle.FromLTRB(1, 1, 14, 14);
						break;
                    case ControlState.isFocused:
                        if (ObroVik.AddIns.Common.DPIUtils.DPI >= 192)
                            src = Rectangle.FromLTRB(28, 1, 54, 27);
                        else if (ObroVik.AddIns.Common.DPIUtils.DPI >= 144)
                            src = Rectangle.FromLTRB(22, 1, 42, 21);
                        else if (ObroVik.AddIns.Common.DPIUtils.DPI >= 120)
                            src = Rectangle.FromLTRB(19, 1, 36, 18);
                        else
                            src = Rectangle.FromLTRB(15, 1, 28, 14);
						break;
                    case ControlState.isPressed:
                        if (ObroVik.AddIns.Common.DPIUtils.DPI >= 192)
                            src = Rectangle.FromLTRB(55, 1, 81, 27);
                        else if (ObroVik.AddIns.Common.DPIUtils.DPI >= 144)
                            src = Rectangle.FromLTRB(43, 1, 63, 21);
                        else if (ObroVik.AddIns.Common.DPIUtils.DPI >= 120)
                            src = Rectangle.FromLTRB(37, 1, 54, 18);
                        else
                            src = Rectangle.FromLTRB(29, 1, 42, 14);
						break;
                }

                // The state frame is drawn first into Bounds; the check mark or indeterminate fill
                // is then drawn over it, and Unchecked shows the frame alone.
                dc.DrawImage(drawImage, bounds, src.Left, src.Top, src.Width, src.Height, GraphicsUnit.Pixel, attr);

                switch (checkState)
                {
                    case CheckState.Checked:
                        if (ObroVik.AddIns.Common.DPIUtils.DPI >= 192)
                            src = Rectangle.FromLTRB(82, 1, 108, 27);
                        else if (ObroVik.AddIns.Common.DPIUtils.DPI >= 144)
                            src = Rectangle.FromLTRB(64, 1, 84, 21);
                        else if (ObroVik.AddIns.Common.DPIUtils.DPI >= 120)
                            src = Rectangle.FromLTRB(55, 1, 72, 18);
                        else
                            src = Rectangle.FromLTRB(43, 1, 56, 14);
                        dc.DrawImage(drawImage, bounds, src.Left, src.Top, src.Width, src.Height, GraphicsUnit.Pixel, attr);
					break;
                    case CheckState.Indeterminate:
                        // Indeterminate is a gray square filling Bounds inset on each side by
                        // Utils.GetDPISize(3); e.g. if that gives 3, 13x13 bounds become a 7x7
                        // square.
                        Color frame = Color.FromArgb(112, 112, 112);
                        Rectangle rc = bounds;
                        int RectEdge = 0;
                        RectEdge = Utils.GetDPISize(3);
                        rc.Inflate(-RectEdge, -RectEdge);
                        SolidBrush brush = new SolidBrush(frame);
                        dc.FillRectangle(brush, rc);
                        brush.Dispose();
						break;
                }
                attr.Dispose();
            }
        }
    }

    /// <summary>
    /// Borderless panel laying out an optional caption control and a PictureTipControl side by
    /// side, aligned left or right and centered vertically. Each child stays in Controls only while
    /// it has content, and layout is recomputed after property changes and resizes.
    /// </summary>
    [ComVisible(false)]
    public class ToolTipControl : PanelControl
    {
        private Font captionFont = null;
        private Image toolTipImage = null;
        private PictureTipControl toolTip = null;
        private ToolTipController toolTipController = null;
        private Image screenTipImage = null;
        /// <summary>
        /// Read from Utils.DPI after InitControls; UpdateControls scales the caption width by it.
        /// </summary>
        private int dpi = 96;

        protected Control advControl;
        private bool alignLeft = true;

        /// <summary>
        /// InitControls is virtual and runs from this constructor, so a subclass creates its own
        /// caption control here.
        /// </summary>
        public ToolTipControl()
        {
            this.BorderStyle = BorderStyles.NoBorder;
            toolTip = new PictureTipControl();
            InitControls();
            dpi = Utils.DPI;
        }
        protected virtual void InitControls()
        {
            advControl = new Control();
        }

        /// <summary>
        /// The caption is placed first and the picture beside it, offset by the caption's
        /// DPI-scaled width plus 4. E.g. at 144 DPI a 60-pixel caption counts as 90, so barWidth is
        /// 94: left-aligned, the picture starts 94 pixels in; right-aligned, the caption starts at
        /// Right - 92 and the picture ends at Right - 96. A caption without a parent takes no
        /// space.
        /// </summary>
        protected void UpdateControls()
        {
            Rectangle r = this.ClientRectangle;
            int barWidth = 0;
            if (advControl.Parent != null)
            {
                int wid = advControl.Width;
                if (dpi > 96)
                {
                    wid = (int)Math.Round(wid * (dpi / 96.0F));
                }

                
                if (alignLeft)
                    advControl.Location = new Point(r.Left, (r.Height - advControl.Height) / 2);
                else
                    advControl.Location = new Point(r.Right - wid - 2, (r.Height - advControl.Height) / 2);
                barWidth = wid + 4;
            }
            if (toolTip != null)
            {
                if (alignLeft)
                    toolTip.Location = new Point(r.Left + barWidth, (r.Height - toolTip.Height) / 2);
                else
                    toolTip.Location = new Point(r.Right - toolTip.Width - barWidth - 2, (r.Height - toolTip.Height) / 2);
            }
        }
        /// <summary>
        /// Hides the base Enabled: the setter passes the value to the child controls only and
        /// leaves the panel's own flag, which the getter returns, as it was.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                foreach (Control ctrl in this.Controls)
                    ctrl.Enabled = value;
            }
        }

        public virtual String CaptionText
        {
            get 
            { 
                return advControl.Text; 
            }
            set 
            {
                // An empty or null caption removes the caption control, so layout leaves no gap
                // for it.
                if (advControl.Text != value)
                {
                    if (String.IsNullOrEmpty(value))
                    {
                        advControl.Text = value;
                        this.Controls.Remove(advControl);
                    }
                    else
                    {
                        advControl.Text = value;
                        if (advControl.Parent == null)
                            this.Controls.Add(advControl);
                    }
                    UpdateControls();
                }
            }
        }
        /// <summary>
        /// Recomputes the layout on every assignment, even when the value is unchanged.
        /// </summary>
        public bool AlignLeft
        {
            get
            {
                return alignLeft;
            }
            set
            {
                alignLeft = value;
                UpdateControls();
            }
        }

        public Font CaptionFont
        {
            get { return captionFont; }
            // The font is stored as given and the caption receives a new copy; a null font is
            // stored but leaves the caption's font as it was.
            set { captionFont = value; if (advControl != null && value != null) { advControl.Font = new Font(value, value.Style); UpdateControls(); } }
        }
        public Image ToolTipImage
        {
            get { return toolTipImage; }
            set 
            {
                // Assigning the image that is already set leaves it unchanged; a null image
                // removes the picture from the panel.
                if (toolTipImage != value)
                {
                    toolTipImage = value;
                    toolTip.Picture = toolTipImage;
                    if (toolTipImage == null)
                        this.Controls.Remove(toolTip);
                    else if (toolTip.Parent == null)
                        this.Controls.Add(toolTip);
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// A changed image is passed to Utils.SetImageToolTip with the picture control; the layout
        /// is not recomputed.
        /// </summary>
        public Image ScreenTipImage
        {
            get { return screenTipImage; }
            set 
            {
                if (screenTipImage != value)
                {
                    screenTipImage = value;
                    Utils.SetImageToolTip(toolTip, screenTipImage);
                }
            }
        }
        /// <summary>
        /// The controller is handed to the picture control, not to the panel or its caption.
        /// </summary>
        public ToolTipController ToolTipController
        {
            set
            {
                toolTipController = value;
                toolTip.ToolTipController = toolTipController;
            }
            get
            {
                return toolTipController;
            }
        }

        /// <summary>
        /// Keeps the children centered and aligned as the panel size changes.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateControls();
        }

	}
    /// <summary>
    /// Panel whose caption is a HyperLinkControl that opens LinkUrl when clicked.
    /// </summary>
    [ComVisible(false)]
    public class HyperLinkToolTip : ToolTipControl
    {
        private Uri linkUrl = null;
        public HyperLinkToolTip() : base() 
        {
            advControl = new HyperLinkControl();
        }
        
        protected override void InitControls()
        {
            advControl = new HyperLinkControl();
        }

        /// <summary>
        /// The URL is copied to the caption as well, which shows its hover styling only while a
        /// link is set.
        /// </summary>
        public Uri LinkUrl
        {
            get{return linkUrl;}
            set
            {
                if (linkUrl != value)
                {
                    linkUrl = value;
                    ((HyperLinkControl)advControl).Link = linkUrl;
                    UpdateControls();
                }
            }
        }
        public override String CaptionText
        {
            set
            {
                // The click handler is attached once for a non-empty caption; changing to an
                // empty caption detaches it.
                if (advControl.Text != value)
                {
                    if (String.IsNullOrEmpty(value))
                    {
                        advControl.Text = value;
                        this.Controls.Remove(advControl);
                        advControl.Click -= OnLinkLabelClick;
                    }
                    else
                    {
                        advControl.Text = value;
                        ((HyperLinkControl)advControl).Link = linkUrl;
                        // Unsubscribing before subscribing means repeated non-empty captions leave
                        // a single handler; removing one that isn't attached has no effect.
                        advControl.Click -= OnLinkLabelClick;
                        advControl.Click += OnLinkLabelClick;
                        if (advControl.Parent == null)
                            this.Controls.Add(advControl);
                    }
                    UpdateControls();
                }
            }
            get
            {
                return base.CaptionText;
            }
        }

        /// <summary>
        /// Starts the URL through the shell, which opens it with the system's default handler; a
        /// null link does nothing.
        /// </summary>
        private void OnLinkLabelClick(object sender, EventArgs e)
        {
            if (linkUrl != null)
            {
                System.Diagnostics.Process.Start(linkUrl.ToString());
            }
        }

    }
    /// <summary>
    /// Panel whose caption is a CheckEdit; the editor's changes are re-raised as CheckedChanged
    /// with this panel as sender and the new value.
    /// </summary>
    [ComVisible(false)]
    public class CheckEditToolTip : ToolTipControl
    {
        private Action<object, Boolean> checkedChanged;
        private CheckStyles checkStyle = (CheckStyles)(-2);

        public CheckEditToolTip() : base() { }
         
        /// <summary>
        /// Runs from the base constructor, before any subscriber can attach to CheckedChanged, so
        /// setting Checked to false here reaches no outside handler.
        /// </summary>
        protected override void InitControls()
        {
            advControl = new CheckEdit();
            ((CheckEdit)advControl).CheckedChanged += OnCheckedChanged;
            ((CheckEdit)advControl).Properties.AutoWidth = true;
            ((CheckEdit)advControl).Checked = false;
        }

        public CheckStyles CheckStyle
        {
            get { return checkStyle; }
            set
            {
                if (advControl != null)
                {
                    checkStyle = value;
                    ((CheckEdit)advControl).Properties.CheckStyle = value;
                }
            }
        }
        public event Action<object, Boolean> CheckedChanged
        {
            add { Action<object, Boolean> handler = this.checkedChanged; Action<object, Boolean> comparand; do { comparand = handler; Action<object, Boolean> handler2 = (Action<object, Boolean>)Delegate.Combine(comparand, value); handler = System.Threading.Interlocked.CompareExchange<Action<object, Boolean>>(ref this.checkedChanged, handler2, comparand); } while (handler != comparand); }
            remove { Action<object, Boolean> handler = this.checkedChanged; Action<object, Boolean> comparand; do { comparand = handler; Action<object, Boolean> handler2 = (Action<object, Boolean>)Delegate.Remove(comparand, value); handler = System.Threading.Interlocked.CompareExchange<Action<object, Boolean>>(ref this.checkedChanged, handler2, comparand); } while (handler != comparand); }
        }
        /// <summary>
        /// Reads and writes go straight to the CheckEdit; when the editor raises its
        /// CheckedChanged, this panel's event follows through OnCheckedChanged.
        /// </summary>
        public Boolean Checked
        {
            get
            {
                if (advControl != null)
                    return ((CheckEdit)advControl).Checked;
                else
                    return false;
            }
            set
            {
                if (advControl != null)
                    ((CheckEdit)advControl).Checked = value;
            }
        }

        /// <summary>
        /// Sends the current value read from the editor, not anything from the event args.
        /// </summary>
        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (checkedChanged!=null)
            {
                checkedChanged(this, Checked);
            }
        }
	}

    /// <summary>
    /// Label that, while Link is set, shows a hand cursor, a fixed link color and underlining on
    /// hover, and restores them when the mouse leaves.
    /// </summary>
    [ComVisible(false), ToolboxItem(false)]
    public class HyperLinkControl : LabelControl
    {
        private Color fontColor = System.Drawing.SystemColors.ControlText;
        public Uri Link { get; set; }
        public HyperLinkControl() : base()
        {
            Link = null;
            AutoSize = true;
            UseMnemonic = false;
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            if (Link != null)
            {
                this.Cursor = Cursors.Hand;
                // The current color is saved before the link color is applied, so OnMouseLeave can
                // restore it.
                fontColor = ForeColor;
                ForeColor = System.Drawing.Color.FromArgb(31, 71, 163);
                // Each hover builds a new Font with Underline added; leaving clears only that flag
                // with a bitwise mask, keeping the other styles.
                this.Font = new Font(this.Font, this.Font.Style | System.Drawing.FontStyle.Underline);
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            if (Link != null)
            {
                this.Cursor = Cursors.Default;
                ForeColor = fontColor;
                this.Font = new Font(this.Font, this.Font.Style & ~System.Drawing.FontStyle.Underline);
            }
        }

    }
    /// <summary>
    /// Button base used to show a picture; it starts at 0x0, and OnPaint doesn't call the base, so
    /// only the picture is drawn.
    /// </summary>
    [ComVisible(false), ToolboxItem(false)]
    public class PictureTipControl : BaseButton
    {
        Image picture;

        public Image Picture
        {
            get { return picture; }
            // The control is sized to the picture, capped at 32x32, and the image is drawn
            // unscaled from the top-left corner. A null picture gives an empty size.
            set { if (picture != value) { picture = value; Size picsize = picture == null ? Size.Empty : picture.Size; if (picsize.Width > 32) { picsize.Width = 32; } if (picsize.Height > 32) { picsize.Height = 32; } this.Size = picsize; this.Invalidate(false); } }
        }

        public PictureTipControl() {Size = new Size(0, 0);}
        protected override void OnPaint(PaintEventArgs e)
        {
            if (picture != null)
                e.Graphics.DrawImage(picture, 0, 0);
        }
    }
    /// <summary>
    /// Button editor holding a range address as text; AddressChanged becomes true once the text
    /// differs from the last known address, and nothing in this class sets it back.
    /// </summary>
    [ComVisible(false)]
    public class SelectRangeButtonEdit : ButtonEdit
    {
        [Browsable(false)]
        public Boolean AddressChanged { get; private set; }
        [Browsable(false)]
        public string RangeAddress 
        {
            get { return rangeAddress; }
            // Text is assigned after the field, so the TextChanged it raises finds them equal for
            // a non-null address and does not set AddressChanged.
            set { rangeAddress = value; Text = rangeAddress; } 
        }
        private string rangeAddress = String.Empty;
        public SelectRangeButtonEdit() : base() 
        {
            AddressChanged = false;
            this.TextChanged += OnTextChanged;
        }

        /// <summary>
        /// Every text change becomes the new address; e.g. typing a different address sets
        /// AddressChanged and stores the typed text.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (Text != rangeAddress)
            {
                AddressChanged = true;
            }
            rangeAddress = Text;
        }


    }
    /// <summary>
    /// Paints a horizontal line in LineColor across the full width at half the height, with the
    /// default one-pixel pen; base painting is skipped.
    /// </summary>
    public class LineControl : BaseButton
    {
        private Color lineColor = System.Drawing.SystemColors.ControlLight;
        public LineControl():base(){}

        public Color LineColor
        {
            get { return lineColor; }
            // Requests a repaint of this control on each assignment, without invalidating child
            // controls.
            set { lineColor = value; Invalidate(false); }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Pen p = new Pen(LineColor);
            int y = Height / 2;
            e.Graphics.DrawLine(p, 0, y, Width, y);
            p.Dispose();
        }
    }
}
