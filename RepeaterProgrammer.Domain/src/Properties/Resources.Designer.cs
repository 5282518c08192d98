namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalvaVo.FieldSoftware.RepeaterProgrammer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }

        internal static string AddEditEndpoint {
            get {
                return ResourceManager.GetString("AddEditEndpoint", resourceCulture);
            }
        }

        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }

        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        internal static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }

        internal static string Listen {
            get {
                return ResourceManager.GetString("Listen", resourceCulture);
            }
        }

        internal static string Program {
            get {
                return ResourceManager.GetString("Program", resourceCulture);
            }
        }

        internal static string Querying_Version {
            get {
                return ResourceManager.GetString("Querying_Version", resourceCulture);
            }
        }

        internal static string Read {
            get {
                return ResourceManager.GetString("Read", resourceCulture);
            }
        }

        internal static string RepeaterStep1 {
            get {
                return ResourceManager.GetString("RepeaterStep1", resourceCulture);
            }
        }

        internal static string RepeaterStep2 {
            get {
                return ResourceManager.GetString("RepeaterStep2", resourceCulture);
            }
        }

        internal static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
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

        internal static string Transmit {
            get {
                return ResourceManager.GetString("Transmit", resourceCulture);
            }
        }

        internal static string Unable_to_determine_version {
            get {
                return ResourceManager.GetString("Unable_to_determine_version", resourceCulture);
            }
        }
    }
}
