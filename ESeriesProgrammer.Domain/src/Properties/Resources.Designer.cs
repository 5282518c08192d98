namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalvaVo.FieldSoftware.ESeriesProgrammer.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string Activated {
            get {
                return ResourceManager.GetString("Activated", resourceCulture);
            }
        }

        internal static string Actuate_the_valve_through_ORION_ME_RF {
            get {
                return ResourceManager.GetString("Actuate_the_valve_through_ORION_ME_RF", resourceCulture);
            }
        }

        internal static string Actuating_Valve {
            get {
                return ResourceManager.GetString("Actuating_Valve", resourceCulture);
            }
        }

        internal static string Actuating_Valve_over_IR {
            get {
                return ResourceManager.GetString("Actuating_Valve_over_IR", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_saving_the_settings {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_saving_the_settings", resourceCulture);
            }
        }

        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }

        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        internal static string Confirming_valve_movement {
            get {
                return ResourceManager.GetString("Confirming_valve_movement", resourceCulture);
            }
        }

        internal static string Connecting_to_ORION_ME {
            get {
                return ResourceManager.GetString("Connecting_to_ORION_ME", resourceCulture);
            }
        }

        internal static string Discovering_Valve {
            get {
                return ResourceManager.GetString("Discovering_Valve", resourceCulture);
            }
        }

        internal static string E_Series_Utility {
            get {
                return ResourceManager.GetString("E_Series_Utility", resourceCulture);
            }
        }

        internal static string Error_Connecting {
            get {
                return ResourceManager.GetString("Error_Connecting", resourceCulture);
            }
        }

        internal static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }

        internal static string Hardware_Settings {
            get {
                return ResourceManager.GetString("Hardware_Settings", resourceCulture);
            }
        }

        internal static string IR_Valve_Actuation {
            get {
                return ResourceManager.GetString("IR_Valve_Actuation", resourceCulture);
            }
        }

        internal static string Initial_IR_Read_Button_Text {
            get {
                return ResourceManager.GetString("Initial_IR_Read_Button_Text", resourceCulture);
            }
        }

        internal static string Locally_Actuated {
            get {
                return ResourceManager.GetString("Locally_Actuated", resourceCulture);
            }
        }

        internal static string Maintenance_Failure {
            get {
                return ResourceManager.GetString("Maintenance_Failure", resourceCulture);
            }
        }

        internal static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }

        internal static string Movement_Error {
            get {
                return ResourceManager.GetString("Movement_Error", resourceCulture);
            }
        }

        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }

        internal static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }

        internal static string Partial {
            get {
                return ResourceManager.GetString("Partial", resourceCulture);
            }
        }

        internal static string Querying_Version {
            get {
                return ResourceManager.GetString("Querying_Version", resourceCulture);
            }
        }

        internal static string RF_Valve_Actuation {
            get {
                return ResourceManager.GetString("RF_Valve_Actuation", resourceCulture);
            }
        }

        internal static string Retrying_IR_Detection {
            get {
                return ResourceManager.GetString("Retrying_IR_Detection", resourceCulture);
            }
        }

        internal static string Retrying_communication {
            get {
                return ResourceManager.GetString("Retrying_communication", resourceCulture);
            }
        }

        internal static string Select_Language {
            get {
                return ResourceManager.GetString("Select_Language", resourceCulture);
            }
        }

        internal static string Sending_actuaton_command {
            get {
                return ResourceManager.GetString("Sending_actuaton_command", resourceCulture);
            }
        }

        internal static string Storage_Mode {
            get {
                return ResourceManager.GetString("Storage_Mode", resourceCulture);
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

        internal static string Unable_to_communicate_with_endpoint {
            get {
                return ResourceManager.GetString("Unable_to_communicate_with_endpoint", resourceCulture);
            }
        }

        internal static string Unable_to_connect_to_ORION_ME {
            get {
                return ResourceManager.GetString("Unable_to_connect_to_ORION_ME", resourceCulture);
            }
        }

        internal static string Unable_to_determine_version {
            get {
                return ResourceManager.GetString("Unable_to_determine_version", resourceCulture);
            }
        }

        internal static string Unable_to_discover_valve {
            get {
                return ResourceManager.GetString("Unable_to_discover_valve", resourceCulture);
            }
        }

        internal static string Unexpected_Error_Encountered {
            get {
                return ResourceManager.GetString("Unexpected_Error_Encountered", resourceCulture);
            }
        }

        internal static string Unknown_device_detected {
            get {
                return ResourceManager.GetString("Unknown_device_detected", resourceCulture);
            }
        }

        internal static string Valve_Actuation {
            get {
                return ResourceManager.GetString("Valve_Actuation", resourceCulture);
            }
        }

        internal static string Valve_Tamper {
            get {
                return ResourceManager.GetString("Valve_Tamper", resourceCulture);
            }
        }

        internal static string Valve_actuation_failed {
            get {
                return ResourceManager.GetString("Valve_actuation_failed", resourceCulture);
            }
        }

        internal static string Valve_actuation_success {
            get {
                return ResourceManager.GetString("Valve_actuation_success", resourceCulture);
            }
        }

        internal static string Valve_already_at_position {
            get {
                return ResourceManager.GetString("Valve_already_at_position", resourceCulture);
            }
        }

        internal static string Version_Number {
            get {
                return ResourceManager.GetString("Version_Number", resourceCulture);
            }
        }

        internal static string Waiting_for_endpoint_communication {
            get {
                return ResourceManager.GetString("Waiting_for_endpoint_communication", resourceCulture);
            }
        }

        internal static string Waiting_for_valve_status {
            get {
                return ResourceManager.GetString("Waiting_for_valve_status", resourceCulture);
            }
        }
    }
}
