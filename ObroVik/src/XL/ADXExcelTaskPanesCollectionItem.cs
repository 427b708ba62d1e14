#region

using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Drawing;
using D = System.Drawing;
using System.Drawing.Design;
using ObroVik.Extensions;
using Microsoft.Win32;

#endregion

namespace ObroVik.XL
{
    /// <summary>
    /// You use the ADXExcelTaskPanesCollectionItem component to create, arrange and manage [[ADX Presentation Modules]].ADXExcelTaskPane instances. ADXExcelTaskPanesCollectionItem links a [[ADX Presentation Modules]].ADXExcelTaskPane class to a [[ADX Core]].ADXExcelTaskPanesCollection.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false), System.Runtime.InteropServices.ComVisible(false),
     Designer("ObroVik.XL.Design.ADXExcelTaskPanesItemDesigner, ObroVik.XL.2005.Design"),
     DesignerSerializer("ObroVik.XL.Design.ADXExcelTaskPanesCollectionItemCodeDomSerializer, ObroVik.XL.2005.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
     ToolboxBitmap(typeof (ADXExcelTaskPanesCollectionItem), "ADXExcelTaskPanesCollectionItem.bmp")]
    public sealed class ADXExcelTaskPanesCollectionItem : Component
    {
        private ADXExcelTaskPanesCollection collection = null;

        private ADXExcelTaskPanePosition _position = ADXExcelTaskPanePosition.Unknown;

        private bool enabled = true;

        private ADXExcelSplitter splitter = ADXExcelSplitter.Standard;

        private bool alwaysShowHeader = false;

        private bool closeButtonOnHeader = false;

        private string tag = string.Empty;

        private string taskPaneClassName = "";

        private bool isHiddenStateAllowed = true;

        private bool isNormalStateAllowed = true;

        private bool isMinimizedStateAllowed = true;

        private int splitterSize = 4;

        private ADXRegionState defaultRegionState = ADXRegionState.Normal;

        private bool useOfficeThemeForBackground = true;

        internal ADXExcelCachedTaskPanesCollection taskPaneInstances;

        internal ADXExcelTaskPaneInstancesCollection taskPaneInstancesCollection;

        internal bool disposed = false;

        internal void HideAllForms()
        {
            for (int i = 0; i < taskPaneInstances.Count; i++)
                if (taskPaneInstances[i] != null)
                    if (taskPaneInstances[i].Visible)
                        taskPaneInstances[i].AdxXlHide(true);
        }

        internal void HideAllNotActiveForms()
        {
            for (int i = 0; i < taskPaneInstances.Count; i++)
                if ((taskPaneInstances[i] != null) && (taskPaneInstances[i].Visible) && (!taskPaneInstances[i].Active))
                    taskPaneInstances[i].AdxXlHide(true);
        }

        internal RegistryKey ItemRegistryKey()
        {
            RegistryKey vKey = FormsManager.AdxLocalRegistryKey();
            // The subkey name is the type name followed by this item's index in Collection, e.g.
            // "ADXExcelTaskPanesCollectionItem2" for the third item. Reordering items therefore
            // moves each item's saved position to another item. Collection must be set before this
            // is called, otherwise IndexOf throws.
            return (vKey != null) ? vKey.CreateSubKey(this.GetType().Name + Collection.IndexOf(this)) : null;
        }

        internal void LoadPositionFromRegistry()
        {
            if (IsDragDropAllowed)
            {
                RegistryKey vKey = ItemRegistryKey();
                if (vKey != null)
                {
                    try
                    {
                        // The current Position is passed as the fallback, so a missing "Position"
                        // value keeps the configured one. Assigning through the property rather
                        // than the field runs the setter, which hides and reshows visible panes
                        // and also adds the position to the allowed drop positions.
                        Position = (ADXExcelTaskPanePosition) ObroVik.Extensions.Utils.RegGetValue(vKey, "Position", (int) Position);
                    }
                    finally
                    {
                        // The key is closed in finally so that a failing read or write does not
                        // leave the registry handle open.
                        if (vKey != null)
                            vKey.Close();
                    }
                }
            }
        }

