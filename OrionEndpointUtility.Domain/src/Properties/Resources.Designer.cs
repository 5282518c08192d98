namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string Acquiring_GPS {
            get {
                return ResourceManager.GetString("Acquiring_GPS", resourceCulture);
            }
        }

        internal static string Align_IR_head_with_endpoint_LED_and_retry {
            get {
                return ResourceManager.GetString("Align_IR_head_with_endpoint_LED_and_retry", resourceCulture);
            }
        }

        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }

        internal static string Already_exists {
            get {
                return ResourceManager.GetString("Already_exists", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_changing_the_gas_drice_circle {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_changing_the_gas_drice_circle", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_determine_the_gas_drice_circle {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_determine_the_gas_drice_circle", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_during_IR_communications__Please_realign_the_IR_head_with_the_endpoint_LED_and_retry {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_during_IR_communications__Please_realign_the_IR_head_with_the_endpoint_LED_and_retry", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_saving_the_settings {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_saving_the_settings", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_saving_your_Flow_Rate_Study {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_saving_your_Flow_Rate_Study", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_saving_your_installation_data {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_saving_your_installation_data", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_saving_your_profile_data {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_saving_your_profile_data", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_saving_your_quick_read_data {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_saving_your_quick_read_data", resourceCulture);
            }
        }

        internal static string Are_You_Sure {
            get {
                return ResourceManager.GetString("Are_You_Sure", resourceCulture);
            }
        }

        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }

        internal static string Broadcasting_Ping {
            get {
                return ResourceManager.GetString("Broadcasting_Ping", resourceCulture);
            }
        }

        internal static string CE_GEN2_Profile_Extraction_not_Supported_Text {
            get {
                return ResourceManager.GetString("CE_GEN2_Profile_Extraction_not_Supported_Text", resourceCulture);
            }
        }

        internal static string CalvaVo_FieldSoftware_Orion_OperatingMode_FixedMode {
            get {
                return ResourceManager.GetString("CalvaVo_FieldSoftware_Orion_OperatingMode_FixedMode", resourceCulture);
            }
        }

        internal static string CalvaVo_FieldSoftware_Orion_OperatingMode_MobileMode {
            get {
                return ResourceManager.GetString("CalvaVo_FieldSoftware_Orion_OperatingMode_MobileMode", resourceCulture);
            }
        }

        internal static string CalvaVo_FieldSoftware_Orion_OperatingMode_SleepMode {
            get {
                return ResourceManager.GetString("CalvaVo_FieldSoftware_Orion_OperatingMode_SleepMode", resourceCulture);
            }
        }

        internal static string CalvaVo_FieldSoftware_Orion_OperatingMode_WakeOnComsumption {
            get {
                return ResourceManager.GetString("CalvaVo_FieldSoftware_Orion_OperatingMode_WakeOnComsumption", resourceCulture);
            }
        }

        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        internal static string Capture_GPS {
            get {
                return ResourceManager.GetString("Capture_GPS", resourceCulture);
            }
        }

        internal static string Changing_the_interval_on_an_endpoint_permanetly_clears_the_stored_interval_data {
            get {
                return ResourceManager.GetString("Changing_the_interval_on_an_endpoint_permanetly_clears_the_stored_interval_data", resourceCulture);
            }
        }

        internal static string Checksum_Mismatch {
            get {
                return ResourceManager.GetString("Checksum_Mismatch", resourceCulture);
            }
        }

        internal static string Communicating_with_server {
            get {
                return ResourceManager.GetString("Communicating_with_server", resourceCulture);
            }
        }

        internal static string Configure_application_settings {
            get {
                return ResourceManager.GetString("Configure_application_settings", resourceCulture);
            }
        }

        internal static string Configure_defaults_for_network_communication_verification {
            get {
                return ResourceManager.GetString("Configure_defaults_for_network_communication_verification", resourceCulture);
            }
        }

        internal static string Configure_defaults_for_profile_extraction {
            get {
                return ResourceManager.GetString("Configure_defaults_for_profile_extraction", resourceCulture);
            }
        }

        internal static string Configure_hardware {
            get {
                return ResourceManager.GetString("Configure_hardware", resourceCulture);
            }
        }

        internal static string Configure_logging_parameters {
            get {
                return ResourceManager.GetString("Configure_logging_parameters", resourceCulture);
            }
        }

        internal static string Connecting_IR_Communications {
            get {
                return ResourceManager.GetString("Connecting_IR_Communications", resourceCulture);
            }
        }

        internal static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }

        internal static string Determining_Firmware_Update_to_Apply {
            get {
                return ResourceManager.GetString("Determining_Firmware_Update_to_Apply", resourceCulture);
            }
        }

        internal static string Device_Type_GPS {
            get {
                return ResourceManager.GetString("Device_Type_GPS", resourceCulture);
            }
        }

        internal static string Device_Type_ORION_CE {
            get {
                return ResourceManager.GetString("Device_Type_ORION_CE", resourceCulture);
            }
        }

        internal static string Device_Type_ORION_ME {
            get {
                return ResourceManager.GetString("Device_Type_ORION_ME", resourceCulture);
            }
        }

        internal static string Device_refused_reset_request {
            get {
                return ResourceManager.GetString("Device_refused_reset_request", resourceCulture);
            }
        }

        internal static string Did_not_hear_endpoint_s_response_to_determine_nearby_gateways {
            get {
                return ResourceManager.GetString("Did_not_hear_endpoint_s_response_to_determine_nearby_gateways", resourceCulture);
            }
        }

        internal static string Discovering_Endpoint {
            get {
                return ResourceManager.GetString("Discovering_Endpoint", resourceCulture);
            }
        }

        internal static string Do_you_want_to_retry {
            get {
                return ResourceManager.GetString("Do_you_want_to_retry", resourceCulture);
            }
        }

        internal static string ENC_Test_Circle {
            get {
                return ResourceManager.GetString("ENC_Test_Circle", resourceCulture);
            }
        }

        internal static string Endpoint_SN_0_updated_to_1 {
            get {
                return ResourceManager.GetString("Endpoint_SN_0_updated_to_1", resourceCulture);
            }
        }

        internal static string Endpoint_doesnt_support_profile_extraction {
            get {
                return ResourceManager.GetString("Endpoint_doesnt_support_profile_extraction", resourceCulture);
            }
        }

        internal static string Endpoint_profile_data_successfully_cleared {
            get {
                return ResourceManager.GetString("Endpoint_profile_data_successfully_cleared", resourceCulture);
            }
        }

        internal static string Endpoint_radio_is_0 {
            get {
                return ResourceManager.GetString("Endpoint_radio_is_0", resourceCulture);
            }
        }

        internal static string Endpoint_radio_started_and_clock_synchronized {
            get {
                return ResourceManager.GetString("Endpoint_radio_started_and_clock_synchronized", resourceCulture);
            }
        }

        internal static string Endpoint_refused_to_execute_command {
            get {
                return ResourceManager.GetString("Endpoint_refused_to_execute_command", resourceCulture);
            }
        }

        internal static string Endpoint_was_unable_to_hear_any_nearby_gateways {
            get {
                return ResourceManager.GetString("Endpoint_was_unable_to_hear_any_nearby_gateways", resourceCulture);
            }
        }

        internal static string Ensuring_Clock_Synchronization {
            get {
                return ResourceManager.GetString("Ensuring_Clock_Synchronization", resourceCulture);
            }
        }

        internal static string Error_Connecting {
            get {
                return ResourceManager.GetString("Error_Connecting", resourceCulture);
            }
        }

        internal static string Error_Encountered {
            get {
                return ResourceManager.GetString("Error_Encountered", resourceCulture);
            }
        }

        internal static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }

        internal static string Extract_a_profile_from_an_endpoint {
            get {
                return ResourceManager.GetString("Extract_a_profile_from_an_endpoint", resourceCulture);
            }
        }

        internal static string Extract_profile_history_from_an_endpoint {
            get {
                return ResourceManager.GetString("Extract_profile_history_from_an_endpoint", resourceCulture);
            }
        }

        internal static string Extraction_Canceled {
            get {
                return ResourceManager.GetString("Extraction_Canceled", resourceCulture);
            }
        }

        internal static string Failed_to_load_firmware_block {
            get {
                return ResourceManager.GetString("Failed_to_load_firmware_block", resourceCulture);
            }
        }

        internal static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }

        internal static string Firmware_package_does_not_contain_an_update_for_endpoint_Unable_to_update {
            get {
                return ResourceManager.GetString("Firmware_package_does_not_contain_an_update_for_endpoint_Unable_to_update", resourceCulture);
            }
        }

        internal static string For_use_with_the_legacy_profile_viewer {
            get {
                return ResourceManager.GetString("For_use_with_the_legacy_profile_viewer", resourceCulture);
            }
        }

        internal static string Force_Read {
            get {
                return ResourceManager.GetString("Force_Read", resourceCulture);
            }
        }

        internal static string Found_Endpoint_SN_0_updated_to_1 {
            get {
                return ResourceManager.GetString("Found_Endpoint_SN_0_updated_to_1", resourceCulture);
            }
        }

        internal static string Found_Endpoint_S_N_updated_to {
            get {
                return ResourceManager.GetString("Found_Endpoint_S_N_updated_to", resourceCulture);
            }
        }

        internal static string GPS_Acquired {
            get {
                return ResourceManager.GetString("GPS_Acquired", resourceCulture);
            }
        }

        internal static string GPS_Locked_In {
            get {
                return ResourceManager.GetString("GPS_Locked_In", resourceCulture);
            }
        }

        internal static string Gas_Drive_Circle {
            get {
                return ResourceManager.GetString("Gas_Drive_Circle", resourceCulture);
            }
        }

        internal static string Gateway_Ping_Complete {
            get {
                return ResourceManager.GetString("Gateway_Ping_Complete", resourceCulture);
            }
        }

        internal static string Get_Profile {
            get {
                return ResourceManager.GetString("Get_Profile", resourceCulture);
            }
        }

        internal static string Getting_Extended_Status {
            get {
                return ResourceManager.GetString("Getting_Extended_Status", resourceCulture);
            }
        }

        internal static string Getting_Mobile_Config {
            get {
                return ResourceManager.GetString("Getting_Mobile_Config", resourceCulture);
            }
        }

        internal static string High_Power_Mode_Caption {
            get {
                return ResourceManager.GetString("High_Power_Mode_Caption", resourceCulture);
            }
        }

        internal static string High_Power_Mode_Text {
            get {
                return ResourceManager.GetString("High_Power_Mode_Text", resourceCulture);
            }
        }

        internal static string High_resolution_update_warning {
            get {
                return ResourceManager.GetString("High_resolution_update_warning", resourceCulture);
            }
        }

        internal static string IR_GO {
            get {
                return ResourceManager.GetString("IR_GO", resourceCulture);
            }
        }

        internal static string IR_Start {
            get {
                return ResourceManager.GetString("IR_Start", resourceCulture);
            }
        }

        internal static string Include_IR_Logging_Header {
            get {
                return ResourceManager.GetString("Include_IR_Logging_Header", resourceCulture);
            }
        }

        internal static string Initial_IR_Read_Button_Text {
            get {
                return ResourceManager.GetString("Initial_IR_Read_Button_Text", resourceCulture);
            }
        }

        internal static string Initial_Read {
            get {
                return ResourceManager.GetString("Initial_Read", resourceCulture);
            }
        }

        internal static string Insert_a_memory_stick_to_transfer_the_selected_profiles {
            get {
                return ResourceManager.GetString("Insert_a_memory_stick_to_transfer_the_selected_profiles", resourceCulture);
            }
        }

        internal static string Interval_Data_Saved {
            get {
                return ResourceManager.GetString("Interval_Data_Saved", resourceCulture);
            }
        }

        internal static string Invalid_GPS_Coordinates {
            get {
                return ResourceManager.GetString("Invalid_GPS_Coordinates", resourceCulture);
            }
        }

        internal static string Invalid_GPS_corridinates_entry__Longitude_must_have_a_value_between__180_and_180__Latitude_must_have_a_value_between__90_and_90_ {
            get {
                return ResourceManager.GetString("Invalid_GPS_corridinates_entry__Longitude_must_have_a_value_between__180_and_180__Latitude_must_have_a_value_between__90_and_90_", resourceCulture);
            }
        }

        internal static string Listen_for_nearby_endpoints_over_the_radio {
            get {
                return ResourceManager.GetString("Listen_for_nearby_endpoints_over_the_radio", resourceCulture);
            }
        }

        internal static string Listen_to_specific_endpoints_over_the_radio {
            get {
                return ResourceManager.GetString("Listen_to_specific_endpoints_over_the_radio", resourceCulture);
            }
        }

        internal static string Loading_Endpoint_Data {
            get {
                return ResourceManager.GetString("Loading_Endpoint_Data", resourceCulture);
            }
        }

        internal static string Loading_Firmware_Block {
            get {
                return ResourceManager.GetString("Loading_Firmware_Block", resourceCulture);
            }
        }

        internal static string Logging_Options {
            get {
                return ResourceManager.GetString("Logging_Options", resourceCulture);
            }
        }

        internal static string Manual_Entry_Required {
            get {
                return ResourceManager.GetString("Manual_Entry_Required", resourceCulture);
            }
        }

        internal static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }

        internal static string Modem_Properties {
            get {
                return ResourceManager.GetString("Modem_Properties", resourceCulture);
            }
        }

        internal static string Network_Communication_Options {
            get {
                return ResourceManager.GetString("Network_Communication_Options", resourceCulture);
            }
        }

        internal static string Network_Communication_Started {
            get {
                return ResourceManager.GetString("Network_Communication_Started", resourceCulture);
            }
        }

        internal static string Network_Communication_Test {
            get {
                return ResourceManager.GetString("Network_Communication_Test", resourceCulture);
            }
        }

        internal static string Network_Communication_Test_Step_1 {
            get {
                return ResourceManager.GetString("Network_Communication_Test_Step_1", resourceCulture);
            }
        }

        internal static string Network_Communication_Test_Step_2 {
            get {
                return ResourceManager.GetString("Network_Communication_Test_Step_2", resourceCulture);
            }
        }

        internal static string Network_communication_has_started_dialog_text {
            get {
                return ResourceManager.GetString("Network_communication_has_started_dialog_text", resourceCulture);
            }
        }

        internal static string No_Memory_Stick_Detected {
            get {
                return ResourceManager.GetString("No_Memory_Stick_Detected", resourceCulture);
            }
        }

        internal static string No_update_required_Endpoint_already_has_version {
            get {
                return ResourceManager.GetString("No_update_required_Endpoint_already_has_version", resourceCulture);
            }
        }

        internal static string Not_Set {
            get {
                return ResourceManager.GetString("Not_Set", resourceCulture);
            }
        }

        internal static string ORION_CE_IR_MeterType {
            get {
                return ResourceManager.GetString("ORION_CE_IR_MeterType", resourceCulture);
            }
        }

        internal static string ORION_CE_IR_Program_Error {
            get {
                return ResourceManager.GetString("ORION_CE_IR_Program_Error", resourceCulture);
            }
        }

        internal static string ORION_CE_IR_Programming_In_Progress {
            get {
                return ResourceManager.GetString("ORION_CE_IR_Programming_In_Progress", resourceCulture);
            }
        }

        internal static string ORION_Cellular_IR {
            get {
                return ResourceManager.GetString("ORION_Cellular_IR", resourceCulture);
            }
        }

        internal static string ORION_Cellular_LTE_Activation {
            get {
                return ResourceManager.GetString("ORION_Cellular_LTE_Activation", resourceCulture);
            }
        }

        internal static string ORION_Cellular_LTE_does_not_support_RF_extraction {
            get {
                return ResourceManager.GetString("ORION_Cellular_LTE_does_not_support_RF_extraction", resourceCulture);
            }
        }

        internal static string ORION_Cellular_ORION_Fixed {
            get {
                return ResourceManager.GetString("ORION_Cellular_ORION_Fixed", resourceCulture);
            }
        }

        internal static string ORION_Endpoint_Utility {
            get {
                return ResourceManager.GetString("ORION_Endpoint_Utility", resourceCulture);
            }
        }

        internal static string ORION_IR_Firmware_Updater {
            get {
                return ResourceManager.GetString("ORION_IR_Firmware_Updater", resourceCulture);
            }
        }

        internal static string ORION_IR_Programming {
            get {
                return ResourceManager.GetString("ORION_IR_Programming", resourceCulture);
            }
        }

        internal static string ORION_IR_Read_Error {
            get {
                return ResourceManager.GetString("ORION_IR_Read_Error", resourceCulture);
            }
        }

        internal static string ORION_LTE_ADV_IR_SN {
            get {
                return ResourceManager.GetString("ORION_LTE_ADV_IR_SN", resourceCulture);
            }
        }

        internal static string ORION_LTE_ADV_RF_SN {
            get {
                return ResourceManager.GetString("ORION_LTE_ADV_RF_SN", resourceCulture);
            }
        }

        internal static string ORION_LTE_IR_MeterType {
            get {
                return ResourceManager.GetString("ORION_LTE_IR_MeterType", resourceCulture);
            }
        }

        internal static string ORION_LTE_IR_Program_Error {
            get {
                return ResourceManager.GetString("ORION_LTE_IR_Program_Error", resourceCulture);
            }
        }

        internal static string ORION_LTE_IR_Programming_In_Progress {
            get {
                return ResourceManager.GetString("ORION_LTE_IR_Programming_In_Progress", resourceCulture);
            }
        }

        internal static string ORION_ME_ADV_IR_SN {
            get {
                return ResourceManager.GetString("ORION_ME_ADV_IR_SN", resourceCulture);
            }
        }

        internal static string ORION_ME_ADV_RF_SN {
            get {
                return ResourceManager.GetString("ORION_ME_ADV_RF_SN", resourceCulture);
            }
        }

        internal static string ORION_ME_IR_MeterType {
            get {
                return ResourceManager.GetString("ORION_ME_IR_MeterType", resourceCulture);
            }
        }

        internal static string ORION_ME_IR_Program_Error {
            get {
                return ResourceManager.GetString("ORION_ME_IR_Program_Error", resourceCulture);
            }
        }

        internal static string ORION_ME_IR_Programming_In_Progress {
            get {
                return ResourceManager.GetString("ORION_ME_IR_Programming_In_Progress", resourceCulture);
            }
        }

        internal static string ORION_Profile_Extraction {
            get {
                return ResourceManager.GetString("ORION_Profile_Extraction", resourceCulture);
            }
        }

        internal static string ORION_Quick_Read_All {
            get {
                return ResourceManager.GetString("ORION_Quick_Read_All", resourceCulture);
            }
        }

        internal static string ORION_Quick_Read_Single {
            get {
                return ResourceManager.GetString("ORION_Quick_Read_Single", resourceCulture);
            }
        }

        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        internal static string Other_Applications_Using_IR_Port {
            get {
                return ResourceManager.GetString("Other_Applications_Using_IR_Port", resourceCulture);
            }
        }

        internal static string Output_IR_CSV_log_file_with_field_names_as_header {
            get {
                return ResourceManager.GetString("Output_IR_CSV_log_file_with_field_names_as_header", resourceCulture);
            }
        }

        internal static string Pause {
            get {
                return ResourceManager.GetString("Pause", resourceCulture);
            }
        }

        internal static string Ping_completed {
            get {
                return ResourceManager.GetString("Ping_completed", resourceCulture);
            }
        }

        internal static string Ping_unsuccessful {
            get {
                return ResourceManager.GetString("Ping_unsuccessful", resourceCulture);
            }
        }

        internal static string Please_place_your_endpoint_into_position {
            get {
                return ResourceManager.GetString("Please_place_your_endpoint_into_position", resourceCulture);
            }
        }

        internal static string Please_wait_while_endpoint_contact_the_network {
            get {
                return ResourceManager.GetString("Please_wait_while_endpoint_contact_the_network", resourceCulture);
            }
        }

        internal static string Please_wait_while_the_endpoint_contacts_gateways_and_waits_for_resonses {
            get {
                return ResourceManager.GetString("Please_wait_while_the_endpoint_contacts_gateways_and_waits_for_resonses", resourceCulture);
            }
        }

        internal static string Possible_Gas_Drive_Circles {
            get {
                return ResourceManager.GetString("Possible_Gas_Drive_Circles", resourceCulture);
            }
        }

        internal static string Profile_Data_Cleared {
            get {
                return ResourceManager.GetString("Profile_Data_Cleared", resourceCulture);
            }
        }

        internal static string Profile_Data_Warning {
            get {
                return ResourceManager.GetString("Profile_Data_Warning", resourceCulture);
            }
        }

        internal static string Profile_Extraction_Defaults {
            get {
                return ResourceManager.GetString("Profile_Extraction_Defaults", resourceCulture);
            }
        }

        internal static string Profile_Extraction_Not_Supported {
            get {
                return ResourceManager.GetString("Profile_Extraction_Not_Supported", resourceCulture);
            }
        }

        internal static string Program {
            get {
                return ResourceManager.GetString("Program", resourceCulture);
            }
        }

        internal static string Program_endpoint_parameters_through_IR {
            get {
                return ResourceManager.GetString("Program_endpoint_parameters_through_IR", resourceCulture);
            }
        }

        internal static string Querying_Version {
            get {
                return ResourceManager.GetString("Querying_Version", resourceCulture);
            }
        }

        internal static string Quick_Read_Data_Saved {
            get {
                return ResourceManager.GetString("Quick_Read_Data_Saved", resourceCulture);
            }
        }

        internal static string RF_GO {
            get {
                return ResourceManager.GetString("RF_GO", resourceCulture);
            }
        }

        internal static string RTR_Test_Circle {
            get {
                return ResourceManager.GetString("RTR_Test_Circle", resourceCulture);
            }
        }

        internal static string Re_Run {
            get {
                return ResourceManager.GetString("Re_Run", resourceCulture);
            }
        }

        internal static string Reading_Data {
            get {
                return ResourceManager.GetString("Reading_Data", resourceCulture);
            }
        }

        internal static string Ready_To_Go {
            get {
                return ResourceManager.GetString("Ready_To_Go", resourceCulture);
            }
        }

        internal static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }

        internal static string Replace_Existing {
            get {
                return ResourceManager.GetString("Replace_Existing", resourceCulture);
            }
        }

        internal static string Resetting_device {
            get {
                return ResourceManager.GetString("Resetting_device", resourceCulture);
            }
        }

        internal static string Retrying_Validation {
            get {
                return ResourceManager.GetString("Retrying_Validation", resourceCulture);
            }
        }

        internal static string Retrying_block {
            get {
                return ResourceManager.GetString("Retrying_block", resourceCulture);
            }
        }

        internal static string Retrying_clock_synchronization {
            get {
                return ResourceManager.GetString("Retrying_clock_synchronization", resourceCulture);
            }
        }

        internal static string Retrying_device_reset {
            get {
                return ResourceManager.GetString("Retrying_device_reset", resourceCulture);
            }
        }

        internal static string Retrying_endpoint_discovery {
            get {
                return ResourceManager.GetString("Retrying_endpoint_discovery", resourceCulture);
            }
        }

        internal static string Retrying_loading_endpoint_data {
            get {
                return ResourceManager.GetString("Retrying_loading_endpoint_data", resourceCulture);
            }
        }

        internal static string Retrying_update {
            get {
                return ResourceManager.GetString("Retrying_update", resourceCulture);
            }
        }

        internal static string SE_ME_endpoint_required_message {
            get {
                return ResourceManager.GetString("SE_ME_endpoint_required_message", resourceCulture);
            }
        }

        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }

        internal static string Save_Reads {
            get {
                return ResourceManager.GetString("Save_Reads", resourceCulture);
            }
        }

        internal static string Select_An_Interval {
            get {
                return ResourceManager.GetString("Select_An_Interval", resourceCulture);
            }
        }

        internal static string Select_Endpoint_Mode {
            get {
                return ResourceManager.GetString("Select_Endpoint_Mode", resourceCulture);
            }
        }

        internal static string Select_Language {
            get {
                return ResourceManager.GetString("Select_Language", resourceCulture);
            }
        }

        internal static string Select_Test_Circle {
            get {
                return ResourceManager.GetString("Select_Test_Circle", resourceCulture);
            }
        }

        internal static string Select_the_default_drice_circle_for_gas_endpoints {
            get {
                return ResourceManager.GetString("Select_the_default_drice_circle_for_gas_endpoints", resourceCulture);
            }
        }

        internal static string Select_the_default_test_circle_for_ENC_endpoints {
            get {
                return ResourceManager.GetString("Select_the_default_test_circle_for_ENC_endpoints", resourceCulture);
            }
        }

        internal static string Select_the_default_test_circle_for_RTR_endpoints {
            get {
                return ResourceManager.GetString("Select_the_default_test_circle_for_RTR_endpoints", resourceCulture);
            }
        }

        internal static string Serial_Number_Mismatch {
            get {
                return ResourceManager.GetString("Serial_Number_Mismatch", resourceCulture);
            }
        }

        internal static string Serial_number_does_not_match_initial_reading {
            get {
                return ResourceManager.GetString("Serial_number_does_not_match_initial_reading", resourceCulture);
            }
        }

        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }

        internal static string Show_Archived {
            get {
                return ResourceManager.GetString("Show_Archived", resourceCulture);
            }
        }

        internal static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }

        internal static string Starting_Discovery_Mode {
            get {
                return ResourceManager.GetString("Starting_Discovery_Mode", resourceCulture);
            }
        }

        internal static string Starting_Update {
            get {
                return ResourceManager.GetString("Starting_Update", resourceCulture);
            }
        }

        internal static string Status_Indicators {
            get {
                return ResourceManager.GetString("Status_Indicators", resourceCulture);
            }
        }

        internal static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }

        internal static string Stopping_the_endpoint_suspends_data_profiling {
            get {
                return ResourceManager.GetString("Stopping_the_endpoint_suspends_data_profiling", resourceCulture);
            }
        }

        internal static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }

        internal static string Tamper {
            get {
                return ResourceManager.GetString("Tamper", resourceCulture);
            }
        }

        internal static string This_operation_will_clear_the_stored_endpoint_interval_data {
            get {
                return ResourceManager.GetString("This_operation_will_clear_the_stored_endpoint_interval_data", resourceCulture);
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

        internal static string Transfer {
            get {
                return ResourceManager.GetString("Transfer", resourceCulture);
            }
        }

        internal static string Transfer_Profiles {
            get {
                return ResourceManager.GetString("Transfer_Profiles", resourceCulture);
            }
        }

        internal static string Transfer_profiles_to_memory_stick {
            get {
                return ResourceManager.GetString("Transfer_profiles_to_memory_stick", resourceCulture);
            }
        }

        internal static string Un_Archived {
            get {
                return ResourceManager.GetString("Un_Archived", resourceCulture);
            }
        }

        internal static string Unable_to_Open_Communications {
            get {
                return ResourceManager.GetString("Unable_to_Open_Communications", resourceCulture);
            }
        }

        internal static string Unable_to_change_interval_on_endpoint {
            get {
                return ResourceManager.GetString("Unable_to_change_interval_on_endpoint", resourceCulture);
            }
        }

        internal static string Unable_to_clear_endpoint_interval_history {
            get {
                return ResourceManager.GetString("Unable_to_clear_endpoint_interval_history", resourceCulture);
            }
        }

        internal static string Unable_to_communicate_to_endpoint {
            get {
                return ResourceManager.GetString("Unable_to_communicate_to_endpoint", resourceCulture);
            }
        }

        internal static string Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry {
            get {
                return ResourceManager.GetString("Unable_to_communicate_with_endpoint_Align_IR_head_with_end_point_LED_andretry", resourceCulture);
            }
        }

        internal static string Unable_to_communicate_with_endpoint_Align_IR_head_with_endpoint_LED_and_retry {
            get {
                return ResourceManager.GetString("Unable_to_communicate_with_endpoint_Align_IR_head_with_endpoint_LED_and_retry", resourceCulture);
            }
        }

        internal static string Unable_to_determine_the_potential_gas_drive_circles_for_your_endpoint {
            get {
                return ResourceManager.GetString("Unable_to_determine_the_potential_gas_drive_circles_for_your_endpoint", resourceCulture);
            }
        }

        internal static string Unable_to_determine_version {
            get {
                return ResourceManager.GetString("Unable_to_determine_version", resourceCulture);
            }
        }

        internal static string Unable_to_extract_data_from_endpoint {
            get {
                return ResourceManager.GetString("Unable_to_extract_data_from_endpoint", resourceCulture);
            }
        }

        internal static string Unable_to_get_network_power_status {
            get {
                return ResourceManager.GetString("Unable_to_get_network_power_status", resourceCulture);
            }
        }

        internal static string Unable_to_start_flow_rate_study {
            get {
                return ResourceManager.GetString("Unable_to_start_flow_rate_study", resourceCulture);
            }
        }

        internal static string Unable_to_start_update_Align_IR_head_with_endpoint_LED_and_retry {
            get {
                return ResourceManager.GetString("Unable_to_start_update_Align_IR_head_with_endpoint_LED_and_retry", resourceCulture);
            }
        }

        internal static string Unable_to_update_time_on_endpoint {
            get {
                return ResourceManager.GetString("Unable_to_update_time_on_endpoint", resourceCulture);
            }
        }

        internal static string Unable_to_update_unknown_endpoint_found {
            get {
                return ResourceManager.GetString("Unable_to_update_unknown_endpoint_found", resourceCulture);
            }
        }

        internal static string Unable_to_verify_completion_of_network_session {
            get {
                return ResourceManager.GetString("Unable_to_verify_completion_of_network_session", resourceCulture);
            }
        }

        internal static string Unable_verify_endpoint_clock_is_synchronized {
            get {
                return ResourceManager.GetString("Unable_verify_endpoint_clock_is_synchronized", resourceCulture);
            }
        }

        internal static string Unexpected_Error_Encountered {
            get {
                return ResourceManager.GetString("Unexpected_Error_Encountered", resourceCulture);
            }
        }

        internal static string Unexpected_data_stream_encountered__Please_ensure_the_correct_com_port_is_selected_for_the_IR_head {
            get {
                return ResourceManager.GetString("Unexpected_data_stream_encountered__Please_ensure_the_correct_com_port_is_selected_for_the_IR_head", resourceCulture);
            }
        }

        internal static string Unexpected_serial_port_end_of_stream_while_reading_Length {
            get {
                return ResourceManager.GetString("Unexpected_serial_port_end_of_stream_while_reading_Length", resourceCulture);
            }
        }

        internal static string Unit_1 {
            get {
                return ResourceManager.GetString("Unit_1", resourceCulture);
            }
        }

        internal static string Unit_2 {
            get {
                return ResourceManager.GetString("Unit_2", resourceCulture);
            }
        }

        internal static string Unit_Num {
            get {
                return ResourceManager.GetString("Unit_Num", resourceCulture);
            }
        }

        internal static string Unknown_endpont_detected_ensure_you_have_the_latest_update {
            get {
                return ResourceManager.GetString("Unknown_endpont_detected_ensure_you_have_the_latest_update", resourceCulture);
            }
        }

        internal static string Unkonwn_wakeup_message_received {
            get {
                return ResourceManager.GetString("Unkonwn_wakeup_message_received", resourceCulture);
            }
        }

        internal static string Unsupported_Endpoint_Discovered_Message {
            get {
                return ResourceManager.GetString("Unsupported_Endpoint_Discovered_Message", resourceCulture);
            }
        }

        internal static string Use_Old_CSV_Format {
            get {
                return ResourceManager.GetString("Use_Old_CSV_Format", resourceCulture);
            }
        }

        internal static string Use_the_ORION_Endpoint_Utility_to_reprogram_the_endpoints_reading_with_the_odometer {
            get {
                return ResourceManager.GetString("Use_the_ORION_Endpoint_Utility_to_reprogram_the_endpoints_reading_with_the_odometer", resourceCulture);
            }
        }

        internal static string Validating_Update {
            get {
                return ResourceManager.GetString("Validating_Update", resourceCulture);
            }
        }

        internal static string Validation_failure_unable_to_update_endpoint_Endpoint_is_reporting_version {
            get {
                return ResourceManager.GetString("Validation_failure_unable_to_update_endpoint_Endpoint_is_reporting_version", resourceCulture);
            }
        }

        internal static string Validation_timeout_failure_Align_IR_head_with_endpoint_LED_and_retry {
            get {
                return ResourceManager.GetString("Validation_timeout_failure_Align_IR_head_with_endpoint_LED_and_retry", resourceCulture);
            }
        }

        internal static string Verify_Activation_Via_IR {
            get {
                return ResourceManager.GetString("Verify_Activation_Via_IR", resourceCulture);
            }
        }

        internal static string Verify_communication_with_the_network {
            get {
                return ResourceManager.GetString("Verify_communication_with_the_network", resourceCulture);
            }
        }

        internal static string Verify_network_activation_through_IR_communication {
            get {
                return ResourceManager.GetString("Verify_network_activation_through_IR_communication", resourceCulture);
            }
        }

        internal static string Version_Number {
            get {
                return ResourceManager.GetString("Version_Number", resourceCulture);
            }
        }

        internal static string Waiting_for_Extended_Status {
            get {
                return ResourceManager.GetString("Waiting_for_Extended_Status", resourceCulture);
            }
        }

        internal static string Waiting_for_Mobile_Message {
            get {
                return ResourceManager.GetString("Waiting_for_Mobile_Message", resourceCulture);
            }
        }

        internal static string Waiting_for_Serial_Number {
            get {
                return ResourceManager.GetString("Waiting_for_Serial_Number", resourceCulture);
            }
        }

        internal static string Your_endpoint_has_successfully_begun_its_Flow_Rate_Study {
            get {
                return ResourceManager.GetString("Your_endpoint_has_successfully_begun_its_Flow_Rate_Study", resourceCulture);
            }
        }

        internal static string Your_flow_rate_study_data_has_been_saved_to_the_file {
            get {
                return ResourceManager.GetString("Your_flow_rate_study_data_has_been_saved_to_the_file", resourceCulture);
            }
        }

        internal static string Your_profile_interval_data_has_been_saved_to_the_file {
            get {
                return ResourceManager.GetString("Your_profile_interval_data_has_been_saved_to_the_file", resourceCulture);
            }
        }

        internal static string Your_quick_read_data_has_been_saved_to_the_file {
            get {
                return ResourceManager.GetString("Your_quick_read_data_has_been_saved_to_the_file", resourceCulture);
            }
        }

        internal static string _of_ {
            get {
                return ResourceManager.GetString("_of_", resourceCulture);
            }
        }
    }
}
