/*
 * Shows a caption label with an info tip placed just to its right. It moves the tip again whenever
 * the auto-sized caption changes size. The tip's picture properties pass through to the InfoTip,
 * while its hover text comes from a separate ToolTip attached to the same tip control.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.Templates.CustomControls
{
  /// <summary>
  /// A wizard page's heading: the step caption in large type, followed by an info sign whose tip
  /// shows a picture or a text about the step.
  /// </summary>
  [ToolboxItem(false)]
  public class WizardStepControl : UserControl
  {
    private readonly System.Windows.Forms.Label caption = new System.Windows.Forms.Label();
    private readonly ObroVik.AddIns.AdxControls.InfoTip tip = new ObroVik.AddIns.AdxControls.InfoTip();
    private readonly ToolTip textTip = new ToolTip();
    private string superToolTipText;

    public WizardStepControl()
    {
      caption.AutoSize = true;
      caption.Font = new Font(AdxStyle.Font.FontFamily, 12F);
      caption.ForeColor = Color.FromArgb(33, 115, 70);
      caption.Location = new Point(0, 2);
      tip.Size = new Size(16, 16);
      Controls.Add(caption);
      Controls.Add(tip);
      // Because the caption is auto-sized, new text or a new font resizes it and fires this, and
      // the tip follows.
      caption.SizeChanged += (s, e) => placeTip();
      // Gives the tip a position before any caption text is set.
      placeTip();
    }

    public string CaptionText { get { return caption.Text; } set { caption.Text = value; } }
    public string StepText { get; set; }
    public PanelType PanelType { get; set; }
    public Image CaptionSuperToolTipImage { get { return tip.SuperTipImage; } set { tip.SuperTipImage = value; } }
    public SpriteSet CaptionSuperToolTipImageSprite { get { return tip.SuperTipImageSprite; } set { tip.SuperTipImageSprite = value; } }
    public bool CaptionToolTipVisible { get { return tip.Visible; } set { tip.Visible = value; } }

    public string CaptionSuperToolTipText
    {
      get { return superToolTipText; }
      set
      {
        superToolTipText = value;
        textTip.SetToolTip(tip, value);
      }
    }

    private void placeTip()
    {
      // Example: a caption with Top 2, Right 80 and Height 22 puts the 16-pixel tip at (84, 2 +
      // (22 - 16) / 2) = (84, 5), centred vertically on the caption.
      tip.Location = new Point(caption.Right + 4, caption.Top + (caption.Height - tip.Height) / 2);
    }

    protected override void Dispose(bool disposing)
    {
      // The ToolTip is a component rather than a child control, so the base Dispose of Controls
      // does not reach it.
      if (disposing) textTip.Dispose();
      base.Dispose(disposing);
    }
  }
}