        internal void SavePositionToRegistry()
        {
            if (IsDragDropAllowed)
            {
                RegistryKey vKey = ItemRegistryKey();
                if (vKey != null)
                {
                    try
                    {
                        // Position is stored as its integer enum value and cast back to the enum
                        // when loaded.
                        vKey.SetValue("Position", (int) Position);
                    }
                    finally
                    {
                        if (vKey != null)
                            vKey.Close();
                    }
                }
            }
        }

        /// <summary>
        /// With drag-and-drop on, the pane's own position is always kept in the allowed set, so the
        /// pane can always be dropped back where it is. Values already in the set are only ever
        /// added to here, never removed.
        /// </summary>
        internal void AddCurrentPositionToAllowedDropPositions()
        {
            if (IsDragDropAllowed)
                allowedDropPositions = allowedDropPositions |
                                       ADXExcelTaskPanesManager.ConvertPositionToAllowedDropPosition(Position);
        }

        internal void DeleteNotVisibleForms()
        {
            try
            {
                for (int i = 0; i < taskPaneInstances.Count; i++)
                    if ((taskPaneInstances[i] != null) && (!taskPaneInstances[i].Visible))
                    {
                        taskPaneInstances.RemoveAt(i);
                        i--;
                    }
            }
            catch (System.Exception ex)
            {
                ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
            }
        }

        internal void SetAppWindowProperty(ExcelContextArgs ContextArguments, ref ObroVik.Extensions.AppWindowProperty appWindowProperty)
        {
            AdxItemType adxItemType = FormsManager.GetAdxItemType(this);
            // Properties are filled in only when the manager reports a positive item type.
            // Otherwise appWindowProperty is left unchanged.
            if (adxItemType > 0)
            {
                appWindowProperty.HostHandle = ContextArguments.HostHandle;
                appWindowProperty.ItemType = (int) adxItemType;
                appWindowProperty.WindowHandle = ObroVik.Extensions.Utils.GetAppWindowHandle((int)FormsManager.ExcelVersion, adxItemType, ContextArguments.HostHandle);
                appWindowProperty.Offset = 0;
                appWindowProperty.Layout = (int) FormsManager.GetAdxLayout(this, (AdxItemType) appWindowProperty.ItemType);
                appWindowProperty.ContainerType = (int)AdxContainerType.adxNone;
                appWindowProperty.HostVersion = (int)FormsManager.ExcelVersion;
                appWindowProperty.Splitter = (int)Splitter;
                appWindowProperty.AlwaysShowHeader = AlwaysShowHeader;
                appWindowProperty.CloseButton = CloseButton;
                // The splitter button is shown only when the hidden state is allowed, because that
                // button hides the region.
                appWindowProperty.SplitterButton = IsHiddenStateAllowed;
                appWindowProperty.RegionBorder = (ADXInternalRegionBorderStyle)RegionBorder;
            }
        }

        private void FormsHideShow()
        {
            try
            {
                for (int i = 0; i < taskPaneInstances.Count; i++)
                    if ((taskPaneInstances[i] != null) && (taskPaneInstances[i].Visible) && (!taskPaneInstances[i].LockVisible))
                    {
                        taskPaneInstances[i].AdxXlHide(true);
                        FormsManager.TryShow(taskPaneInstances[i]);
                    }
            }
            catch (System.Exception ex)
            {
                ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
            }
        }

        internal void DeleteAllForms()
        {
            try
            {
                // Every non-null entry is removed, and i is stepped back after each removal so
                // shifted entries are not skipped. Null entries are left in place, so Count can
                // stay above zero afterwards.
                for (int i = 0; i < taskPaneInstances.Count; i++)
                    if (taskPaneInstances[i] != null)
                    {
                        taskPaneInstances.RemoveAt(i);
                        i--;
                    }
            }
            catch (System.Exception ex)
            {
                ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
            }
        }

        internal void DeleteAllForms(IntPtr excelHandle)
        {
            try
            {
                for (int i = 0; i < taskPaneInstances.Count; i++)
                    if ((taskPaneInstances[i] != null) && (taskPaneInstances[i].HostHandle == excelHandle))
                    {
                        taskPaneInstances.RemoveAt(i);
                        i--;
                    }
            }
            catch (System.Exception ex)
            {
                ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
            }
        }

