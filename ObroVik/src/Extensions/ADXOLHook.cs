/*
 * Installs the host-specific keyboard and window-message hooks and routes what they observe to a
 * TrackWindows registry and a receiver window. ADXOLHook takes a host version and receiver handle,
 * stores itself in the static Instance that track windows read the receiver from, and creates each
 * hook unless a registry setting disables it. ADXOLMessageHook turns window messages into
 * ADXOLHook calls: position changes feed UpdateWindowParams, UpdateWindowState and
 * UpdateOLExplorerParam, destruction removes tracked windows, and focus messages update
 * FocusedForm. ADXOLMessageRetHook reports mouse activation with true where the call hook passes
 * false, and OBDELIXAuditKeys reads live key state.
 */
using System; 
using System.Collections.Generic; 
using System.Runtime.InteropServices; 
using System.Windows.Forms; 

using Microsoft.Win32;

using ObroVik.XL; 

namespace ObroVik.Extensions
{
  internal class ADXOLHook: OBDELIXCustomHostHook
  {
		/// <summary>
		/// Set by the constructor to the most recently built instance. TrackWindow and
		/// TrackInspector read ReceiverHandle from it, so they need an ADXOLHook to exist first.
		/// </summary>
		internal static ADXOLHook Instance;  
		private TrackWindows trackWindows;
		private ObdelixAppScrollWindow obdelixAppScrollWindow = null;
	  private int currentView = 0;

	  internal IntPtr ReceiverHandle
	  {
		  get { return receiverHandle; } 
	  }

	  /// <summary>
	  /// Created on first access. Dispose releases it and sets the field back to null, so a later
	  /// access creates a new one.
	  /// </summary>
	  internal ObdelixAppScrollWindow AppScrollWindow
	  {
		  get
		  {
			  if (obdelixAppScrollWindow == null) 
				  obdelixAppScrollWindow = new ObdelixAppScrollWindow();
			  return obdelixAppScrollWindow;
		  }
	  }

	  /// <summary>
	  /// The view number that UpdateOLExplorerParam checks; this class changes it only through this
	  /// setter.
	  /// </summary>
	  internal int CurrentView
	  {
		  get { return currentView; }
		  set { currentView = value; }
	  }

	  private IntPtr receiverHandle = IntPtr.Zero;

		public ADXOLHook(int AHostVersion, IntPtr rcvHandle)
    {
			Instance = this;

			this.hostVersion = (OBDELIXHostVersion) (AHostVersion);
      this.hostType = OBDELIXHostType.Outlook;

			this.receiverHandle = rcvHandle;

      // The registry is created before any hook, so hook callbacks that reach UpdateWindowParams
      // or DeleteWindow always have a trackWindows to use.
      trackWindows = new TrackWindows(this.HostVersion);

      // Each hook is created unless its registry setting disables it; EnableHooks can create a
      // skipped hook later.
      if (!(RegistrySettings.DisableKeyboardHook))
      {
        keyboardHook = new ADXOLKeyboardHook(this);
      }
      if (!(RegistrySettings.DisableWndProcHook))
      {
        messageHook = new ADXOLMessageHook(this);
      }
      if (!(RegistrySettings.DisableRetWndProcHook))
      {
        messageRetHook = new ADXOLMessageRetHook(this);
      }
    }
		public override void Dispose()
		{
			base.Dispose();

			if (obdelixAppScrollWindow != null)
			{
				obdelixAppScrollWindow.Dispose();
				obdelixAppScrollWindow = null;
			}
		}

