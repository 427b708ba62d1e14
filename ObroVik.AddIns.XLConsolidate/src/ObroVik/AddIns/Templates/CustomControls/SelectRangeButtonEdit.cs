/*
 * Combines a text box and a small button into one control. The text box holds the address, read
 * and written through Text and RangeAddress. MaxLength, Multiline, PasswordChar and ReadOnly pass
 * straight through to the inner text box, and a button click is passed on as ButtonClick.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ObroVik.AddIns.AdxControls;

namespace ObroVik.AddIns.Templates.CustomControls
{
  /// <summary>
  /// A text box for a range address with a button beside it that raises ButtonClick (the caller
  /// then asks for the range).
  /// </summary>
  [ToolboxItem(false)]
  public class SelectRangeButtonEdit : UserControl
  {
    private readonly TextBox textBox = new TextBox();
    private readonly System.Windows.Forms.Button button = new System.Windows.Forms.Button();

    public SelectRangeButtonEdit()
    {
      textBox.Font = AdxStyle.Font;
      button.Text = "...";
      button.Dock = DockStyle.Right;
      button.Width = 26;
      textBox.Dock = DockStyle.Fill;
      // The button is added after the text box, so docking lays it out first at the right edge and
      // the Fill text box takes the width that remains. Swapping the two Add calls would let the
      // text box cover the button.
      Controls.Add(textBox);
      Controls.Add(button);
      // The sender is this control rather than the inner button, so handlers see the whole
      // control.
      button.Click += (s, e) => { if (ButtonClick != null) ButtonClick(this, e); };
      // Typing in the inner text box raises this control's own TextChanged.
      textBox.TextChanged += (s, e) => OnTextChanged(e);
    }

    public event EventHandler ButtonClick;

    public bool AllowOnlyNumbers { get; set; }
    public bool AutoResetErrorMode { get; set; }
    public bool CheckRangeAddress { get; set; }
    public bool EnableEvents { get; set; }
    public bool ErrorFrame { get; set; }
    public TextBoxErrorMode ErrorMode { get; set; }
    public string Placeholder { get; set; }
    public bool SelectRange { get; set; }
    public bool ShowButtonsOnlyFocused { get; set; }
    public bool UseDefaultStyle { get; set; }
    public int MaxLength { get { return textBox.MaxLength; } set { textBox.MaxLength = value; } }
    public bool Multiline { get { return textBox.Multiline; } set { textBox.Multiline = value; } }
    public char PasswordChar { get { return textBox.PasswordChar; } set { textBox.PasswordChar = value; } }
    public bool ReadOnly { get { return textBox.ReadOnly; } set { textBox.ReadOnly = value; } }
    /// <summary>
    /// RangeAddress is only another name for Text, so both always hold the same value.
    /// </summary>
    public string RangeAddress { get { return Text; } set { Text = value; } }

    [Browsable(true)]
    public override string Text
    {
      get { return textBox.Text; }
      set { textBox.Text = value; }
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      // Focus given to the control is passed on to the text box, so the caret lands in the address
      // field.
      textBox.Focus();
    }
  }
}