        private ADXExcelTaskPanesManager FormsManager
        {
            // Null until SetCollection is called. Members that use it without checking fail before
            // then.
            get { return collection == null ? null : collection.Owner; }
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag is set first, so that the call to collection.Remove, which may
            // dispose this item again, returns early.
            if (!disposed)
            {
                disposed = true;
                if (collection != null)
                    collection.Remove(this);
                collection = null;
                if (taskPaneInstancesCollection != null)
                {
                    taskPaneInstancesCollection.Dispose();
                    taskPaneInstancesCollection = null;
                }
                if (taskPaneInstances != null)
                    taskPaneInstances.Dispose();
                base.Dispose(disposing);
            }
        }

        internal void SetCollection(ADXExcelTaskPanesCollection collection)
        {
            this.collection = collection;
        }

        internal string AssemblyTaskPaneClassName
        {
            get
            {
                // Returns "unknown" when there is no collection, no owner, or no calling assembly,
                // so that no type lookup is tried without an assembly.
                if (Collection == null)
                    return "unknown";
                if (Collection.Owner == null)
                    return "unknown";
                if (Collection.Owner.CallingAssembly == null)
                    return "unknown";
                // A name that contains a dot after its first character is taken as already
                // qualified. Otherwise the calling assembly's name is prefixed, e.g. "MyPane" in
                // assembly "AddIn" becomes "AddIn.MyPane".
                return ((TaskPaneClassName.IndexOf(".") > 0) ? TaskPaneClassName : Collection.Owner.CallingAssembly.GetName().Name + "." + TaskPaneClassName);
            }
        }

        internal ADXExcelTaskPane FindForm(ExcelContextArgs args)
        {
            if (taskPaneInstances.Count > 0)
            {
                foreach (ADXExcelTaskPane instance in taskPaneInstances)
                    if (instance.HostHandle == args.HostHandle)
                        return instance;
            }
            return null;
        }

        internal ADXExcelTaskPane CreateTaskPane(Type TaskPaneClassType)
        {
            if (FormsManager.CallingAssembly == null)
                return null;
            object instance = null;
            // An explicit type takes precedence. Otherwise the instance is created by name from
            // the calling assembly, which returns null if no such type exists.
            if (TaskPaneClassType != null)
                instance = Activator.CreateInstance(TaskPaneClassType);
            else
                instance = FormsManager.CallingAssembly.CreateInstance(AssemblyTaskPaneClassName);
            if (instance == null)
                return null;
            if (instance is ADXExcelTaskPane)
            {
                ((ADXExcelTaskPane) instance).SetHostHandle(FormsManager.HostHandle);
                taskPaneInstances.Add((ADXExcelTaskPane) instance);
                ((ADXExcelTaskPane) instance).Initialize(FormsManager, this);
                return instance as ADXExcelTaskPane;
            }
            throw new System.Exception("The form is not ADXExcelTaskPane.");
        }

        /// <summary>
        /// Initializes a new instance of the ADXExcelTaskPanesCollectionItem class
        /// </summary>
        public ADXExcelTaskPanesCollectionItem()
            : base()
        {
            taskPaneInstances = new ADXExcelCachedTaskPanesCollection();
            taskPaneInstancesCollection = new ADXExcelTaskPaneInstancesCollection(taskPaneInstances.Instances);
        }

        /// <summary>
        /// Initializes a new instance of the ADXExcelTaskPanesCollectionItem class.
        /// </summary>
        /// <param name="container">An ADXExcelTaskPanesManager object</param>
        public ADXExcelTaskPanesCollectionItem(IContainer container)
        {
            container.Add(this);
            taskPaneInstances = new ADXExcelCachedTaskPanesCollection();
            taskPaneInstancesCollection = new ADXExcelTaskPaneInstancesCollection(taskPaneInstances.Instances);
        }

