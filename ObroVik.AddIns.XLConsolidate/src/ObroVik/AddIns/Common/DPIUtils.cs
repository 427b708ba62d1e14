using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.AddIns.Common
{
  /// <summary>
  /// Screen DPI and the scaling of designer sizes (given at 96 DPI) to it.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class DPIUtils
  {
    private static int dpi;

    /// <summary>
    /// The system DPI, read once from a screen graphics context.
    /// </summary>
    public static int DPI
    {
      get
      {
        if (dpi == 0)
        {
          using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            dpi = (int)Math.Round(g.DpiX);
        }
        return dpi;
      }
    }

    /// <summary>
    /// Scales a size given at 96 DPI to the given DPI.
    /// </summary>
    public static int GetDPISize(int size, int dpi)
    {
      return (int)Math.Round(size * dpi / 96f);
    }

    /// <summary>
    /// The ribbon tab gets its short name when the screen holding the window is narrower than
    /// 1280 pixels at 96 DPI, so a scaled ribbon still fits its tabs.
    /// </summary>
    public static bool IsShortRibbonTabNames(IntPtr windowHandle)
    {
      Screen screen = windowHandle != IntPtr.Zero ? Screen.FromHandle(windowHandle) : Screen.PrimaryScreen;
      return screen.WorkingArea.Width * 96 / DPI < 1280;
    }
  }
}
