namespace ObroVik.AddIns.Templates.Localization {
    /// <summary>
    ///   A strongly-typed resource class for the shared templates' messages, read from messages.resx beside it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObroVik.AddIns.Templates.Localization.messages", typeof(messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static string ProtectedSheet {
            get {
                return ResourceManager.GetString("ProtectedSheet");
            }
        }
        
        internal static string WarningAddInStopped {
            get {
                return ResourceManager.GetString("WarningAddInStopped");
            }
        }
        
        internal static string WarningNonEmptyCells {
            get {
                return ResourceManager.GetString("WarningNonEmptyCells");
            }
        }
        
        internal static string WarningSelectValidRange {
            get {
                return ResourceManager.GetString("WarningSelectValidRange");
            }
        }
    }
}
