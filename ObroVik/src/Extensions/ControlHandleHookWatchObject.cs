/*
 * Holds the host and window handles of a watched control, plus StopWatch and WatchEngineIsHook
 * flags, the latter true by default. Hook event handling and both redraw methods are empty here.
 */
using System;

namespace ObroVik.Extensions
{
#region ControlHandleHookWatchObject
  internal class ControlHandleHookWatchObject : HookWatchObject, IProcessHookEvent
  {
    private bool _stopWatch;
    private IntPtr _hostHandle = IntPtr.Zero;
    private IntPtr _windowHandle = IntPtr.Zero;

    public ControlHandleHookWatchObject(IntPtr hostHandle, IntPtr windowHandle)
    {
      this._hostHandle = hostHandle;
      this._windowHandle = windowHandle;
    }

    public IntPtr HostHandle { get { return _hostHandle; } }
    public IntPtr WindowHandle { get { return _windowHandle; } }

    /// <summary>
    /// Empty; subclasses override it to react to hook events.
    /// </summary>
    public virtual void ProcessHookEvent(IntPtr hWnd, int Message, IntPtr wParam, IntPtr lParam)
    {
    }

    public bool StopWatch
    {
      get { return _stopWatch; }
      set { _stopWatch = value; }
    }

    /// <summary>
    /// Only clears both handles; the flags keep their values.
    /// </summary>
    public override void Dispose()
    {
      this._hostHandle = IntPtr.Zero;
      this._windowHandle = IntPtr.Zero;
    }

    private bool watchEngineIsHook = true;
    public bool WatchEngineIsHook { get { return watchEngineIsHook; } set { watchEngineIsHook = value; } }
    public override void START_WM_SETREDRAW(IntPtr window)
    {
      ;
    }
    public override void END_WM_SETREDRAW(IntPtr window)
    {
      ;
    }
  }
#endregion

}
