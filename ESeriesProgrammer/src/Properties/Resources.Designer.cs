namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalvaVo.FieldSoftware.ESeriesProgrammer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string E_Series_Utility {
            get {
                return ResourceManager.GetString("E_Series_Utility", resourceCulture);
            }
        }
        
        internal static string Querying_Version {
            get {
                return ResourceManager.GetString("Querying_Version", resourceCulture);
            }
        }
        
        internal static string Trademark_Text {
            get {
                return ResourceManager.GetString("Trademark_Text", resourceCulture);
            }
        }
        
        internal static string Trademarks {
            get {
                return ResourceManager.GetString("Trademarks", resourceCulture);
            }
        }
        
        internal static string Unable_to_determine_version {
            get {
                return ResourceManager.GetString("Unable_to_determine_version", resourceCulture);
            }
        }
    }
}
