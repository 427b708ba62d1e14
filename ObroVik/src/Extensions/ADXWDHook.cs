/*
 * Watches window messages in the Word host process and tracks host windows with their attached
 * panes. ADXWDHook creates up to four hook objects and skips any that its RegistrySettings switch
 * disables. Each hook keeps the ADXWDHook as its parent, so its handlers can update shared state
 * such as MenuActive and FocusedForm, or forward DPI changes. TrackWindows keeps one
 * TrackMainWindow per host handle and creates explorer or inspector trackers on request. It routes
 * position and state changes of host and child windows to the matching tracker, which updates its
 * own list of TrackWindow objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ObroVik.Extensions
{
  #region ADXWDKeyboardHook
  internal class ADXWDKeyboardHook : OBDELIXKeyboardHook
  {
    public ADXWDKeyboardHook(ADXWDHook parent)
      : base()
    {
      // Stores the owning host hook in the inherited fParent field; all key handling comes from
      // the base class.
      this.fParent = parent;
    }
  }
  #endregion

  #region ADXWDMessageRetHook
  internal class ADXWDMessageRetHook : OBDELIXMessageRetHook
  {
    private ADXWDHook fParent;

    public ADXWDMessageRetHook(ADXWDHook parent)
      : base()
    {
      this.fParent = parent;
    }

    /// <summary>
    /// Runs after the window procedure has handled the message, so msg.result holds the value that
    /// procedure returned.
    /// </summary>
    protected override void DefaultHandler(IntPtr wParam, ref WindowsAPI.CWPRETSTRUCT msg)
    {
      switch (msg.message)
      {
        case WindowsAPI.WM_MOUSEACTIVATE:
          {
            // MA_ACTIVATEANDEAT activates the window but discards the click, so a left-button-down
            // is posted to re-create it.
            if (msg.result == 2) // MA_ACTIVATEANDEAT
            {
              Point pt = System.Windows.Forms.Control.MousePosition;
              WindowsAPI.RECT prect;
              WindowsAPI.GetWindowRect(msg.hWnd, out prect);
              // Converts the screen position to one relative to the window's top-left corner, not
              // its client area.
              pt.Offset(-prect.Left, -prect.Top);
              // lParam packs X in the low word and Y in the high word. With the mouse at (500,
              // 300) and the window at (450, 250), pt is (50, 50) and lParam is 50 + (50 << 16) =
              // 0x00320032.
              WindowsAPI.PostMessage(msg.hWnd, WindowsAPI.WM_LBUTTONDOWN, (System.IntPtr)1, (IntPtr)(pt.X + (pt.Y << 16))); // MK_LBUTTON
            }
            break;
          }
      }
    }
  }

  #endregion

  #region ADXWDMessageHook
  internal class ADXWDMessageHook : OBDELIXMessageHook
  {
    private ADXWDHook fParent;
    /// <summary>
    /// Window that lost focus to a ribbon pane control, so focus can be handed back when the ribbon
    /// releases it.
    /// </summary>
    private IntPtr lastFocus = IntPtr.Zero;
    public ADXWDMessageHook(ADXWDHook parent)
      : base()
    {
      this.fParent = parent;
    }

    protected override void DefaultHandler(bool currentThread, ref WindowsAPI.CWPSTRUCT msg)
    {
      IntPtr formHandle = IntPtr.Zero;
      switch (msg.message)
      {
        case 0x0112: // WM_SYSCOMMAND
          // In hosts up to v2003, opening the menu from the keyboard marks the menu as active.
          if (fParent.HostVersion <= OBDELIXHostVersion.v2003
              && msg.wParam.ToInt32() == 0xF100) // SC_KEYMENU
            fParent.MenuActive = true;
          break;
        case 0x0121: // WM_ENTERIDLE
          // A menu-modal idle notice from the main Word window also marks the menu as active,
          // unless it is already set.
          if (fParent.HostVersion <= OBDELIXHostVersion.v2003
              && !fParent.MenuActive && WindowsAPI.GetClassName(msg.hWnd) == "OpusApp"
              && msg.wParam.ToInt32() == 2) // MSGF_MENU
            fParent.MenuActive = true;
          break;
        case 0x0215: // WM_CAPTURECHANGED
          // Capture released by a command bar with no new owner (lParam zero) ends the menu state
          // set above.
          if (fParent.HostVersion <= OBDELIXHostVersion.v2003
              && fParent.MenuActive && WindowsAPI.GetClassName(msg.hWnd) == "MsoCommandBar"
              && msg.lParam == IntPtr.Zero)
            fParent.MenuActive = false;
          break;
        case WindowsAPI.WM_SETFOCUS:
          // FocusedForm follows the form containing the window that just got focus, or becomes
          // zero if that window is in no form.
          if (Utils.IsObdelixFormHandle(msg.hWnd, ref formHandle))
            fParent.FocusedForm = formHandle;
          else
            fParent.FocusedForm = IntPtr.Zero;
          break;
        case WindowsAPI.WM_KILLFOCUS:
          // XL2007 toolbars fix
          if ((fParent.HostVersion == OBDELIXHostVersion.v2007 || fParent.HostVersion == OBDELIXHostVersion.v2010))
          {
            if (WindowsAPI.GetClassName(msg.hWnd) == "NetUIHWND")
            {
              string className = WindowsAPI.GetClassName(WindowsAPI.GetParent(msg.hWnd));
              if (className == "NUIPane")
              {
                fParent.MenuActive = false;
                if (Utils.IsObdelixFormHandle(lastFocus, ref formHandle))
                  WindowsAPI.SetFocus(lastFocus);
              }
            }
            else if (WindowsAPI.GetClassName(msg.wParam) == "NetUIHWND")
            {
              string className = WindowsAPI.GetClassName(WindowsAPI.GetParent(msg.wParam));
              if (className == "NUIPane")
              {
                fParent.MenuActive = true;
                lastFocus = msg.hWnd;
              }
            }
          }
          // FocusedForm is then set from the window receiving focus, so it is zero whenever focus
          // moves outside every form.
          if (Utils.IsObdelixFormHandle(msg.wParam, ref formHandle))
            fParent.FocusedForm = formHandle;
          else
            fParent.FocusedForm = IntPtr.Zero;
          break;
        case WindowsAPI.WM_DPICHANGED:
          if (fParent != null)
          {
            // The low word of wParam holds the new X-axis DPI; the cast through Int64 keeps the
            // low 32 bits before masking.
            int wParam = (int)msg.wParam.ToInt64();
            fParent.DoDPIChanged(msg.hWnd, wParam & 0xffff);
          }
          break;
      } // switch
    } // DefaultHandler
  }  // ADXWDMessageHook
  #endregion

  #region  ADXWDGetMessageHook

  internal class ADXWDGetMessageHook : OBDELIXGetMessageHook
  {
    public ADXWDGetMessageHook(ADXWDHook parent)
      : base()
    {
      this.fParent = parent;
    }
  }

  #endregion

  #region ADXWDHook
  internal class ADXWDHook : OBDELIXCustomHostHook
  {
    /// <summary>
    /// AHostVersion is cast directly to the enum. A hook is created only when its RegistrySettings
    /// switch is off; otherwise its field stays null.
    /// </summary>
    public ADXWDHook(int AHostVersion)
    {
      this.hostVersion = (OBDELIXHostVersion)AHostVersion;
      this.hostType = OBDELIXHostType.Word;

      if (!RegistrySettings.DisableWndProcHook)
        this.messageHook = new ADXWDMessageHook(this);
      if (!RegistrySettings.DisableRetWndProcHook)
        this.messageRetHook = new ADXWDMessageRetHook(this);
      if (!RegistrySettings.DisableGetMessageHook)
        this.getMessageHook = new ADXWDGetMessageHook(this);
      if (!RegistrySettings.DisableKeyboardHook)
        this.keyboardHook = new ADXWDKeyboardHook(this);
    }

    /// <summary>
    /// Enabling creates a hook only when its field is null, so repeated calls never create a second
    /// one. Disabling is left entirely to the base implementation.
    /// </summary>
    internal override void EnableHooks(OBDELIXEnabledHooks hookID, bool enable)
    {
      if (enable)
      {
        switch (hookID)
        {
          case OBDELIXEnabledHooks.keyboard:
            if (this.keyboardHook == null)
            {
              keyboardHook = new ADXWDKeyboardHook(this);
            }
            break;
          case OBDELIXEnabledHooks.callWndProc:
            if (this.messageHook == null)
            {
              messageHook = new ADXWDMessageHook(this);
            }
            break;
          case OBDELIXEnabledHooks.getMessage:
            if (this.getMessageHook == null)
            {
              getMessageHook = new ADXWDGetMessageHook(this);
            }
            break;
          case OBDELIXEnabledHooks.retWndProc:
            if (this.messageRetHook == null)
            {
              messageRetHook = new ADXWDMessageRetHook(this);
            }
            break;
        }
      }
      else
        base.EnableHooks(hookID, enable);
    }
  }
  #endregion

  #region TrackWindows
  class TrackWindows
  {
    private List<TrackMainWindow> windows;
    /// <summary>
    /// Reentrancy guards: while one is set, a nested UpdateWindowParams or UpdateWindowState call
    /// returns false and does nothing.
    /// </summary>
    private bool updating, updatingState;

    private OBDELIXHostVersion hostVersion;
    internal OBDELIXHostVersion HostVersion { get { return this.hostVersion; } }

    internal TrackWindows(OBDELIXHostVersion version)
    {
      this.hostVersion = version;
      this.windows = new List<TrackMainWindow>();
    }

    TrackMainWindow FindWindow(IntPtr hostHandle)
    {
      foreach (TrackMainWindow tw in this.windows)
        if (tw.MainHandle == hostHandle)
          return tw;
      return null;
    }

    /// <summary>
    /// A known host is re-initialised without a state update. An unknown one is not added here;
    /// instead, command 399 is posted with the host handle to the receiver window of
    /// ADXOLHook.Instance.
    /// </summary>
    internal void InitHost(IntPtr hostHandle)
    {
      TrackMainWindow tw = this.FindWindow(hostHandle);
      if (tw != null)
        tw.InitTrackWindows(false);
      else
      {
        SubclassMessages.msgObdelixManagerCommand.PostMessage(ADXOLHook.Instance.ReceiverHandle, (IntPtr)399, hostHandle);
      }
    }

    internal void InitExplorer(IntPtr hostHandle)
    {
      TrackMainWindow tw = this.FindWindow(hostHandle);
      if (tw == null)
      {
        // TrackExplorer2010 is used for v2010 and later, TrackExplorer otherwise; new or existing,
        // the tracker is re-initialised on each call.
        if(this.hostVersion >= OBDELIXHostVersion.v2010) 
          tw = new TrackExplorer2010(this, hostHandle);
        else
          tw = new TrackExplorer(this, hostHandle);
        this.windows.Add(tw);
      }
      tw.InitTrackWindows(false);
    }

    internal void InitInspector(IntPtr hostHandle, ObdelixItemType itemType, bool updateState)
    {
      TrackMainWindow tw = this.FindWindow(hostHandle);
      if (tw == null)
      {
        // Same lookup-or-create pattern as InitExplorer; updateState is passed through even for a
        // window that is already tracked.
        tw = new TrackInspector(this, hostHandle, itemType);
        this.windows.Add(tw);
      }
      tw.InitTrackWindows(updateState);
    }

    private bool IsExplorer(IntPtr hostHandle)
    {
      // A host counts as an explorer when it has any child window of class rctrl_renwnd32.
      return Utils.FindAnyChildWindow(hostHandle, string.Empty, "rctrl_renwnd32", false) != IntPtr.Zero;
    }

    internal bool UpdateWindowParams(IntPtr hostHandle, IntPtr trackHandle, ref WindowsAPI.WINDOWPOS wPos)
    {
      bool result = false;
      if (!updating)
      {
        updating = true;
        try
        {
          TrackMainWindow tw = this.FindWindow(hostHandle);
          if (tw != null)
          {
            // When the host window itself is being shown, its trackers are re-initialised before
            // the change is passed on.
            if (hostHandle == trackHandle && (wPos.flags & WindowsAPI.SWP_SHOWWINDOW) > 0)
              tw.InitTrackWindows(false);
            result = tw.UpdateTrackParams(trackHandle, ref wPos);
          }
          else 
            if (hostHandle == trackHandle
              && (wPos.flags & WindowsAPI.SWP_SHOWWINDOW) > 0
              && WindowsAPI.GetClassName(trackHandle) == "rctrl_renwnd32")
            {
              this.InitHost(hostHandle);
              result = true;
            }
        }
        finally
        {
          // Resetting the guard in finally keeps it from staying set after an exception, which
          // would block every later call.
          updating = false;
        }
      }
      return result;
    }

    internal bool UpdateWindowState(IntPtr hostHandle, IntPtr trackHandle)
    {
      bool result = false;
      if (!updatingState)
      {
        updatingState = true;
        try
        {
          TrackMainWindow tw = this.FindWindow(hostHandle);
          if (tw != null)
            result = tw.UpdateTrackState(trackHandle);
        }
        finally
        {
          updatingState = false;
        }
      }
      return result;
    }

    /// <summary>
    /// A tracked host handle removes and disposes its tracker. Any other handle that has a parent
    /// is offered to each tracker until one's RemoveTrack returns true. Untracked top-level handles
    /// are ignored.
    /// </summary>
    internal void DeleteWindow(IntPtr handle)
    {
      if (this.FindWindow(handle) != null)
      {
        TrackMainWindow tw = null;
        // The list is rebuilt without the entry and swapped in before Dispose runs, so the list
        // never holds a disposed tracker.
        List<TrackMainWindow> newList = new List<TrackMainWindow>();
        foreach (TrackMainWindow t in this.windows)
          if (t.MainHandle != handle)
            newList.Add(t);
          else
            tw = t;
        this.windows = newList;
        if (tw != null)
          tw.Dispose();
      }
      else
        if (WindowsAPI.GetParent(handle) != IntPtr.Zero)
          foreach (TrackMainWindow t in this.windows)
            if (t.RemoveTrack(handle))
              break;
    }
  }
  #endregion
  #region TrackMainWindow

  class TrackMainWindow
  {
    protected List<TrackWindow> windows;
    protected IntPtr mainHandle = IntPtr.Zero;
    protected TrackWindows owner;

    /// <summary>
    /// Position passed to every tracked window when the host changes; only its flags are ever set
    /// here.
    /// </summary>
    WindowsAPI.WINDOWPOS refreshPos;
    internal IntPtr MainHandle { get { return this.mainHandle; } }

    internal TrackMainWindow(TrackWindows _owner, IntPtr _handle)
    {
      this.owner = _owner;
      this.mainHandle = _handle;
      this.windows = new List<TrackWindow>();
    }

    internal virtual void InitTrackWindows(bool updateState)
    {
      // The base version only refreshes the state of every tracked window; updateState is ignored.
      this.UpdateTrackState(this.mainHandle);
    }

    protected TrackWindow FindWindow(IntPtr handle)
    {
      foreach (TrackWindow tw in this.windows)
        if (tw.Handle == handle)
          return tw;
      return null;
    }

    internal virtual bool UpdateTrackParams(IntPtr handle, ref WindowsAPI.WINDOWPOS wPos)
    {
      if (handle == this.mainHandle)
      {
        // Keeps the host's show and hide flags but adds no-size and no-move, so children follow
        // visibility without taking the host's position. For example, SWP_SHOWWINDOW becomes
        // SWP_SHOWWINDOW | SWP_NOSIZE | SWP_NOMOVE.
        this.refreshPos.flags = wPos.flags | WindowsAPI.SWP_NOSIZE | WindowsAPI.SWP_NOMOVE;
        foreach (TrackWindow tw in this.windows)
          tw.UpdateParams(ref this.refreshPos);
        return true;
      }
      else
      {
        TrackWindow tw = this.FindWindow(handle);
        if (tw != null)
          tw.UpdateParams(ref wPos);
        else
          if ((wPos.flags & WindowsAPI.SWP_SHOWWINDOW) > 0)
            tw = this.TryAddTrack(handle, ref wPos);
        return tw != null;
      }
    }

    internal virtual bool UpdateTrackState(IntPtr handle)
    {
      if (handle == this.mainHandle)
      {
        foreach (TrackWindow tw in this.windows)
          tw.UpdateState();
        return true;
      }
      else
      {
        TrackWindow tw = this.FindWindow(handle);
        if (tw != null) tw.UpdateState();
        return tw != null;
      }
    }

    internal TrackWindow Add(IntPtr trackHandle, ref WindowsAPI.WINDOWPOS pos, Type windowType)
    {
      // Returns the existing tracker for the handle whatever windowType says. Otherwise it creates
      // one of the three supported types; any other type yields null and adds nothing.
      TrackWindow tw = this.FindWindow(trackHandle);
      if (tw == null)
        if (windowType == typeof(OLReadingPaneTrackWindow))
          this.windows.Add(tw = new OLReadingPaneTrackWindow(trackHandle, ref pos));
        else if (windowType == typeof(OLNavigationPaneTrackWindow))
          this.windows.Add(tw = new OLNavigationPaneTrackWindow(trackHandle, ref pos));
        else if (windowType == typeof(OLTodoBarTrackWindow))
          this.windows.Add(tw = new OLTodoBarTrackWindow(trackHandle, ref pos));
      return tw;
    }

    protected virtual TrackWindow TryAddTrack(IntPtr handle, ref WindowsAPI.WINDOWPOS wPos)
    {
      // The base version adds nothing, so UpdateTrackParams returns false for unknown children
      // unless a subclass overrides this.
      return null;
    }

    internal virtual bool RemoveTrack(IntPtr handle)
    {
      return true;
    }

    internal virtual void Dispose()
    {
      // Disposes each tracked window but leaves it in the list.
      foreach (TrackWindow tw in this.windows)
        tw.Dispose();
    }
  }

  #endregion
}
