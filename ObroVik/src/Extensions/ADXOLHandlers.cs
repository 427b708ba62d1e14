/*
 * Keeps a model of the panes inside a host's main and inspector windows and turns their size,
 * position and visibility changes into messages for a receiver window. TrackExplorer and
 * TrackExplorer2010 find the reading pane, navigation pane and to-do bar by window class and
 * control ID, while TrackInspector tracks one child window of an inspector. Each pane is wrapped
 * in a TrackWindow subclass. Callers pass it WINDOWPOS data through UpdateParams and then call
 * UpdateState, whose Off, Minimize and Normal transitions decide which Do…Message override fires.
 * Each object reads the receiver handle from ADXOLHook.Instance when it is built, so that instance
 * must exist first.
 */
using System; 
using System.Collections.Generic; 
using System.Windows.Forms; 

namespace ObroVik.Extensions
{
  internal class TrackExplorer: TrackMainWindow
  {
    /// <summary>
    /// Cached pane wrappers, where null means not found yet or removed by RemoveTrack.
    /// InitTrackWindows only searches for a pane whose field is null, so repeated calls do not add
    /// a pane twice.
    /// </summary>
    protected TrackWindow readingPane = null;
    protected TrackWindow navigationPane = null;
    protected TrackWindow todoBar = null;
    internal TrackExplorer(TrackWindows _owner, IntPtr _handle): base(_owner, _handle)
    {
    }
    internal override void InitTrackWindows(bool updateState)
    {
		  // One WINDOWPOS is reused for every pane, so flags is reset to 0 before each use;
		  // otherwise a SHOWWINDOW bit left from an earlier pane would mark a hidden pane visible.
		  WindowsAPI.WINDOWPOS trackPos = new WindowsAPI.WINDOWPOS();
		  IntPtr trackHandle = IntPtr.Zero;

		  if (readingPane == null)
      {
			  // The reading pane is an rctrl_renwnd32 window found under another rctrl_renwnd32
			  // child, so the search runs twice, the second time starting from the first match. If
			  // either step finds nothing, readingPane stays null and the search runs again on the
			  // next call.
			  trackHandle = Utils.FindAnyChildWindow(MainHandle, string.Empty, "rctrl_renwnd32", false);
			  if (trackHandle != IntPtr.Zero)
			  {
			    trackHandle = Utils.FindAnyChildWindow(trackHandle, string.Empty, "rctrl_renwnd32", false);
			    if (trackHandle != IntPtr.Zero)
			    {
			      trackPos.flags = 0;
			      if (WindowsAPI.CheckVisibleStyle(trackHandle))
					    trackPos.flags |= (int)WindowsAPI.SWP.SHOWWINDOW;
				    // The pane's rectangle is taken with MainHandle as the reference window and
				    // stored in trackPos before Add wraps the handle as the given type.
				    WindowsAPI.RectToWindowPos(WindowsAPI.GetWindowRect(trackHandle, MainHandle), ref trackPos);
				    readingPane = Add(trackHandle, ref trackPos, typeof(OLReadingPaneTrackWindow));
			    }
			  }
		  }

		  if (navigationPane == null)
		  {
		    trackHandle = Utils.FindChildWindowWithControlID(MainHandle, string.Empty, "AfxWndW", string.Empty, false, 103);
		    if (trackHandle != IntPtr.Zero)
		    {
		      trackPos.flags = 0;
		      if (WindowsAPI.CheckVisibleStyle(trackHandle))
			      trackPos.flags |= (int)WindowsAPI.SWP.SHOWWINDOW;
			    WindowsAPI.RectToWindowPos(WindowsAPI.GetWindowRect(trackHandle, MainHandle), ref trackPos);
			    navigationPane = Add(trackHandle, ref trackPos, typeof(OLNavigationPaneTrackWindow));
		    }
		  }

		  if (((todoBar == null)) && (owner.HostVersion == OBDELIXHostVersion.v2007))
		  {
			  trackHandle = Utils.FindChildWindowWithControlID(MainHandle, string.Empty, "AfxWndW", string.Empty, false, 104);
			  if (trackHandle != IntPtr.Zero)
			  {
				  trackPos.flags = 0;
				  if (WindowsAPI.CheckVisibleStyle(trackHandle))
					  trackPos.flags |= (int)WindowsAPI.SWP.SHOWWINDOW;
				  WindowsAPI.RectToWindowPos(WindowsAPI.GetWindowRect(trackHandle, MainHandle), ref trackPos);
				  todoBar = Add(trackHandle, ref trackPos, typeof(OLTodoBarTrackWindow));
			  }
		  }
      
      base.InitTrackWindows(updateState);
    }
    /// <summary>
    /// Handles a window that InitTrackWindows did not find: only an rctrl_renwnd32 window whose
    /// GWL_ID is 102 is wrapped, as a reading pane, and anything else returns null.
    /// </summary>
    protected override TrackWindow TryAddTrack(IntPtr trackHandle, ref WindowsAPI.WINDOWPOS wPos)
    {
      TrackWindow result = null;
		  if (
			  (WindowsAPI.GetClassName(trackHandle) == "rctrl_renwnd32") && 
			  ((int)WindowsAPI.GetWindowLongCheckUnicode(trackHandle, (int)WindowsAPI.GWLSTD.GWL_ID) == 102))
      {
				result = Add(trackHandle, ref wPos, typeof(OLReadingPaneTrackWindow));
      }
      return result;
    }
    /// <summary>
    /// Finds the first tracked window with this handle by linear search. Dispose runs before
    /// removal, so the wrapper drops to Off and sends its hide message. Clearing the matching pane
    /// field lets the next InitTrackWindows search for that pane again. Returns false when the
    /// handle is not tracked.
    /// </summary>
    internal override bool RemoveTrack(IntPtr handle)
    {
      TrackWindow trackWindow = null;
      foreach (TrackWindow track in windows)
      {
        if (track.Handle == handle)
        {
          trackWindow = track;
          break;
        }
      }
      
      if (trackWindow != null)
      {
        trackWindow.Dispose();
        windows.Remove(trackWindow);
        if (trackWindow == readingPane)
          readingPane = null;
        else if (trackWindow == navigationPane)
          navigationPane = null;
        else if (trackWindow == todoBar)
          todoBar = null;
        return true;
      }
      return false;
    }
  }
  /// <summary>
  /// Variant for hosts whose panes are NetUINativeHWNDHost windows. The navigation pane is looked
  /// up first, and the reading pane is the first rctrl_renwnd32 match found from MainHandle, with
  /// no nested second search.
  /// </summary>
  internal class TrackExplorer2010: TrackExplorer
  {
    internal TrackExplorer2010(TrackWindows _owner, IntPtr _handle): base(_owner, _handle)
    {
    }
    internal override void InitTrackWindows(bool updateState)
    {
		  WindowsAPI.WINDOWPOS trackPos = new WindowsAPI.WINDOWPOS();
		  IntPtr trackHandle = IntPtr.Zero;

		  if (navigationPane == null)
      {
        trackHandle = Utils.FindChildWindowWithControlID(MainHandle, string.Empty, "NetUINativeHWNDHost", string.Empty, false, 103);
		    if (trackHandle != IntPtr.Zero)
		    {
		      trackPos.flags = 0;
		      if (WindowsAPI.CheckVisibleStyle(trackHandle))
						    trackPos.flags |= (int)WindowsAPI.SWP.SHOWWINDOW;
			    WindowsAPI.RectToWindowPos(WindowsAPI.GetWindowRect(trackHandle, MainHandle), ref trackPos);
			    navigationPane = Add(trackHandle, ref trackPos, typeof(OLNavigationPaneTrackWindow));
		    }
		  }

		  if (readingPane == null)
      {
			  trackHandle = Utils.FindAnyChildWindow(MainHandle, string.Empty, "rctrl_renwnd32", false);
			  if (trackHandle != IntPtr.Zero)
			  {
			    trackPos.flags = 0;
			    if (WindowsAPI.CheckVisibleStyle(trackHandle))
					  trackPos.flags |= (int)WindowsAPI.SWP.SHOWWINDOW;
				  WindowsAPI.RectToWindowPos(WindowsAPI.GetWindowRect(trackHandle, MainHandle), ref trackPos);
				  readingPane = Add(trackHandle, ref trackPos, typeof(OLReadingPaneTrackWindow));
			  }
		  }

		  if (todoBar == null)
		  {
        // The to-do bar uses control ID 104 on OBDELIXHostVersion.v2010 and 0 on every other
        // version, so a later version searches for a NetUINativeHWNDHost whose ID is 0.
        int todoBarControlId = (owner.HostVersion == OBDELIXHostVersion.v2010) ? 104: 0;
			  trackHandle = Utils.FindChildWindowWithControlID(MainHandle, string.Empty, "NetUINativeHWNDHost", string.Empty, false, todoBarControlId);
			  if (trackHandle != IntPtr.Zero)
			  {
				  trackPos.flags = 0;
				  if (WindowsAPI.CheckVisibleStyle(trackHandle))
					  trackPos.flags |= (int)WindowsAPI.SWP.SHOWWINDOW;
				  WindowsAPI.RectToWindowPos(WindowsAPI.GetWindowRect(trackHandle, MainHandle), ref trackPos);
				  todoBar = Add(trackHandle, ref trackPos, typeof(OLTodoBarTrackWindow));
			  }
		  }
      
      base.InitTrackWindows(updateState);
    }
    /// <summary>
    /// An rctrl_renwnd32 window counts as the reading pane only when its direct parent is
    /// mainHandle. A NetUINativeHWNDHost is classed by GWL_ID: 103 gives a navigation pane, and 104
    /// or 0 gives a to-do bar. Any other ID or class returns null.
    /// </summary>
    protected override TrackWindow TryAddTrack(IntPtr trackHandle, ref WindowsAPI.WINDOWPOS wPos)
    {
      TrackWindow result = null;
      string className = WindowsAPI.GetClassName(trackHandle);
      if (className == "rctrl_renwnd32")
      {
        if (WindowsAPI.GetParent(trackHandle) == mainHandle)
          result = Add(trackHandle, ref wPos, typeof (OLReadingPaneTrackWindow));
      }
      else if (className == "NetUINativeHWNDHost")
      {
        int controlId = (int)WindowsAPI.GetWindowLongCheckUnicode(trackHandle, (int)WindowsAPI.GWLSTD.GWL_ID);
				if (controlId == 103)
					result = Add(trackHandle, ref wPos, typeof (OLNavigationPaneTrackWindow));
				else if (controlId == 104 || controlId == 0)
					result = Add(trackHandle, ref wPos, typeof (OLTodoBarTrackWindow));
      }
      return result;
    }
  }
  /// <summary>
  /// Tracks a single child window of an inspector-type main window, tagged with the item type
  /// passed in, and tells the receiver when it is disposed.
  /// </summary>
  internal class TrackInspector : TrackMainWindow
  {
    private ObdelixItemType itemType;
    private TrackWindow inspectorWindow = null;
    private IntPtr rcvHandle = IntPtr.Zero;

