using System.Collections.Generic;
using System.Windows.Forms;

namespace AdxHelper
{
  /// <summary>
  /// Keeps the add-in's open forms so they can all be closed when the add-in unloads.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class FormsManager
  {
    private static readonly List<Form> forms = new List<Form>();

    internal static void Register(Form form)
    {
      lock (forms) forms.Add(form);
    }

    internal static void Unregister(Form form)
    {
      lock (forms) forms.Remove(form);
    }

    /// <summary>
    /// Disposes every form still open; called once when the add-in finalizes.
    /// </summary>
    public static void DisposeStatic()
    {
      Form[] open;
      lock (forms) open = forms.ToArray();
      foreach (Form form in open)
        if (!form.IsDisposed) form.Dispose();
      lock (forms) forms.Clear();
    }
  }
}
