/*
 * Embeds task pane forms into Excel's windows and keeps them in step with what the host does. At
 * runtime the constructor installs process-wide helpers and event sinks. SetOwner then binds the
 * add-in module and connects its events. DoAddinInitialize detects the Excel version, creates the
 * receiver window and the window hook, wires message and hook handlers, and shows panes in every
 * Excel main window of this process. Later host messages and hook events show, hide, delete,
 * repaint or re-scale the forms held by the items. Shutdown deletes all forms and disposes this
 * component, which tears down the hook, connectors and singletons in reverse.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using Microsoft.Win32;
using ObroVik.Extensions;

namespace ObroVik.XL
{
	#region ObroVik.XL.ADXExcelTaskPanesManager

	/// <summary>
	/// Add-in Express Excel Task Panes Manager.
	/// </summary>
	[DefaultProperty("Items"), ComVisible(true), 
	ToolboxItem(false), DesignTimeVisible(true), 
	Guid("ADE6F0D5-1005-406d-B1BF-F9879F000001"),
	ADXToolBoxItem(typeof(ADXExcelTaskPanesManager),
	"Resources.ADXExcelTaskPanesManager.ico", "Resources.ADXExcelTaskPanesManager-11.ico"),
	DesignerSerializer("ObroVik.XL.Design.ADXExcelTaskPanesManagerCodeDomSerializer, ObroVik.XL.2005.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
	Designer("ObroVik.XL.Design.ADXExcelTaskPanesManagerDesigner, ObroVik.XL.2005.Design")]
	public sealed class ADXExcelTaskPanesManager : Component
	{
		/// <summary>
		/// Points at the most recent instance built outside design mode, and is cleared again in
		/// FinalizeClass.
		/// </summary>
		private static ADXExcelTaskPanesManager singleton = null;

		/// <summary>
		/// The add-in module passed to SetOwner, and the source of the host application; set once
		/// and cleared on finalization.
		/// </summary>
		private object owner = null;
		private ADXExcelTaskPanesCollection items = null;
		private System.ComponentModel.Container components;
		private bool useExcel7Window = false;
		private bool useChildActivate = false;
		/// <summary>
		/// Links addinModuleEvents to the owner's connection point; created in SetOwner and
		/// disposed before its sink in FinalizeClass.
		/// </summary>
		private ConnectionPointConnector addinModuleConnector = null;
		private AddinEvents addinModuleEvents = null;
		/// <summary>
		/// Links excelApplicationEvents to the Excel application's connection point; created at the
		/// end of DoAddinInitialize.
		/// </summary>
		private ConnectionPointConnector excelApplicationConnector;
		private ExcelApplicationEvents excelApplicationEvents;
		/// <summary>
		/// Guards Dispose so that teardown runs at most once.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Caches the host application object once ExcelApplication has resolved it.
		/// </summary>
		private object excelApp = null;
		/// <summary>
		/// Receives the custom window messages registered in DoAddinInitialize; its handle is
		/// passed to the hook and to every shown pane.
		/// </summary>
		private ObroVik.Extensions.ADXXReceiverWindow _receiverWindow = null;
		#region HOOK

		/// <summary>
		/// Utlized for hooking to the Excel.
		/// </summary>
		private ObroVik.Extensions.ADXXLHook _excelHook = null;

		internal bool DesignModeInternal
		{
			get
			{
				return DesignMode;
			}
		}

		
		internal static ADXExcelTaskPanesManager Singleton
		{
			get
			{
				return singleton;
			}
		}
		
		internal bool UseExcel7Window
		{
			get
			{
				return useExcel7Window;
			}
			set
			{
				// The hook is kept in step as the inverse of this flag; before the hook exists,
				// only the field is stored.
				useExcel7Window = value;
				if (_excelHook != null)
				{
					_excelHook.Excel2Refresh = !useExcel7Window;
				}
			}
		}
		internal bool UseChildActivate
		{
			get
			{
				return useChildActivate;
			}
			set
			{
				// Forwarded to the hook when it already exists; otherwise only the field is
				// stored.
				useChildActivate = value;
				if (_excelHook != null)
				{
					_excelHook.UseChildActivate = useChildActivate;
				}
			}
		}

		internal ObroVik.Extensions.ADXXLHook ExcelHook
		{
			get
			{
				return _excelHook;
			}
		}

		#endregion

		/// <summary>
		/// Builds a runtime instance without a container; InitializeClass does the same setup as
		/// the container overload.
		/// </summary>
		public ADXExcelTaskPanesManager()
		{
			InitializeClass();
		}

		public ADXExcelTaskPanesManager(IContainer container)
		{
			// A null container is allowed and just skips registration.
			if (container != null)
			{
				container.Add(this);
			}
			InitializeClass();
		}

		private void InitializeClass()
		{
			using (new LogIndent("InitializeClass"))
			{
				// The collection is created even at design time, so Items is never null until
				// finalization.
				this.items = new ADXExcelTaskPanesCollection(this);
				if (!DesignMode)
				{
					// The last instance constructed at runtime becomes the one that Singleton
					// returns.
					ADXExcelTaskPanesManager.singleton = this;
					// The exception manager is installed only when none exists yet; an existing
					// one is kept and a warning is logged.
					if (ObroVik.Extensions.ExceptionManager.Instance == null)
					{
						ObroVik.Extensions.ExceptionManager.Instance = new ADXXXlExceptionManager(this);
					}
					else
					{
						Log.AddWarning("ExceptionManager.Instance != null");
					}
                    if(ObroVik.Extensions.AdxAppWindowBehaviour.Singleton == null)
                    {
                        ObroVik.Extensions.AdxAppWindowBehaviour.Singleton = new AdxExcelAppWindowBehaviour();
                    }
                    else
                    {
                        Log.AddWarning("AdxAppWindowBehaviour.Singleton != null");
                    }
					// These sinks are created now but stay disconnected until SetOwner and
					// DoAddinInitialize attach them to their sources.
					this.addinModuleEvents = new AddinEvents(this);
					this.excelApplicationEvents = new ExcelApplicationEvents(this);
				}
			}
		}

		/// <summary>
		/// This member overrides IComponent.Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Setting the flag first means a second Dispose call, including the one
			// DoAddinBeginShutdown makes, does nothing.
			if (disposed == false)
			{
				disposed = true;
				if (!DesignMode)
				{
					FinalizeClass();
				}
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Tears down in dependency order: receiver window and hook first, so no more messages
		/// arrive, then each connector before its event sink, then the forms, the parking window
		/// and the process-wide singletons.
		/// </summary>
		private void FinalizeClass()
		{
			try
			{
				if(!DesignMode)
				{
					#region Forms Manager HOOK

					if (_receiverWindow != null)
					{
						_receiverWindow.Dispose();
						_receiverWindow = null;
					}

					// Handlers are detached before disposal, so that a late hook event cannot
					// reach a half-finalized manager.
					if(_excelHook != null)
					{
						_excelHook.BeforeCellEdit -= new AdxXLCellEventHandler(OnHookBeforeCellEdit);
						_excelHook.AfterCellEdit -= new AdxXLCellEventHandler(OnHookAfterCellEdit);
						_excelHook.DPIChanged -= new DPIChangedEventHandler(OnHookDPIChanged);
						_excelHook.Dispose (); 
						_excelHook = null;
					}

					#endregion 

					owner = null;
                    if(excelApplicationConnector != null)
			        {
						Log.AddMessage("excelApplicationConnector.Dispose();");
						excelApplicationConnector.Dispose();
                        this.excelApplicationConnector = null;
			        }
					if (excelApplicationEvents != null)
					{
						Log.AddMessage("excelApplicationEvents.Dispose();");
						excelApplicationEvents.Dispose();
                        this.excelApplicationEvents = null;
					}
                    if(this.addinModuleConnector != null)
			        {
						Log.AddMessage("addinModuleConnector.Dispose();");
						this.addinModuleConnector.Dispose();
                        this.addinModuleConnector = null;
			        }
					if (addinModuleEvents != null)
					{
						addinModuleEvents.Dispose();
                        this.addinModuleEvents = null;
                    }
					this.callingAssembly = null;
				}
				// Items is disposed even in design mode, because the collection is created in both
				// modes.
				if (items != null)
				{
					items.Dispose();
					items = null;
				}
				ParkingWindow.Dispose();
				if (ExceptionManager.Instance != null)
				{
					ExceptionManager.Instance.Dispose ();
					ExceptionManager.Instance = null;
				}
                AdxAppWindowBehaviour.DisposeSingleton();
				ADXExcelTaskPanesManager.singleton = null;
			}
			catch (Exception exception)
			{
				// Any failure during teardown is reported through the exception manager rather
				// than thrown out of Dispose.
				ExceptionManager.ProcessError(exception, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
			}
		}

		#region Internal fields & properties
		/// <summary>
		/// Excel main window handle; filled lazily, and replaced by DoAddinInitialize, by command
		/// 355 in OnCustomCommand and by DoHostVisibleChanged.
		/// </summary>
		private IntPtr _hostHandle = IntPtr.Zero;

		internal IntPtr HostHandle
		{
			get
			{
				// A zero handle triggers a fresh lookup from the desktop window; a nonzero result
				// stays cached.
				if (_hostHandle == IntPtr.Zero)
				{
                    _hostHandle = Utils.GetAppWindowHandle((int)this.ExcelVersion, AdxItemType.XLMain, WindowsAPI.GetDesktopWindow());
				}
				return _hostHandle;
			}
		}

		internal object ExcelApplication 
		{
			get
			{
                // Resolved through late-bound reflection on the owner: the application is read
                // only when the owner's HostType converts to 1, and it stays null for any other
                // value or without an owner.
                if (this.excelApp == null && this.AddinModule != null)
                {
                    int hostType = Convert.ToInt32(AddinModule.GetType().InvokeMember ("HostType", BindingFlags.GetProperty, null, AddinModule, new object[] {}));
                    if(hostType == 1)
                    {
                        this.excelApp = AddinModule.GetType().InvokeMember ("HostApplication", BindingFlags.GetProperty, null, AddinModule, new object[] {});
                    }
                }
				return this.excelApp;
			}
		}
		#endregion

        private bool showInAutomation;

		internal bool ShowInAutomation
		{
			get
			{
				return showInAutomation;
			}
			set
			{
				showInAutomation = value;
			}
		}

        internal bool AutomationMode
        {
            get
            {
                bool automationMode = false;
                // True only when ShowInAutomation is off and the application reports UserControl
                // as false; with no application it is false.
                if (!ShowInAutomation && ExcelApplication != null)
                {
					automationMode = !((bool) excelApp.GetType().InvokeMember ("UserControl", BindingFlags.GetProperty | BindingFlags.Instance, null, ExcelApplication, null));
                }
                return automationMode;
            }
        }

		/// <summary>
		/// Raises ADXBeforeTaskPaneInstanceCreate so a handler can cancel or replace the class
		/// type. A cancel returns null; otherwise a null result from the item is logged and turned
		/// into an exception.
		/// </summary>
		internal ADXExcelTaskPane CreateTaskPaneInstance(ADXExcelTaskPanesCollectionItem Item)
		{
			ADXExcelTaskPane newForm = null;
			using (ADXBeforeTaskPaneInstanceCreateEventArgs eventArgs = new ADXBeforeTaskPaneInstanceCreateEventArgs (Item))
			{
				this.OnADXBeforeFormInstanceCreate (eventArgs);
				if (!eventArgs.Cancel)
				{
					newForm = Item.CreateTaskPane(eventArgs.TaskPaneClassType);

					if (newForm == null)
					{
						Log.AddWarning (string.Format ("A {0} task pane has not been created.", Item.AssemblyTaskPaneClassName));
						throw new Exception (string.Format ("A {0} task pane has not been created.", Item.TaskPaneClassName));
					}
				}
			}
			return newForm;
		}
		
		/// <summary>
		/// Shows one item's pane in the window described by the context. Items with position None,
		/// an empty class name or Enabled false are skipped before any window work.
		/// </summary>
		internal void DoShowForm(ADXExcelTaskPanesCollectionItem Item, ExcelContextArgs ContextArgs)
		{
			Log.AddMessage ("DoShowForm");
			
			if (Item.Position == ADXExcelTaskPanePosition.None || Item.TaskPaneClassName.Length == 0 || !Item.Enabled)
			{
				Log.AddMessage ("!PropertiesIsSetToShowUpForm");
				return;
			}

			AppWindowProperty appWindow = new AppWindowProperty();

			// The item fills the window properties for this context; the receiver handle is added
			// afterwards, so the pane can post back to this manager's receiver window.
			Item.SetAppWindowProperty(ContextArgs, ref appWindow);
			appWindow.ReceiverHandle = ReceiverWindowHandle;
			// A zero window handle means the item found no target window for this context, so
			// nothing is created.
			if (appWindow.WindowHandle != IntPtr.Zero)
			{
				DPIAwareAPI.SetThreadDPIContext(appWindow.HostHandle);
                // An existing instance for the same context is reused, so a second call for the
                // same window never creates a second pane.
                ADXExcelTaskPane form = Item.FindForm(ContextArgs);
                if (form == null)
                {
                    form = this.CreateTaskPaneInstance(Item);
                }

                // The pane is shown only if the sheet window is visible and the form is neither
                // visible nor already injected, so repeated calls do not show it twice.
                if (CheckSheetWindow(appWindow.WindowHandle) && form != null && !form.Visible && !form.Injected)
                {
                    form.InitializeForm(ContextArgs, appWindow);
                    form.AdxXlShow(appWindow, true);
                }
            }
		}

		/// <summary>
		/// Returns false only when the numeric ExcelVersion is at least 15 and an EXCEL7 window,
		/// either the given window or its first such child, exists and is hidden. In every other
		/// case it returns true.
		/// </summary>
		private bool CheckSheetWindow(IntPtr appWindow)
		{
			bool result = true;
            if ((int)ExcelVersion >= 15)
            {
                IntPtr xlSheet = IntPtr.Zero;
                if (WindowsAPI.GetClassName(appWindow) == "EXCEL7")
                {
                    xlSheet = appWindow;
                }
                else
                {
                    xlSheet = Utils.FindChildWindow(appWindow, string.Empty, "EXCEL7", string.Empty, false);
                }
                if (xlSheet != IntPtr.Zero)
                {
                    result = WindowsAPI.IsWindowVisible(xlSheet);
                }
            }
			return result;
		}
		
		/// <summary>
		/// Scans every instance of every item and returns the first form whose handle matches, or
		/// null when none matches.
		/// </summary>
		internal ADXExcelTaskPane FindFormByHandle(IntPtr formHandle)
		{
			ADXExcelTaskPane result = null;
			for (int index = 0; index < Items.Count; index++)
			{
				foreach (ADXExcelTaskPane form in Items[index].taskPaneInstances)
				{
					if (form.Handle == formHandle)
					{
						return form;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Receiver callback for the close button message: the form handle arrives as the first
		/// argument, and the result is always zero.
		/// </summary>
		internal IntPtr OnRegionCloseButtonClick(IntPtr formHandle, IntPtr param)
		{
			ADXExcelTaskPane form = FindFormByHandle (formHandle);
			this.DoRegionCloseButtonClick (form);
			return IntPtr.Zero;
		}

		/// <summary>
		/// The pane's handler decides the outcome: CloseForm hides the form and DisableItem turns
		/// the item off. Both flags can apply at once, and errors go to the exception manager.
		/// </summary>
		internal void DoRegionCloseButtonClick(ADXExcelTaskPane form)
		{
			try
			{
				using (ADXCloseButtonClickEventArgs eventArgs = new ADXCloseButtonClickEventArgs ())
				{
					form.OnADXCloseButtonClick (eventArgs);
					if (eventArgs.CloseForm)
					{
						form.Hide ();
					}
					if (eventArgs.DisableItem)
					{
						form.Item.Enabled = false;
					}
				}
			}
			catch (Exception e)
			{
				ExceptionManager.ProcessError (e, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// Raw version text taken from the application's Version property or from the registry's
		/// CurVer value; exposed as HostVersion and logged.
		/// </summary>
		private string hostVersion = string.Empty;

		/// <summary>
		/// Fallback detection: reads the default value of HKCR\Excel.Application\CurVer and maps
		/// the version-specific name to an enum value, for example Excel.Application.14 gives
		/// v2010.
		/// </summary>
		private void SetExcelVersionFromRegistry()
		{
			Log.AddMessage("SetExcelVersionFromRegistry");

			RegistryKey classesRoot = null;

			try
			{
				// A missing key makes OpenSubKey return null and the next call throw; the catch
				// logs it and leaves classesRoot null, which leads to the warning branch.
				RegistryKey appKey = Registry.ClassesRoot.OpenSubKey ("Excel.Application", false);
				classesRoot = appKey.OpenSubKey ("CurVer", false);
				appKey.Close ();
			}
			catch (Exception exception)
			{
				Log.AddException("Could not open the ClassesRoot.[Excel.Application].CurrVer key" + exception.Message, exception.StackTrace);
			}

			if (classesRoot != null)
			{
				hostVersion = Convert.ToString (classesRoot.GetValue (string.Empty));

				// An empty or unmatched value leaves _excelVersion unchanged.
				if (hostVersion.Length > 0)
				{
					if (Globals.CompareADXStrings (hostVersion, "Excel.Application.9"))
					{
						_excelVersion = ADXExcelVersion.v2000;
					}
					else if (Globals.CompareADXStrings (hostVersion, "Excel.Application.10"))
					{
						_excelVersion = ADXExcelVersion.v2002;
					}
					else if (Globals.CompareADXStrings (hostVersion, "Excel.Application.11"))
					{
						_excelVersion = ADXExcelVersion.v2003;
					}
					else if (Globals.CompareADXStrings (hostVersion, "Excel.Application.12"))
					{
						_excelVersion = ADXExcelVersion.v2007;
					}
					else if (Globals.CompareADXStrings (hostVersion, "Excel.Application.14"))
					{
						_excelVersion = ADXExcelVersion.v2010;
					}
					else if (Globals.CompareADXStrings (hostVersion, "Excel.Application.15"))
					{
						_excelVersion = ADXExcelVersion.v2013;
					}
                    else if (Globals.CompareADXStrings(hostVersion, "Excel.Application.16"))
                    {
                        _excelVersion = ADXExcelVersion.v2016;
                    }
                }
				classesRoot.Close ();
			}
			else
			{
				Log.AddWarning ("ClassesRoot.[Excel.Application].CurrVer is null");
			}
		}
		
		/// <summary>
		/// Undefined until SetExcelVersion runs; DoAddinInitialize stops before creating the hook
		/// while it stays Undefined.
		/// </summary>
		private ADXExcelVersion _excelVersion = ADXExcelVersion.Undefined;
		
		/// <summary>
		/// Reads the Version property late-bound and maps it by substring; the first match in order
		/// wins. For example "14.0" fails the 9, 10, 11 and 12 checks and gives v2010.
		/// </summary>
		private void SetExcelVersion()
		{
			Log.AddMessage("SetExcelVersion");

			try
			{
				if (ExcelApplication != null)
				{
					try
					{
						// The host process's own file name, taken from the module handle of the
						// running executable.
						string appFileName = Path.GetFileName(WindowsAPI.GetModuleFileName(IntPtr.Zero));
						hostVersion = Convert.ToString(
							ExcelApplication.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, ExcelApplication, new object[] {}, System.Globalization.CultureInfo.CurrentUICulture));
	
						if (hostVersion.Length > 0)
						{
							if (Globals.IndexOfADXString (hostVersion, "9.0") >= 0)
							{
								_excelVersion = ADXExcelVersion.v2000;
							}
							else if (Globals.IndexOfADXString (hostVersion, "10.0") >= 0)
							{
								_excelVersion = ADXExcelVersion.v2002;
							}
							else if (Globals.IndexOfADXString (hostVersion, "11.0") >= 0)
							{
								_excelVersion = ADXExcelVersion.v2003;
							}
							else if (Globals.IndexOfADXString (hostVersion, "12.0") >= 0)
							{
								_excelVersion = ADXExcelVersion.v2007;
							}
							else if (Globals.IndexOfADXString (hostVersion, "14.0") >= 0)
							{
								_excelVersion = ADXExcelVersion.v2010;
							}
							else if (Globals.IndexOfADXString (hostVersion, "15.0") >= 0)
							{
								_excelVersion = ADXExcelVersion.v2013;
							}
                            else if (Globals.IndexOfADXString(hostVersion, "16.0") >= 0)
                            {
                                _excelVersion = ADXExcelVersion.v2016;
                            }
						}
	
						// This check comes after the version mapping, so for this executable name
						// it overrides whatever the Version string gave.
						if (appFileName == "et.exe")
						{
							_excelVersion = ADXExcelVersion.v2007WPS ; 
						}
					}
					catch(Exception){ }
				}
				if (_excelVersion == ADXExcelVersion.Undefined)
				{
					SetExcelVersionFromRegistry();
				}
			}
			finally
			{
				// Logged whatever the outcome, including an empty string when neither source gave
				// a value.
				Log.AddSystemInfo ("Excel version: " + hostVersion);
			}
		}

		#region Active window
		/// <summary>
		/// Takes the Hwnd of the application's ActiveWindow, releasing that COM object. If that
		/// yields zero, it falls back to the thread's active window; on any exception it returns
		/// zero.
		/// </summary>
		internal IntPtr GetExcelActiveWindowHandle()
		{
			IntPtr activeWindow = IntPtr.Zero;
			// Get the active window
			try
			{
				object window = ExcelAppObj.GetType ().InvokeMember ("ActiveWindow", BindingFlags.GetProperty | BindingFlags.Instance, null, ExcelAppObj, null);

				if (window != null)
				{
					activeWindow = new IntPtr((int)window.GetType().InvokeMember ("Hwnd", BindingFlags.GetProperty | BindingFlags.Instance, null, window, null));
					Marshal.ReleaseComObject(window);
				}

				if (activeWindow == IntPtr.Zero)
				{
					activeWindow = WindowsAPI.GetActiveWindow();
				}
			}
			catch (Exception) 
			{
			}	
			return activeWindow;
		}
		#endregion

		/// <summary>
		/// Sheet-level embedding applies only when useExcel7Window is on and the version is v2013
		/// or later; otherwise panes attach at the XLDesc level.
		/// </summary>
		internal ObroVik.Extensions.AdxItemType GetAdxItemType(ADXExcelTaskPanesCollectionItem Item)
		{
			if (!useExcel7Window || ExcelVersion < ADXExcelVersion.v2013)
			{
				return ObroVik.Extensions.AdxItemType.XLDesc;
			}
			else
			{
				return ObroVik.Extensions.AdxItemType.XLSheet;
			}
		}

		/// <summary>
		/// Maps each side position one to one; None and any other unlisted value become Unknown.
		/// </summary>
		internal static ADXExcelAllowedDropPositions ConvertPositionToAllowedDropPosition(ADXExcelTaskPanePosition Position)
		{
			switch (Position)
			{
				case ADXExcelTaskPanePosition.Bottom: return ADXExcelAllowedDropPositions.Bottom;
				case ADXExcelTaskPanePosition.Left: return ADXExcelAllowedDropPositions.Left;
				case ADXExcelTaskPanePosition.Right: return ADXExcelAllowedDropPositions.Right;
				case ADXExcelTaskPanePosition.Top: return ADXExcelAllowedDropPositions.Top;
				case ADXExcelTaskPanePosition.Unknown: return ADXExcelAllowedDropPositions.Unknown;
				default: return ADXExcelAllowedDropPositions.Unknown;
			}
		}
		
		internal void LoadPositionsFromRegistry()
		{
			foreach(ADXExcelTaskPanesCollectionItem Item in Items)
				if(Item.IsDragDropAllowed)
					Item.LoadPositionFromRegistry();
		}
		#region DragDrop Helpers
		/// <summary>
		/// Tests the four sides in a fixed order and returns true as soon as one side is both
		/// allowed for the item and equal to the given layout.
		/// </summary>
		internal bool CheckAllowedDropPosition(ADXExcelTaskPanesCollectionItem Item, ObroVik.Extensions.ADXWindowLayout WindowLayout)
		{
			if(CompareAllowedDropPositionsAndWindowLayout(Item, WindowLayout, ADXExcelAllowedDropPositions.Bottom))
				return true;
			if(CompareAllowedDropPositionsAndWindowLayout(Item, WindowLayout, ADXExcelAllowedDropPositions.Left))
				return true;
			if(CompareAllowedDropPositionsAndWindowLayout(Item, WindowLayout, ADXExcelAllowedDropPositions.Right))
				return true;
			if(CompareAllowedDropPositionsAndWindowLayout(Item, WindowLayout, ADXExcelAllowedDropPositions.Top))
				return true;
			return false;
		}

		/// <summary>
		/// A flag test that needs every bit of AllowedDropPosition to be set in the item's allowed
		/// set. For example, with Left|Right allowed, Right passes and Top fails; the mapped layout
		/// must then also equal WindowLayout.
		/// </summary>
		internal bool CompareAllowedDropPositionsAndWindowLayout(ADXExcelTaskPanesCollectionItem Item, ObroVik.Extensions.ADXWindowLayout WindowLayout, ADXExcelAllowedDropPositions AllowedDropPosition)
		{
			if ((Item.AllowedDropPositions & AllowedDropPosition) == AllowedDropPosition)
				if(GetADXWindowLayout(AllowedDropPosition) == WindowLayout)
					return true;
			return false;
		}

		/// <summary>
		/// Accepts only a single side; a combined flag value or Unknown throws.
		/// </summary>
		internal ObroVik.Extensions.ADXWindowLayout GetADXWindowLayout(ADXExcelAllowedDropPositions AllowedDropPosition)
		{
			switch(AllowedDropPosition)
			{
				case ADXExcelAllowedDropPositions.Top: return ObroVik.Extensions.ADXWindowLayout.Top;
				case ADXExcelAllowedDropPositions.Bottom: return ObroVik.Extensions.ADXWindowLayout.Bottom;
				case ADXExcelAllowedDropPositions.Right: return ObroVik.Extensions.ADXWindowLayout.Right;
				case ADXExcelAllowedDropPositions.Left: return ObroVik.Extensions.ADXWindowLayout.Left;
				default: throw new Exception("GetAdxLayout: The ADXWindowLayout is not found.");
			}
		}

		/// <summary>
		/// Only main-window items are supported; any other item type throws. An unmapped layout
		/// returns Unknown.
		/// </summary>
		internal ADXExcelTaskPanePosition GetPosition(ObroVik.Extensions.AdxItemType ItemType, ObroVik.Extensions.ADXWindowLayout WindowLayout)
		{
			if (ItemType == ObroVik.Extensions.AdxItemType.XLMain)
			{
				switch(WindowLayout)
				{
					case ObroVik.Extensions.ADXWindowLayout.Bottom: return ADXExcelTaskPanePosition.Bottom;
					case ObroVik.Extensions.ADXWindowLayout.Left: return ADXExcelTaskPanePosition.Left;
					case ObroVik.Extensions.ADXWindowLayout.Right: return ADXExcelTaskPanePosition.Right;
					case ObroVik.Extensions.ADXWindowLayout.Top: return ADXExcelTaskPanePosition.Top;
					default: return ADXExcelTaskPanePosition.Unknown;
				}
			}
			else 
			{
				throw new Exception("GetPosition: The ADXExcelTaskPanePosition is not found.");
			}
		}

		/// <summary>
		/// Reads the stored size for a position from the per-user key under the name position plus
		/// SizeKeyValue. It returns 0 when the value is missing or is not an int.
		/// </summary>
		internal int GetPositionSize(ADXExcelTaskPanePosition Position)
		{
			object result = null;
			RegistryKey settings = AdxRegistryKey();

			if (settings != null)
			{
				result = settings.GetValue(Position.ToString() + ObroVik.Extensions.ADXForm.SizeKeyValue, 0);

				settings.Close();
				if(result != null && result is int)
					return (int)result;
			}
			return 0;
		}

		/// <summary>
		/// Gets the current user Excel add-ins registry key from HKEY_CURRENT_USER
		/// </summary>
		internal static RegistryKey AdxRegistryKey()
		{
			// CreateSubKey opens the key or creates it if absent, so the result is writable;
			// callers own the key and must close it, as GetPositionSize does.
			return Registry.CurrentUser
				.CreateSubKey("Software\\Microsoft\\Office\\Excel\\AddIns\\" + Globals.ADXXLForm);  
		}

		/// <summary>
		/// Opens or creates the same subkey under the add-in's own registry key; returns null
		/// without an owner or owner key.
		/// </summary>
		internal RegistryKey AdxLocalRegistryKey()
		{
			if (this.AddinModule != null)
			{
				RegistryKey addinRegKey = AddinModuleWrapper.GetRegistryKey(this.AddinModule);
				if (addinRegKey != null)
				{
					return addinRegKey.CreateSubKey (Globals.ADXXLForm);
				}
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Depends only on the item's Position; ItemType plays no part, and None or Unknown throws.
		/// </summary>
		internal ObroVik.Extensions.ADXWindowLayout GetAdxLayout(ADXExcelTaskPanesCollectionItem Item, ObroVik.Extensions.AdxItemType ItemType)
		{
				switch (Item.Position)
				{
					case ADXExcelTaskPanePosition.Top    : return ObroVik.Extensions.ADXWindowLayout.Top;
					case ADXExcelTaskPanePosition.Bottom : return ObroVik.Extensions.ADXWindowLayout.Bottom;
					case ADXExcelTaskPanePosition.Right : return ObroVik.Extensions.ADXWindowLayout.Right;
					case ADXExcelTaskPanePosition.Left   : return ObroVik.Extensions.ADXWindowLayout.Left;
					default: throw new Exception("GetAdxLayout: The accordance not found.");
				}
		}

		#region On Excel Message Handlers

		/// <summary>
		/// Hook callback after a move or resize ends: only for the main window this manager tracks,
		/// it repaints every injected pane and its container, including child controls.
		/// </summary>
		private void OnHostExitSizeMove(IntPtr mainHandle, IntPtr hrgn)
		{
			if (HostHandle == mainHandle)
			{
				for (int index = 0; index < Items.Count; index++)
				{
					foreach (ADXExcelTaskPane form in Items[index].taskPaneInstances)
					{
						if (form != null && form.Injected)
						{
							if (form.ContainerControl != null)
							{
								form.ContainerControl.Invalidate();
							}
							form.Invalidate (true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Forwards the hook's before-edit notice, with the editor type, to every pane hosted in
		/// the current main window; each pane gets its own disposable event args.
		/// </summary>
		private void OnHookBeforeCellEdit (int editorType)
		{
			for (int index = 0; index < Items.Count; index++)
			{
				foreach (ADXExcelTaskPane form in Items[index].taskPaneInstances)
				{
					if (form != null && form.HostHandle == HostHandle)
					{
						using (ADXBeforeCellEditEventArgs e = new ADXBeforeCellEditEventArgs(editorType))
						{
							form.OnADXBeforeCellEdit (e);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same routing as the before-edit handler, for the end of an edit.
		/// </summary>
		private void OnHookAfterCellEdit (int editorType)
		{
			for (int index = 0; index < Items.Count; index++)
			{
				foreach (ADXExcelTaskPane form in Items[index].taskPaneInstances)
				{
					if (form != null && form.HostHandle == HostHandle)
					{
						using (ADXAfterCellEditEventArgs e = new ADXAfterCellEditEventArgs())
						{
							form.OnADXAfterCellEdit (e);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Passes the new DPI to every existing pane, whatever window hosts it.
		/// </summary>
		private void OnHookDPIChanged(IntPtr hwnd, int dpi)
		{
			foreach (ADXExcelTaskPanesCollectionItem item in this.Items)
			{
				foreach (ADXExcelTaskPane form in item.TaskPaneInstances)
				{
					if (form != null)
					{
						form.PerformDPI(hwnd, dpi);
					}
				}
			}
		}
		#endregion

		#region Forms Manager Receiver
		/// <summary>
		/// Zero before DoAddinInitialize creates the receiver window and again after finalization.
		/// </summary>
		internal System.IntPtr ReceiverWindowHandle
		{ 
			get
			{
				if (this._receiverWindow == null)
				{
					return System.IntPtr.Zero;
				}
				return this._receiverWindow.Handle;
			}
		}
		#endregion	
	
        /// <summary>
        /// Lets each item that allows drag and drop restore its stored position.
        /// </summary>
        internal void LoadPositionFromRegistry()
        {
            foreach(ADXExcelTaskPanesCollectionItem Item in this.Items)
                if(Item.IsDragDropAllowed)
                    Item.LoadPositionFromRegistry();
        }
	
		/// <summary>
		/// Shows every item's pane in the given main window, but only if that window is visible.
		/// Window updates stay locked for the whole loop and are released in finally, even if a
		/// show throws.
		/// </summary>
		internal void DoShowAllForms(IntPtr excelHandle)
		{
			using (ExcelContextArgs ContextArgs = new ExcelContextArgs(this))
			{
				ContextArgs.HostHandle = excelHandle;

				if (WindowsAPI.IsWindowVisible(ContextArgs.HostHandle))
				{
					try
					{
						AdxLockWindowUpdate (ContextArgs.HostHandle);
						for (int index = 0; index < Items.Count; index++)
                            this.DoShowForm(Items[index], ContextArgs);
					}
					finally
					{
						AdxLockWindowUpdate (IntPtr.Zero);
					}
				}
			}
		}
		/// <summary>
		/// Processes already existent Excel windows
		/// </summary>
		internal void ProcessExcelWindows()
		{
			// Filled for each window by GetWindowThreadProcessId and compared with this process's
			// id.
			uint excelPID = 0;
			uint currentPID = (uint)WindowsAPI.GetCurrentProcessId();
			IntPtr window = WindowsAPI.GetWindow(WindowsAPI.GetDesktopWindow(), 5);  // gw_child
			while (window != IntPtr.Zero)
			{						
				WindowsAPI.GetWindowThreadProcessId(window, out excelPID);

				// Only XLMAIN top-level windows owned by this process are processed; the parking
				// window is set up on each one before its panes are shown.
				if (WindowsAPI.GetClassName(window) == "XLMAIN" && currentPID ==  excelPID)
				{
					ParkingWindow.Initialize(window);
                    this.DoShowAllForms(window);					
                }				
                // Steps to the next sibling, so the whole top-level list is walked once.
                window = WindowsAPI.GetWindow(window, 2); // gw_hwndnext
			}
		}

		/// <summary>
		/// Startup sequence after the owner is set. The order matters: the version is needed before
		/// the hook and receiver window exist, and the message handlers and hook events must be
		/// wired before existing windows are processed.
		/// </summary>
		internal void DoAddinInitialize(object sender, System.EventArgs ea)
		{
			Log.AddMessage ("DoAddinInitialize");

			try
			{
				ObroVik.Extensions.Log.AddinName = AddinModuleWrapper.GetAddinName(this.AddinModule);

				// Shared flags are reset first, so InitializeComplete reads false until the
				// finally block below runs.
				State.Restore ();
				State.isInitialize = true;

			// Without a host application nothing is hooked; the finally still marks initialization
			// complete.
			if (ExcelApplication == null)
			{
				Log.AddMessage ("DoAddinInitialize.ExcelApplication == null");
				return;
			}
			
			SetExcelVersion();

			if (ExcelVersion == ADXExcelVersion.Undefined)
				return;

			#region Forms Manager HOOK

			_receiverWindow = new ObroVik.Extensions.ADXXReceiverWindow ("ADXXlReceiverWindowCaption");
			_hostHandle = Utils.GetAppWindowHandle((int)this.ExcelVersion, AdxItemType.XLMain, WindowsAPI.GetDesktopWindow());
				// The hook is given the version, the main window and the receiver window.
				_excelHook = new ObroVik.Extensions.ADXXLHook ((int)ExcelVersion, HostHandle, _receiverWindow.Handle);

			// Stored positions are loaded before ADXInitialize is raised, so handlers see the
			// restored item positions.
			LoadPositionsFromRegistry();
			using (ADXInitializeEventArgs eventArgs = new ADXInitializeEventArgs())
			{
				OnADXInitialize (eventArgs);
			}
            // MDI mode covers numeric versions from v2013 up to, but not including, 112.
            this.isMDI = (int)this.ExcelVersion >= (int)ADXExcelVersion.v2013 &&
				(int)this.ExcelVersion < 112;

			#region Messages 


			// Each registration maps a custom message to one handler: close button clicks, host
			// visibility changes, custom commands and backstage show or hide.
			_receiverWindow.AddMessage(SubclassMessages.msgAdxCloseButtonClick.GetReceiver(OnRegionCloseButtonClick));
			_receiverWindow.AddMessage(SubclassMessages.msgHostVisibleChanging.GetReceiver(OnHostVisibleChanged));
			_receiverWindow.AddMessage(SubclassMessages.msgAdxCommand.GetReceiver(OnCustomCommand));
			_receiverWindow.AddMessage(SubclassMessages.msgBackStageShow.GetReceiver(OnBackStageShow));
				RegistrySettings.Load(AddinModuleWrapper.GetRegistryKeyName(this.AddinModule));
			#endregion Messages

				_excelHook.BeforeCellEdit += new AdxXLCellEventHandler(OnHookBeforeCellEdit);
				_excelHook.AfterCellEdit += new AdxXLCellEventHandler(OnHookAfterCellEdit);
			// Assigned rather than added, so the hook holds exactly this one exit-size-move
			// handler.
			_excelHook.ExitSizeMove = new ExitSizeMoveHandler(OnHostExitSizeMove);
				_excelHook.DPIChanged += new DPIChangedEventHandler(OnHookDPIChanged);
            // Background painting under the panes is handled only for v2013 and later.
            if ((int)this.ExcelVersion >= (int)ADXExcelVersion.v2013)
            {
                _excelHook.HostEraseBackground += new EraseBackgroundEventHandler(OnHookHostEraseBackground);
            }
			#endregion

				#region Excel Application Events
			// Connects the application event sink created in InitializeClass to the host
			// application's event interface.
			excelApplicationConnector = new ConnectionPointConnector(this.excelApplicationEvents, this.ExcelApplication, new Guid("00024413-0000-0000-C000-000000000046"));
				#endregion

			// Panes are shown for main windows that already exist when the add-in loads.
			ProcessExcelWindows();
			}
			catch (Exception exception)
			{
				// Any failure stops the rest of the sequence and is reported, but initialization
				// is still marked complete.
				ExceptionManager.ProcessError(exception, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
			}
			finally
			{
				State.isInitialize = false;
				State.isInitializeComplete = true;
			}
		}
		
        /// <summary>
        /// When the host erases its background, this fills each injected pane's container rectangle
        /// in that host with the container's back color. The rectangle is taken from the
        /// container's ScreenPos.
        /// </summary>
        private void OnHookHostEraseBackground(IntPtr hwndHost, IntPtr hdc)
        {
            foreach (ADXExcelTaskPanesCollectionItem item in this.Items)
            {
                foreach (ADXExcelTaskPane form in item.TaskPaneInstances)
                {
                    if (form.Injected && form.HostHandle == hwndHost)
                    {
                        ADXContainerControl container = form.ContainerControl;
                        if (container != null)
                        {
                            // The graphics object and brush are created per container and disposed
                            // at once, since the device context belongs to the caller.
                            Graphics graph = Graphics.FromHdc(hdc);
                            SolidBrush sBrush = new SolidBrush(container.BackColor);
                            WindowsAPI.WINDOWPOS wp = container.ScreenPos;
                            graph.FillRectangle(sBrush, wp.x, wp.y, wp.cx, wp.cy);
                            sBrush.Dispose();
                            graph.Dispose();
                        }
                    }
                }
            }
        }

		internal void DoAddinStartupComplete(object sender, System.EventArgs ea)
		{
			Log.AddMessage ("DoAddinStartupComplete");
		}

		/// <summary>
		/// isShutdown is true only while all forms are deleted; afterwards the manager disposes
		/// itself, which runs FinalizeClass.
		/// </summary>
		internal void DoAddinBeginShutdown(object sender, System.EventArgs e)
		{
			Log.AddMessage ("DoAddinBeginShutdown");
			try
			{
				ADXExcelTaskPanesManager.State.isShutdown = true;
				this.DeleteAllForms();
			}
			finally
			{
				ADXExcelTaskPanesManager.State.isShutdown = false;
				this.Dispose();
			}
		}

		internal void DoAddinFinalize(object sender, System.EventArgs e)
		{
			Log.AddMessage ("DoAddinFinalize");
		}

		/// <summary>
		/// Process-wide flags shared by every instance; DoAddinInitialize and DoAddinBeginShutdown
		/// set them and other code reads them.
		/// </summary>
		internal class State
		{
			public static bool isShutdown = false;
      		public static bool isInitializeComplete = false;
      		public static bool isInitialize = false;

			public static void Restore()
			{
				isShutdown = false;
				isInitializeComplete = false;
				isInitialize = false;
			}
		}

		/// <summary>
		/// This internal method displays an exception error message. 
		/// </summary>
		/// <param name="e">An exception.</param>
		/// <param name="sender">The sender.</param>
		/// <param name="whereHappened">The name of the method or property where the exception happened.</param>
		internal void ProcessError(Exception e, object sender, string whereHappened)
		{
			// Gives ADXError handlers the first chance; only if none marks the error handled does
			// the default error display run.
			Log.AddWarning(string.Format("ProcessError {0}", whereHappened));
			using (ADXErrorEventArgs eventArgs = new ADXErrorEventArgs (e))
			{
				this.OnADXError (eventArgs);
				if (!eventArgs.Handled)
				{
					ADXExceptionManager.DoError (e, this, whereHappened);
				}
			}
		}

		/// <summary>
		/// This member supports the Add-in Express infrastructure and is not intended to be used directly from your code.
		/// </summary>
		internal bool InitializeComplete
		{
			get
			{
				return ADXExcelTaskPanesManager.State.isInitializeComplete;
			}
		}

		internal string HostVersion
		{
			get
			{
				return hostVersion;
			}
		}

		private bool isMDI = false;

		internal bool IsMDI
		{
			get
			{
				return this.isMDI;
			}
		}

		internal ADXExcelVersion ExcelVersion
		{
			get
			{
				return this._excelVersion;
			}
		}

		/// <summary>
		/// Shows the task pane of the given form if the form is not visible.
		/// </summary>
		/// <param name="form">The task pane form.</param>
		internal void TryShow(ADXExcelTaskPane form)
		{
			// A visible form is left alone; otherwise its item is shown again in the form's own
			// host window.
			if (!form.Visible)
			{
				using (ExcelContextArgs ContextArgs = new ExcelContextArgs(this))
				{
					// The form's host handle is used only while it is still a valid window;
					// otherwise the context's default host is kept.
					if (WindowsAPI.IsWindow(form.HostHandle))
					{
						ContextArgs.HostHandle = form.HostHandle;
					}
					this.AdxLockWindowUpdate (ContextArgs.HostHandle);
					try
					{
						this.DoShowForm (form.Item, ContextArgs);
					}
					finally
					{
						this.AdxLockWindowUpdate (IntPtr.Zero);
					}
				}
			}
		}

		/// <summary>
		/// This method raises the ADXBeforeFormInstanceCreate event.
		/// </summary>
		/// <param name="e">An ADXBeforeTaskPaneInstanceCreateEventArgs</param>
		private void OnADXBeforeFormInstanceCreate(ADXBeforeTaskPaneInstanceCreateEventArgs e)
		{
			// The delegate is copied to a local first, so the null check and the call use the same
			// handler list.
			var handler = this.ADXBeforeTaskPaneInstanceCreate;
			if (handler != null)
			{
				try
				{
					// The handler runs inside an ADXEventRaising scope with LockRegionState, and
					// exceptions it throws are reported instead of reaching the caller.
					using (new ADXEventRaising ("ADXBeforeTaskPaneInstanceCreate", EventOptions.LockRegionState))
					{
						handler (this, e);
					}
				}
				catch (Exception eventException)
				{
					ExceptionManager.ProcessError (eventException, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// This method raises the ADXInitialize event.
		/// </summary>
		/// <param name="e">An ADXInitializeEventArgs</param>
		private void OnADXInitialize(ObroVik.XL.ADXInitializeEventArgs e)
		{
			var handler = this.ADXInitialize;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising ("ADXInitialize", EventOptions.LockRegionState))
					{
						handler (this, e);
					}
				}
				catch (Exception eventException)
				{
					ExceptionManager.ProcessError (eventException, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// This method raises the ADXError event.
		/// </summary>
		/// <param name="e">An ADXErrorEventArgs</param>
		private void OnADXError(ObroVik.XL.ADXErrorEventArgs e)
		{
			var handler = this.ADXError;
			if (handler != null)
			{
				try
				{
					using (new ADXEventRaising ("ADXError", EventOptions.LockRegionState))
					{
						handler (this, e);
					}
				}
				catch (Exception eventException)
				{
					ExceptionManager.ProcessError (eventException, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
				}
			}
		}

		#region AutomationLoadSupport

		/// <summary>
		/// Assembly that called SetOwner; CreateForm resolves pane class names against it. Cleared
		/// on finalization.
		/// </summary>
		private Assembly callingAssembly = null;

		internal Assembly CallingAssembly
		{
			get
			{
				return callingAssembly;
			}
			set
			{
				callingAssembly = value;
			}
		}

		/// <summary>
		/// Instantiates the item's pane class by name from CallingAssembly. Returns null for a
		/// missing item or assembly, an unknown type, or a type that is not an ADXExcelTaskPane.
		/// </summary>
		private ADXExcelTaskPane CreateForm(ADXExcelTaskPanesCollectionItem Item)
		{
			if (Item == null || this.CallingAssembly == null)
				return null;
			object instance = this.CallingAssembly.CreateInstance(Item.AssemblyTaskPaneClassName);
			if (instance == null)
			{
				return null;
			}
			if (instance is ADXExcelTaskPane)
			{
				return instance as ADXExcelTaskPane;
			}
			return null;
		}
		#endregion

        #region Messages

        /// <summary>
        /// Handles two command codes passed in wParam and answers 77 for both; any other code
        /// returns zero. For 355, lParam becomes the new main window handle.
        /// </summary>
        internal IntPtr OnCustomCommand(IntPtr wParam, IntPtr lParam)
        {
            IntPtr result = IntPtr.Zero;
            if (wParam == (IntPtr)355)
            {
                this._hostHandle = lParam;
                result = (IntPtr)77;
            }
            else if (wParam == (IntPtr)377)
            {
                // The hook is told which window is being refreshed for the duration of this check;
                // it is cleared again below.
                ExcelHook.RefreshingWindow = lParam;

                IntPtr parentWindow = WindowsAPI.GetParent(lParam);

                Size parentSheetSize = Size.Empty;
                WindowsAPI.RECT windowRect;

                // Walks the siblings of lParam: the total height is the sum of all their heights,
                // and the width is lParam's own width. For example, siblings 300 and 20 high with
                // lParam 800 wide give 800 by 320.
                for(IntPtr hChild = WindowsAPI.GetWindow(parentWindow, 5); hChild != IntPtr.Zero; hChild = WindowsAPI.GetWindow(hChild, 2))
                {
                    WindowsAPI.GetWindowRect(hChild, out windowRect);
                    if(hChild == lParam)
                        parentSheetSize.Width = windowRect.Right - windowRect.Left;
                    parentSheetSize.Height += windowRect.Bottom - windowRect.Top;
                }
                Rectangle rect = WindowsAPI.GetWindowRect(parentWindow);
                // A parent of a different size, such as 800 by 340 against the 800 by 320 above,
                // triggers a forced refresh. This happens only while lParam is visible, the parent
                // is non-empty and no mouse button is held.
                if(rect.Width != parentSheetSize.Width || rect.Height != parentSheetSize.Height)
                {
                    if( WindowsAPI.IsWindowVisible(lParam))
                        if (rect.Width > 0 && rect.Height > 0)
                            if((Control.MouseButtons) == 0)
                                WindowsAPI.RefreshWindowThroughDistortion(WindowsAPI.GetMainHandle(lParam));
                }
                result = (IntPtr)77;
                ExcelHook.RefreshingWindow = IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// A nonzero param means the backstage opened and zero means it closed; the result is
        /// always zero.
        /// </summary>
        internal IntPtr OnBackStageShow (IntPtr hostHandle, IntPtr param)
        {
            if (param != IntPtr.Zero)
            {
                this.DoBackStageShow (hostHandle);
            }
            else
            {
                this.DoBackStageHide (hostHandle);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The lParam carries the window handle and a nonzero wParam means it became visible.
        /// </summary>
        internal IntPtr OnHostVisibleChanged(IntPtr wParam, IntPtr lParam)
        {
            this.DoHostVisibleChanged(lParam, wParam != IntPtr.Zero);
            return IntPtr.Zero;
        }

        #endregion

        internal void DoBackStageShow (IntPtr excelHandle)
        {
        }

        /// <summary>
        /// Closing the backstage re-runs the show logic for the window, restoring panes that are
        /// not visible.
        /// </summary>
        internal void DoBackStageHide (IntPtr excelHandle)
        {
			if (excelHandle != IntPtr.Zero)
			{
				this.DoShowAllForms(excelHandle);
			}
        }

		/// <summary>
		/// On show, the handle becomes the tracked main window, and panes are shown only once it
		/// has an EXCEL7 descendant. On hide, all panes for that window are deleted.
		/// </summary>
		internal void DoHostVisibleChanged(IntPtr handle, bool visible)
		{
			if (visible)
			{
				_hostHandle = handle;
				if (Utils.FindAnyChildWindow(_hostHandle, string.Empty, "EXCEL7", true) != IntPtr.Zero)
				{
					using(ExcelContextArgs ContextArgs = new ExcelContextArgs(this))
					{
						try
						{
							AdxLockWindowUpdate(ContextArgs.HostHandle);
								for(int index = 0; index < Items.Count; index++)
									this.DoShowForm(Items[index], ContextArgs);
						}
						finally
						{
							AdxLockWindowUpdate(IntPtr.Zero);
						}
					}
				}
			}
			else
			{
				DeleteAllForms(handle);
			}
		}

		/// <summary>
		/// From v2010 on no lock is taken and true is returned; earlier versions lock or unlock the
		/// window through the API, with zero unlocking.
		/// </summary>
		private bool AdxLockWindowUpdate(IntPtr handle)
		{
			if (ExcelVersion >= ADXExcelVersion.v2010)
				return true;
			return WindowsAPI.APILockWindowUpdate(handle);
		}

		/// <summary>
		/// Sends the hide message with wParam 1 to the XLDESK window and to the first EXCEL7 window
		/// under it; nothing is sent when no XLDESK is found.
		/// </summary>
		private void HideAllForms(IntPtr excelHandle)
		{
			IntPtr xlDesk = Utils.FindAnyChildWindow(excelHandle, string.Empty, "XLDESK", false);
			if (xlDesk != IntPtr.Zero)
			{
				SubclassMessages.msgHideAllRegionForms.SendMessage(xlDesk, new IntPtr(1), IntPtr.Zero);

				IntPtr xlSheet = Utils.FindAnyChildWindow(xlDesk, string.Empty, "EXCEL7", false);
				if (xlSheet != IntPtr.Zero)
				{
					SubclassMessages.msgHideAllRegionForms.SendMessage(xlSheet, new IntPtr(1), IntPtr.Zero);
				}
			}
		}
		
		/// <summary>
		/// Two passes over the items: inactive forms are hidden first, and then all forms.
		/// </summary>
		private void HideAllForms()
		{
			for (int index = 0; index < Items.Count; index++)
				Items[index].HideAllNotActiveForms();
			for (int index = 0; index < Items.Count; index++)
				Items[index].HideAllForms();
		}

		/// <summary>
		/// Forms are hidden before they are deleted, for every item.
		/// </summary>
		private void DeleteAllForms()
		{
			HideAllForms();
			for (int index = 0; index < Items.Count; index++)
			{
				Items[index].DeleteAllForms();
			}
		}

		/// <summary>
		/// Same order as the parameterless overload, limited to the given main window.
		/// </summary>
		private void DeleteAllForms(IntPtr excelHandle)
		{
			HideAllForms(excelHandle);
			for (int index = 0; index < Items.Count; index++)
			{
				Items[index].DeleteAllForms (excelHandle);
			}
		}

		#region Designer support members

		[Browsable(false),
		Description("Returns the add-in module the component is located on.")]
		public object AddinModule
		{
			get
			{
				return owner;
			}
		}

		[Description("This member supports the Add-in Express infrastructure and is not intended to be used directly from your code.")]
		public void SetOwner (object AddinModule)
		{
			try
			{
				// At design time the call does nothing at all.
				if (!DesignMode)
				{
					Log.AddSystemInfo ("Start Time: " + DateTime.Now.ToString());
					Log.AddSystemInfo(Globals.ProductVersionAndPackage());
					Log.AddMessage("SetOwner");
					string AddinModuleType = string.Empty;
					// The owner's base type name decides acceptance; a null owner or a failure to
					// read it gives an empty name, which is rejected.
					try
					{ AddinModuleType = AddinModule.GetType().BaseType.Name; } // to gewt Addin Type
					catch
					{ AddinModuleType = string.Empty; }
					
					if (!Globals.CompareADXStrings (AddinModuleType, "ADXAddinModule") &&
						!Globals.CompareADXStrings (AddinModuleType, "ADXExcelModule") &&
                        !Globals.CompareADXStrings(AddinModuleType, "ADXExcelAddin") &&
                        !Globals.CompareADXStrings(AddinModuleType, "ADXAddin"))
					{
                        Log.AddWarning ("Unknown AddinModuleType : " + AddinModuleType);
						return;
					}
					// Taken from the caller of SetOwner, even on a repeat call that fails below.
					callingAssembly = Assembly.GetCallingAssembly();
					// The owner can be set only once; a second call throws, and the catch reports
					// it, leaving the first owner and connector in place.
					if (this.owner == null)
					{
						this.owner = AddinModule;
						if (this.owner == null)
							throw new Exception("Can not initialize owner to null");
						// Connects the add-in event sink from InitializeClass to the owner's event
						// interface.
						this.addinModuleConnector = new ConnectionPointConnector(this.addinModuleEvents, this.owner, new Guid("441D6D15-71C6-43f7-89AF-B56EA1516DAE"));
					}
					else
						throw new Exception("Effort set initialized owner");
				}
			}
			catch (Exception e)
			{
				ExceptionManager.ProcessError(e, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
			}
		}
		
		[Browsable(false),
		Description("Returns a reference to Excel.Application (a COM object).")]
		public object ExcelAppObj
		{
			get
			{ return this.ExcelApplication; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("A collection of items that manage form embedding. Every item (of the ADXExcelTaskPanesCollectionItem type) specifies the form to be embedded as well as the position and other aspects of form embedding."), SupportedInVisualDesigner]
		public ADXExcelTaskPanesCollection Items
		{
			get
			{ return items; }
			// Replacing the collection also changes what FinalizeClass disposes and what every
			// lookup scans.
			set
			{ items = value; }
		}

		/// <summary>
		/// Defaults to Office2007Plus, which matches the DefaultValue attribute below.
		/// </summary>
		private ADXExcelVisualStyle visualStyle = ADXExcelVisualStyle.Office2007Plus;
		[Category("Add-in Express"), Description("Gets or sets the visual style of Excel task panes."), DefaultValue(ADXExcelVisualStyle.Office2007Plus)]
		public ADXExcelVisualStyle VisualStyle
		{
			get
			{ return this.visualStyle; }
			set
			{ this.visualStyle = value; }
		}
		
		[Category("Add-in Express"), Description("Occurs before the Excel Forms Manager is initialized.")]
		public event ObroVik.XL.ADXInitializeEventHandler ADXInitialize;

		[Category("Add-in Express"), Description("Occurs before a form instance (of the ADXExcelTaskPane Type) is created. Allows preventing the creation of the instance. ")]
		public event ObroVik.XL.ADXBeforeTaskPaneInstanceCreateEventHandler ADXBeforeTaskPaneInstanceCreate;

		[Category("Add-in Express"), Description("Occurs when the ADXExcelTaskPanesManager generates an exception.")]
        public event ObroVik.XL.ADXErrorEventHandler ADXError;
        #endregion
	}
	#endregion ObroVik.XL.ADXExcelTaskPanesManager
}