    /// <summary>
    /// Enabling creates a hook only when it is missing, so a repeated call keeps the existing one;
    /// disabling is left to the base class.
    /// </summary>
    internal override void EnableHooks(OBDELIXEnabledHooks hookID, bool enable)
    {
      if (enable)
      {
        switch (hookID)
        {
          case OBDELIXEnabledHooks.keyboard:
            if (keyboardHook == null)
              keyboardHook = new ADXOLKeyboardHook(this);
            break;
          case OBDELIXEnabledHooks.retWndProc:
            if (messageRetHook == null)
              messageRetHook = new ADXOLMessageRetHook(this);
            break;
          case OBDELIXEnabledHooks.callWndProc:
            if (messageHook == null)
              messageHook = new ADXOLMessageHook(this);
            break;
        }
      }
      else
        base.EnableHooks(hookID, enable);
    }
    /// <summary>
    /// A watch object is dropped without notice when it is null or when no message hook exists, for
    /// example when it was disabled at startup and has not been enabled since.
    /// </summary>
    public void AddHandleHookWatchObject(IProcessHookEvent watchObject)
    {
      if (watchObject != null)
      {
        if (messageHook != null)
        {
          (messageHook as ADXOLMessageHook).AddWatchObjects(watchObject);
        }
      }
    }
		internal void UpdateOLExplorerParam(IntPtr ARegionHandle, IntPtr AWindowPosPtr)
		{
			// Explorer parameters are always forwarded on OBDELIXHostVersion.v2010, on v2013 and
			// later only while CurrentView is 138, and never on other versions. The version enum
			// is compared by its order.
			bool updateExplorer = (this.HostVersion == OBDELIXHostVersion.v2010);

			if (this.HostVersion >= OBDELIXHostVersion.v2013) 
			{
				updateExplorer = (this.currentView == 138);
			}

			if (updateExplorer)
			{
				// intResource is created lazily; if initialization leaves it null, the update is
				// skipped.
				if (intResource == null)
				{
					this.InitializeIntResource();
				}

				if (intResource != null)
					intResource.DoUpdateOLExplorerParam(ARegionHandle, AWindowPosPtr);
			}
		}

		internal void UpdateOLScrollBar(IntPtr ScrollHandle)
		{
			if (this.HostVersion == OBDELIXHostVersion.v2010)
			{
				IntPtr parentWindow = WindowsAPI.GetParent(ScrollHandle);
				// The parent's window procedure is called directly with msgExists, and the result
				// is treated as the parent's control ID. Only the value 0x4d makes the scroll
				// window rebind to ScrollHandle, and only on v2010.
				uint parentWindowControlID = (uint)((int)WindowsAPI.CallWindowProc(WindowsAPI.GetWindowLongCheckUnicode(parentWindow, (int)WindowsAPI.GWL.WNDPROC), parentWindow, (int)SubclassMessages.msgExists, IntPtr.Zero, IntPtr.Zero));

				if (parentWindowControlID == 0x4d)
				{
					AppScrollWindow.Handle = IntPtr.Zero;
					AppScrollWindow.Handle = ScrollHandle;
				};
			}
		}

    internal void TrackInspectorWindow(IntPtr hwnd, ObdelixItemType itemType, bool updateState)
    {
      trackWindows.InitInspector(hwnd, itemType, updateState);
    }

		internal void TrackExplorerWindow(IntPtr hwnd)
		{
			trackWindows.InitExplorer(hwnd);
		}

    internal bool UpdateWindowParams(IntPtr mainHandle, IntPtr trackHandle, ref WindowsAPI.WINDOWPOS wPos)
    {
      return trackWindows.UpdateWindowParams(mainHandle, trackHandle, ref wPos);
    }
    
    internal bool UpdateWindowState(IntPtr hostHandle, IntPtr trackHandle)
    {
      return trackWindows.UpdateWindowState(hostHandle, trackHandle);
    }
    
    internal void DeleteWindow(IntPtr handle)
    {
      trackWindows.DeleteWindow(handle);
    }

  }
  /// <summary>
  /// Window-message hook that keeps a list of IProcessHookEvent watch objects and maps selected
  /// messages onto ADXOLHook calls.
  /// </summary>
  internal class ADXOLMessageHook: OBDELIXMessageHook
  {
    protected System.Collections.ArrayList watchObjects;
    protected ADXOLHook fParent;

    public void AddWatchObjects(IProcessHookEvent watchObject)
    {
      if (watchObject != null)
        lock (watchObject)
          watchObjects.Add(watchObject);
    }
    /// <summary>
    /// Root window from the last WINDOWPOSCHANGING this hook handled. WINDOWPOSCHANGED and
    /// SHOWWINDOW reuse it rather than computing the root of their own hWnd.
    /// </summary>
    private IntPtr mainHandle = IntPtr.Zero;
    public ADXOLMessageHook(ADXOLHook parent)
    {
      watchObjects = new System.Collections.ArrayList();
      fParent = parent;
    }

