/*
 * Sets up the PowerPoint host hook with up to three sub-hooks (window procedure, get-message and
 * keyboard), and skips each one whose registry setting turns it off. EnableHooks can create a
 * missing sub-hook later. The window-procedure hook follows focus: on SETFOCUS and KILLFOCUS it
 * sets the parent's FocusedForm to the form that holds the focused window, or to zero. On 2007 and
 * 2010 hosts it also switches MenuActive as focus enters or leaves a NetUIHWND inside NUIPane. DPI
 * changes are passed to the parent hook.
 */
using System; 
using System.Windows.Forms; 

using ObroVik.PP; 

namespace ObroVik.Extensions
{
  /// <summary>
  /// Hook implementation for PowerPoint
  /// </summary>
	internal class ADXPPHook: OBDELIXCustomHostHook
  {
	  internal IntPtr ReceiverHandle 
	  {
		  get { return receiverHandle; } 
	  }

	private IntPtr receiverHandle = IntPtr.Zero;
	public ADXPPHook(int AHostVersion, IntPtr rcvHandle)
    {
			this.receiverHandle = rcvHandle;
			this.hostVersion = (OBDELIXHostVersion)(AHostVersion);
      this.hostType  = OBDELIXHostType.PowerPoint;

      if (!(RegistrySettings.DisableWndProcHook))
      {
        messageHook = new ADXPPMessageHook(this);
      }
      if (!(RegistrySettings.DisableGetMessageHook))
      {
        getMessageHook = new ADXPPGetMessageHook(this);
      }
      if (!(RegistrySettings.DisableKeyboardHook))
      {

        keyboardHook = new ADXPPKeyboardHook(this); 
      }
    }


    /// <summary>
    /// Enabling creates a sub-hook only when its field is still null, so a repeated call keeps the
    /// existing hook. Only the keyboard, callWndProc and getMessage IDs create anything here.
    /// Disabling is passed to the base class.
    /// </summary>
    internal override void EnableHooks(OBDELIXEnabledHooks hookID, bool enable)
    {
      if (enable)
      {
        switch (hookID)
        {
          case OBDELIXEnabledHooks.keyboard:
            if (keyboardHook == null)
              keyboardHook = new ADXPPKeyboardHook(this);
            break;
          case OBDELIXEnabledHooks.callWndProc:
            if (messageHook == null)
              messageHook = new ADXPPMessageHook(this);
            break;
          case OBDELIXEnabledHooks.getMessage:
            if (getMessageHook == null)
              getMessageHook = new ADXPPGetMessageHook(this);
            break;
        }
      }
      else
        base.EnableHooks(hookID, enable);
    }
  }

  internal class ADXPPMessageHook: OBDELIXMessageHook
  {
    private ADXPPHook fParent; 

    protected IntPtr HostHandle = IntPtr.Zero;
    protected IntPtr ActiveControl = IntPtr.Zero;
    protected IntPtr ActiveFocus = IntPtr.Zero;
    protected IntPtr FormHandle = IntPtr.Zero;
    /// <summary>
    /// Holds the window that lost focus to the NUIPane's NetUIHWND. It is set only on 2007 and 2010
    /// hosts.
    /// </summary>
    protected IntPtr LastFocus = IntPtr.Zero;
    private string className = string.Empty;
    public ADXPPMessageHook(ADXPPHook parent)
    {
      fParent = parent;
    }
    /// <summary>
    /// Only SETFOCUS, KILLFOCUS and DPICHANGED are acted on, and every other message falls through
    /// the switch untouched.
    /// </summary>
    protected override void DefaultHandler(bool currentThread, ref WindowsAPI.CWPSTRUCT msg)
    {
      IntPtr formHandle = IntPtr.Zero;
      switch (msg.message)
      {
        case (int)WindowsAPI.WM.SETFOCUS:
          // For SETFOCUS, msg.hWnd is the window receiving focus, so FocusedForm follows it
          // directly.
          ActiveFocus = msg.hWnd;
          if (Utils.IsObdelixFormHandle(ActiveFocus, ref formHandle))
            fParent.FocusedForm = formHandle;
          else
            fParent.FocusedForm = IntPtr.Zero;
          break;
        case (int)WindowsAPI.WM.KILLFOCUS:
          // On 2007 and 2010, focus leaving a NetUIHWND inside NUIPane ends menu mode and gives
          // focus back to the form that had it before. Focus entering that pane remembers that
          // form in LastFocus.
          if (fParent.HostVersion == OBDELIXHostVersion.v2007 || fParent.HostVersion == OBDELIXHostVersion.v2010)
          {
            if (WindowsAPI.GetClassName(msg.hWnd) == "NetUIHWND")
            {
              if (WindowsAPI.GetClassName(WindowsAPI.GetParent(msg.hWnd)) == "NUIPane")
              {
                fParent.MenuActive = false;
								// Focus is given back to LastFocus only when that window lies in a
								// form. Otherwise focus stays where it went.
								if (Utils.IsObdelixFormHandle(LastFocus, ref formHandle))
								{
									WindowsAPI.SetFocus(LastFocus);
								}
              }
            }
            else if (WindowsAPI.GetClassName(msg.wParam) == "NetUIHWND")
            {
              if (WindowsAPI.GetClassName(WindowsAPI.GetParent(msg.wParam)) == "NUIPane")
              {
                fParent.MenuActive = true;
                LastFocus = msg.hWnd;
              }
            }
          }
          // For KILLFOCUS, wParam is the window gaining focus, so FocusedForm is set to that
          // window's form, or to zero.
          if (Utils.IsObdelixFormHandle(msg.wParam, ref formHandle))
            fParent.FocusedForm = formHandle;
          else
            fParent.FocusedForm = IntPtr.Zero;
          break;
			  case (int)WindowsAPI.WM.DPICHANGED:
				  if (this.fParent != null)
				  {
					  var dpiValue = msg.wParam.ToInt64();
					  // The low word of wParam is the new horizontal DPI, passed to the parent hook.
					  var xDpi = dpiValue & 0xffff;

					  this.fParent.DoDPIChanged(msg.hWnd, (int)xDpi);
				  }
			break;
      }
    }
  }
  /// <summary>
  /// Sets fParent only, so this hook handles messages just as its base class does.
  /// </summary>
  internal class ADXPPGetMessageHook: OBDELIXGetMessageHook
  {
    public ADXPPGetMessageHook(ADXPPHook parent)
    {
      fParent = parent;
    }
  }
  internal class ADXPPKeyboardHook: OBDELIXKeyboardHook
  {

    public ADXPPKeyboardHook(ADXPPHook parent)
    {
      fParent = parent;
    }
  }
}