    internal TrackInspector(TrackWindows _owner, IntPtr _handle, ObdelixItemType _itemType)
      : base(_owner, _handle)
    {
      this.itemType = _itemType;
      rcvHandle = ADXOLHook.Instance.ReceiverHandle;
    }
    internal override void InitTrackWindows(bool updateState)
    {
      if (inspectorWindow == null)
      {
        // Takes the first AfxWndW child, and FindWindow keeps an already tracked handle from being
        // wrapped again. A new wrapper starts in Off, so when updateState is true its first
        // UpdateState can send the show message at once.
        IntPtr trackHandle = Utils.FindAnyChildWindow(MainHandle, string.Empty, "AfxWndW", false);
        if (trackHandle != IntPtr.Zero)
        {
          if (FindWindow(trackHandle) == null)
          {
            WindowsAPI.WINDOWPOS trackPos = new WindowsAPI.WINDOWPOS();
            trackPos.flags = 0;
            if (WindowsAPI.CheckVisibleStyle(trackHandle))
              trackPos.flags |= (int)WindowsAPI.SWP.SHOWWINDOW;
            WindowsAPI.RectToWindowPos(WindowsAPI.GetWindowRect(trackHandle, MainHandle), ref trackPos);
            
            inspectorWindow = new OLInspectorTrackWindow(trackHandle, ref trackPos, itemType);
            windows.Add(inspectorWindow);
            if (updateState && inspectorWindow != null) inspectorWindow.UpdateState();
          }
        }
      }
    }
    /// <summary>
    /// Visible is cleared and UpdateState is called before removal, so a visible inspector window
    /// sends its hide message. Afterwards inspectorWindow is null and InitTrackWindows may pick up
    /// a new child.
    /// </summary>
    internal override bool RemoveTrack(IntPtr handle)
    {
      if ((inspectorWindow != null) && (inspectorWindow.Handle == handle))
      {
        inspectorWindow.Visible = false;
        inspectorWindow.UpdateState();
        windows.Remove(inspectorWindow);
        inspectorWindow = null;
        return true;
      }
      return false;
    }
    internal override bool UpdateTrackParams(IntPtr handle, ref WindowsAPI.WINDOWPOS wPos)
    {
      return base.UpdateTrackParams(handle, ref wPos);
    }
    internal override void Dispose()
    {
      base.Dispose();
      // After the base cleanup, the receiver captured in the constructor gets msgWindowEngineHide
      // with mainHandle and a zero argument.
      WatchEngineMessages.msgWindowEngineHide.SendMessage(rcvHandle, mainHandle, IntPtr.Zero);
    }
  }

