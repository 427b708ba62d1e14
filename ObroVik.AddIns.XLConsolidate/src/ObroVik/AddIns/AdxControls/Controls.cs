/*
 * Styled WinForms controls that share one palette and font from AdxStyle, each setting that font
 * in its constructor and changing its look when its type property is set. Button and InfoTip take
 * their pictures from sprite sets at the DPI that DPIUtils reads once and keeps. Label wraps its
 * text to a width it is given. ComboBox keeps its own item list and copies it into the shown list
 * when an index is set. InfoTip keeps itself beside a bound control and shows a picture popup
 * while the mouse is over it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.AdxControls
{
  public enum ButtonType { Normal, Standard, Primary }
  public enum PanelType { Background, Content, Caption, Header, Primary, Panel3D }
  public enum LabelType { Normal, Caption, Header, HeaderLabel, FieldLabel, Description, Hint, CUHint, CUInstruction }
  public enum InfoTipType { Info, Information }
  public enum TextBoxErrorMode { None }

  /// <summary>
  /// Palette shared by the controls of this namespace.
  /// </summary>
  static class AdxStyle
  {
    /// <summary>
    /// Background for every PanelType except Content.
    /// </summary>
    internal static readonly Color Back = Color.FromArgb(250, 250, 250);
    /// <summary>
    /// Fill of Primary buttons, with white text.
    /// </summary>
    internal static readonly Color Accent = Color.FromArgb(33, 115, 70);
    /// <summary>
    /// Text colour of Hint, CUHint and Description labels.
    /// </summary>
    internal static readonly Color Hint = Color.FromArgb(110, 110, 110);
    /// <summary>
    /// Segoe UI where it is installed, else Arial, whose widths are close to it (the designer
    /// layouts are measured with Segoe UI).
    /// </summary>
    internal static readonly Font Font = new Font(Array.Exists(FontFamily.Families, f => f.Name == "Segoe UI") ? "Segoe UI" : "Arial", 9F);
  }

  /// <summary>
  /// A push button; a Primary one is drawn in the accent colour. ImageSprite (picked by DPI) takes
  /// the place of Image.
  /// </summary>
  [ToolboxItem(false)]
  public class Button : System.Windows.Forms.Button
  {
    private ButtonType buttonType = ButtonType.Normal;
    private SpriteSet imageSprite;
    private ToolTip toolTip;

    public Button()
    {
      Font = AdxStyle.Font;
    }

    public int Badge { get; set; }
    public Image BadgeImage { get; set; }
    public Padding BadgePaddings { get; set; }
    public Image DisabledBadgeImage { get; set; }
    public Image DisabledImage { get; set; }
    public SpriteSet DisabledImageSprite { get; set; }
    public bool DisableTableStyle { get; set; }
    public bool WithArrow { get; set; }

    /// <summary>
    /// Only Primary changes the look, making the button flat with the accent fill; setting another
    /// type afterwards leaves those colours in place.
    /// </summary>
    public ButtonType ButtonType
    {
      get { return buttonType; }
      set
      {
        buttonType = value;
        if (value == ButtonType.Primary)
        {
          FlatStyle = FlatStyle.Flat;
          BackColor = AdxStyle.Accent;
          ForeColor = Color.White;
        }
      }
    }

    public SpriteSet ImageSprite
    {
      get { return imageSprite; }
      set
      {
        imageSprite = value;
        // The picture is taken once, at the DPI DPIUtils read first; a null sprite leaves the
        // current Image as it is.
        if (value != null) Image = value.GetImage(DPIUtils.DPI);
      }
    }

    public void SetTooltip(string text)
    {
      // One ToolTip is made on the first call and reused after, so repeated calls replace the
      // text; Dispose frees it with the button.
      if (toolTip == null) toolTip = new ToolTip();
      toolTip.SetToolTip(this, text);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && toolTip != null) toolTip.Dispose();
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// A plain panel; PanelType only picks its background.
  /// </summary>
  [ToolboxItem(false)]
  public class Panel : System.Windows.Forms.Panel
  {
    private PanelType panelType;

    public PanelType PanelType
    {
      get { return panelType; }
      set
      {
        panelType = value;
        // Content lets the parent show through; Background, Caption, Header, Primary and Panel3D
        // all get AdxStyle.Back.
        BackColor = value == PanelType.Content ? Color.Transparent : AdxStyle.Back;
      }
    }
  }

  /// <summary>
  /// A label whose LabelType sets its font and colour.
  /// </summary>
  [ToolboxItem(false)]
  public class Label : System.Windows.Forms.Label
  {
    private LabelType labelType;

    public Label()
    {
      Font = AdxStyle.Font;
    }

    public LabelType LabelType
    {
      get { return labelType; }
      set
      {
        labelType = value;
        // Header kinds get a bold copy of the shared font, hint kinds the grey colour, and other
        // kinds change nothing, so going back to Normal keeps an earlier bold font or grey colour.
        switch (value)
        {
          case LabelType.Header:
          case LabelType.HeaderLabel:
          case LabelType.CUInstruction:
            Font = new Font(AdxStyle.Font, FontStyle.Bold);
            break;
          case LabelType.Hint:
          case LabelType.CUHint:
          case LabelType.Description:
            ForeColor = AdxStyle.Hint;
            break;
        }
      }
    }

    /// <summary>
    /// GrowOnly keeps the width the label is given and wraps its text to it, growing in height.
    /// </summary>
    public AutoSizeMode AutoSizeMode { get; set; }

    /// <summary>
    /// This hides the base Size, so only code holding a Label-typed reference reaches the
    /// MaximumSize step; setting Size through a Control reference skips it.
    /// </summary>
    public new Size Size
    {
      get { return base.Size; }
      set
      {
        base.Size = value;
        // A height of 0 leaves the height unbounded, so only the width is capped: a Size of 200x20
        // gives MaximumSize 200x0.
        if (AutoSizeMode == AutoSizeMode.GrowOnly) MaximumSize = new Size(value.Width, 0);
      }
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
      if (MaximumSize.Width <= 0) return base.GetPreferredSize(proposedSize);
      // The text is measured with word wrap at the width inside the padding and no height limit;
      // with width 200 and padding 3 a side it is measured at 194, and a 150x45 result gives
      // 156x51.
      Size text = TextRenderer.MeasureText(Text, Font, new Size(MaximumSize.Width - Padding.Horizontal, int.MaxValue), TextFormatFlags.WordBreak);
      return new Size(Math.Min(text.Width + Padding.Horizontal, MaximumSize.Width), text.Height + Padding.Vertical);
    }
  }

  [ToolboxItem(false)]
  public class CheckBox : System.Windows.Forms.CheckBox
  {
    public CheckBox() { Font = AdxStyle.Font; }
    public bool UseDefaultStyle { get; set; }
  }

  [ToolboxItem(false)]
  public class RadioButton : System.Windows.Forms.RadioButton
  {
    public RadioButton() { Font = AdxStyle.Font; }
    public bool UseDefaultStyle { get; set; }
  }

  /// <summary>
  /// A drop-down list over an Items list of objects (shown by ToString); Value is the selected
  /// item.
  /// </summary>
  [ToolboxItem(false)]
  public class ComboBox : System.Windows.Forms.ComboBox
  {
    private List<object> items = new List<object>();

    public ComboBox()
    {
      Font = AdxStyle.Font;
      // The list style lets the user only pick from the list, not type.
      DropDownStyle = ComboBoxStyle.DropDownList;
    }

    public bool AllowOnlyNumbers { get; set; }
    public bool AllowPopupWhenTextChanged { get; set; }
    public bool AutoResetErrorMode { get; set; }
    public TextBoxErrorMode ErrorMode { get; set; }
    public bool IsDropDown { get; set; }
    public bool IsSymbolsTyping { get; set; }
    /// <summary>
    /// Values below 1 become 1, so 0 or -4 give a one-item-high drop-down.
    /// </summary>
    public int MaxPopupItemsCount { get { return MaxDropDownItems; } set { MaxDropDownItems = Math.Max(1, value); } }
    public char PasswordChar { get; set; }
    public string Placeholder { get; set; }
    public bool ShowDropButton { get; set; }
    public bool UseDefaultStyle { get; set; }

    public new List<object> Items
    {
      get { return items; }
      // A null list is replaced by an empty one, so items is never null.
      set { items = value ?? new List<object>(); }
    }

    /// <summary>
    /// The list shown is refreshed from Items whenever an index is set, so Items may be changed
    /// freely before.
    /// </summary>
    public override int SelectedIndex
    {
      get { return base.SelectedIndex; }
      set
      {
        // The shown list is copied again only when the counts differ, so replacing an item while
        // the count stays the same keeps the old entry on screen.
        if (base.Items.Count != items.Count)
        {
          base.Items.Clear();
          base.Items.AddRange(items.ToArray());
        }
        // An index at or past the count clears the selection; 5 with three items gives -1.
        base.SelectedIndex = value < items.Count ? value : -1;
      }
    }

    public object Value
    {
      get { return SelectedItem; }
      set
      {
        // IndexOf matches by Equals and takes the first match; a value not in Items leaves the
        // selection unchanged.
        int index = items.IndexOf(value);
        if (index >= 0) SelectedIndex = index;
      }
    }
  }

  /// <summary>
  /// A small "i" sign beside a control; hovering it shows its SuperTip picture (the sprite for the
  /// screen DPI, else SuperTipImage) in a popup.
  /// </summary>
  [ToolboxItem(false)]
  public class InfoTip : Control
  {
    /// <summary>
    /// The hover window, which exists only between mouse enter and leave.
    /// </summary>
    private Form popup;

    public InfoTip()
    {
      // User painting with a transparent back colour lets OnPaint draw the sign over whatever the
      // parent shows.
      SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
      BackColor = Color.Transparent;
      Size = new Size(16, 16);
    }

    private Control bindControl;

    /// <summary>
    /// The control the sign explains; the sign keeps itself just after that control's right edge.
    /// </summary>
    public Control BindControl
    {
      get { return bindControl; }
      set
      {
        // The handlers are unhooked from the old control before hooking the new one, so a replaced
        // control no longer moves the sign and setting the same control twice does not subscribe
        // it twice.
        if (bindControl != null) { bindControl.LocationChanged -= onBindControlMoved; bindControl.SizeChanged -= onBindControlMoved; bindControl.VisibleChanged -= onBindControlMoved; }
        bindControl = value;
        if (bindControl != null) { bindControl.LocationChanged += onBindControlMoved; bindControl.SizeChanged += onBindControlMoved; bindControl.VisibleChanged += onBindControlMoved; }
      }
    }

    private void onBindControlMoved(object sender, EventArgs e)
    {
      // Both positions are in the parent's coordinates, so the sign moves only when it shares the
      // bound control's parent; it also waits until that control next moves, resizes or changes
      // visibility.
      if (bindControl.Parent != Parent) return;
      // A control with Right 200, Top 10 and Height 24, beside a sign 16 high, puts the sign at
      // (201, 14).
      Location = new Point(bindControl.Right + 1, bindControl.Top + (bindControl.Height - Height) / 2);
    }

    public InfoTipType InfoTipType { get; set; }
    public Image SuperTipImage { get; set; }
    public SpriteSet SuperTipImageSprite { get; set; }

    protected override void OnPaint(PaintEventArgs e)
    {
      var g = e.Graphics;
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
      // One less than the smaller side keeps the circle inside the control's pixels; 16x16 gives
      // 15.
      int d = Math.Min(Width, Height) - 1;
      using (var brush = new SolidBrush(Color.FromArgb(70, 130, 200)))
        g.FillEllipse(brush, 0, 0, d, d);
      // The letter is 45% of the circle, at least 6 points: 15 gives 6.75.
      using (var font = new Font(AdxStyle.Font.FontFamily, Math.Max(6f, d * 0.45f), FontStyle.Bold))
      using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
        g.DrawString("i", font, Brushes.White, new RectangleF(0, 0, d, d), format);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      // The DPI sprite wins over SuperTipImage; with neither set, no popup is shown.
      Image image = SuperTipImageSprite != null ? SuperTipImageSprite.GetImage(DPIUtils.DPI) : SuperTipImage;
      if (image == null) return;
      // The borderless topmost window is sized to the picture plus a one-pixel white frame from
      // its padding and opens at the sign's lower right corner on screen.
      popup = new Form
      {
        FormBorderStyle = FormBorderStyle.None,
        ShowInTaskbar = false,
        StartPosition = FormStartPosition.Manual,
        BackColor = Color.White,
        Padding = new Padding(1),
        ClientSize = new Size(image.Width + 2, image.Height + 2),
        Location = PointToScreen(new Point(Width, Height)),
        TopMost = true,
      };
      popup.Controls.Add(new PictureBox { Image = image, Dock = DockStyle.Fill });
      popup.Show();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      // Disposing the form closes it; clearing the field keeps a later leave from disposing it
      // twice.
      if (popup != null) popup.Dispose();
      popup = null;
    }
  }
}
