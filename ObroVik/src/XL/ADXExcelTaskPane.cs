/*
 * Hosts a WinForms form as a custom task pane inside the Excel main window, adapting the generic
 * ADXForm behaviour to Excel through the manager and collection item it is bound to. The manager
 * binds the pane with Initialize and then drives it through AdxXlShow and AdxXlHide, which raise
 * the before/after show and hide events; the public Show and Hide route back through the manager
 * or AdxXlHide. Drag-and-drop, splitter, region-state and colour overrides read their settings
 * from the bound Item, so several of them need Initialize to have run first. WndProc feeds the key
 * filter, and the internal On... methods wrap user handlers so exceptions are caught and logged.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;
using ObroVik.Extensions;

namespace ObroVik.XL
{
	#region ADXExcelTaskPane

	/// <summary>
	/// The ADXExcelTaskPane component is used to display custom task panes 
	/// in the Excel task pane area.
	/// </summary>

	[System.ComponentModel.ToolboxItem(false)]
	[System.ComponentModel.DesignTimeVisible(false)]
	[CLSCompliant(true)]
	public class ADXExcelTaskPane : ADXForm
	{
		/// <summary>
		/// Handlers receive the proposed region size and may set Cancel to veto the resize;
		/// OnADXSplitterMove turns Cancel into its boolean result.
		/// </summary>
		public delegate void ADXSplitterMoveEventHandler(object sender, ADXSplitterMoveEventArgs e);

		#region ADXExcelTaskPane.ADXSplitterMoveEventArgs
		
		/// <summary>
		/// Provides the data for ADXSplitterMove events.
		/// </summary>
		public class ADXSplitterMoveEventArgs : IDisposable
		{
			/// <summary>
			/// Size proposed by the splitter drag; it has only a getter, so handlers can read it
			/// but not change it.
			/// </summary>
			private Size newRegionSize;
			/// <summary>
			/// Starts as the value the caller passes (OnADXSplitterMove passes false); a handler
			/// sets it to true to stop the resize.
			/// </summary>
			private bool cancel;

			/// <summary>
			/// Returns a size fo a new task pane region.
			/// </summary>
			public Size NewRegionSize 
			{
				get { return newRegionSize; }
			}
			/// <summary>
			/// Returns or sets a value indicating whether the window should be resized.
			/// </summary>
			public bool Cancel
			{
				get { return cancel; }
				set { cancel = value; }
			}

		    /// <summary>
		    /// Internal constructor, so the arguments are built only inside this assembly, once per
		    /// raised event.
		    /// </summary>
		    internal ADXSplitterMoveEventArgs(Size ARegionSize, bool ACancel) 
			{
				newRegionSize = ARegionSize;
				cancel = ACancel;
			}
			
			/// <summary>
			/// The empty explicit Dispose exists so the arguments can sit in a using block; it
			/// releases nothing.
			/// </summary>
			void IDisposable.Dispose() {}
		}
		
		#endregion

		/// <summary>
		/// The show and hide events below are raised from AdxXlShow and AdxXlHide only when their
		/// raiseEvents argument is true.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs before the ADXExcelTaskPane is displayed.")]		
		public event ADXBeforeTaskPaneShowEventHandler ADXBeforeTaskPaneShow;

		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs after the ADXExcelTaskPane is displayed.")]		
		public event ADXAfterTaskPaneShowEventHandler ADXAfterTaskPaneShow;
	
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs just after the ADXExcelTaskPane is hidded.")]		
		public event ADXAfterTaskPaneHideEventHandler ADXAfterTaskPaneHide;

		/// <summary>
		/// The cell-edit events are raised through the internal OnADXBeforeCellEdit and
		/// OnADXAfterCellEdit methods, which carry no option to lock or allow region-state changes
		/// (EventOptions.Unknown).
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs when the user starts editing an Excel cell.")]		
		public event ADXBeforeCellEditEventHandler ADXBeforeCellEdit;
		
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs when the user finishes editing an Excel cell.")]		
		public event ADXAfterCellEditEventHandler ADXAfterCellEdit;

		/// <summary>
		/// Raised from WndProc when the adxKeyFilter command arrives; the handler's Action value
		/// becomes the window message result.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("If the focus is on the ADXExcelTaskPane, occurs whenever the user presses a keyboard button. Allows to determine whether the button press should be dispatched to the ADXExcelTaskPane or to Excel.")]		
		public event ADXKeyFilterEventHandler ADXKeyFilter;

		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs when the task pane is entered.")]		
		public event ADXEnterEventHandler ADXEnter;

		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs when the input focus leaves the task pane.")]		
		public event ADXLeaveEventHandler ADXLeave;
		
		/// <summary>
		/// Raised by OnADXPostMessageReceived with the same wParam and lParam that were posted.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs after the ADXPostMessage method is called.")]		
		public event ADXPostMessageReceivedEventHandler ADXPostMessageReceived;

		/// <summary>
		/// This event occurs when the user clicks on the Close button.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs when the user clicks on the Close button.")]		
		public event ADXCloseButtonClickEventHandler ADXCloseButtonClick;

		/// <summary>
		/// Raised by OnADXDPIChanged directly, without the try/catch wrapper the other events use,
		/// so an exception from a handler leaves that method.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description(@"Occurs when the host window has handled a new DPI. Use this event to change the size, location and fonts of controls on the task pane.")]		
		public event ADXDPIChangedEventHandler ADXDPIChanged;
		
		/// <summary>
		/// Raised by OnADXBeforeDrag with a null EventArgs, so handlers must not dereference their
		/// second argument.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs before the task pane is dropped onto another region.")]		
		public event System.EventHandler ADXBeforeDrag;

		/// <summary>
		/// Raised by OnADXBeforeDPIChanged with a fresh empty EventArgs and no exception wrapper.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs when the host window gets the WM_DPICHANGED message.")]		
		public event System.EventHandler ADXBeforeDPIChanged;
		
		/// <summary>
		/// This event occurs when the user drags the splitter (a horizontal or a vertical side) 
		/// that divides the task pane into two or more regions.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs when the user drags the splitter.")]		
		public event ADXSplitterMoveEventHandler ADXSplitterMove;

		#region ADXDragOverMinimized event

		/// <summary>
		/// This event occurs when a drag-and-drop operation is in progress, 
		/// the mouse is over the ADXExcelTaskPane, and the ADXExcelTaskPane is minimised.
		/// Use ADXDragOverMinimized to set the cursor when dragging over a minimised control. 
		/// </summary>
		/// <remarks><para>By setting the DragDropEffects value, you can provide mouse cues to the 
		/// user to let them know if the current drop location supports a drag-and-drop operation. 
		/// If you do not set any DragDropEffects, the ADXExcelTaskPane uses a default value of None.
		/// </para></remarks>
		/// <seealso cref="Expand"/>
		[ComVisible(false)]
		public delegate void DragOverMinimized_EventHandler(object sender, ADXDragOverMinimizedEventArgs e);

		#region ADXDragOverMinimizedEventArgs
		
		/// <summary>
		/// Provides the data for DragOverMinimized events.
		/// </summary>
		public class ADXDragOverMinimizedEventArgs : DragEventArgs, IDisposable
		{
			/// <summary>
			/// Starts from the caller's expand flag; OnDragOverMinimized copies it back to its ref
			/// parameter after the handlers run.
			/// </summary>
			private bool _expand;

			/// <summary>
			/// Returns or sets a value that indicates whether to expand the ADXExcelTaskPane object.
			/// </summary>
			public bool Expand
			{
				set { _expand = value; }
				get { return _expand; }
			}

			/// <summary>
			/// OnDragOverMinimized passes DragDropEffects.Move as the allowed effect, with the
			/// current effect and expand values as starting points for the handler.
			/// </summary>
			internal ADXDragOverMinimizedEventArgs(
				IDataObject data, 
				int keyState, 
				int x, 
				int y,
				DragDropEffects allowedEffect, 
				DragDropEffects effect,
				bool expand) : base(data, keyState, x, y, allowedEffect, effect)
			{
				_expand = expand;
			}
		
			void IDisposable.Dispose() {}
		}
		
		#endregion

		/// <summary>
		/// This event occurs when a drag-and-drop operation is in progress, 
		/// the mouse is over the ADXExcelTaskPane, and the ADXExcelTaskPane is minimised.
		/// </summary>
		[System.ComponentModel.Category("Add-in Express")]
		[System.ComponentModel.Description("Occurs when an object is dragged over the ADXExcelTaskPane and the ADXExcelTaskPane is minimised.")]		
		public event DragOverMinimized_EventHandler ADXDragOverMinimized;

		#endregion

		/// <summary>
		/// Win32 mouse-activation message and its result codes, used by WndProc to turn
		/// non-activating results into MA_ACTIVATE.
		/// </summary>
		private const int WM_MOUSEACTIVATE = 0x0021;
		private const int MA_ACTIVATE = 1;
		private const int MA_ACTIVATEANDEAT = 2;
		private const int MA_NOACTIVATE = 3;

		/// <summary>
		/// Designer container, disposed and cleared only when Dispose runs with disposing true.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// item and manager are set by Initialize and cleared in Dispose; members that dereference
		/// Item without a null check need Initialize to have run first.
		/// </summary>
		private ADXExcelTaskPanesCollectionItem item = null;
		private ADXExcelTaskPanesManager manager = null;
		/// <summary>
		/// Guards OnLoad so the base load logic runs at most once per form.
		/// </summary>
		private bool wasLoad = false;
		/// <summary>
		/// Stays "Unknown" until UpdateAdxLayoutKey sets it to the text of Item.Position;
		/// AdxLayoutKey returns it as is.
		/// </summary>
		internal string adxLayoutKey = "Unknown";

		public ADXExcelTaskPane()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Binds the pane to its manager and item, then hands the manager's Excel version, as an
		/// int, to the base Initialize overload.
		/// </summary>
		internal void Initialize(ADXExcelTaskPanesManager formsManager, ADXExcelTaskPanesCollectionItem item)
		{
			this.manager = formsManager;
			this.item = item;

			this.Initialize((int)formsManager.ExcelVersion);
		}

		private void DisposeExcelObjects()
		{

		}

		/// <summary>
		/// Finds the Excel child window for this pane and asks for its native object model object;
		/// returns null when no window handle is found.
		/// </summary>
		private object GetWindowObj()
		{
			object window = null;
			IntPtr hWnd = AppWindow.Handle;
			// When the app window is the XLDESK container, the search descends to its first EXCEL7
			// child; otherwise the app window handle itself is used.
			if (WindowsAPI.GetClassName(hWnd) == "XLDESK")
			{
				hWnd = Utils.FindAnyChildWindow(hWnd, string.Empty, "EXCEL7", false);
			}
			if (hWnd != IntPtr.Zero)
			{
				// If an "OPH Previewer Parent Window" child exists, the EXCEL7 window under that
				// previewer replaces the one found before.
				IntPtr previewerWindow = Utils.FindAnyChildWindow(hWnd, string.Empty, "OPH Previewer Parent Window", false);
				if (previewerWindow != IntPtr.Zero)
				{
					hWnd = Utils.FindAnyChildWindow(previewerWindow, string.Empty, "EXCEL7", true);
				}
			}
			// Only a nonzero handle is passed to GetAccessibleObjectFromHandle with
			// OBJID_NATIVEOM.
			if (hWnd != IntPtr.Zero)
				window = WindowsAPI.GetAccessibleObjectFromHandle(hWnd, WindowsAPI.OBJID_NATIVEOM);
			return window;
		}

		/// <summary>
		/// Copies appWindowProperty into fAppWindowProperty, whose WindowHandle SetDragItems later
		/// uses as the drop target.
		/// </summary>
		internal void InitializeForm(ExcelContextArgs contextArgs, AppWindowProperty appWindowProperty)
		{
			Utils.CopyAppWindowProperty(ref fAppWindowProperty, appWindowProperty);
		}

		/// <summary>
		/// Called after the before-show event, so a handler's changes to Item.Splitter and to Text
		/// reach the caller's property through ref.
		/// </summary>
		internal void UpdateAppWindowPropertyAfterBeforeFormShowEvent(ref AppWindowProperty appWindowProperty)
		{
			appWindowProperty.Splitter = (int)Item.Splitter;
			appWindowProperty.Caption = this.Text;
		}

        /// <summary>
        /// Returns at once when the form is already hidden. While LockVisible is set, which happens
        /// during AdxXlShow's before-show event, it only clears Visible, and AdxXlShow then skips
        /// showing. Otherwise the form is hidden through the base class, and the after-hide event
        /// fires only when raiseEvents is true and the form was both Visible and Injected.
        /// </summary>
        internal void AdxXlHide(bool raiseEvents)
		{
            try
            {
                Log.AddMessage("ADXExcelTaskPane.AdxXlHide");
                Log.AddIndent();
                
                if (!Visible)
				{
					Log.AddWarning("form is hidden");
					return;
				}
				if (Item != null)
				{
					Log.AddMessage(Item.Position.ToString());
				}
				
				// This branch lets a before-show handler call Hide to cancel the pending show
				// without a real hide or an after-hide event.
				if (LockVisible)
				{
					Visible = false;
				}
				else
				{
					// Captured before base.Hide, since hiding clears Visible and the event
					// decision needs the earlier state.
					bool isVisible = Visible && Injected;
					base.Hide();
					DisposeExcelObjects();
					if (raiseEvents && isVisible)
					{
						using (ADXAfterTaskPaneHideEventArgs args = new ADXAfterTaskPaneHideEventArgs())
						{
							OnADXAfterFormHide(args);
						}
					}
				}
				Log.RemoveIndent();
            }
            catch (Exception E)
            {
                // Exceptions are reported with a context string such as
                // "ADXExcelTaskPane.AdxXlHide", built from the runtime type and method name.
                ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
            }		
		}

        /// <summary>
        /// Shows the pane for the given host window. The sequence is: guard checks, layout key and
        /// caption, host handle and properties, then LockVisible with Visible true around the
        /// before-show event. After the lock is released, the pane is shown and the after-show
        /// event raised only if no handler set Visible to false.
        /// </summary>
        internal void AdxXlShow(AppWindowProperty appWindowProperty, bool raiseEvents)
		{
            try
            {
                Log.AddMessage("ADXExcelTaskPane.AdxXlShow");
                Log.AddIndent();

                // ExcelTaskPanesManager returns the manager field, so this guard also protects the
                // manager dereference on the next check.
                if (this.ExcelTaskPanesManager == null)
				{
					Log.AddWarning("ExcelTaskPanesManager == null");
					return;
				}
				// In automation mode no pane is shown at all.
				if (manager.AutomationMode)
				{
					Log.AddWarning("Excel in automation mode.");
					return;
				}
				if (this.Item == null)
				{
					Log.AddWarning("Item == null");
					return;
				}
				
				// Sets the layout key from Item.Position before the host handle and properties are
				// applied.
				this.UpdateAdxLayoutKey((AdxItemType)appWindowProperty.ItemType);
				appWindowProperty.Caption = Text;
				this.SetHostHandle(appWindowProperty);
				this.InitProperties(appWindowProperty);

				// With LockVisible set, Show and AdxXlHide only toggle Visible. A before-show
				// handler can therefore cancel or confirm the show without recursion into the
				// manager.
				LockVisible = true;
				Visible = true;
				if (raiseEvents)
				{
					using (ADXBeforeTaskPaneShowEventArgs args = new ADXBeforeTaskPaneShowEventArgs())
					{
						OnADXBeforeFormShow(args);
					}
				}
				// Runs after the event so caption and splitter edits made in the handler are
				// written back to appWindowProperty.
				UpdateAppWindowPropertyAfterBeforeFormShowEvent(ref appWindowProperty);
				
				// Read while still locked, so the handler's final Visible choice decides whether
				// ShowInternal runs.
				bool isVisible = Visible;
				LockVisible = false;
				if(isVisible)
				{
					this.ShowInternal();
					if (raiseEvents)
					{
						using (ADXAfterTaskPaneShowEventArgs args = new ADXAfterTaskPaneShowEventArgs())
						{
							OnADXAfterFormShow(args);
						}
					}
				}
				else
				{
					DisposeExcelObjects();
				}
				Log.RemoveIndent();
			}
			catch (Exception E)
			{
				ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
			}		
		}

        internal string RegistryKey()
        {
            return string.Empty;
        }

		/// <summary>
		/// At runtime it hides a visible pane first, which raises the after-hide event through
		/// Hide, then drops the manager and item references. Designer components are disposed only
		/// when disposing is true. In design mode only the base Dispose runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Log.AddMessage(string.Format("ADXExcelTaskPane.Dispose({0})", disposing));
			if (!DesignMode)
			{
				// Hiding comes before manager and item are cleared, so after-hide handlers still
				// see both.
				if (Visible)
					this.Hide();

				this.manager = null;
				this.item = null;	

				DisposeExcelObjects();					
				
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
						components = null;
					}
				}
				base.Dispose(disposing);
			}
			else
			{
				base.Dispose(disposing);		
			}
		}

		/// <summary>
		/// The registry key comes from the static AdxRegistryKey method on
		/// ADXExcelTaskPanesManager, not from this instance.
		/// </summary>
		internal override Microsoft.Win32.RegistryKey AdxRegistryKey()
		{
			return ADXExcelTaskPanesManager.AdxRegistryKey();
		}

		/// <summary>
		/// Needs a bound Item; unlike the DefaultRegionState property, it has no fallback to the
		/// base class.
		/// </summary>
		internal override AdxInternalRegionState GetDefaultRegionState()
		{
			return (AdxInternalRegionState)this.Item.DefaultRegionState;
		}

		/// <summary>
		/// For HostVersion 14 and below the painter's background is darkened by 5 through
		/// Utils.DarkerColor; later versions use it unchanged.
		/// </summary>
		internal override System.Drawing.Color GetBackColor()
		{
			WindowColor wndColor = this.fContainerPane.Painter.WndColor;
			if (HostVersion <= 14)
				return Utils.DarkerColor(wndColor.Background, 5);
			else
				return wndColor.Background;
		}

		/// <summary>
		/// Maps the manager's Excel visual style onto the internal style; any other value, or no
		/// manager, falls back to the base class choice.
		/// </summary>
		internal override AdxVisualStyle GetVisualStyle()
		{
			if (manager != null)
			{
				switch (manager.VisualStyle)
				{
					case ADXExcelVisualStyle.Default:
						return AdxVisualStyle.Default;
					case ADXExcelVisualStyle.Office2007Plus:
						return AdxVisualStyle.Office2007Plus;
					default:
						return base.GetVisualStyle();
				}
			}
			else
			{
				return base.GetVisualStyle();
			}
		}

		/// <summary>
		/// For HostVersion 14 and above it returns true without locking anything; older hosts call
		/// LockWindowUpdate and return its result.
		/// </summary>
		internal override bool AdxLockWindowUpdate(IntPtr HwndLock)
		{
			return (this.HostVersion >= 14) || (WindowsAPI.APILockWindowUpdate(HwndLock));
		}

		/// <summary>
		/// Adds one drop target only when every flag in AllowedDropPosition is present in
		/// Item.AllowedDropPositions and the app window handle is nonzero. Example: if
		/// AllowedDropPositions is Left|Right and Bottom is asked for, the AND gives 0, which
		/// differs from Bottom, so nothing is added. The item type is always XLMain.
		/// </summary>
		private void SetDragItems(ref ArrayList ADragItems, 
			DragWindowLayouts dragWindowLayouts,
			ADXExcelAllowedDropPositions AllowedDropPosition)
		{
			if ((this.Item.AllowedDropPositions & AllowedDropPosition) == AllowedDropPosition)
			{
				AdxItemType itemType = AdxItemType.XLMain;
				IntPtr hWndDropTarget = this.fAppWindowProperty.WindowHandle;
				if (hWndDropTarget != IntPtr.Zero)
				{
					AdxDragItemParams dragItemParams = new AdxDragItemParams();
					dragItemParams.Disabled = false;
					dragItemParams.DragLayout = dragWindowLayouts;
					dragItemParams.ItemType = itemType;
					dragItemParams.ItemHandle = hWndDropTarget;
					dragItemParams.Reserved = IntPtr.Zero; 
					
					ADragItems.Add(dragItemParams);
				}
			}
		}

		/// <summary>
		/// Sends the size synchronously to the window at AdxHandle through the private
		/// msgAdxCommand message, with the size as lParam.
		/// </summary>
		internal void SetSplitterSize(int size)
		{
			WindowsAPI.SendMessage(this.AdxHandle, 
				(int)SubclassMessages.msgAdxCommand, 
				(IntPtr)322, 
				(IntPtr)size);		
		}
		
		/// <summary>
		/// Uses the item's configured splitter size, or 4 when no Item is bound.
		/// </summary>
		protected override int GetSplitterSize()
		{
			if (this.Item != null)
			{
				return this.Item.SplitterSize;
			}
			else
			{
				return 4;
			}
		}

		/// <summary>
		/// Adds nothing while the pane is hidden or drag-and-drop is disallowed; otherwise drop
		/// targets are appended in the order Bottom, Top, Left, Right.
		/// </summary>
		internal override void SetDragItems(ref ArrayList ADragItems)
		{
			if (!Visible)
				return;
			if (!this.Item.IsDragDropAllowed)
				return;

			using(new ExcelContextArgs(this.ExcelTaskPanesManager)) 
			{

			}

            this.SetDragItems(ref ADragItems, DragWindowLayouts.Bottom, ADXExcelAllowedDropPositions.Bottom);

            this.SetDragItems(ref ADragItems, DragWindowLayouts.Top, ADXExcelAllowedDropPositions.Top);

            this.SetDragItems(ref ADragItems, DragWindowLayouts.Left, ADXExcelAllowedDropPositions.Left);

            this.SetDragItems(ref ADragItems, DragWindowLayouts.Right, ADXExcelAllowedDropPositions.Right);
		}

		/// <summary>
		/// Fills lParams for the layout under the drag: Disabled when the manager rejects that
		/// position for this Item. LayoutSize is the current size measured from AppHandle when that
		/// is positive; otherwise the position's configured size is converted with Utils.ToPixels
		/// at the pane's DPI and divided by 100. For example, if ToPixels yields 30000, LayoutSize
		/// is 300.
		/// </summary>
		internal override void GetDragLayoutParams(ref AdxDragLayoutParams lParams)
		{
			if (!Visible)
				return;
			if (!this.Item.IsDragDropAllowed)
				return;

			lParams.Disabled = !ExcelTaskPanesManager.CheckAllowedDropPosition(this.Item, lParams.Layout);
						
			ADXExcelTaskPanePosition taskPanePos = ExcelTaskPanesManager.GetPosition(lParams.ItemType, lParams.Layout);

			int size = Utils.GetSize(lParams.AppHandle, lParams.Layout);
			
			if (size > 0)
			{
				lParams.LayoutSize = size;
			}
			else
			{
				lParams.LayoutSize = Utils.ToPixels(ExcelTaskPanesManager.GetPositionSize(taskPanePos), DPI) / 100;
			}
		}

		/// <summary>
		/// The base handling runs first, then ADXBeforeDrag is raised.
		/// </summary>
		protected override void OnADXBeforeDrag()
		{
			base.OnADXBeforeDrag();
			if (ADXBeforeDrag != null)
				ADXBeforeDrag(this, null);
		}

		/// <summary>
		/// Moves the pane to the dropped layout. Disallowed layouts return before the before-drag
		/// event. Host window updates stay locked while Item.Position changes, and the finally
		/// block unlocks them with IntPtr.Zero even when an exception occurs. Activate runs only
		/// when the position actually changes.
		/// </summary>
		internal override void SetDragForm(AdxItemType AItemType, ADXWindowLayout ALayout)
		{
			if (!ExcelTaskPanesManager.CheckAllowedDropPosition(this.Item, ALayout))
				return;
			
			OnADXBeforeDrag();

			WindowsAPI.APILockWindowUpdate(ExcelTaskPanesManager.HostHandle);
			try
			{
				ADXExcelTaskPanePosition taskPanePos = ExcelTaskPanesManager.GetPosition(AItemType, ALayout);
                if (Item.Position != taskPanePos)
                {
                    Item.Position = taskPanePos;
                    Activate();
                }
			}
			finally
			{
				WindowsAPI.APILockWindowUpdate(IntPtr.Zero);
			}
		}

		internal override bool IsDragDropAllowed()
		{
			return this.Item.IsDragDropAllowed;
		}

		/// <summary>
		/// Unlike GetDefaultRegionState, this falls back to the base default when no Item is bound.
		/// </summary>
		internal override AdxInternalRegionState DefaultRegionState
		{
			get 
			{
				if(this.Item != null)
					return (AdxInternalRegionState)this.Item.DefaultRegionState;
				else
					return base.DefaultRegionState;
			}
		}

		/// <summary>
		/// Normal, minimized and hidden states follow the item's flags; any other state, such as
		/// ssUnknown, is always allowed.
		/// </summary>
		internal override bool IsRegionStateAllowed(AdxInternalRegionState state)
		{
			if(Item == null)
				return base.IsRegionStateAllowed(state);

			switch(state)
			{
				case AdxInternalRegionState.ssNormal:
					return Item.IsNormalStateAllowed;

				case AdxInternalRegionState.ssMinimized:
					return Item.IsMinimizedStateAllowed;

				case AdxInternalRegionState.ssHidden:
					return Item.IsHiddenStateAllowed;

				default:
					return true;
			};
		}

		internal override bool UseOfficeThemeBackColor()
		{
			return this.Item.UseOfficeThemeForBackground;
		}

		internal override bool IsExpandFromMinimizedState()
		{
			return this.Item.RestoreFromMinimizedState;
		}

		/// <summary>
		/// The key becomes the position's enum name; with no Item, the previous key, initially
		/// "Unknown", stays.
		/// </summary>
		internal void UpdateAdxLayoutKey(AdxItemType ItemType)
		{
			if (Item != null)
			{
				adxLayoutKey = Item.Position.ToString();
			}
		}

		/// <summary>
		/// The Excel-specific container supplies the Painter whose WndColor GetBackColor reads.
		/// </summary>
		internal override void CreateContainerPane()
		{
			fContainerPane = new ADXContainerControlXL(this);
		}
		
		internal override string AdxLayoutKey()
		{
			return adxLayoutKey;
		}

		/// <summary>
		/// Nudges the form's ScreenPos and the app window's fAppWindow.ScreenPos by single pixels,
		/// chosen by HostVersion and layout. x and y move the origin, while cx and cy change the
		/// size. For HostVersion 12, the Right and Top cases apply only while the region is hidden.
		/// </summary>
		internal override void OffsetFormPosition(ADXWindowLayout layout)
		{
			if (HostVersion == 12) // Office 2007 
			{
				switch (layout)
				{
					case ADXWindowLayout.Left:
						ScreenPos.x += 1;

						// the appwindow is like the host coordinates with an offset
						fAppWindow.ScreenPos.x += 1;

						fAppWindow.ScreenPos.cx -= 1; //  the width
						break;
					case ADXWindowLayout.Right:
						if (FormRegion.State == AdxInternalRegionState.ssHidden)
						{
							ScreenPos.x -= 1;
							fAppWindow.ScreenPos.cx -= 1;
						}
						break;
					case ADXWindowLayout.Top:
						if (FormRegion.State == AdxInternalRegionState.ssHidden)
						{
							ScreenPos.y += 1;

							// the appwindow is like the host coordinates with an offset
							fAppWindow.ScreenPos.y += 1;

							fAppWindow.ScreenPos.cy -= 1; //  the height
						}
						break;
					default:
						break;
				}
			}
			else if (HostVersion == 14) // Office 2010 
			{
				switch (layout)
				{
					case ADXWindowLayout.Left:
						ScreenPos.x -= 1;

						// the appwindow is like the host coordinates with an offset
						fAppWindow.ScreenPos.x -= 1;

						fAppWindow.ScreenPos.cx += 1; //  the width
						
						// Example for the Left layout on version 14: y moves up 1 and cy grows by
						// 2, so the form extends one pixel past both its top and bottom edges.
						ScreenPos.y -= 1;
						ScreenPos.cy += 2;
						break;
					case ADXWindowLayout.Right:
						ScreenPos.x += 1;

						fAppWindow.ScreenPos.cx += 1;

						ScreenPos.y -= 1;
						ScreenPos.cy += 2;
						break;
					case ADXWindowLayout.Top:
						ScreenPos.y -= 1;

						// the appwindow is like the host coordinates with an offset
						fAppWindow.ScreenPos.y -= 1;

						fAppWindow.ScreenPos.cy += 1; //  the height
						break;
					case ADXWindowLayout.Bottom:
						ScreenPos.y += 1;
						fAppWindow.ScreenPos.cy += 1;
						break;
					default:
						break;
				}
			}
			else
			{
				// Hosts other than 12 and 14 adjust only the form, except the Right layout, which
				// also narrows the app window by one.
				switch (layout)
				{
					case ADXWindowLayout.Left:
						ScreenPos.x += 1;
						ScreenPos.y += 1;
						ScreenPos.cy -= 1;
						break;
					case ADXWindowLayout.Right:
						ScreenPos.x -= 1;
						fAppWindow.ScreenPos.cx -= 1;
						ScreenPos.y += 1;
						ScreenPos.cy -= 1;
						break;
					case ADXWindowLayout.Top:
						ScreenPos.x += 1;
						ScreenPos.cx -= 1;
						ScreenPos.y += 1;
						break;
					case ADXWindowLayout.Bottom:
						ScreenPos.x += 1;
						ScreenPos.cx -= 1;
						break;
					default:
						break;
				}
			}
		}
		
		/// <summary>
		/// Places the pane at the bottom of the z-order.
		/// </summary>
		internal override IntPtr PositionInZOrder
		{
			get
			{
				return new IntPtr(HWND.HWND_BOTTOM);
			}
		}
		
		/// <summary>
		/// True only when at least one handler is attached to ADXDragOverMinimized.
		/// </summary>
		internal override bool EnableOverDragMinimizeEvent()
		{
			return (ADXDragOverMinimized != null);
		}

		/// <summary>
		/// The base class processes the message first, so m.Result already holds its answer. For
		/// WM_MOUSEACTIVATE, the non-activating results and MA_ACTIVATEANDEAT, which discards the
		/// click, become MA_ACTIVATE, so a click both activates the pane and reaches it.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc (ref m);
			
			if (m.Msg == WM_MOUSEACTIVATE) 
			{
				if ((int)m.Result == MA_NOACTIVATE)
				{
					m.Result = (IntPtr)MA_ACTIVATE;
				}
				if ((int)m.Result == MA_ACTIVATEANDEAT)
				{
					m.Result = (IntPtr)MA_ACTIVATE;
				}
			}
			
			if (m.Msg == (int)SubclassMessages.msgAdxCommand)
			{
				// For msgAdxCommand, WParam carries the command. For adxKeyFilter, LParam points
				// to an ADXKeyInfo structure copied in with Marshal.PtrToStructure, and the
				// handler's Action is returned as the message result.
				AdxCommand adxCommand = (AdxCommand)((int)m.WParam);
				if (adxCommand == AdxCommand.adxKeyFilter)
				{
					using (ADXKeyFilterEventArgs e = new ADXKeyFilterEventArgs((ADXKeyInfo)Marshal.PtrToStructure(m.LParam, typeof(ADXKeyInfo))))
					{
						OnADXKeyFilterEvent(e);
						m.Result =  (IntPtr)e.Action;
					}
				}
			}
		}

		/// <summary>
		/// Designer-style setup: a borderless, scrollable form that is kept off the taskbar.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);

			this.AutoScroll = true;

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ADXExcelTaskPane";
			this.ShowInTaskbar = false;
			this.Text = "ADXExcelTaskPane";
		}

		/// <summary>
		/// Copies the delegate to a local before the null check so a concurrent unsubscribe cannot
		/// null it mid-call. The handler runs inside an ADXEventRaising scope, and its exceptions
		/// go to ExceptionManager.
		/// </summary>
		private void OnADXBeforeFormShow(ADXBeforeTaskPaneShowEventArgs e)
		{
			ADXBeforeTaskPaneShowEventHandler handler = ADXBeforeTaskPaneShow;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising("ADXBeforeTaskPaneShow", EventOptions.AvailableRegionState)) 
					{	
						handler(this, e);
					}
				}
				catch (Exception E)
				{
					ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}			
			}
		}

		private void OnADXAfterFormShow(ADXAfterTaskPaneShowEventArgs e)
		{
			ADXAfterTaskPaneShowEventHandler handler = ADXAfterTaskPaneShow;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising("ADXAfterTaskPaneShow", EventOptions.AvailableRegionState)) 
					{	
						handler(this, e);
					}
				}
				catch (Exception E)
				{
					ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}			
			}
		}
		
		/// <summary>
		/// Unlike the show events, which use AvailableRegionState, the after-hide handler runs
		/// under LockRegionState.
		/// </summary>
		private void OnADXAfterFormHide(ADXAfterTaskPaneHideEventArgs e)
		{
			ADXAfterTaskPaneHideEventHandler handler = ADXAfterTaskPaneHide;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising("ADXAfterTaskPaneHide", EventOptions.LockRegionState)) 
					{	
						handler(this, e);
					}
				}
				catch (Exception E)
				{
					ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}			
			}
		}
		
		internal void OnADXBeforeCellEdit(ADXBeforeCellEditEventArgs e)
		{
			ADXBeforeCellEditEventHandler handler = ADXBeforeCellEdit;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising("ADXBeforeCellEdit", EventOptions.Unknown)) 
					{	
						handler(this, e);
					}
				}
				catch (Exception E)
				{
					ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}
			}
		}

		internal void OnADXAfterCellEdit(ADXAfterCellEditEventArgs e)
		{
			ADXAfterCellEditEventHandler handler = ADXAfterCellEdit;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising("ADXAfterCellEdit", EventOptions.Unknown)) 
					{	
						handler(this, e);
					}
				}
				catch (Exception E)
				{
					ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}
			}
		}
		
		/// <summary>
		/// Exceptions from a key filter handler are only logged; WndProc still returns whatever
		/// Action the arguments hold.
		/// </summary>
		private void OnADXKeyFilterEvent(ADXKeyFilterEventArgs e)
		{
			ADXKeyFilterEventHandler handler = ADXKeyFilter;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising("ADXKeyFilter", EventOptions.LockRegionState)) 
					{	
						handler(this, e);
					}
				}
				catch (Exception E)
				{
					Log.AddException("OnADXKeyFilterEvent: " + E.Message, E.StackTrace + " " + E.Source);
				}
			}
		}

		/// <summary>
		/// Returns the manager's Excel hook, or null when no manager is bound.
		/// </summary>
		internal override ADXCustomHostHook CustomHook
		{
			get
			{
				if (manager != null)
					return manager.ExcelHook;
				else
					return null;
			}
		}
		
		/// <summary>
		/// wasLoad is set in a finally block, so even a failing base OnLoad is never retried; that
		/// exception then goes to ExceptionManager.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			try
			{
				if (!wasLoad)
				{
					try
					{
						base.OnLoad(e);
					}
					finally
					{
						wasLoad = true;
					}
				}
			}
			catch (Exception E)
			{
				ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
			}
		}

		internal void OnADXCloseButtonClick(ADXCloseButtonClickEventArgs args)
		{
			ADXCloseButtonClickEventHandler handler = ADXCloseButtonClick;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising("ADXCloseButtonClick", EventOptions.LockRegionState)) 
					{	
						handler(this, args);
					}
				}
				catch (Exception E)
				{
					ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}			
			}
		}

		/// <summary>
		/// With handlers attached, the result is the inverse of Cancel. If a handler throws, fRet
		/// stays true and the resize goes ahead. Without handlers, the base class decides.
		/// </summary>
		internal override bool OnADXSplitterMove(Size newSize)
		{
			if (ADXSplitterMove != null)
			{
				bool fRet = true;
				try
				{
					bool cancel = false;
					using (ADXSplitterMoveEventArgs args = new ADXSplitterMoveEventArgs(newSize, cancel))
					{
						using (new ADXEventRaising("ADXSplitterMove", EventOptions.LockRegionState)) 
						{	
							ADXSplitterMove(this, args);
						}
						fRet = !args.Cancel;
					}
				}
				catch (Exception E)
				{
					ExceptionManager.ProcessError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}			
				return fRet;
			}
			else
			{
				return base.OnADXSplitterMove (newSize);
			}
		}
		
		/// <summary>
		/// effect and expand are written back only when the handler completes; if it throws, both
		/// ref parameters keep their incoming values.
		/// </summary>
		internal override void OnDragOverMinimized(IDataObject dataObject, int keyState, Point pt, ref DragDropEffects effect, ref bool expand)
		{
			if (ADXDragOverMinimized != null)
			{
				try
				{
					using (ADXDragOverMinimizedEventArgs e = new ADXDragOverMinimizedEventArgs(
							   dataObject,
							   keyState,
							   pt.X,
							   pt.Y,
							   DragDropEffects.Move,
							   effect,
							   expand))
					{
						using (new ADXEventRaising("ADXDragOverMinimized", EventOptions.LockRegionState)) 
						{	
							ADXDragOverMinimized(this, e);
						}
						effect = e.Effect;
						expand = e.Expand;
					}
				}
				catch (Exception E)
				{
					ADXExceptionManager.DoError(E, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Enter, Leave and post-message handler exceptions are written to the log, not passed to
		/// ExceptionManager.
		/// </summary>
		internal override void OnADXEnter()
		{
			ADXEnterEventHandler handler = ADXEnter;
			if (handler != null)
			{
				try
				{
					using (ADXEnterEventArgs e = new ADXEnterEventArgs())
					{
						using (new ADXEventRaising("ADXEnter", EventOptions.LockRegionState)) 
						{	
							handler(this, e);
						}
					}
				}
				catch (Exception E)
				{
					Log.AddException("OnADXEnter: " + E.Message, E.StackTrace + " " + E.Source);			
				}
			}
		}

		internal override void OnADXLeave()
		{
			ADXLeaveEventHandler handler = ADXLeave;
			if (handler != null)
			{
				try
				{
					using (ADXLeaveEventArgs e = new ADXLeaveEventArgs())
					{
						using (new ADXEventRaising("ADXLeave", EventOptions.LockRegionState)) 
						{	
							handler(this, e);
						}
					}
				}
				catch (Exception E)
				{
					Log.AddException("OnADXLeave: " + E.Message, E.StackTrace + " " + E.Source);			
				}
			}
		}

		internal override void OnADXPostMessageReceived(IntPtr wParam, IntPtr lParam)
		{
			ADXPostMessageReceivedEventHandler handler = ADXPostMessageReceived;
			if (handler != null)
			{
				try
				{
					using (ADXPostMessageReceivedEventArgs e = new ADXPostMessageReceivedEventArgs(wParam, lParam))
					{
						using (new ADXEventRaising("ADXPostMessageReceived", EventOptions.LockRegionState)) 
						{	
							handler(this, e);
						}
					}
				}
				catch (Exception E)
				{
					Log.AddException("OnADXPostMessageEvent: " + E.Message, E.StackTrace + " " + E.Source);			
				}
			}
		}

		/// <summary>
		/// Builds new arguments carrying the DPI value and scale factor for each call.
		/// </summary>
		protected override void OnADXDPIChanged(int dpi, float dpiFactor)
		{
			if (ADXDPIChanged != null)
				ADXDPIChanged(this, new ADXDPIChangedEventArgs(dpi, dpiFactor));
		}

		protected override void OnADXBeforeDPIChanged()
		{
			if (ADXBeforeDPIChanged != null)
				ADXBeforeDPIChanged(this, new EventArgs());
		}
		
		/// <summary>
		/// While AdxXlShow holds LockVisible this only marks the form visible; otherwise the
		/// manager's TryShow decides. Nothing happens when no manager is bound.
		/// </summary>
		public override void Show()
		{
			Log.AddMessage("ADXExcelTaskPane.Show");
			if (LockVisible)
			{
				Visible = true;
				return;
			}
			if (manager != null)
				manager.TryShow(this);
		}

		/// <summary>
		/// Public Hide always raises the after-hide event path by passing true.
		/// </summary>
		public override void Hide()
		{
		    AdxXlHide(true);
		}
		
		/// <summary>
		/// Posts a message to the queue associated with the creating thread and returns without waiting for an error code.
		/// </summary>
		/// <remarks> If you need to pass more than 2 parameters (e.g., align a few variables in a structure and pass it via pointer), 
		/// you can post one more message to the queue. For example: ADXPostMessage(PostedLParamTypeStructure, 0); 
		/// and then ADXPostMessage(PostedStucture, ref MyStructure);. 
		/// The 'ADXPostMessageReceived' event handler will receive both messages in the right order.</remarks>
		public void ADXPostMessage(IntPtr wParam, IntPtr lParam)
		{
			// Public wrapper that forwards both values unchanged to the base posting logic.
			base.ADXPostMessage(wParam, lParam);
		}
		
		/// <summary>
		/// Returns a reference to the Excel.Application in the context of which the add-in works.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Returns a reference to the Excel.Application in the context of which the add-in works.")]
		public object	ExcelAppObj
		{
			// Null when the pane has no manager.
			get
			{
				if (manager != null)
					return manager.ExcelAppObj;
				else
					return null;
			}
		}
		
		/// <summary>
		/// Returns a reference to the Excel Forms Manager
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Returns a reference to the Excel Forms Manager")]
		public ADXExcelTaskPanesManager	ExcelTaskPanesManager
		{
			get
			{
				return manager;
			}
		}

		/// <summary>
		/// Returns the add-in module.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Returns the add-in module.")]
		public object	AddinModule
		{
			get
			{
				if (manager == null)
					return null;
				else
					return manager.AddinModule;
			}
		}

		/// <summary>
		/// Returns a reference to the item of the ADXExcelTaskPanesManager.Items
		/// collection that controls the form.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Returns a reference to the item of the ADXExcelTaskPanesManager.Items collection that controls the form.")]
		public ADXExcelTaskPanesCollectionItem Item
		{
			// Null until Initialize runs and again after Dispose.
			get { return item; }
		}

		/// <summary>
		/// Returns  or sets the state of a region for a visible ADXExcelTaskPane. If the region is not visible (i.e., not shown), 
		/// the functions will return ssUnknown or do nothing, respectively. 
		/// </summary>
		[System.ComponentModel.Description("Returns or sets the state of a region for a visible ADXExcelTaskPane.")]
		[System.ComponentModel.Browsable(false)]
  		public ADXRegionState RegionState
		{
			 // When the region is not shown, the item's default state is returned instead of
			 // ssUnknown; without an Item, ssUnknown is returned.
			 get 
			{
				// Any other internal state is cast to ADXRegionState by its numeric value.
				AdxInternalRegionState state = GetRegionState();
                if (state == AdxInternalRegionState.ssUnknown && Item != null)
                    return Item.DefaultRegionState;
                else
                    return (ADXRegionState) state;
            }
            set 
			{
				// The value is cast by number to the internal enum and passed to SetRegionState.
				SetRegionState((AdxInternalRegionState)value);
            }
		}

		/// <summary>
		/// Returns an Excel.Window object (a COM object) representing the window in which the specified
		/// pane instance is shown. You must release this object after use (via Marshal.ReleaseComObject).
		/// </summary>
		[System.ComponentModel.Description("Returns an Excel.Window object (a COM object) representing the window in which the specified pane instance is shown. You must release this object after use (via Marshal.ReleaseComObject).")]
		[System.ComponentModel.Browsable(false)]
		public object WindowObj
		{
			// Each read repeats the window search in GetWindowObj; the result is null when no
			// Excel window handle is found.
			get { return GetWindowObj(); }
		}
	}

	#endregion
} 