    /// <summary>
    /// Disposes each watch object that implements IDisposable, then drops the list.
    /// </summary>
    public override void Dispose()
    {
      for (int i = 0; i < watchObjects.Count; i++)
      {
        if (watchObjects[i] is IDisposable)
          (watchObjects[i] as IDisposable).Dispose();
      }
      watchObjects = null;
      base.Dispose();
    }

    /// <summary>
    /// For the listed lifetime and position messages, each watch object gets the message if its
    /// WindowHandle equals hWnd, or is zero and so matches any window. An object that reports
    /// StopWatch afterwards is disposed and removed, and i steps back so the element shifted into
    /// slot i is not skipped.
    /// </summary>
    private void ProcessWatchObjects(IntPtr hWnd, Int32 message, IntPtr wParam, IntPtr lParam)
    {
      switch (message)
      {
        case (int)WindowsAPI.WM.DESTROY:
        case (int)WindowsAPI.WM.CLOSE:
        case (int)WindowsAPI.WM.SHOWWINDOW:
        case (int)WindowsAPI.WM.WINDOWPOSCHANGED:
        case (int)WindowsAPI.WM.NCDESTROY:
        case (int)WindowsAPI.WM.EXITSIZEMOVE:
          for (int i = 0; i < watchObjects.Count; i++)
          {
            IProcessHookEvent watchObject = (watchObjects[i] as IProcessHookEvent);
            if (watchObject.WindowHandle == hWnd || watchObject.WindowHandle == IntPtr.Zero)
            {
              watchObject.ProcessHookEvent(hWnd, message, wParam, lParam);
              if (watchObject.StopWatch)
              {
                IDisposable watchObjectDisposable = (watchObject as IDisposable);
                if (watchObjectDisposable != null)
                  watchObjectDisposable.Dispose();
                watchObjects.Remove(watchObjects[i]);
                i--;
              }
            }
          }
          break;
      }
    }

