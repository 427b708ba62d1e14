/*
 * Watches window messages in the Excel host process and turns them into notices: cell edit start
 * and end, host visibility, backstage display, activation, DPI, size-move and command-bar resizes.
 * ADXXLHook owns up to four hook objects and skips any that RegistrySettings disables. It also
 * holds state the hooks read and update, such as MenuActive, FocusedForm, RefreshingWindow and the
 * receiver handle. ADXXLMessageHook sees messages before the window procedure and does most of the
 * work. The return and get-message hooks handle mouse activation after processing and IME input.
 * Many notices go out as posted or sent custom messages to receiver windows.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace ObroVik.Extensions
{
  #region ADXXLKeyboardHook
  internal class ADXXLKeyboardHook : OBDELIXKeyboardHook
  {
    /// <summary>
    /// Keeps the parent hook and the host window handle in inherited fields; all key handling comes
    /// from the base class.
    /// </summary>
    public ADXXLKeyboardHook(System.IntPtr ObdelixHostHandle, ADXXLHook parent)
    {
      this.fParent = parent;
      this.HostHandle = ObdelixHostHandle;
    }
  }
  #endregion

  #region ADXXLGetMessageHook
  internal class ADXXLGetMessageHook : OBDELIXGetMessageHook
  {
    WindowsAPI.CustomSubclass wndProcHandler;
    public ADXXLGetMessageHook(ADXXLHook parent)
    {
      this.fParent = parent;
    }

    protected override void DefaultHandler(ref WindowsAPI.MSGClass message)
    {
      // Base handling runs first. Then an IME key-down sent to a form control subclasses that
      // control, so PreProcessMessages can run after its window procedure handles the message.
      base.DefaultHandler(ref message);
      switch (message.message)
      {
        case 0x0290: // WM_IME_KEYDOWN, subclassing
          {
            Control acontrol = null;
            if (Utils.IsObdelixFormControl(message.hwnd, ref acontrol))
            {
              // Only one control is subclassed at a time; while the handler exists, IME key-downs
              // to other controls do not subclass them.
              if (wndProcHandler == null)
              {
                wndProcHandler = new ObroVik.Extensions.WindowsAPI.CustomSubclass();
                wndProcHandler.OnCallRetWndProc += new WindowsAPI.CustomWindowProc(this.OnCallRetWndProc);
                wndProcHandler.Handle = message.hwnd;
              }
            }
            break;
          }
      }
    }

    /// <summary>
    /// Runs after the subclassed window handles a message. On WM_IME_KEYDOWN it calls
    /// PreProcessMessages over WM_KEYDOWN..WM_DEADCHAR for that window, then removes the subclass
    /// so the next IME key-down subclasses again.
    /// </summary>
    private IntPtr OnCallRetWndProc(IntPtr hwnd, int uMsg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (uMsg == 0x0290) // WM_IME_KEYDOWN
      {
        WindowsAPI.PreProcessMessages(hwnd, 0x0100, 0x0103); // WM_KEYDOWN .. WM_DEADCHAR
        wndProcHandler.Dispose();
        wndProcHandler = null;
      }
      // handled is left unchanged and the return value is zero.
      return IntPtr.Zero;
    }
  }
  #endregion

  #region ADXXLMessageRetHook
  internal class ADXXLMessageRetHook : OBDELIXMessageRetHook
  {
    private ADXXLHook fParent;

    public ADXXLMessageRetHook(ADXXLHook parent)
    {
      this.fParent = parent;
    }

    protected override void DefaultHandler(IntPtr wParam, ref WindowsAPI.CWPRETSTRUCT msg)
    {
      switch (msg.message)
      {
        case WindowsAPI.WM_MOUSEACTIVATE:
          // Runs after the window procedure; the call hook sends the same message to MouseActivate
          // with false, so the parent hears of it both before and after.
          fParent.MouseActivate(msg.hWnd, true);
          break;

        case 0x0286: // WM_IME_CHAR
          {
            Control acontrol = null;
            // After an IME character reaches a form control, PreProcessMessages runs over
            // WM_CHAR..WM_DEADCHAR for it.
            if (Utils.IsObdelixFormControl(msg.hWnd, ref acontrol))
              WindowsAPI.PreProcessMessages(msg.hWnd, 0x0102, 0x0103); // WM_CHAR .. WM_DEADCHAR
          }
          break;
      }
    }
  }
  #endregion

  #region ADXXLMessageHook
  internal class ADXXLMessageHook : OBDELIXMessageHook
  {
    private ADXXLHook fParent;
    /// <summary>
    /// True between a DoBeforeCellEdit call and its matching DoAfterCellEdit, so each edit start
    /// and end is reported once.
    /// </summary>
    private bool fEditMode = false;
    protected System.IntPtr HostHandle = System.IntPtr.Zero;
    /// <summary>
    /// Form remembered when XLMAIN is deactivated; it is told to restore focus when XLMAIN is
    /// activated again.
    /// </summary>
    protected System.IntPtr ActiveControl = System.IntPtr.Zero;
    /// <summary>
    /// Last window to receive focus, read by WM_ACTIVATE to find the form to remember.
    /// </summary>
    protected IntPtr ActiveFocus = IntPtr.Zero;
    protected IntPtr FormHandle = IntPtr.Zero;
    /// <summary>
    /// Window that lost focus to a ribbon control, handed back when the ribbon releases focus.
    /// </summary>
    protected IntPtr LastFocus = IntPtr.Zero;

    public ADXXLMessageHook(System.IntPtr ObdelixHostHandle, ADXXLHook parent) : base()
    {
      this.HostHandle = ObdelixHostHandle;
      this.fParent = parent;
    }

    /// <summary>
    /// Maps an editor window class to 1, 2 or 3; any other class gives 0.
    /// </summary>
    private int GetEditorType(string editorClass)
    {
      switch (editorClass) 
      {
          case "EXCEL6":
            return 1;
          case "EXCEL<":
            return 2;
          case "EXCEL=":
            return 3;
          default:
            return 0;
      }
    }
    protected override void DefaultHandler(bool currentThread, ref WindowsAPI.CWPSTRUCT msg)
    {
      string className = "";
      IntPtr formHandle = IntPtr.Zero;
      switch (msg.message)
      {
        case WindowsAPI.WM_MOUSEACTIVATE:
          fParent.MouseActivate(msg.hWnd, false);
          break;

        case (int)WindowsAPI.WM.WINDOWPOSCHANGED:
          if (fParent.HostVersion >= OBDELIXHostVersion.v2007)
          {
            // The WINDOWPOS is copied out of lParam. Only show and hide changes are acted on; any
            // other position change returns at once.
            WindowsAPI.WINDOWPOS pos = (WindowsAPI.WINDOWPOS)Marshal.PtrToStructure(msg.lParam, typeof(WindowsAPI.WINDOWPOS));
            bool isShowing = (pos.flags & (int)WindowsAPI.WindowStyleFlags.SWP_SHOWWINDOW) > 0;
            bool isHiding = (pos.flags & (int)WindowsAPI.WindowStyleFlags.SWP_HIDEWINDOW) > 0;
            bool isNotFrameChanged = (pos.flags & 0x0020) == 0; // SWP_FRAMECHANGED
            className = WindowsAPI.GetClassName(msg.hWnd);

            if (!(isShowing || isHiding))
              return;
            bool excel7Class = className == "EXCEL7";
            if (className == "XLMAIN" || excel7Class)
            {
              // Notices carry the root ancestor, the top-level window containing the workbook
              // window.
              IntPtr hostHandle = WindowsAPI.GetAncestor(msg.hWnd, WindowsAPI.GetAncestorFlags.GetRoot);
              // Showing is posted with wParam 1, and only when the frame did not change. Hiding
              // XLMAIN is sent with wParam 0, so the receiver handles it before this handler
              // returns.
              if (isShowing && isNotFrameChanged)
                SubclassMessages.msgHostVisibleChanging.PostMessage(fParent.ReceiverHandle, (IntPtr)1, hostHandle);
              if (isHiding && className == "XLMAIN")
                SubclassMessages.msgHostVisibleChanging.SendMessage(fParent.ReceiverHandle, IntPtr.Zero, hostHandle);
            }
            else if (className == "FullpageUIHost")
            {
              // Backstage show and hide are posted with the parent window and 1 or 0.
              if (isShowing)
                SubclassMessages.msgBackStageShow.PostMessage(fParent.ReceiverHandle, WindowsAPI.GetParent(msg.hWnd), (IntPtr)1);
              if (isHiding)
                SubclassMessages.msgBackStageShow.PostMessage(fParent.ReceiverHandle, WindowsAPI.GetParent(msg.hWnd), IntPtr.Zero);
            }
          }
          break;

        case 0x0005: // WM_SIZE
          {
            // A zero wParam means SIZE_RESTORED. Checks run only while Excel2Refresh is true and
            // no RefreshingWindow is set.
            if (msg.wParam == IntPtr.Zero && fParent.Excel2Refresh)
            {

              className = WindowsAPI.GetClassName(msg.hWnd);
              if (fParent.RefreshingWindow == System.IntPtr.Zero && className == "MsoCommandBar")
              {
                IntPtr wnd = WindowsAPI.GetParent(msg.hWnd);
                if (WindowsAPI.GetClassName(wnd) == "EXCEL2")
                {
                  // lParam holds the new width in the low word and the height in the high word, so
                  // 0x00C80190 gives width 400 and height 200. These are compared with the EXCEL2
                  // parent's window rectangle.
                  int dimXY = msg.lParam.ToInt32();
                  int width = dimXY & 0xFFFF;
                  int height = (dimXY & 0x7FFF0000) >> 16;
                  Rectangle wndRect = WindowsAPI.GetWindowRect(wnd);
                  if (wndRect.Width != width || wndRect.Height != height)
                  {
                    string windowText = WindowsAPI.GetWindowText(msg.hWnd);
                    // Status bar, ribbon and untitled bars are skipped. Any other resized bar is
                    // posted with command 377 to the first window found by the receiver caption,
                    // if one exists.
                    if (windowText != "Status Bar" && windowText != "Ribbon" && windowText.Trim() != string.Empty)
                    {
                      IntPtr originalBarWnd = msg.hWnd;
                      IntPtr handleRcvWnd = Utils.FindAnyChildWindow(WindowsAPI.GetDesktopWindow(), Utils.OBDELIXXlReceiverWindowCaption, string.Empty, false);
                      if (handleRcvWnd != IntPtr.Zero)
                        SubclassMessages.msgObdelixCommand.PostMessage(handleRcvWnd, (IntPtr)377, originalBarWnd);
                    }
                  }
                }
              }
              
            }
            break;
          }

        case 0x0112: // WM_SYSCOMMAND
          // Hosts v2000 to v2003 track the classic menu: a keyboard menu or a menu-modal idle on
          // XLMAIN sets MenuActive, and capture release by a command bar or popup clears it.
          if ((fParent.HostVersion == OBDELIXHostVersion.v2000 || fParent.HostVersion == OBDELIXHostVersion.v2002 || fParent.HostVersion == OBDELIXHostVersion.v2003)
              && msg.wParam.ToInt32() == 0xF100) // SC_KEYMENU
            fParent.MenuActive = true;
          break;
        case 0x0121: // WM_ENTERIDLE
          if ((fParent.HostVersion == OBDELIXHostVersion.v2000 || fParent.HostVersion == OBDELIXHostVersion.v2002 || fParent.HostVersion == OBDELIXHostVersion.v2003)
              && !fParent.MenuActive && WindowsAPI.GetClassName(msg.hWnd) == "XLMAIN" && msg.wParam.ToInt32() == 2) // MSGF_MENU
            fParent.MenuActive = true;
          break;
        case 0x0215: // WM_CAPTURECHANGED
          if ((fParent.HostVersion == OBDELIXHostVersion.v2000 || fParent.HostVersion == OBDELIXHostVersion.v2002 || fParent.HostVersion == OBDELIXHostVersion.v2003)
              && fParent.MenuActive && msg.lParam == IntPtr.Zero)
          {
            className = WindowsAPI.GetClassName(msg.hWnd);
            if (className == "MsoCommandBar" || className == "MsoCommandBarPopup")
              fParent.MenuActive = false;
          }
          break;

        case WindowsAPI.WM_ERASEBKGND:
          // Only top-level windows are passed on, with wParam as the device context to paint with.
          if (WindowsAPI.GetParent(msg.hWnd) == IntPtr.Zero)
            fParent.DoHostEraseBackground(msg.hWnd, msg.wParam);
          break;

        case WindowsAPI.WM_SETFOCUS:
          {
            ActiveFocus = msg.hWnd;
            if (Utils.IsObdelixFormHandle(ActiveFocus, ref formHandle))
              fParent.FocusedForm = formHandle;
            else
              fParent.FocusedForm = IntPtr.Zero;
            className = WindowsAPI.GetClassName(msg.hWnd);
            if (!fEditMode)
            {
              // wParam is the window losing focus. Type 1 starts an edit only when focus arrives
              // from EXCEL7, while types 2 and 3 start one from anywhere. For example, focus
              // moving from EXCEL7 to EXCEL6 calls DoBeforeCellEdit(1); focus moving from another
              // window to EXCEL6 does nothing.
              int editorType = GetEditorType(className);
              if (WindowsAPI.GetClassName(msg.wParam) == "EXCEL7" && editorType == 1 || (editorType == 2 || editorType == 3))
              {
                fParent.DoBeforeCellEdit(editorType);
                fEditMode = true;
              }
            }
            break;
          }

        case WindowsAPI.WM_KILLFOCUS:
          {
            // XL2007 toolbars fix
            if ((fParent.HostVersion == OBDELIXHostVersion.v2007 || fParent.HostVersion == OBDELIXHostVersion.v2010))
            {
              if (WindowsAPI.GetClassName(msg.hWnd) == "NetUIHWND")
              {
                className = WindowsAPI.GetClassName(WindowsAPI.GetParent(msg.hWnd));
                if (className == "NUIPane")
                {
                  fParent.MenuActive = false;
                  if (Utils.IsObdelixFormHandle(LastFocus, ref formHandle) && WindowsAPI.IsWindowVisible(LastFocus))
                    WindowsAPI.PostMessage(formHandle, (int)ObroVik.Extensions.SubclassMessages.msgObdelixCommand, (IntPtr)44, LastFocus);
                }
              }
              else if (WindowsAPI.GetClassName(msg.wParam) == "NetUIHWND")
              {
                className = WindowsAPI.GetClassName(WindowsAPI.GetParent(msg.wParam));
                if (className == "NUIPane")
                {
                  fParent.MenuActive = true;
                  LastFocus = msg.hWnd;
                }
              }
            }
            // wParam is the window receiving focus, so FocusedForm becomes that window's form or
            // zero.
            if (Utils.IsObdelixFormHandle(msg.wParam, ref formHandle))
              fParent.FocusedForm = formHandle;
            else
              fParent.FocusedForm = IntPtr.Zero;

            string newClassName = WindowsAPI.GetClassName(msg.wParam);
            className = WindowsAPI.GetClassName(msg.hWnd);
            // An edit ends when focus goes to EXCEL7 or XLMAIN loses focus, unless the window now
            // focused is EXCEL6 or EXCEL<. The end is reported with editor type 0.
            if (fEditMode && (newClassName == "EXCEL7" || className == "XLMAIN"))
            {
              string focusClassName = WindowsAPI.GetClassName(WindowsAPI.GetFocus());
              if (focusClassName != "EXCEL6" && focusClassName != "EXCEL<")
              {
                fParent.DoAfterCellEdit(0);
                fEditMode = false;
              }
            }
            break;
          }
        case 0x001C: // WM_ACTIVATEAPP
          // Any application activation change resets the parent's active form.
          fParent.ResetActiveForm();
          break;
        case WindowsAPI.WM_ACTIVATE:
          if (WindowsAPI.GetClassName(msg.hWnd) == "XLMAIN")
          {
            // The low word of wParam is the activation state and the high word the minimized flag;
            // activation while not minimized notifies the form remembered at deactivation.
            int fActive = msg.wParam.ToInt32() & 0xffff;
            int fMinimized = (msg.wParam.ToInt32() >> 16);
            if (fActive != 0 && fMinimized == 0)
            {
              if (ActiveControl != IntPtr.Zero)
              {
                IntPtr thisWindow = msg.hWnd;
                // From v2013 on each workbook has its own top-level window, so the notice goes
                // only when the form belongs to the window being activated.
                if (fParent.HostVersion >= OBDELIXHostVersion.v2013)
                  thisWindow = WindowsAPI.GetAncestor(ActiveControl, WindowsAPI.GetAncestorFlags.GetRoot);
                if (thisWindow == msg.hWnd)
                  WindowsAPI.PostMessage(ActiveControl, (int)ObroVik.Extensions.SubclassMessages.msgObdelixCommand, (IntPtr)44, IntPtr.Zero);
              }

              // The remembered form is cleared after each non-minimized activation, whether or not
              // the notice was posted.
              ActiveControl = IntPtr.Zero;
            }
            else if (Utils.IsObdelixFormHandle(ActiveFocus, ref FormHandle))
              ActiveControl = FormHandle;
            // Any nonzero wParam sends command 355 with the window handle to the windows found by
            // the receiver caption.
            if (msg.wParam != IntPtr.Zero)
              Utils.SendMessageFindWindows(WindowsAPI.GetDesktopWindow(), IntPtr.Zero, Utils.OBDELIXXlReceiverWindowCaption, "", (int)ObroVik.Extensions.SubclassMessages.msgObdelixCommand, (IntPtr)355, msg.hWnd, true);
          }
          break;
        case 0x0210: // WM_PARENTNOTIFY
          {
            // The low word of wParam holds the child event. A button press in XLDESK while a form
            // has focus moves focus to XLDESK's visible parent.
            short mouseMessage = (short)msg.wParam;
            switch (mouseMessage)
            {
              case WindowsAPI.WM_LBUTTONDOWN:
              case WindowsAPI.WM_RBUTTONDOWN:
              case WindowsAPI.WM_MBUTTONDOWN:
                if (fParent.FocusedForm != IntPtr.Zero && WindowsAPI.GetClassName(msg.hWnd) == "XLDESK")
                {
                  IntPtr parentWnd = WindowsAPI.GetParent(msg.hWnd);
                  if (WindowsAPI.IsWindowVisible(parentWnd))
                    WindowsAPI.SetFocus(parentWnd);
                }
                break;
            }
            break;
          }
        case WindowsAPI.WM_DPICHANGED:
          {
            if (fParent != null)
            {
              // The low word of wParam holds the new X-axis DPI.
              int wParam = (int)msg.wParam.ToInt64();
              fParent.DoDPIChanged(msg.hWnd, wParam & 0xffff);
            }
          }
          break;
        case WindowsAPI.WM_EXITSIZEMOVE:
          {
            IntPtr parentWnd = WindowsAPI.GetParent(msg.hWnd);
            // From v2013 on, the end of a move or resize of a top-level window is passed on with
            // wParam unchanged.
            if (fParent.HostVersion >= OBDELIXHostVersion.v2013 && parentWnd == IntPtr.Zero)
              fParent.DoExitSizeMove(msg.hWnd, msg.wParam);
          }
          break;
      } // switch
    } // DefaultHandler
  }  // ADXXLMessageHook
  #endregion

  #region ADXXLHook
  internal class ADXXLHook : OBDELIXCustomHostHook
  {
    /// <summary>
    /// A public delegate field rather than an event, so callers can also replace or invoke it
    /// directly.
    /// </summary>
    public ExitSizeMoveHandler ExitSizeMove;
    private bool excel2Refresh = false;
    public event ObdelixXLCellEventHandler BeforeCellEdit;
    public event ObdelixXLCellEventHandler AfterCellEdit;

    internal IntPtr ReceiverHandle
    {
      get
      {
        return this.receiverHandle;
      }

    }

    internal bool Excel2Refresh
    {
      get
      {
        // Because || binds before ?:, this reads (excel2Refresh || hostVersion <= v2010) ? true :
        // false. Versions v2007 to v2010 therefore get true whatever the field holds, and later
        // versions get the field.
        if (hostVersion >= OBDELIXHostVersion.v2007)
          return excel2Refresh || hostVersion <= OBDELIXHostVersion.v2010 ? true : false;
        else
          return excel2Refresh;
      }
      set
      {
        excel2Refresh = value;
      }
    }

    private IntPtr hostHandle = IntPtr.Zero;
    private IntPtr refreshingWindow = IntPtr.Zero;
    private IntPtr receiverHandle = IntPtr.Zero;

    /// <summary>
    /// The host version is cast directly to the enum; the host handle goes to the keyboard and
    /// call-window hooks.
    /// </summary>
    public ADXXLHook(int AHostVersion, IntPtr AHostHandle, IntPtr rcvHandle)
    {
      this.receiverHandle = rcvHandle;
      this.hostHandle = AHostHandle;
      this.hostVersion = (OBDELIXHostVersion)AHostVersion;
      this.hostType = OBDELIXHostType.Excel;

      if (!RegistrySettings.DisableWndProcHook)
        this.messageHook = new ADXXLMessageHook(AHostHandle, this);
      if (!RegistrySettings.DisableRetWndProcHook)
        this.messageRetHook = new ADXXLMessageRetHook(this);
      if (!RegistrySettings.DisableGetMessageHook)
        this.getMessageHook = new ADXXLGetMessageHook(this);
      if (!RegistrySettings.DisableKeyboardHook)
        this.keyboardHook = new ADXXLKeyboardHook(AHostHandle, this);
    }

    internal void DoBeforeCellEdit(int editorType)
    {
      // Each Do method raises its handler only when one is attached; with none attached, nothing
      // happens.
      if (BeforeCellEdit != null)
        BeforeCellEdit(editorType);
    }

    internal void DoAfterCellEdit(int editorType)
    {
      if (AfterCellEdit != null)
        AfterCellEdit(editorType);
    }

    internal void DoExitSizeMove(IntPtr mainHandle, IntPtr hrgn)
    {
      if (ExitSizeMove != null)
        ExitSizeMove(mainHandle, hrgn);
    }

    /// <summary>
    /// Enabling creates only missing hooks. A call-window hook created here gets IntPtr.Zero as its
    /// host handle, and the get-message case creates a plain OBDELIXGetMessageHook without the IME
    /// subclassing. Disabling goes to the base.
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
              this.keyboardHook = new ADXXLKeyboardHook(this.hostHandle, this);

            }
            break;
          case OBDELIXEnabledHooks.callWndProc:
            if (this.messageHook == null)
            {
              this.messageHook = new ADXXLMessageHook(System.IntPtr.Zero, this);
            }
            break;
          case OBDELIXEnabledHooks.retWndProc:
            if (this.messageRetHook == null)
            {
              this.messageRetHook = new ADXXLMessageRetHook(this);
            }
            break;
          case OBDELIXEnabledHooks.getMessage:
            if (this.getMessageHook == null)
            {
              this.getMessageHook = new OBDELIXGetMessageHook();
            }
            break;
        }
      }
      else
        base.EnableHooks(hookID, enable);
    }

    /// <summary>
    /// While this is nonzero, the WM_SIZE handler posts no command-bar resize notice.
    /// </summary>
    internal IntPtr RefreshingWindow
    {
      get
      {
        return this.refreshingWindow;
      }
      set
      {
        this.refreshingWindow = value;
      }
    }
  }
  #endregion
}
