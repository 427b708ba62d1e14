using System.Drawing;

namespace ObroVik.AddIns.Styles
{
  /// <summary>
  /// One picture drawn at three scales; GetImage picks the one for a DPI.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SpriteSet
  {
    public Image Sprite100 { get; set; }
    public Image Sprite150 { get; set; }
    public Image Sprite200 { get; set; }

    /// <summary>
    /// 96-143 DPI takes the 100% picture, 144-191 the 150% one, 192 and up the 200% one; a
    /// missing variant falls back to the next smaller one.
    /// </summary>
    public Image GetImage(int dpi)
    {
      if (dpi >= 192 && Sprite200 != null) return Sprite200;
      if (dpi >= 144 && Sprite150 != null) return Sprite150;
      return Sprite100 ?? Sprite150 ?? Sprite200;
    }
  }
}