    protected override void DefaultHandler(bool currentThread, ref WindowsAPI.CWPSTRUCT msg)
    {
      IntPtr formHandle = IntPtr.Zero;
      switch (msg.message)
      {
        case (int)WindowsAPI.WM.MOUSEACTIVATE:
          fParent.MouseActivate(msg.hWnd, false);
          break;
        case (int)WindowsAPI.WM.SETFOCUS:
          // On SETFOCUS hWnd is the window gaining focus, and on KILLFOCUS wParam is. Either way,
          // FocusedForm becomes the form holding that window, or zero when it is not in one.
          if (Utils.IsObdelixFormHandle(msg.hWnd, ref formHandle))
            fParent.FocusedForm = formHandle;
          else
            fParent.FocusedForm = IntPtr.Zero;
          break;
        case (int)WindowsAPI.WM.KILLFOCUS:
          if (Utils.IsObdelixFormHandle(msg.wParam, ref formHandle))
            fParent.FocusedForm = formHandle;
          else
            fParent.FocusedForm = IntPtr.Zero;
          break;
        case (int)WindowsAPI.WM.WINDOWPOSCHANGING:
          if (msg.lParam != IntPtr.Zero)
          {
            // wPos is a managed copy of the structure at lParam, so changes made to it through the
            // ref parameter are not written back to the message.
            WindowsAPI.WINDOWPOS wPos = (WindowsAPI.WINDOWPOS) Marshal.PtrToStructure(msg.lParam, typeof (WindowsAPI.WINDOWPOS));
            mainHandle = WindowsAPI.GetAncestor(msg.hWnd, WindowsAPI.GetAncestorFlags.GetRoot);
			      // A false result means hWnd is not tracked. If such a window has the class
			      // FullpageUIHost, its show or hide is posted as msgBackStageShow with its parent
			      // and 1 or 0.
			      if (!fParent.UpdateWindowParams(mainHandle, msg.hWnd, ref wPos))
			      {
              // Untracked FullpageUIHost windows are reported to the receiver when they are shown or hidden.
              bool windowShow = (wPos.flags & (int)WindowsAPI.SWP.SHOWWINDOW) > 0;
              bool windowHide = (wPos.flags & (int)WindowsAPI.SWP.HIDEWINDOW) > 0;
			        if ((windowShow || windowHide) 
				        && WindowsAPI.GetClassName(msg.hWnd) == "FullpageUIHost")
              {
                if (windowShow)
                  SubclassMessages.msgBackStageShow.PostMessage(fParent.ReceiverHandle, WindowsAPI.GetParent(msg.hWnd), new IntPtr(1));
                if (windowHide)
                  SubclassMessages.msgBackStageShow.PostMessage(fParent.ReceiverHandle, WindowsAPI.GetParent(msg.hWnd), IntPtr.Zero);
              }
            }
			      
			      // Runs for every WINDOWPOSCHANGING that carries a structure, whether the window
			      // is tracked or not.
			      fParent.UpdateOLExplorerParam(msg.hWnd, msg.lParam);
          }
          break;
        case (int)WindowsAPI.WM.WINDOWPOSCHANGED:
          fParent.UpdateWindowState(mainHandle, msg.hWnd);
          break;
        case (int)WindowsAPI.WM.SHOWWINDOW:
          // A top-level window being hidden (wParam zero) gets a WINDOWPOS built from its current
          // rectangle with only HIDEWINDOW set. Because NOMOVE and NOSIZE are absent, UpdateParams
          // also stores that rectangle as the position.
          if (WindowsAPI.GetParent(msg.hWnd) == IntPtr.Zero && msg.wParam == IntPtr.Zero)
          {
            WindowsAPI.WINDOWPOS wPos = new WindowsAPI.WINDOWPOS();
            WindowsAPI.RectToWindowPos(WindowsAPI.GetWindowRect(msg.hWnd), ref wPos);
            wPos.flags = (int)WindowsAPI.SWP.HIDEWINDOW;

            fParent.UpdateWindowParams(mainHandle, msg.hWnd, ref wPos);
          }
          break;
        case (int)WindowsAPI.WM.DESTROY:
          fParent.DeleteWindow(msg.hWnd);
          break;
		    case (int)WindowsAPI.WM.DPICHANGED:
			    if (this.fParent != null)
			    {
				    var dpiValue = msg.wParam.ToInt64();
				    // The low word of wParam is the X-axis DPI; for example, 0x00900090 gives 144.
				    var xDpi = dpiValue & 0xffff;

				    this.fParent.DoDPIChanged(msg.hWnd, (int) xDpi);
			    }

			    break;
      }
    }
  }
  internal class ADXOLMessageRetHook: OBDELIXMessageRetHook
  {
    private ADXOLHook fParent;
    internal ADXOLMessageRetHook(ADXOLHook parent)
    {
      this.fParent = parent;
    }
    /// <summary>
    /// Passes true to MouseActivate, where the call hook passes false for the same message.
    /// </summary>
    protected override void DefaultHandler(IntPtr wParam, ref WindowsAPI.CWPRETSTRUCT msg)
    {
      switch (msg.message)
      {
        case (int)WindowsAPI.WM.MOUSEACTIVATE:
          fParent.MouseActivate(msg.hWnd, true);
          break;

      }
    }

  }
  internal class ADXOLKeyboardHook: OBDELIXKeyboardHook
  {

    public ADXOLKeyboardHook(ADXOLHook parent)
    {
      fParent = parent;
    }
  }
  /// <summary>
  /// The indexer refreshes the shared auditKey for the requested key and returns it.
  /// </summary>
  internal class OBDELIXAuditKeys
  {
    public const int HightKey = 0xFF;

    private AuditKey auditKey;
    public AuditKey this[System.Windows.Forms.Keys key]
    {
      get
      {
        auditKey.EnableAction = true;
        auditKey.State = AuditKeyState.csReleased;
        // State is Pressed when bit 0x80 of GetKeyState's result is set and Released otherwise;
        // EnableAction is reset to true on every read.
        if ((WindowsAPI.GetKeyState((int)key) & 0x80) > 0)
          auditKey.State = AuditKeyState.csPressed;
        return auditKey;
      }
    }

  }
}
