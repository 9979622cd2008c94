/*
 * Exposes each text as a property that returns a fixed English string and each image as a property
 * that builds a new blank bitmap on every read. Nothing is looked up by culture or loaded from a
 * resource file, so the texts are the same in every locale. The Default_ formats are templates in
 * the {Field} syntax that TemplateHelper.ReplaceTemplate fills.
 */
using System.Drawing;

namespace AutoAttachmentDownloader.Properties
{
    /// <summary>
    /// The program's texts and images; the images are blank placeholders.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// A blank 16 by 16 image.
        /// </summary>
        internal static Bitmap Placeholder()
        {
            // Nothing caches the result, so two reads of one image property give two distinct
            // bitmaps. Whoever keeps one holds its native GDI+ handle until it is disposed.
            return new Bitmap(16, 16);
        }

        public static string AAD_ActionNeedsToHaveParent { get { return "Action Needs To Have Parent"; } }
        public static string AAD_ErrorCopyingRuleActionNode { get { return "Error Copying Rule Action Node"; } }
        public static string AAD_OverrideActionToAddAsChild1 { get { return "Override Action To Add As Child1"; } }
        public static string AAD_OverrideActionToAddAsChild2 { get { return "Override Action To Add As Child2"; } }
        public static string AAD_OverrideActionToAddAsChild3 { get { return "Override Action To Add As Child3"; } }
        public static string AAD_UnableToPasteHere { get { return "Unable To Paste Here"; } }
        public static string AddToEmailAction_Name { get { return "Add To Email Action"; } }
        public static Bitmap Closed { get { return Placeholder(); } }
        public static string ConnectionSuccess { get { return "Connection Success"; } }
        public static string ConversionDetail_CONVERT_TO_TEXT_ { get { return "CONVERT TO TEXT"; } }
        public static string CopySavedFile_Name { get { return "Copy Saved File"; } }
        /// <summary>
        /// ReplaceTemplate replaces {Filename} with the name passed to it, so a copied file keeps
        /// that name unless the user edits the format. If that name is null, the text {Filename}
        /// stays as written.
        /// </summary>
        public static string Default_Copied_filename_format { get { return "{Filename}"; } }
        public static string Default_Downloaded_filename_format { get { return "{Filename}"; } }
        public static string Default_FilenameFormat { get { return "{Filename}"; } }
        /// <summary>
        /// The .txt comes after the filled name, so a file report.pdf becomes report.pdf.txt with
        /// its own extension kept.
        /// </summary>
        public static string Default_OCR_FilenameFormat { get { return "{Filename}.txt"; } }
        public static string DeleteEmailAction_Name { get { return "Delete Email Action"; } }
        public static string DoYouWantToProceedAnywayQuestion { get { return "Do You Want To Proceed Anyway Question"; } }
        public static string DownloadLinkIsDefaultedToBody { get { return "Download Link Is Defaulted To Body"; } }
        public static string DownloadOptions_CheckForOutputFolderStatus_Cannot_write_to_directory_ { get { return "Cannot write to directory"; } }
        public static string DownloadOptions_CheckForOutputFolderStatus_Directory_does_not_exist_ { get { return "Directory does not exist"; } }
        public static string DownloadOptions_CheckForOutputFolderStatus_Output_Folder_Status_OK { get { return "Output Folder Status OK"; } }
        public static string DownloadOptions_ClickedFilenameHelp_Filename_Format_must_not_be_empty { get { return "Filename Format must not be empty"; } }
        public static string DownloadOptions_ClickedFilenameHelp_Rule_Name_must_be_unique { get { return "Rule Name must be unique"; } }
        public static string DownloadOptions_ClickedFilenameHelp_Rule_Name_must_not_be_empty { get { return "Rule Name must not be empty"; } }
        public static string DownloadOptions_ClickedOkay_Are_you_sure__but_there_is_already_a_rule_filter_with_this_name_and_will_be_overwritten_with_the_new_name_ { get { return "Are you sure but there is already a rule filter with this name and will be overwritten with the new name"; } }
        public static string DownloadOptions_ClickedOkay_Duplicate_Group_Name { get { return "Download Options Clicked Okay Duplicate Group"; } }
        public static string DownloadOptions_ClickedOkay_You_must_execute_the_SQL_script_on_the_datasource_table_and_you_have_not_yet_indicated_that_it_was_executed { get { return "You must execute the SQL script on the datasource table and you have not yet indicated that it was executed"; } }
        public static string DownloadOptions_ClickedOkay_You_must_use_the_Check_button_to_indicate_that_the_SQL_script_has_been_executed___done_manually_and_it_will_check_the_database_to_confirm_ { get { return "You must use the Check button to indicate that the SQL script has been executed done manually and it will check the database to confirm"; } }
        public static string DownloadOptions_PopulateWindowFields_Failed_to_populate_download_settings_windows_fields_from_the_specified_RuleGroup_ { get { return "Failed to populate download settings windows fields from the specified Rule Group"; } }
        public static string DownloadOptions_SaveWindowFieldsToRuleGroup_Failed_to_save_the_specific_settings_to_the_specified_RuleGroup_ { get { return "Failed to save the specific settings to the specified Rule Group"; } }
        public static string DownloadOptions_SetDownloadFiletypeOtherList_An_error_occurred_when_setting_the_download_file_type_ { get { return "An error occurred when setting the download file type"; } }
        public static string DownloadOptions_SetRegexRules_Failed_to_set_RegexRules__n_ { get { return "Failed to set Regex Rules n"; } }
        public static string FileOperationAction_Name { get { return "File Operation Action"; } }
        public static string FilenameHelpPopup_GenerateNameButtonClicked_OK__Generate________ { get { return "OK Generate"; } }
        public static string FilenameHelpPopup_InitializeComponent_Click__sender__subject__message__attachmentsSavePath__ { get { return "Click sender subject message attachments Save Path"; } }
        public static string Generate_name_as_Filename__ { get { return "Generate name as Filename"; } }
        /// <summary>
        /// This property and the others with names like it return text equal to the property name
        /// itself, so a window shows exactly that text.
        /// </summary>
        public static string KA6h2LjXeEi9bL__wOMbGQ { get { return "KA6h2LjXeEi9bL__wOMbGQ"; } }
        public static string MissingExtractionSource { get { return "Missing Extraction Source"; } }
        public static string MoveEmailAction_Name { get { return "Move Email Action"; } }
        public static string N4pXc6z14weGEw4QOefFow__ { get { return "N4pXc6z14weGEw4QOefFow__"; } }
        public static string OISEDnZ3Qkys26z8T8mFhw { get { return "OISEDnZ3Qkys26z8T8mFhw"; } }
        public static Bitmap OpenFolder { get { return Placeholder(); } }
        public static string PrintAction_Name { get { return "Print Action"; } }
        public static string QJlaGh5vLEqPK__K1jFhaw { get { return "QJlaGh5vLEqPK__K1jFhaw"; } }
        public static string RuleFilterOptions_No_datasource_selected { get { return "Datasource selected"; } }
        public static string RuleFilterOptions_SqlTemplate_End { get { return "End"; } }
        public static string RuleFilterOptions_SqlTemplate_IdColumn { get { return "Id Column"; } }
        public static string RuleFilterOptions_SqlTemplate_IdValue { get { return "Id Value"; } }
        public static string RuleFilterOptions_SqlTemplate_Start { get { return "Start"; } }
        public static string RuleFilterOptions_SqlTemplate_Values { get { return "Values"; } }
        public static string RuleFilterOptions_Sql_CreateTable { get { return "Create Table"; } }
        public static string RuleFilterOptions_Sql_CreateTable_Columns { get { return "Create Table Columns"; } }
        public static string RuleFilterOptions_Sql_CreateTable_End { get { return "Create Table End"; } }
        public static string RuleFilterOptions_Sql_CreateTable_IdColumn { get { return "Create Table Id Column"; } }
        public static string RuleFilterOptions_Sql_FinalStatement { get { return "Final Statement"; } }
        public static string RuleFilterOptions_Sql_FinalStatement_End { get { return "Final Statement End"; } }
        public static string RuleFilterOptions_Sql_FirstCleanup { get { return "First Cleanup"; } }
        public static string RuleFilterOptions_Sql_SecondCleanup { get { return "Second Cleanup"; } }
        public static string RuleFilterOptions_Sql_StatementEnd { get { return "Statement End"; } }
        public static string RuleFilterOptions_btnCheckDb_Click_Failed { get { return "Click Failed"; } }
        public static string RuleFilterOptions_btnCheckDb_Click_Failed_message { get { return "Click Failed message"; } }
        public static string RuleFilterOptions_btnCheckDb_Click_No_rows { get { return "Click No rows"; } }
        public static string RuleFilterOptions_btnCheckDb_Click_Success { get { return "Click Success"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Confirm { get { return "Click Confirm"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Confirm_Title { get { return "Click Confirm Title"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Create_table_failed { get { return "Click Create table failed"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Create_table_failed_message { get { return "Click Create table failed message"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Create_table_failed_title { get { return "Click Create table failed title"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Final_statement_failed { get { return "Click Final statement failed"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Final_statement_failed_message { get { return "Click Final statement failed message"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Final_statement_failed_title { get { return "Click Final statement failed title"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_First_cleanup_failed { get { return "Click First cleanup failed"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_IdColumn { get { return "Click Id Column"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_IdColumn_Title { get { return "Click Id Column Title"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Second_cleanup_failed { get { return "Click Second cleanup failed"; } }
        public static string RuleFilterOptions_btnCreateSql_Click_Table_created { get { return "Click Table created"; } }
        public static string RuleFilterOptions_btnMetaIndexInfo_Click_Filename_MetaFilename_From_email_To_email_SentDateTime_yyyyMMdd_hh_mm_ss_Subject_Subject_Size_Size_TotalAttachments_TotalAttachments_OriginalFilename_OriginalFilename_ { get { return "Click Filename Meta Filename From email To email Sent Date Time yyyy MMdd hh mm ss Subject Subject Size Size Total Attachments Total Attachments Original Filename Original Filename"; } }
        public static string RuleFilterOptions_btnTestConnection_Click_Connection_failed { get { return "Click Connection failed"; } }
        public static string RuleFilterOptions_btnTestConnection_Click_Connection_failed_message { get { return "Click Connection failed message"; } }
        public static string RuleFilterOptions_btnTestConnection_Click_Connection_succeeded { get { return "Click Connection succeeded"; } }
        public static string RuleFilterOptions_datasourceList_Failed_to_load_tables { get { return "Failed to load tables"; } }
        public static string RuleFilterType_AfterDate { get { return "After Date"; } }
        public static string RuleFilterType_AndOperator { get { return "And Operator"; } }
        public static string RuleFilterType_BeforeDate { get { return "Before Date"; } }
        public static string RuleFilterType_EmailSize { get { return "Email Size"; } }
        public static string RuleFilterType_From { get { return "From"; } }
        public static string RuleFilterType_GreaterThan { get { return "Greater Than"; } }
        public static string RuleFilterType_HasAttachment { get { return "Has Attachment"; } }
        public static string RuleFilterType_HasAttachmentPattern { get { return "Has Attachment Pattern"; } }
        public static string RuleFilterType_HasNoAttachment { get { return "Has No Attachment"; } }
        public static string RuleFilterType_HasUnreadAttachment { get { return "Has Unread Attachment"; } }
        public static string RuleFilterType_InSubject { get { return "In Subject"; } }
        public static string RuleFilterType_LessThan { get { return "Less Than"; } }
        public static string RuleFilterType_OrOperator { get { return "Or Operator"; } }
        public static string RunCommandLineAction_Name { get { return "Run Command Line Action"; } }
        public static string RunScriptAction_Name { get { return "Run Script Action"; } }
        public static string SDbMXucWsk7Q7PauqtpD_Q { get { return "SDbMXucWsk7Q7PauqtpD_Q"; } }
        public static string SaveMetaDataAction_Name { get { return "Save Meta Data Action"; } }
        public static string SaveToDbAction_Name { get { return "Save To Db Action"; } }
        public static string SomethingWentWrongWhenTryingToCheckTheSharepointSettings { get { return "Something Went Wrong When Trying To Check The Sharepoint Settings"; } }
        public static string UnhandledExceptionTestingSharepointSettings { get { return "Unhandled Exception Testing Sharepoint Settings"; } }
        public static string UnzipFilesAction_Name { get { return "Unzip Files Action"; } }
        /// <summary>
        /// A single slash, the only text here that is a path fragment rather than a message.
        /// </summary>
        public static string UploadToSharepoint_Folder_Prefix { get { return "/"; } }
        public static string UploadToSharepoint_Name { get { return "Upload To Sharepoint"; } }
        public static string ZtSFBsyJo0O_7lg6ML0G3w__ { get { return "ZtSFBsyJo0O_7lg6ML0G3w__"; } }
        /// <summary>
        /// The texts of this property and the next two are the property names themselves, unspaced,
        /// unlike most messages here, which are split into words.
        /// </summary>
        public static string cannotPasteChildRuleIntoIncompatibleRuleNode { get { return "cannotPasteChildRuleIntoIncompatibleRuleNode"; } }
        public static string cannotPasteExtractionInImproperNode { get { return "cannotPasteExtractionInImproperNode"; } }
        public static string cannotPasteIntoEmptyRuleTemplate { get { return "cannotPasteIntoEmptyRuleTemplate"; } }
        public static Bitmap copyIcon { get { return Placeholder(); } }
        public static Bitmap database { get { return Placeholder(); } }
        public static string dnaXuUm4Tr0lgHoCWHwkzg__ { get { return "dnaXuUm4Tr0lgHoCWHwkzg__"; } }
        public static string ds7_r5ZKSlYdJG7wLE6u1A__ { get { return "ds7_r5ZKSlYdJG7wLE6u1A__"; } }
        public static Bitmap folder { get { return Placeholder(); } }
        public static Bitmap gear { get { return Placeholder(); } }
        public static Bitmap image { get { return Placeholder(); } }
        public static string noExtractionSpecifiedYet { get { return "noExtractionSpecifiedYet"; } }
        public static string noFilterSpecifiedYet { get { return "noFilterSpecifiedYet"; } }
        public static Bitmap pdf { get { return Placeholder(); } }
        public static string qjtQJNqJ3DNxyJgzGjC1cg__ { get { return "qjtQJNqJ3DNxyJgzGjC1cg__"; } }
        public static string relational_operator { get { return "relational operator"; } }
        public static string ruleFilterType_cloneFiles { get { return "Rule Filter Type clone Files"; } }
        public static string sDoIwN7bpf0SWIo38DJ_wL__ { get { return "sDoIwN7bpf0SWIo38DJ_wL__"; } }
        public static string samoow0J4xOcz6zs__2lehrdit { get { return "samoow0J4xOcz6zs__2lehrdit"; } }
        public static Bitmap trash { get { return Placeholder(); } }
        public static Bitmap web { get { return Placeholder(); } }
        public static string x7iLUcxe310GsoI180bEhA__ { get { return "x7iLUcxe310GsoI180bEhA__"; } }
        public static string z_0BbMcqxcoxw4wBzst2Pg__ { get { return "z_0BbMcqxcoxw4wBzst2Pg__"; } }
    }

}
