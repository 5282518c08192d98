namespace CalvaVo.FieldSoftware.RouteReading.Domain.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalvaVo.FieldSoftware.RouteReading.Domain.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string Accept_Prev {
            get {
                return ResourceManager.GetString("Accept_Prev", resourceCulture);
            }
        }

        internal static string Access_Code {
            get {
                return ResourceManager.GetString("Access_Code", resourceCulture);
            }
        }

        internal static string Account_Id {
            get {
                return ResourceManager.GetString("Account_Id", resourceCulture);
            }
        }

        internal static string Acquiring_Position {
            get {
                return ResourceManager.GetString("Acquiring_Position", resourceCulture);
            }
        }

        internal static string Active_Route {
            get {
                return ResourceManager.GetString("Active_Route", resourceCulture);
            }
        }

        internal static string Add_Additional_Display_Field {
            get {
                return ResourceManager.GetString("Add_Additional_Display_Field", resourceCulture);
            }
        }

        internal static string Alert_Code {
            get {
                return ResourceManager.GetString("Alert_Code", resourceCulture);
            }
        }

        internal static string All_Route_Progress {
            get {
                return ResourceManager.GetString("All_Route_Progress", resourceCulture);
            }
        }

        internal static string All_Routes {
            get {
                return ResourceManager.GetString("All_Routes", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_loading_servicess {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_loading_servicess", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_saving_the_your_search {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_saving_the_your_search", resourceCulture);
            }
        }

        internal static string An_unexpected_error_was_encountered_searching {
            get {
                return ResourceManager.GetString("An_unexpected_error_was_encountered_searching", resourceCulture);
            }
        }

        internal static string Any {
            get {
                return ResourceManager.GetString("Any", resourceCulture);
            }
        }

        internal static string Any_Tamper {
            get {
                return ResourceManager.GetString("Any_Tamper", resourceCulture);
            }
        }

        internal static string Are_you_sure_reconfigure_BEACON {
            get {
                return ResourceManager.GetString("Are_you_sure_reconfigure_BEACON", resourceCulture);
            }
        }

        internal static string Are_you_sure_Want_to_Clear_Readings {
            get {
                return ResourceManager.GetString("Are_you_sure_Want_to_Clear_Readings", resourceCulture);
            }
        }

        internal static string Are_you_sure_Want_to_Delete_Current_Route {
            get {
                return ResourceManager.GetString("Are_you_sure_Want_to_Delete_Current_Route", resourceCulture);
            }
        }

        internal static string Are_you_sure_you_want_to_delete {
            get {
                return ResourceManager.GetString("Are_you_sure_you_want_to_delete", resourceCulture);
            }
        }

        internal static string Are_you_sure_you_want_to_delete_saved_search {
            get {
                return ResourceManager.GetString("Are_you_sure_you_want_to_delete_saved_search", resourceCulture);
            }
        }

        internal static string Are_you_sure_you_want_to_remove_skip {
            get {
                return ResourceManager.GetString("Are_you_sure_you_want_to_remove_skip", resourceCulture);
            }
        }

        internal static string Are_you_sure_you_want_to_skip_this_account {
            get {
                return ResourceManager.GetString("Are_you_sure_you_want_to_skip_this_account", resourceCulture);
            }
        }

        internal static string Are_you_sure_you_want_to_switch_your_reading_direction {
            get {
                return ResourceManager.GetString("Are_you_sure_you_want_to_switch_your_reading_direction", resourceCulture);
            }
        }

        internal static string Assigned {
            get {
                return ResourceManager.GetString("Assigned", resourceCulture);
            }
        }

        internal static string Auto_Start_WiFi_On_Transfer {
            get {
                return ResourceManager.GetString("Auto_Start_WiFi_On_Transfer", resourceCulture);
            }
        }

        internal static string Auto_Transfer_On_Dock {
            get {
                return ResourceManager.GetString("Auto_Transfer_On_Dock", resourceCulture);
            }
        }

        internal static string Automatically_start_data_transfer_when_docked {
            get {
                return ResourceManager.GetString("Automatically_start_data_transfer_when_docked", resourceCulture);
            }
        }

        internal static string Automatically_start_WiFi_when_transfering_data {
            get {
                return ResourceManager.GetString("Automatically_start_WiFi_when_transfering_data", resourceCulture);
            }
        }

        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }

        internal static string Backwards_Wrapping_Confirmation_Caption {
            get {
                return ResourceManager.GetString("Backwards_Wrapping_Confirmation_Caption", resourceCulture);
            }
        }

        internal static string Backwards_Wrapping_Confirmation_Message {
            get {
                return ResourceManager.GetString("Backwards_Wrapping_Confirmation_Message", resourceCulture);
            }
        }

        internal static string BEACON_Functionality_Required {
            get {
                return ResourceManager.GetString("BEACON_Functionality_Required", resourceCulture);
            }
        }

        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        internal static string Cannot_Skip_Account {
            get {
                return ResourceManager.GetString("Cannot_Skip_Account", resourceCulture);
            }
        }

        internal static string Capture_historical_interval_data_from_the_endpoint {
            get {
                return ResourceManager.GetString("Capture_historical_interval_data_from_the_endpoint", resourceCulture);
            }
        }

        internal static string Capture_the_detailed_status_from_the_endpoint {
            get {
                return ResourceManager.GetString("Capture_the_detailed_status_from_the_endpoint", resourceCulture);
            }
        }

        internal static string Capture_the_firmware_version_of_the_endpoint {
            get {
                return ResourceManager.GetString("Capture_the_firmware_version_of_the_endpoint", resourceCulture);
            }
        }

        internal static string Change_the_handheld_device_name {
            get {
                return ResourceManager.GetString("Change_the_handheld_device_name", resourceCulture);
            }
        }

        internal static string Changing_the_display_field_font_requires_BEACON {
            get {
                return ResourceManager.GetString("Changing_the_display_field_font_requires_BEACON", resourceCulture);
            }
        }

        internal static string Clear_All_Codes_Confirmation_Caption {
            get {
                return ResourceManager.GetString("Clear_All_Codes_Confirmation_Caption", resourceCulture);
            }
        }

        internal static string Clear_All_Codes_Confirmation_Message {
            get {
                return ResourceManager.GetString("Clear_All_Codes_Confirmation_Message", resourceCulture);
            }
        }

        internal static string Clear_Collected_Data {
            get {
                return ResourceManager.GetString("Clear_Collected_Data", resourceCulture);
            }
        }

        internal static string Clear_Reading {
            get {
                return ResourceManager.GetString("Clear_Reading", resourceCulture);
            }
        }

        internal static string Clear_Reading_ {
            get {
                return ResourceManager.GetString("Clear_Reading_", resourceCulture);
            }
        }

        internal static string Clear_Route_ {
            get {
                return ResourceManager.GetString("Clear_Route_", resourceCulture);
            }
        }

        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        internal static string Closing_Devices {
            get {
                return ResourceManager.GetString("Closing_Devices", resourceCulture);
            }
        }

        internal static string Collect {
            get {
                return ResourceManager.GetString("Collect", resourceCulture);
            }
        }

        internal static string Collect_quick_reads_from_versa_probe {
            get {
                return ResourceManager.GetString("Collect_quick_reads_from_versa_probe", resourceCulture);
            }
        }

        internal static string Complete {
            get {
                return ResourceManager.GetString("Complete", resourceCulture);
            }
        }

        internal static string Completed {
            get {
                return ResourceManager.GetString("Completed", resourceCulture);
            }
        }

        internal static string Configure_Application_Settings {
            get {
                return ResourceManager.GetString("Configure_Application_Settings", resourceCulture);
            }
        }

        internal static string Configure_Data_Synchronization {
            get {
                return ResourceManager.GetString("Configure_Data_Synchronization", resourceCulture);
            }
        }

        internal static string Configure_Hardware {
            get {
                return ResourceManager.GetString("Configure_Hardware", resourceCulture);
            }
        }

        internal static string Configure_How_Data_is_Transfered {
            get {
                return ResourceManager.GetString("Configure_How_Data_is_Transfered", resourceCulture);
            }
        }

        internal static string Configure_Route_Processing_Options {
            get {
                return ResourceManager.GetString("Configure_Route_Processing_Options", resourceCulture);
            }
        }

        internal static string Configure_which_user_to_synchronize {
            get {
                return ResourceManager.GetString("Configure_which_user_to_synchronize", resourceCulture);
            }
        }

        internal static string Configured {
            get {
                return ResourceManager.GetString("Configured", resourceCulture);
            }
        }

        internal static string Confirm_Clock_Sync_Caption {
            get {
                return ResourceManager.GetString("Confirm_Clock_Sync_Caption", resourceCulture);
            }
        }

        internal static string Confirm_Clock_Sync_Text {
            get {
                return ResourceManager.GetString("Confirm_Clock_Sync_Text", resourceCulture);
            }
        }

        internal static string Confirm_Deletetion {
            get {
                return ResourceManager.GetString("Confirm_Deletetion", resourceCulture);
            }
        }

        internal static string Confirm_Skipped_Account {
            get {
                return ResourceManager.GetString("Confirm_Skipped_Account", resourceCulture);
            }
        }

        internal static string Confirm_Skipped_Removal {
            get {
                return ResourceManager.GetString("Confirm_Skipped_Removal", resourceCulture);
            }
        }

        internal static string Confirm_Start_Flow_Rate_Study_Caption {
            get {
                return ResourceManager.GetString("Confirm_Start_Flow_Rate_Study_Caption", resourceCulture);
            }
        }

        internal static string Confirm_Start_Flow_Rate_Study_Text {
            get {
                return ResourceManager.GetString("Confirm_Start_Flow_Rate_Study_Text", resourceCulture);
            }
        }

        internal static string Connect_GPS_Error_Message {
            get {
                return ResourceManager.GetString("Connect_GPS_Error_Message", resourceCulture);
            }
        }

        internal static string Cover_Removal {
            get {
                return ResourceManager.GetString("Cover_Removal", resourceCulture);
            }
        }

        internal static string Current {
            get {
                return ResourceManager.GetString("Current", resourceCulture);
            }
        }

        internal static string Customize_Display_Field_Font {
            get {
                return ResourceManager.GetString("Customize_Display_Field_Font", resourceCulture);
            }
        }

        internal static string Customize_Display_Fields {
            get {
                return ResourceManager.GetString("Customize_Display_Fields", resourceCulture);
            }
        }

        internal static string Customize_route_reading_experience {
            get {
                return ResourceManager.GetString("Customize_route_reading_experience", resourceCulture);
            }
        }

        internal static string Customizing_display_fields_requires_BEACON_functionality {
            get {
                return ResourceManager.GetString("Customizing_display_fields_requires_BEACON_functionality", resourceCulture);
            }
        }

        internal static string Data_Synchronization {
            get {
                return ResourceManager.GetString("Data_Synchronization", resourceCulture);
            }
        }

        internal static string Data_Transfer_Options {
            get {
                return ResourceManager.GetString("Data_Transfer_Options", resourceCulture);
            }
        }

        internal static string DateTime {
            get {
                return ResourceManager.GetString("DateTime", resourceCulture);
            }
        }

        internal static string Delete_currently_loaded_reading_assignments {
            get {
                return ResourceManager.GetString("Delete_currently_loaded_reading_assignments", resourceCulture);
            }
        }

        internal static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }

        internal static string Device_Successfully_Configured {
            get {
                return ResourceManager.GetString("Device_Successfully_Configured", resourceCulture);
            }
        }

        internal static string Discard_Changes_Dialog_Caption {
            get {
                return ResourceManager.GetString("Discard_Changes_Dialog_Caption", resourceCulture);
            }
        }

        internal static string Discard_Changes_Dialog_Text {
            get {
                return ResourceManager.GetString("Discard_Changes_Dialog_Text", resourceCulture);
            }
        }

        internal static string Discard_Manual_Reading_Confmration_Caption {
            get {
                return ResourceManager.GetString("Discard_Manual_Reading_Confmration_Caption", resourceCulture);
            }
        }

        internal static string Discard_Manual_Reading_Confmration_Message {
            get {
                return ResourceManager.GetString("Discard_Manual_Reading_Confmration_Message", resourceCulture);
            }
        }

        internal static string Display_Field_Font_Size {
            get {
                return ResourceManager.GetString("Display_Field_Font_Size", resourceCulture);
            }
        }

        internal static string Display_Fields_Options {
            get {
                return ResourceManager.GetString("Display_Fields_Options", resourceCulture);
            }
        }

        internal static string Display_of_the_high_and_low_values {
            get {
                return ResourceManager.GetString("Display_of_the_high_and_low_values", resourceCulture);
            }
        }

        internal static string E_Series_Empty_Pipe {
            get {
                return ResourceManager.GetString("E_Series_Empty_Pipe", resourceCulture);
            }
        }

        internal static string E_Series_Low_Temperature {
            get {
                return ResourceManager.GetString("E_Series_Low_Temperature", resourceCulture);
            }
        }

        internal static string E_Series_Sensor_Error {
            get {
                return ResourceManager.GetString("E_Series_Sensor_Error", resourceCulture);
            }
        }

        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }

        internal static string Edit_Extended_Comment {
            get {
                return ResourceManager.GetString("Edit_Extended_Comment", resourceCulture);
            }
        }

        internal static string Enable_BEACON_AMA_Functionality {
            get {
                return ResourceManager.GetString("Enable_BEACON_AMA_Functionality", resourceCulture);
            }
        }

        internal static string Encoder_Error {
            get {
                return ResourceManager.GetString("Encoder_Error", resourceCulture);
            }
        }

        internal static string Encoder_Errors {
            get {
                return ResourceManager.GetString("Encoder_Errors", resourceCulture);
            }
        }

        internal static string Endpoint_Configuration {
            get {
                return ResourceManager.GetString("Endpoint_Configuration", resourceCulture);
            }
        }

        internal static string Endpoint_Low_Battery {
            get {
                return ResourceManager.GetString("Endpoint_Low_Battery", resourceCulture);
            }
        }

        internal static string Endpoint_Programmed {
            get {
                return ResourceManager.GetString("Endpoint_Programmed", resourceCulture);
            }
        }

        internal static string Endpoint_Tamper {
            get {
                return ResourceManager.GetString("Endpoint_Tamper", resourceCulture);
            }
        }

        internal static string Enter_New_Handheld_Name {
            get {
                return ResourceManager.GetString("Enter_New_Handheld_Name", resourceCulture);
            }
        }

        internal static string Enter_Reading {
            get {
                return ResourceManager.GetString("Enter_Reading", resourceCulture);
            }
        }

        internal static string Enter_Search_Name {
            get {
                return ResourceManager.GetString("Enter_Search_Name", resourceCulture);
            }
        }

        internal static string Equal {
            get {
                return ResourceManager.GetString("Equal", resourceCulture);
            }
        }

        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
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

        internal static string Extended_Comment {
            get {
                return ResourceManager.GetString("Extended_Comment", resourceCulture);
            }
        }

        internal static string Extended_Status {
            get {
                return ResourceManager.GetString("Extended_Status", resourceCulture);
            }
        }

        internal static string Firmware_Version {
            get {
                return ResourceManager.GetString("Firmware_Version", resourceCulture);
            }
        }

        internal static string First {
            get {
                return ResourceManager.GetString("First", resourceCulture);
            }
        }

        internal static string Flow_Rate_Study_Results {
            get {
                return ResourceManager.GetString("Flow_Rate_Study_Results", resourceCulture);
            }
        }

        internal static string Forwards_Wrapping_Confirmation_Caption {
            get {
                return ResourceManager.GetString("Forwards_Wrapping_Confirmation_Caption", resourceCulture);
            }
        }

        internal static string Forwards_Wrapping_Confirmation_Message {
            get {
                return ResourceManager.GetString("Forwards_Wrapping_Confirmation_Message", resourceCulture);
            }
        }

        internal static string FTP_Load_Unload {
            get {
                return ResourceManager.GetString("FTP_Load_Unload", resourceCulture);
            }
        }

        internal static string FTP_Load_Unload_Combined {
            get {
                return ResourceManager.GetString("FTP_Load_Unload_Combined", resourceCulture);
            }
        }

        internal static string Grid {
            get {
                return ResourceManager.GetString("Grid", resourceCulture);
            }
        }

        internal static string Handheld_Device_Name {
            get {
                return ResourceManager.GetString("Handheld_Device_Name", resourceCulture);
            }
        }

        internal static string Handheld_Name {
            get {
                return ResourceManager.GetString("Handheld_Name", resourceCulture);
            }
        }

        internal static string High_Low_Display_Disabled {
            get {
                return ResourceManager.GetString("High_Low_Display_Disabled", resourceCulture);
            }
        }

        internal static string High_Read_Limit {
            get {
                return ResourceManager.GetString("High_Read_Limit", resourceCulture);
            }
        }

        internal static string Historical_Interval_Data {
            get {
                return ResourceManager.GetString("Historical_Interval_Data", resourceCulture);
            }
        }

        internal static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }

        internal static string HRE_LCD_Low_Battery {
            get {
                return ResourceManager.GetString("HRE_LCD_Low_Battery", resourceCulture);
            }
        }

        internal static string HRE_LCD_Programmed {
            get {
                return ResourceManager.GetString("HRE_LCD_Programmed", resourceCulture);
            }
        }

        internal static string HRE_LCD_Removal {
            get {
                return ResourceManager.GetString("HRE_LCD_Removal", resourceCulture);
            }
        }

        internal static string HRE_LCD_Temperature {
            get {
                return ResourceManager.GetString("HRE_LCD_Temperature", resourceCulture);
            }
        }

        internal static string In_Process {
            get {
                return ResourceManager.GetString("In_Process", resourceCulture);
            }
        }

        internal static string Invalid_Criteria {
            get {
                return ResourceManager.GetString("Invalid_Criteria", resourceCulture);
            }
        }

        internal static string Invalid_Search_criteria {
            get {
                return ResourceManager.GetString("Invalid_Search_criteria", resourceCulture);
            }
        }

        internal static string Last {
            get {
                return ResourceManager.GetString("Last", resourceCulture);
            }
        }

        internal static string Leak {
            get {
                return ResourceManager.GetString("Leak", resourceCulture);
            }
        }

        internal static string Limited_Functionality {
            get {
                return ResourceManager.GetString("Limited_Functionality", resourceCulture);
            }
        }

        internal static string List_Display_Overlimit_Caption {
            get {
                return ResourceManager.GetString("List_Display_Overlimit_Caption", resourceCulture);
            }
        }

        internal static string List_Display_Overlimit_Message {
            get {
                return ResourceManager.GetString("List_Display_Overlimit_Message", resourceCulture);
            }
        }

        internal static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }

        internal static string Load_previously_synchronized_data {
            get {
                return ResourceManager.GetString("Load_previously_synchronized_data", resourceCulture);
            }
        }

        internal static string Load_previously_unloaded_routes {
            get {
                return ResourceManager.GetString("Load_previously_unloaded_routes", resourceCulture);
            }
        }

        internal static string Load_Unload {
            get {
                return ResourceManager.GetString("Load_Unload", resourceCulture);
            }
        }

        internal static string Load_Unload_Main_Default_Description {
            get {
                return ResourceManager.GetString("Load_Unload_Main_Default_Description", resourceCulture);
            }
        }

        internal static string Load_Unload_Main_Default_Description_BEACON_Sync {
            get {
                return ResourceManager.GetString("Load_Unload_Main_Default_Description_BEACON_Sync", resourceCulture);
            }
        }

        internal static string Loaded {
            get {
                return ResourceManager.GetString("Loaded", resourceCulture);
            }
        }

        internal static string Location_Id {
            get {
                return ResourceManager.GetString("Location_Id", resourceCulture);
            }
        }

        internal static string Low_Read_Limit {
            get {
                return ResourceManager.GetString("Low_Read_Limit", resourceCulture);
            }
        }

        internal static string Mag_Tamper {
            get {
                return ResourceManager.GetString("Mag_Tamper", resourceCulture);
            }
        }

        internal static string Main_Page_Title {
            get {
                return ResourceManager.GetString("Main_Page_Title", resourceCulture);
            }
        }

        internal static string Manual_Entry {
            get {
                return ResourceManager.GetString("Manual_Entry", resourceCulture);
            }
        }

        internal static string Mark_As_Complete_Button {
            get {
                return ResourceManager.GetString("Mark_As_Complete_Button", resourceCulture);
            }
        }

        internal static string Mark_As_Complete_Confirmation_Caption {
            get {
                return ResourceManager.GetString("Mark_As_Complete_Confirmation_Caption", resourceCulture);
            }
        }

        internal static string Mark_As_Complete_Confirmation_Text {
            get {
                return ResourceManager.GetString("Mark_As_Complete_Confirmation_Text", resourceCulture);
            }
        }

        internal static string Memory_Stick {
            get {
                return ResourceManager.GetString("Memory_Stick", resourceCulture);
            }
        }

        internal static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }

        internal static string Message_To_Reader {
            get {
                return ResourceManager.GetString("Message_To_Reader", resourceCulture);
            }
        }

        internal static string Messaging {
            get {
                return ResourceManager.GetString("Messaging", resourceCulture);
            }
        }

        internal static string Meter_Serial_Number {
            get {
                return ResourceManager.GetString("Meter_Serial_Number", resourceCulture);
            }
        }

        internal static string No_archive_available {
            get {
                return ResourceManager.GetString("No_archive_available", resourceCulture);
            }
        }

        internal static string No_Radio {
            get {
                return ResourceManager.GetString("No_Radio", resourceCulture);
            }
        }

        internal static string No_route_loaded {
            get {
                return ResourceManager.GetString("No_route_loaded", resourceCulture);
            }
        }

        internal static string No_Service_Found {
            get {
                return ResourceManager.GetString("No_Service_Found", resourceCulture);
            }
        }

        internal static string No_Service_Found_with_AMRSerialnumber {
            get {
                return ResourceManager.GetString("No_Service_Found_with_AMRSerialnumber", resourceCulture);
            }
        }

        internal static string No_services_found {
            get {
                return ResourceManager.GetString("No_services_found", resourceCulture);
            }
        }

        internal static string No_Usage {
            get {
                return ResourceManager.GetString("No_Usage", resourceCulture);
            }
        }

        internal static string Not_Set {
            get {
                return ResourceManager.GetString("Not_Set", resourceCulture);
            }
        }

        internal static string Obtaining_Access_Code {
            get {
                return ResourceManager.GetString("Obtaining_Access_Code", resourceCulture);
            }
        }

        internal static string of {
            get {
                return ResourceManager.GetString("of", resourceCulture);
            }
        }

        internal static string Of_Completed {
            get {
                return ResourceManager.GetString("Of_Completed", resourceCulture);
            }
        }

        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        internal static string Option {
            get {
                return ResourceManager.GetString("Option", resourceCulture);
            }
        }

        internal static string ORION_Cellular_LTE {
            get {
                return ResourceManager.GetString("ORION_Cellular_LTE", resourceCulture);
            }
        }

        internal static string Overall_Progress {
            get {
                return ResourceManager.GetString("Overall_Progress", resourceCulture);
            }
        }

        internal static string Pair_Device_With_BEACON {
            get {
                return ResourceManager.GetString("Pair_Device_With_BEACON", resourceCulture);
            }
        }

        internal static string PinEntry_Title {
            get {
                return ResourceManager.GetString("PinEntry_Title", resourceCulture);
            }
        }

        internal static string Please_Wait {
            get {
                return ResourceManager.GetString("Please_Wait", resourceCulture);
            }
        }

        internal static string Position_Captured {
            get {
                return ResourceManager.GetString("Position_Captured", resourceCulture);
            }
        }

        internal static string Present_Participle_Ending {
            get {
                return ResourceManager.GetString("Present_Participle_Ending", resourceCulture);
            }
        }

        internal static string Previous_Read {
            get {
                return ResourceManager.GetString("Previous_Read", resourceCulture);
            }
        }

        internal static string Progress {
            get {
                return ResourceManager.GetString("Progress", resourceCulture);
            }
        }

        internal static string Quick_Read {
            get {
                return ResourceManager.GetString("Quick_Read", resourceCulture);
            }
        }

        internal static string RDMS_Identifier {
            get {
                return ResourceManager.GetString("RDMS_Identifier", resourceCulture);
            }
        }

        internal static string Read_Resolution {
            get {
                return ResourceManager.GetString("Read_Resolution", resourceCulture);
            }
        }

        internal static string Read_Route {
            get {
                return ResourceManager.GetString("Read_Route", resourceCulture);
            }
        }

        internal static string Read_Route_Database_Corrupted {
            get {
                return ResourceManager.GetString("Read_Route_Database_Corrupted", resourceCulture);
            }
        }

        internal static string Reading {
            get {
                return ResourceManager.GetString("Reading", resourceCulture);
            }
        }

        internal static string Reading_Entry_Direction {
            get {
                return ResourceManager.GetString("Reading_Entry_Direction", resourceCulture);
            }
        }

        internal static string Reading_Location {
            get {
                return ResourceManager.GetString("Reading_Location", resourceCulture);
            }
        }

        internal static string Reconfigure_Synchronization {
            get {
                return ResourceManager.GetString("Reconfigure_Synchronization", resourceCulture);
            }
        }

        internal static string Reentry_Mismatch {
            get {
                return ResourceManager.GetString("Reentry_Mismatch", resourceCulture);
            }
        }

        internal static string Reentry_Required {
            get {
                return ResourceManager.GetString("Reentry_Required", resourceCulture);
            }
        }

        internal static string Remaining {
            get {
                return ResourceManager.GetString("Remaining", resourceCulture);
            }
        }

        internal static string Remove_Mark_As_Complete_Button {
            get {
                return ResourceManager.GetString("Remove_Mark_As_Complete_Button", resourceCulture);
            }
        }

        internal static string Remove_Mark_As_Complete_Confirmation_Caption {
            get {
                return ResourceManager.GetString("Remove_Mark_As_Complete_Confirmation_Caption", resourceCulture);
            }
        }

        internal static string Remove_Mark_As_Complete_Confirmation_Text {
            get {
                return ResourceManager.GetString("Remove_Mark_As_Complete_Confirmation_Text", resourceCulture);
            }
        }

        internal static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }

        internal static string Reset_handheld {
            get {
                return ResourceManager.GetString("Reset_handheld", resourceCulture);
            }
        }

        internal static string Reverse_Flow {
            get {
                return ResourceManager.GetString("Reverse_Flow", resourceCulture);
            }
        }

        internal static string Route {
            get {
                return ResourceManager.GetString("Route", resourceCulture);
            }
        }

        internal static string Route_Boundary_Alert_Caption {
            get {
                return ResourceManager.GetString("Route_Boundary_Alert_Caption", resourceCulture);
            }
        }

        internal static string Route_Boundary_Alert_Message {
            get {
                return ResourceManager.GetString("Route_Boundary_Alert_Message", resourceCulture);
            }
        }

        internal static string Route_File_Management {
            get {
                return ResourceManager.GetString("Route_File_Management", resourceCulture);
            }
        }

        internal static string Route_Name {
            get {
                return ResourceManager.GetString("Route_Name", resourceCulture);
            }
        }

        internal static string Route_Progress {
            get {
                return ResourceManager.GetString("Route_Progress", resourceCulture);
            }
        }

        internal static string Route_Progresss {
            get {
                return ResourceManager.GetString("Route_Progresss", resourceCulture);
            }
        }

        internal static string Routes {
            get {
                return ResourceManager.GetString("Routes", resourceCulture);
            }
        }

        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }

        internal static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }

        internal static string Search_By {
            get {
                return ResourceManager.GetString("Search_By", resourceCulture);
            }
        }

        internal static string Search_Name {
            get {
                return ResourceManager.GetString("Search_Name", resourceCulture);
            }
        }

        internal static string Search_Results_Grid_Caption {
            get {
                return ResourceManager.GetString("Search_Results_Grid_Caption", resourceCulture);
            }
        }

        internal static string Search_Results_List_Caption {
            get {
                return ResourceManager.GetString("Search_Results_List_Caption", resourceCulture);
            }
        }

        internal static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }

        internal static string Select_Archived_Route {
            get {
                return ResourceManager.GetString("Select_Archived_Route", resourceCulture);
            }
        }

        internal static string Select_Criteria {
            get {
                return ResourceManager.GetString("Select_Criteria", resourceCulture);
            }
        }

        internal static string Select_Days_to_Collect {
            get {
                return ResourceManager.GetString("Select_Days_to_Collect", resourceCulture);
            }
        }

        internal static string Select_Entry_Direction {
            get {
                return ResourceManager.GetString("Select_Entry_Direction", resourceCulture);
            }
        }

        internal static string Select_Language {
            get {
                return ResourceManager.GetString("Select_Language", resourceCulture);
            }
        }

        internal static string Select_method_to_transfer_data {
            get {
                return ResourceManager.GetString("Select_method_to_transfer_data", resourceCulture);
            }
        }

        internal static string Select_Reader_Codes {
            get {
                return ResourceManager.GetString("Select_Reader_Codes", resourceCulture);
            }
        }

        internal static string Select_Route {
            get {
                return ResourceManager.GetString("Select_Route", resourceCulture);
            }
        }

        internal static string Select_Saved {
            get {
                return ResourceManager.GetString("Select_Saved", resourceCulture);
            }
        }

        internal static string Select_Search {
            get {
                return ResourceManager.GetString("Select_Search", resourceCulture);
            }
        }

        internal static string Select_Test_Circle_Caption {
            get {
                return ResourceManager.GetString("Select_Test_Circle_Caption", resourceCulture);
            }
        }

        internal static string Select_the_display_fields_ordering {
            get {
                return ResourceManager.GetString("Select_the_display_fields_ordering", resourceCulture);
            }
        }

        internal static string Select_Trouble_Code {
            get {
                return ResourceManager.GetString("Select_Trouble_Code", resourceCulture);
            }
        }

        internal static string Select_Trouble_Codes {
            get {
                return ResourceManager.GetString("Select_Trouble_Codes", resourceCulture);
            }
        }

        internal static string Select_Value {
            get {
                return ResourceManager.GetString("Select_Value", resourceCulture);
            }
        }

        internal static string Select_View_Type {
            get {
                return ResourceManager.GetString("Select_View_Type", resourceCulture);
            }
        }

        internal static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }

        internal static string Service {
            get {
                return ResourceManager.GetString("Service", resourceCulture);
            }
        }

        internal static string Service_1 {
            get {
                return ResourceManager.GetString("Service_1", resourceCulture);
            }
        }

        internal static string Service_2 {
            get {
                return ResourceManager.GetString("Service_2", resourceCulture);
            }
        }

        internal static string Service_3 {
            get {
                return ResourceManager.GetString("Service_3", resourceCulture);
            }
        }

        internal static string Service_Type {
            get {
                return ResourceManager.GetString("Service_Type", resourceCulture);
            }
        }

        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }

        internal static string Skipped_Disabled {
            get {
                return ResourceManager.GetString("Skipped_Disabled", resourceCulture);
            }
        }

        internal static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }

        internal static string Status_Indicators {
            get {
                return ResourceManager.GetString("Status_Indicators", resourceCulture);
            }
        }

        internal static string Switch_Reading_Direction {
            get {
                return ResourceManager.GetString("Switch_Reading_Direction", resourceCulture);
            }
        }

        internal static string Synched {
            get {
                return ResourceManager.GetString("Synched", resourceCulture);
            }
        }

        internal static string Tampers {
            get {
                return ResourceManager.GetString("Tampers", resourceCulture);
            }
        }

        internal static string Technology {
            get {
                return ResourceManager.GetString("Technology", resourceCulture);
            }
        }

        internal static string Technology_Type {
            get {
                return ResourceManager.GetString("Technology_Type", resourceCulture);
            }
        }

        internal static string The_entered_value_is_smaller {
            get {
                return ResourceManager.GetString("The_entered_value_is_smaller", resourceCulture);
            }
        }

        internal static string The_entered_value_is_the_same_as_the_previous_reading {
            get {
                return ResourceManager.GetString("The_entered_value_is_the_same_as_the_previous_reading", resourceCulture);
            }
        }

        internal static string The_reentry_of_the_reading_does_not_match {
            get {
                return ResourceManager.GetString("The_reentry_of_the_reading_does_not_match", resourceCulture);
            }
        }

        internal static string The_skipped_feature_is_not_active {
            get {
                return ResourceManager.GetString("The_skipped_feature_is_not_active", resourceCulture);
            }
        }

        internal static string To_reader_Comment {
            get {
                return ResourceManager.GetString("To_reader_Comment", resourceCulture);
            }
        }

        internal static string To_view_all_display_fields_requires_BEACON_functionality {
            get {
                return ResourceManager.GetString("To_view_all_display_fields_requires_BEACON_functionality", resourceCulture);
            }
        }

        internal static string Total_Accounts {
            get {
                return ResourceManager.GetString("Total_Accounts", resourceCulture);
            }
        }

        internal static string Total_Services {
            get {
                return ResourceManager.GetString("Total_Services", resourceCulture);
            }
        }

        internal static string Transfer_Method {
            get {
                return ResourceManager.GetString("Transfer_Method", resourceCulture);
            }
        }

        internal static string Trouble_Code {
            get {
                return ResourceManager.GetString("Trouble_Code", resourceCulture);
            }
        }

        internal static string Unable_to_connect_to_Versa_Probe_Ensure_that_connection_is_established {
            get {
                return ResourceManager.GetString("Unable_to_connect_to_Versa_Probe_Ensure_that_connection_is_established", resourceCulture);
            }
        }

        internal static string Unable_to_obtain_a_new_access_code {
            get {
                return ResourceManager.GetString("Unable_to_obtain_a_new_access_code", resourceCulture);
            }
        }

        internal static string Unable_to_skip_account {
            get {
                return ResourceManager.GetString("Unable_to_skip_account", resourceCulture);
            }
        }

        internal static string Unarchive_Previous_Sync {
            get {
                return ResourceManager.GetString("Unarchive_Previous_Sync", resourceCulture);
            }
        }

        internal static string Unarchive_Previous_Unload {
            get {
                return ResourceManager.GetString("Unarchive_Previous_Unload", resourceCulture);
            }
        }

        internal static string Unarchive_previously_loaded_data {
            get {
                return ResourceManager.GetString("Unarchive_previously_loaded_data", resourceCulture);
            }
        }

        internal static string Unarchive_previously_synchronized_data {
            get {
                return ResourceManager.GetString("Unarchive_previously_synchronized_data", resourceCulture);
            }
        }

        internal static string Unexpected_Error_Encountered {
            get {
                return ResourceManager.GetString("Unexpected_Error_Encountered", resourceCulture);
            }
        }

        internal static string Unknown_Touch_Reading_Received {
            get {
                return ResourceManager.GetString("Unknown_Touch_Reading_Received", resourceCulture);
            }
        }

        internal static string Unload {
            get {
                return ResourceManager.GetString("Unload", resourceCulture);
            }
        }

        internal static string Unloaded {
            get {
                return ResourceManager.GetString("Unloaded", resourceCulture);
            }
        }

        internal static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }

        internal static string Versa_Probe_Connection_Error {
            get {
                return ResourceManager.GetString("Versa_Probe_Connection_Error", resourceCulture);
            }
        }

        internal static string Versa_Probe_Quick {
            get {
                return ResourceManager.GetString("Versa_Probe_Quick", resourceCulture);
            }
        }

        internal static string Versa_Probe_Quick_Read {
            get {
                return ResourceManager.GetString("Versa_Probe_Quick_Read", resourceCulture);
            }
        }

        internal static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }

        internal static string Work_Item_Process_Error_Message {
            get {
                return ResourceManager.GetString("Work_Item_Process_Error_Message", resourceCulture);
            }
        }

        internal static string Work_Items {
            get {
                return ResourceManager.GetString("Work_Items", resourceCulture);
            }
        }
    }
}
