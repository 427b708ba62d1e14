using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ObroVik.AddIns.Common
{
  /// <summary>
  /// Paints a wizard page's step indicator: one dot per step in the page's top right corner, the
  /// current step filled.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class StepsPainter
  {
    private readonly Control owner;
    private readonly int step;
    private readonly int steps;
    private readonly bool visible;
    private int dot, gap, margin;

    public StepsPainter(Control owner, int step, int steps, bool visible)
    {
      this.owner = owner;
      this.step = step;
      this.steps = steps;
      this.visible = visible;
      UpdateDPI();
    }

    /// <summary>
    /// Rescales the dots to the owner's DPI (its DPI property when it has one).
    /// </summary>
    public void UpdateDPI()
    {
      var property = owner.GetType().GetProperty("DPI");
      int dpi = property != null ? Convert.ToInt32(property.GetValue(owner, null)) : DPIUtils.DPI;
      dot = DPIUtils.GetDPISize(7, dpi);
      gap = DPIUtils.GetDPISize(5, dpi);
      margin = DPIUtils.GetDPISize(6, dpi);
    }

    public void OnPaint(PaintEventArgs e)
    {
      if (!visible || steps < 2) return;
      var g = e.Graphics;
      g.SmoothingMode = SmoothingMode.AntiAlias;
      int x = owner.ClientSize.Width - margin - steps * (dot + gap) + gap;
      using (var fill = new SolidBrush(Color.FromArgb(33, 115, 70)))
      using (var pen = new Pen(Color.FromArgb(160, 160, 160)))
      {
        for (int i = 1; i <= steps; i++, x += dot + gap)
        {
          var r = new Rectangle(x, margin, dot, dot);
          if (i == step) g.FillEllipse(fill, r);
          else g.DrawEllipse(pen, r);
        }
      }
    }
  }
}
