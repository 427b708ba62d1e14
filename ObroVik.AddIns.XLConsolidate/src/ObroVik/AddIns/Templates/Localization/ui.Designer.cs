namespace ObroVik.AddIns.Templates.Localization {
    /// <summary>
    ///   A strongly-typed resource class for the shared templates' texts, read from ui.resx beside it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ui {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObroVik.AddIns.Templates.Localization.ui", typeof(ui).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static string buttonSelectRangeTooltip {
            get {
                return ResourceManager.GetString("buttonSelectRangeTooltip");
            }
        }
        
        internal static string RibbonTabSingleName {
            get {
                return ResourceManager.GetString("RibbonTabSingleName");
            }
        }
        
        internal static string RibbonTabSingleNameShort {
            get {
                return ResourceManager.GetString("RibbonTabSingleNameShort");
            }
        }
        
        internal static string SelectedColumnsFormat {
            get {
                return ResourceManager.GetString("SelectedColumnsFormat");
            }
        }
    }
}
