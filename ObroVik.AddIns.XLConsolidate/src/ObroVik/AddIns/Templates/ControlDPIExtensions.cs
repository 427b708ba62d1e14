using System.Windows.Forms;

namespace ObroVik.AddIns.Templates
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class ControlDPIExtensions
  {
    /// <summary>
    /// Hands a DPI to a control and all controls inside it: each one with DPI and DPIFactor
    /// properties (wizard pages, forms) gets the new values, factor first.
    /// </summary>
    public static void ResetDPI(Control control, int dpi, float dpiFactor)
    {
      if (control == null) return;
      var type = control.GetType();
      var factor = type.GetProperty("DPIFactor");
      var value = type.GetProperty("DPI");
      if (factor != null && factor.CanWrite) factor.SetValue(control, dpiFactor, null);
      if (value != null && value.CanWrite) value.SetValue(control, dpi, null);
      foreach (Control child in control.Controls)
        ResetDPI(child, dpi, dpiFactor);
    }
  }
}