        /// <summary>
        /// Creates an instance of the [[ADX Presentation Modules]].ADXExcelTaskPane or finds existing an instance and shows it.
        /// </summary>
        [Browsable(false), Description("Creates an instance of the ADXExcelTaskPane or finds existing an instance and shows it.")]
        public void ShowTaskPane()
        {
            Log.AddMessage("ADXExcelTaskPane.ShowTaskPane");
            try
            {
                using (ExcelContextArgs vArgs = new ExcelContextArgs(FormsManager))
                {
                    FormsManager.DoShowForm(this, vArgs);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Creates an instance of the [[ADX Presentation Modules]].ADXExcelTaskPane. If the instance exists, fires an exception.
        /// </summary>
        [Browsable(false), Description("Creates an instance of the ADXExcelTaskPane. If the instance exists, fires an exception.")]
        public ADXExcelTaskPane CreateTaskPaneInstance()
        {
            Log.AddMessage("ADXExcelTaskPane.CreateTaskPaneInstance");
            try
            {
                // Outside MDI mode only one instance is allowed. The exception is caught below,
                // reported, and null is returned, so callers see null rather than an exception.
                if (!FormsManager.IsMDI && this.taskPaneInstances.Count > 0)
                    throw new Exception("An instance of ADXExcelTaskPane already exists.");
                return FormsManager.CreateTaskPaneInstance(this);
            }
            catch (System.Exception ex)
            {
                ExceptionManager.ProcessError(ex, this, this.GetType().Name + "." + MethodInfo.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Returns the ADXExcelTaskPanesCollection which is the parent of the [[ADX Presentation Modules]].ADXExcelTaskPanesCollectionItem.
        /// </summary>
        [Browsable(false), Description("Returns the ADXExcelTaskPanesCollection which is the parent of the ADXExcelTaskPanesCollectionItem.")]
        public ADXExcelTaskPanesCollection Collection
        {
            get { return collection; }
        }

        /// <summary>
        /// Specifies the region in which an instance of the [[ADX Presentation Modules]].ADXExcelTaskPane will be shown. The pane is defined in the [[ADX Presentation Modules.ADXExcelTaskPanesCollectionItem.TaskPaneClassName]] property.
        /// </summary>
        [Description(
             "Specifies the region in which an instance of the advanced task pane will be shown. The pane is defined in the TaskPaneClassName property."),
         DefaultValue(ADXExcelTaskPanePosition.Unknown), Browsable(true), SupportedInVisualDesigner]
        public ADXExcelTaskPanePosition Position
        {
            get { return _position; }
            set
            {
                // Setting the same value again does nothing, so no panes are reshown and nothing
                // is written to the registry.
                if (_position != value)
                {
                    _position = value;
                    AddCurrentPositionToAllowedDropPositions();
                    if (!DesignMode)
                    {
                        // Visible panes are hidden and reshown so that they are re-embedded at the
                        // new position. The position is saved to the registry only after the
                        // manager has finished initializing, so that loading it at startup does
                        // not write it straight back.
                        FormsHideShow();
                        if (FormsManager != null && FormsManager.InitializeComplete)
                            SavePositionToRegistry();
                    }
                }
            }
        }

        /// <summary>
        /// If false and an only instance of a [[ADX Presentation Modules]].ADXExcelTaskPane is shown in Position, the header isn't shown.
        /// </summary>
        [Description(
             "If False and an only instance of an ADXExcelTaskPane is shown in Position, the header isn't shown."),
         DefaultValue(false), Browsable(true), SupportedInVisualDesigner]
        public bool AlwaysShowHeader
        {
            get { return alwaysShowHeader; }
            set
            {
                if (alwaysShowHeader != value)
                {
                    // The header is forced on whenever drag-and-drop is allowed, the default
                    // region state is Minimized, or the close button is shown, because those
                    // features need the header. Setting false is ignored in any of those cases.
                    alwaysShowHeader = value;
                    if (IsDragDropAllowed)
                        alwaysShowHeader = true;
                    if (defaultRegionState == ADXRegionState.Minimized)
                        alwaysShowHeader = true;
                    if (closeButtonOnHeader)
                        alwaysShowHeader = true;
                }
            }
        }

        /// <summary>
        /// If true, the close button will be displayed for every instance of [[ADX Presentation Modules]].ADXExcelTaskPane which class name is specified in the [[ADX Presentation Modules.ADXExcelTaskPanesCollectionItem.TaskPaneClassName]] property. When the user clicks the button, the corresponding [[ADX Presentation Modules]].ADXExcelTaskPane fires the [[ADX Presentation Modules.ADXExcelTaskPane.ADXCloseButtonClick]] event.
        /// </summary>
        [
            Description(
                "If true, the close button will be displayed for every instance of ADXExcelTaskPane which class name is specified in the TaskPaneClassName property. When the user clicks the button, the corresponding ADXExcelTaskPane fires the ADXCloseButtonClick event.")
            , DefaultValue(false), Browsable(true)]
        public bool CloseButton
        {
            get
            {
                return closeButtonOnHeader;
            }
            set
            {
                if (closeButtonOnHeader != value)
                {
                    closeButtonOnHeader = value;
                    // The close button sits on the header, so turning the button on also turns the
                    // header on. Turning the button off leaves the header as it is.
                    if (closeButtonOnHeader)
                        AlwaysShowHeader = true;
                }
            }
        }

        /// <summary>
        /// If false, the hidden state will be unavailable through the user interface for the region showing an instance of [[ADX Presentation Modules]].ADXPowerPointTaskPane whose class name is specified in the [[ADX Presentation Modules.ADXExcelTaskPanesCollectionItem.TaskPaneClassName]] property.
        /// </summary>
        [Description(
             "If false, the hidden state will be unavailable through the user interface for the region showing an instance of ADXPowerPointTaskPane whose class name is specified in the TaskPaneClassName property."),
         DefaultValue(true), Browsable(true)]
        public bool IsHiddenStateAllowed
        {
            get { return isHiddenStateAllowed; }
            set
            {
                if (isHiddenStateAllowed != value)
                {
                    // At least one of the hidden, normal and minimized states must stay allowed.
                    // Clearing the last one is silently ignored and the value stays true.
                    if ((!value) && (!IsNormalStateAllowed) && (!IsMinimizedStateAllowed))
                        return;
                    isHiddenStateAllowed = value;
                    // If the default state has just been disallowed, it moves to Minimized.
                    if ((!isHiddenStateAllowed) && (defaultRegionState == ADXRegionState.Hidden))
                        defaultRegionState = ADXRegionState.Minimized;
                }
            }
        }

        /// <summary>
        /// If false, the normal state is unavailable through the user interface in the minimized mode, and this property is set to false for other taskpanes in the same region too.
        /// </summary>
        [Description(
             "If false, the normal state is unavailable through the user interface in the minimized mode, and this property is set to false for other taskpanes in the same region too."),
         DefaultValue(true), Browsable(true)]
        public bool IsNormalStateAllowed
        {
            get { return isNormalStateAllowed; }
            set
            {
                if (isNormalStateAllowed != value)
                {
                    if ((!value) && (!IsHiddenStateAllowed) && (!IsMinimizedStateAllowed))
                        return;
                    isNormalStateAllowed = value;
                    // If Normal has just been disallowed and is the default, the default moves to
                    // Minimized. The AlwaysShowHeader setter is not run here, unlike in
                    // DefaultRegionState.
                    if ((!isNormalStateAllowed) && (defaultRegionState == ADXRegionState.Normal))
                        defaultRegionState = ADXRegionState.Minimized;
                }
            }
        }

        /// <summary>
        /// If false, the Minimized state will be unavailable through the user interface for the region showing an instance of [[ADX Presentation Modules]].ADXExcelTaskPane whose class name is specified in the [[ADX Presentation Modules.ADXExcelTaskPanesCollectionItem.FormClassName]] property.
        /// </summary>
        [Description(
             "If false, the Minimized state will be unavailable through the user interface for the region showing an instance of ADXExcelTaskPane whose class name is specified in the FormClassName property."),
         DefaultValue(true), Browsable(true)]
        public bool IsMinimizedStateAllowed
        {
            get { return isMinimizedStateAllowed; }
            set
            {
                if (isMinimizedStateAllowed != value)
                {
                    if ((!value) && (!IsHiddenStateAllowed) && (!IsNormalStateAllowed))
                        return;
                    isMinimizedStateAllowed = value;
                    // If Minimized has just been disallowed and is the default, the default falls
                    // back to Normal.
                    if ((!isMinimizedStateAllowed) && (defaultRegionState == ADXRegionState.Minimized))
                        defaultRegionState = ADXRegionState.Normal;
                }
            }
        }

        /// <summary>
        /// Returns or sets the class name of a [[ADX Presentation Modules]].ADXExcelTaskPane instances of which will be created and shown by the [[ADX Presentation Modules]].ADXExcelTaskPanesCollectionItem.
        /// </summary>
        [Browsable(true), DefaultValue(""),
         TypeConverter("ObroVik.XL.Design.ADXForCheckingPurposesConverter, ObroVik.XL.2005.Design"), 
         Editor("ObroVik.XL.Design.ADXXlProgIdEditor, ObroVik.XL.2005.Design", typeof (UITypeEditor)),
         Description("Returns or sets the class name of an ADXExcelTaskPane instances of which will be created and shown by the ADXExcelTaskPanesCollectionItem."), SupportedInVisualDesigner]
        public string TaskPaneClassName
        {
            get { return taskPaneClassName; }
            set
            {
                if (!Globals.CompareADXStrings(taskPaneClassName, value))
                {
                    Log.AddMessage("ADXExcelTaskPanesCollectionItem.SetFormClassName");
                    taskPaneClassName = value;
                    // Changing the class name, or Enabled below, drops all cached panes at run
                    // time so that new ones are created with the new setting.
                    if (!DesignMode)
                        DeleteAllForms();
                }
            }
        }

        /// <summary>
        /// If false, no [[ADX Presentation Modules]].ADXExcelTaskPane instances will be created and shown.
        /// </summary>
        [
            Description("If false, no ADXExcelTaskPane instances will be created and shown.")
            , DefaultValue(true), Browsable(true), SupportedInVisualDesigner]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    Log.AddMessage("ADXExcelTaskPanesCollectionItem.SetEnabled");
                    enabled = value;
                    if (!DesignMode)
                        DeleteAllForms();
                }
            }
        }

        /// <summary>
        /// Specifies the splitter. If this property is set to None, the corresponding [[ADX Presentation Modules]].ADXExcelTaskPane can be resized programmatically.
        /// </summary>
        [Description(
             "Specifies the splitter. If this property is set to None, the corresponding ADXExcelTaskPane can be resized programmatically."),
         DefaultValue(ADXExcelSplitter.Standard), Browsable(true)]
        public ADXExcelSplitter Splitter
        {
            get { return splitter; }
            set
            {
                Log.AddMessage("ADXExcelTaskPanesCollectionItem.SetSplitter");
                splitter = value;
            }
        }

        /// <summary>
        /// Returns or sets the splitter size for instances of a [[ADX Presentation Modules]].ADXExcelTaskPane specified in the TaskPaneClassName property.
        /// </summary>
        [Description("Returns or sets the splitter size for instances of an ADXExcelTaskPane specified in the TaskPaneClassName property."), DefaultValue(4), Browsable(true)]
        public int SplitterSize
        {
            get { return splitterSize; }
            set
            {
                if (splitterSize != value)
                {
                    splitterSize = value;
                    // The value is clamped to 4..20. For example, 25 becomes 20 and 1 becomes 4,
                    // and the clamped value is pushed to every live pane. The comparison runs
                    // before the clamp, so setting 25 while the value is already 20 still rewalks
                    // the panes.
                    if (splitterSize > 20)
                        splitterSize = 20;
                    if (splitterSize < 4)
                        splitterSize = 4;
                    Log.AddMessage("ADXExcelTaskPanesCollectionItem.SetSplitterSize");
                    for (int i = 0; i < taskPaneInstances.Count; i++)
                    {
                        ADXExcelTaskPane adxExcelTaskPane = taskPaneInstances[i];
                        if (adxExcelTaskPane != null)
                            adxExcelTaskPane.SetSplitterSize(splitterSize);
                    }
                }
            }
        }

        /// <summary> 
        /// Returns or sets a value of the ADXRegionState type that specify the default state of the region to which the forms created by the current ADXExcelTaskPanesCollectionItem will be embedded. The value specified by this property is applied only once - if no Add-in Express forms were ever embedded in the regions specified by the current ADXExcelTaskPanesCollectionItem when your add-in is run on a given PC for the very first time. In all other circumstances, the state of the region is controlled by the user.
        /// </summary>
        [DefaultValue(ADXRegionState.Normal), Browsable(true), Description("Returns or sets a value of the ADXRegionState type that specify the default state of the region to which the forms created by the current ADXExcelTaskPanesCollectionItem will be embedded. The value specified by this property is applied only once - if no Add-in Express forms were ever embedded in the regions specified by the current ADXExcelTaskPanesCollectionItem when your add-in is run on a given PC for the very first time. In all other circumstances, the state of the region is controlled by the user.")]
        public ADXRegionState DefaultRegionState
        {
            get { return defaultRegionState; }
            set
            {
                if (defaultRegionState != value)
                {
                    defaultRegionState = value;
                    // Hidden is replaced by Minimized when the hidden state is not allowed.
                    // Minimized then forces the header on, because a minimized region shows only
                    // its header.
                    if ((!isHiddenStateAllowed) && (defaultRegionState == ADXRegionState.Hidden))
                        defaultRegionState = ADXRegionState.Minimized;
                    if (defaultRegionState == ADXRegionState.Minimized)
                        AlwaysShowHeader = true;
                }
            }
        }

        /// <summary>
        /// Returns or sets a string value that can be used to store data associated with the [[ADX Presentation Modules]].ADXExcelTaskPanesCollectionItem.
        /// </summary>
        [Description("Returns or sets a string value that can be used to store data associated with the ADXExcelTaskPanesCollectionItem."), DefaultValue(""), Browsable(true)]
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Returns the [[ADX Presentation Modules]].ADXExcelTaskPane instance which is currently shown (or hidden).
        /// </summary>
        [Browsable(false), Description("Returns the ADXExcelTaskPane instance which is currently shown (or hidden).")]
        public ADXExcelTaskPane TaskPaneInstance
        {
            get
            {
                if (taskPaneInstances.Count == 0)
                    return null;
                IntPtr vHandle = IntPtr.Zero;
                // In MDI mode each Excel window has its own pane, matched by the active window
                // handle. Otherwise the single host handle is used. Returns null when no pane
                // matches.
                if (FormsManager.IsMDI)
                    vHandle = FormsManager.GetExcelActiveWindowHandle();
                else
                    vHandle = FormsManager.HostHandle;
                foreach (ADXExcelTaskPane instance in taskPaneInstances)
                {
                    if (instance.HostHandle == vHandle)
                        return instance;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the collection of created TaskPane instances.
        /// </summary>
        [Browsable(false), Description("Returns the collection of created TaskPane instances.")]
        public ADXExcelTaskPaneInstancesCollection TaskPaneInstances
        {
            get { return taskPaneInstancesCollection; }
        }

        private bool isDragDropAllowed = false;

        /// <summary>
        /// Returns or sets a Boolean value specifying if the user can drag-and-drop forms created by the current ADXExcelTaskPanesCollectionItem to the regions specified by the AllowedDropRegions property of the same ADXExcelTaskPanesCollectionItem.
        /// </summary>
        [Browsable(true), Description("Returns or sets a Boolean value specifying if the user can drag-and-drop forms created by the current ADXExcelTaskPanesCollectionItem to the regions specified by the AllowedDropRegions property of the same ADXExcelTaskPanesCollectionItem."),
         DefaultValue(false), SupportedInVisualDesigner]
        public bool IsDragDropAllowed
        {
            get { return isDragDropAllowed; }
            set
            {
                // Here the field is set directly instead of going through AlwaysShowHeader, so the
                // setter's other rules are not run. Turning drag-and-drop off leaves the header
                // and the drop positions unchanged.
                isDragDropAllowed = value;
                if (isDragDropAllowed)
                {
                    alwaysShowHeader = true;
                    AddCurrentPositionToAllowedDropPositions();
                }
            }
        }

        /// <summary>
        /// If set to true, the color of the current Office theme is used to paint the background of [[ADX Presentation Modules]].ADXExcelTaskPane. Otherwise, the color set at design-time is used.
        /// </summary>
        [Description("If set to true, the color of the current Office theme is used to paint the background of ADXExcelTaskPane. Otherwise, the color set at design-time is used."), DefaultValue(true), Browsable(true)]
        public bool UseOfficeThemeForBackground
        {
            get { return useOfficeThemeForBackground; }
            set
            {
                if (useOfficeThemeForBackground != value)
                {
                    useOfficeThemeForBackground = value;
                    foreach (ADXExcelTaskPane taskPane in taskPaneInstances)
                    {
                        if (taskPane != null)
                        {
                            if (useOfficeThemeForBackground)
                                taskPane.BackColor = taskPane.GetBackColor();
                            else
                                taskPane.BackColor = taskPane.oldBackColor;
                        }
                    }
                }
            }
        }

        private bool restoreFromMinimizedState = false;

        /// <summary>
        /// Returns or sets a Boolean value specifying the display of the pane created by the current ADXExcelTaskPanesCollectionItem when the region is reduced to the size of the form caption (i.e. when it is in the minimized state) and the user clicks on the form caption. If the value is true, the region will be restored to the normal state. If the value is false, the form will pop-up overlaying the adjoining part of the Excel window, in which the form is embedded.
        /// </summary>
        [Browsable(true), DefaultValue(false),
         Description("Returns or sets a Boolean value specifying the display of the pane created by the current ADXExcelTaskPanesCollectionItem when the region is reduced to the size of the form caption (i.e. when it is in the minimized state) and the user clicks on the form caption. If the value is true, the region will be restored to the normal state. If the value is false, the form will pop-up overlaying the adjoining part of the Excel window, in which the form is embedded.")]
        public bool RestoreFromMinimizedState
        {
            get { return restoreFromMinimizedState; }
            set
            {
                if (restoreFromMinimizedState != value)
                {
                    Log.AddMessage("SetExpandFromMinimizedState");
                    restoreFromMinimizedState = value;
                }
            }
        }

        private ADXExcelAllowedDropPositions allowedDropPositions;

        /// <summary>
        /// Returns or sets a value (or a combination of values) of the ADXExcelAllowedDropPositions type, specifying the regions to which and from which the user can drag-and-drop the forms created by the current ADXExcelTaskPanesCollectionItem.
        /// </summary>
        [TypeConverter("ObroVik.XL.Design.ADXExcelAllowedDropPositionsConvertor, ObroVik.XL.2005.Design"), Browsable(true),
         Editor("ObroVik.XL.Design.ADXExcelAllowedDropPositionsEditor, ObroVik.XL.2005.Design", typeof (UITypeEditor)),
         DefaultValue(ADXExcelAllowedDropPositions.Unknown),
         Description("Returns or sets a value (or a combination of values) of the ADXExcelAllowedDropPositions type, specifying the regions to which and from which the user can drag-and-drop the forms created by the current ADXExcelTaskPanesCollectionItem.")]
        public ADXExcelAllowedDropPositions AllowedDropPositions
        {
            get { return allowedDropPositions; }
            set
            {
                if (allowedDropPositions != value)
                {
                    Log.AddMessage("ADXExcelTaskPaneCollectionItem.SetAllowedDropRegions");
                    allowedDropPositions = value;
                    // Whatever set is assigned, the current position is added back in while
                    // drag-and-drop is on, so the value read back can hold more flags than were
                    // assigned.
                    AddCurrentPositionToAllowedDropPositions();
                }
            }
        }

        private ADXRegionBorderStyle _regionBorder = ADXRegionBorderStyle.FixedSingle;

        /// <summary>
        /// Determines whether to show a frame arround the region or not to show.
        /// </summary>
        [Description("Determines whether to show a frame arround the region or not to show."),
         DefaultValue(ADXRegionBorderStyle.FixedSingle), Browsable(true)]
        public ADXRegionBorderStyle RegionBorder
        {
            get { return _regionBorder; }
            set { _regionBorder = value; }
        }
    }
}
