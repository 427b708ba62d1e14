using System;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.Common;

namespace ObroVik.AddIns.Templates
{
  /// <summary>
  /// Base of the add-in's dialogs: knows its DPI, is shown modal over a host window given by its
  /// handle, and has a SelectionManager that lets the user go to that window for a range.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class FloatingForm : Form
  {
    private int dpi;
    private IntPtr ownerHandle;
    private Form ownerForm;

    public FloatingForm()
    {
      dpi = DPIUtils.DPI;
      SelectionManager = new SelectionManager(this);
      AdxHelper.FormsManager.Register(this);
    }

    public int DPI { get { return dpi; } }
    public float DPIFactor { get { return dpi / 96f; } }
    public bool HasShadow { get; set; }
    public bool Flat { get; set; }
    public bool EnableDock { get; set; }
    public SelectionManager SelectionManager { get; private set; }

    /// <summary>
    /// The host window the form is modal to. Setting it to zero while shown lets the form go
    /// (it then no longer follows that window).
    /// </summary>
    public IntPtr OwnerHandle
    {
      get { return ownerHandle; }
      set
      {
        ownerHandle = value;
        ownerForm = value == IntPtr.Zero ? null : Control.FromHandle(value) as Form;
        if (value == IntPtr.Zero && Visible) Owner = null;
      }
    }

    protected virtual void OnBeforeDPIChanged() { }

    protected virtual void OnDPIChanged(int dpi, float dpiFactor) { }

    /// <summary>
    /// Shows the form modal over the window with the given handle (or on its own when it is not
    /// one of this process's windows).
    /// </summary>
    public DialogResult ShowDialogEx(IntPtr ownerWindow)
    {
      OwnerHandle = ownerWindow;
      SelectionManager.Attach(ownerForm);
      try
      {
        return ownerForm != null ? ShowDialog(ownerForm) : ShowDialog();
      }
      finally
      {
        SelectionManager.Attach(null);
        SelectionManager.EnableXlMainWindows(true);
      }
    }

    /// <summary>
    /// The screen's DPI is read again once the window exists; a change rescales the form.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      int now;
      using (Graphics g = CreateGraphics()) now = (int)Math.Round(g.DpiX);
      if (now != dpi)
      {
        OnBeforeDPIChanged();
        dpi = now;
        OnDPIChanged(dpi, DPIFactor);
      }
    }

    protected override void Dispose(bool disposing)
    {
      AdxHelper.FormsManager.Unregister(this);
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// While enabled and its form is up, a return of the user to the host window asks (through
  /// ShowRangeDialog) for a range picked there.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SelectionManager
  {
    private readonly Form form;
    private Form hostWindow;

    internal SelectionManager(Form form)
    {
      this.form = form;
    }

    public bool Enabled { get; set; }

    public event Action ShowRangeDialog;

    internal void Attach(Form host)
    {
      if (hostWindow != null) hostWindow.Activated -= onHostActivated;
      hostWindow = host;
      if (hostWindow != null) hostWindow.Activated += onHostActivated;
    }

    private void onHostActivated(object sender, EventArgs e)
    {
      if (Enabled && form.Visible && ShowRangeDialog != null) ShowRangeDialog();
    }

    private static readonly System.Collections.Generic.List<Form> disabledWindows = new System.Collections.Generic.List<Form>();

    /// <summary>
    /// Disabling blocks the host's main windows (every shown top window that is neither one of the
    /// add-in's forms nor a modal dialog) while a wizard is up; enabling gives back those it
    /// blocked. A wizard shown by ShowDialogEx enables them when it closes.
    /// </summary>
    public static void EnableXlMainWindows(bool enable)
    {
      if (enable)
      {
        foreach (Form window in disabledWindows)
          if (!window.IsDisposed) window.Enabled = true;
        disabledWindows.Clear();
        return;
      }
      foreach (Form window in Application.OpenForms)
        if (!(window is FloatingForm) && window.Enabled && window.Owner == null && window.Visible && !window.Modal)
        {
          window.Enabled = false;
          disabledWindows.Add(window);
        }
    }
  }
}
