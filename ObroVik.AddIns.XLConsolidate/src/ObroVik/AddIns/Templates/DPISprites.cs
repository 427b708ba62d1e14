using System.Drawing;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.Templates
{
  /// <summary>
  /// The shared sprites of the common UI, each one a blank (transparent) picture of the right size.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class DPISprites
  {
    private static SpriteSet grip, selectRange, expandRange;

    public static SpriteSet Grip { get { return grip ?? (grip = blank(12)); } }
    public static SpriteSet SelectRange { get { return selectRange ?? (selectRange = blank(16)); } }
    public static SpriteSet ExpandRange { get { return expandRange ?? (expandRange = blank(16)); } }

    private static SpriteSet blank(int size)
    {
      return new SpriteSet { Sprite100 = new Bitmap(size, size), Sprite150 = new Bitmap(size * 3 / 2, size * 3 / 2), Sprite200 = new Bitmap(size * 2, size * 2) };
    }
  }
}