  /// <summary>
  /// Model of one tracked child window. It remembers the last position and the visible and minimize
  /// flags, derives an Off, Minimize or Normal state from them, and reports each state change
  /// through the virtual Do…Message methods, which do nothing in this class.
  /// </summary>
  internal class TrackWindow
  {
    protected IntPtr handle = IntPtr.Zero;
    protected IntPtr rcvHandle = IntPtr.Zero;
    protected IntPtr mainHandle = IntPtr.Zero;
    private bool visible = false;
    private bool minimize = false;
    protected WindowsAPI.WINDOWPOS position;
    protected bool updating = false;
    /// <summary>
    /// Starts as Off, so the first UpdateState on a visible, non-empty window always causes a
    /// transition and a message.
    /// </summary>
    protected TrackWindowState state = TrackWindowState.Off;
    protected ObdelixItemType itemType;
    
    internal TrackWindow(IntPtr trackHandle, ref WindowsAPI.WINDOWPOS pos, ObdelixItemType trackItemType)
    {
      handle = trackHandle;
      itemType = trackItemType;
      rcvHandle = ADXOLHook.Instance.ReceiverHandle;
      // mainHandle is the root ancestor of the tracked window and goes with every message the
      // subclasses send.
      mainHandle = WindowsAPI.GetAncestor(handle, WindowsAPI.GetAncestorFlags.GetRoot);
      position = pos;
      // Initial visibility comes only from the SHOWWINDOW bit the caller set in pos.flags.
      if ((pos.flags & (int)WindowsAPI.SWP.SHOWWINDOW) > 0)
        visible = true;
      // CheckMinimize reads position, so it must run after position is assigned.
      minimize = CheckMinimize();
    }
    /// <summary>
    /// Drives the window to Off through the normal path, so a window that was Minimize or Normal
    /// sends its hide message.
    /// </summary>
    internal void Dispose()
    {
      Visible = false;
      UpdateState();
    }
    internal IntPtr Handle
    {
      get { return handle;}
    }
    internal TrackWindowState State
    {
      get { return state; }
      set
      {
        // SetState runs before state is assigned, so inside SetState and the Do…Message overrides,
        // state still holds the old value.
        if (state != value)
        {
          SetState(value);
          state = value;
        }
      }
    }
    /// <summary>
    /// Send informing messages;
    /// Cases: State is the current state, value is an input state;
    /// </summary>
    private void SetState(TrackWindowState value)
    {
      // Any change to Off calls DoShowMessage(false), any change to Normal calls
      // DoShowMessage(true), and any change to Minimize calls DoMinimizeMessage. Setting the same
      // state never reaches here.
      switch (state)
      {
        case TrackWindowState.Off:
          switch (value)
          {
            case TrackWindowState.Minimize:
              DoMinimizeMessage();
              break;
            case TrackWindowState.Normal:
              DoShowMessage(true);
              break;
          }
          break;
        case TrackWindowState.Minimize:
          switch (value)
          {
            case TrackWindowState.Off:
              DoShowMessage(false);
              break;
            case TrackWindowState.Normal:
              DoShowMessage(true);
              break;
          }
          break;
        case TrackWindowState.Normal:
          switch (value)
          {
            case TrackWindowState.Off:
              DoShowMessage(false);
              break;
            case TrackWindowState.Minimize:
              DoMinimizeMessage();
              break;
          }
          break;
      }
    }
    private float GetDPIFactor()
    {
		  // 96 DPI is the 1.0 baseline; for example, 144 DPI gives 1.5.
		  return ((float)DPIAwareAPI.GetDpiForWindow(mainHandle) / 96f); 
    }
    /// <summary>
    /// визначає чи відповідають параметри (видимість і положення) мінімальним, чи вони перевищують їх;
    /// і в залежності від цього вікно перемикається в стан Minimize або Normal;
    /// якщо visible = False  - вікно переводиться в стан Off.
    /// </summary>
    internal void UpdateState()
    {
      // Off wins whenever the window is hidden or IsEmpty finds a zero or negative side; otherwise
      // the cached minimize flag picks Minimize or Normal. For example, at 96 DPI a visible 40x300
      // pane is Minimize and a 0x300 pane is Off.
      TrackWindowState newState = TrackWindowState.Off;
      if (!IsEmpty() && visible)
      {
        newState = minimize ? TrackWindowState.Minimize : TrackWindowState.Normal;
      }
      State = newState;
    }
    /// <summary>
    /// Setting Visible or Minimize sends nothing; State only changes when UpdateState runs.
    /// </summary>
    internal bool Visible
    {
      get { return visible; }
      set
      {
        if (visible != value)
        {
          visible = value;
        }
      }
    }
    internal bool Minimize
    {
      get { return minimize; }
      set
      {
        if (minimize != value)
        {
          minimize = value;
        }
      }
    }
    protected virtual bool CheckMinimize()
    {
	    // A pane counts as minimized when either side is below 50 pixels scaled by DPI. For
	    // example, at 144 DPI the limit is 75, so a 70x400 pane is minimized.
	    float minWidthHeight = (50 * this.GetDPIFactor());
		  return ((position.cx < minWidthHeight) || (position.cy < minWidthHeight));
    }
    internal virtual bool IsEmpty()
    {
      return position.cx <= 0 || position.cy <= 0;
    }
    internal void UpdateParams(ref WindowsAPI.WINDOWPOS wPos)
    {
      // The updating flag drops any re-entrant call made while a previous call is still running,
      // and finally clears it even if sending a message throws.
      if (updating) return;
      updating = true;
      try
      {
        // moved and sized are true when the matching NO* flag is absent. If both flags are
        // present, only visibility is updated and the stored position is kept.
        bool moved = ((wPos.flags & (int)WindowsAPI.SWP.NOMOVE) == 0);
        bool sized = ((wPos.flags & (int)WindowsAPI.SWP.NOSIZE) == 0);
        if ((wPos.flags & (int)WindowsAPI.SWP.SHOWWINDOW) > 0)
        {
          Visible = true;
        }
        // When SHOWWINDOW and HIDEWINDOW are both set, this check runs second, so hidden wins.
        if ((wPos.flags & (int)WindowsAPI.SWP.HIDEWINDOW) > 0) 
        {
          Visible = false;
        }
       if (moved || sized)
        {
          // A move message is sent only when x or y changes and the new size is positive. Any
          // other change just records the new position.
          if ((position.x != wPos.x || position.y != wPos.y) 
              && Visible && wPos.cx > 0 && wPos.cy > 0)
            DoMoveMessage();
          // The new position is stored and the minimize flag is recomputed from it; the State
          // change is left to UpdateState.
          position = wPos;
          Minimize = CheckMinimize();
        }
      }
      finally
      {
        updating = false;
      }
    }
    protected virtual void DoShowMessage(bool visibleState)
    { }
    protected virtual void DoMinimizeMessage()
    { }
    protected virtual void DoMoveMessage()
    { }
  }
  /// <summary>
  /// Reading pane of the explorer window;
  /// </summary>
  internal class OLReadingPaneTrackWindow : TrackWindow
  {
    internal OLReadingPaneTrackWindow(IntPtr trackHandle, ref WindowsAPI.WINDOWPOS pos)
      : base(trackHandle, ref pos, ObdelixItemType.OlReadingPane)
    {
    }
    protected override void DoShowMessage(bool visibleState)
    {
      if (visibleState)
        SubclassMessages.msgReadingPaneShow.PostMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
      else
        SubclassMessages.msgReadingPaneHide.SendMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
    }
    protected override void DoMoveMessage()
    {
      // The move message carries the pane's own handle instead of the item type.
      WatchEngineMessages.msgReadingPaneMove.PostMessage(rcvHandle, mainHandle, Handle);
    }
    /// <summary>
    /// Because state still holds the previous value during SetState, a reading pane going straight
    /// from Off to Minimize sends nothing, while Normal to Minimize sends msgReadingPaneMinimize.
    /// </summary>
    protected override void DoMinimizeMessage()
    {
	    if (state != TrackWindowState.Off)
		    SubclassMessages.msgReadingPaneMinimize.SendMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
    }
  }
	/// <summary>
	/// Navigation pane of the explorer window;
	/// </summary>
	internal class OLNavigationPaneTrackWindow : TrackWindow
  {
	  internal OLNavigationPaneTrackWindow(IntPtr trackHandle, ref WindowsAPI.WINDOWPOS pos)
      : base(trackHandle, ref pos, ObdelixItemType.OlNavigationPane)
    {
    }
    /// <summary>
    /// A show request becomes a hide message when the current position is below the minimize limit,
    /// so a pane that is too small is never reported as shown.
    /// </summary>
    protected override void DoShowMessage(bool visibleState)
    {
      if (visibleState && !CheckMinimize())
	      WatchEngineMessages.msgNavigationPaneShow.PostMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
      else
        WatchEngineMessages.msgNavigationPaneHide.SendMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
    }
    protected override void DoMinimizeMessage()
    {
	    WatchEngineMessages.msgNavigationPaneMinimize.SendMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
    }
  }
	/// <summary>
	/// To-Do bar of the explorer window;
	/// </summary>
	internal class OLTodoBarTrackWindow : TrackWindow
  {
	  internal OLTodoBarTrackWindow(IntPtr trackHandle, ref WindowsAPI.WINDOWPOS pos)
      : base(trackHandle, ref pos, ObdelixItemType.OlTodoBar)
    {
    }
    protected override void DoShowMessage(bool visibleState)
    {
      if (visibleState)
	      WatchEngineMessages.msgTodoBarShow.PostMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
      else
        WatchEngineMessages.msgTodoBarHide.SendMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
    }
    protected override void DoMinimizeMessage()
    {
	    WatchEngineMessages.msgTodoBarMinimize.SendMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
    }
		/// <summary>
		/// Only width counts for the to-do bar, with a fixed 50-pixel limit that is not scaled by
		/// DPI; for example, a 40x600 bar is minimized at any DPI.
		/// </summary>
		protected override bool CheckMinimize()
		{
			return (position.cx < 50);
		}
	}
	/// <summary>
	/// Explorer or Inspector
	/// </summary>
	internal class OLInspectorTrackWindow : TrackWindow
  {
    internal OLInspectorTrackWindow(IntPtr trackHandle, ref WindowsAPI.WINDOWPOS pos, ObdelixItemType itemType): base(trackHandle, ref pos, itemType)
    {
      this.itemType = itemType;
    }
    /// <summary>
    /// The inspector window is never empty and never minimized, so UpdateState maps it to Normal
    /// when visible and Off when hidden, and the empty DoMinimizeMessage is never reached.
    /// </summary>
    internal override bool IsEmpty()
    {
      return false; // Main window;
    }
	  protected override bool CheckMinimize()
	  {
		  return false;
	  }
	  protected override void DoShowMessage(bool visibleState)
    {
      if (visibleState)
	      WatchEngineMessages.msgShowChildWindowMessage.SendMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
      else
        WatchEngineMessages.msgWindowEngineHide.SendMessage(rcvHandle, mainHandle, (IntPtr)(int)itemType);
    }
    protected override void DoMinimizeMessage()
    {}
  }
}
