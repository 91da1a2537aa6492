// The client's texts and names whose values are hidden with the client's strings: each one
// is a placeholder made from its name. The few that only carry a format or a cell layout the
// code itself shows (the control sheet's name, cell ranges, the text number format) hold it.
public static class ApplicationConstants
{
    /// <summary>
    /// Members declared static readonly are read from this class when the program runs. The const
    /// members among them, such as BridgeVersionNumber and ExcelTextNumberFormat, are copied into
    /// every assembly that uses them when that assembly is built. Changing a const value therefore
    /// also needs those callers rebuilt; changing a static readonly value does not.
    /// </summary>
    public static readonly string addMasterFilesWorksheetMessage = "#ApplicationConstants.addMasterFilesWorksheetMessage";
    public static readonly string AssetMasterFileName = "#ApplicationConstants.AssetMasterFileName";
    public static readonly string AttributeMasterFileName = "#ApplicationConstants.AttributeMasterFileName";
    /// <summary>
    /// This is a string, not a number, so any test against it is textual: "1", "01" and "1.0" are
    /// three different values to an ordinal comparison.
    /// </summary>
    public const string BridgeVersionNumber = "1";
    public const string ClientName = "CALVAREN";
    public const string CommentFontName = "Tahoma";
    public const string ControlWorksheetTitle = "ControlSheet";
    public static readonly string Events = "#ApplicationConstants.Events";
    public static readonly string ExcelDetailsDefaultValueText = "#ApplicationConstants.ExcelDetailsDefaultValueText";
    public static readonly string ExcelDetailsDefaultValueTextItalic = "#ApplicationConstants.ExcelDetailsDefaultValueTextItalic";
    public static readonly string ExcelDetailsFieldNamesText = "#ApplicationConstants.ExcelDetailsFieldNamesText";
    public static readonly string ExcelDetailsMaxLengthText = "#ApplicationConstants.ExcelDetailsMaxLengthText";
    /// <summary>
    /// The value is the row number that closes a range opened by ExcelHeaderSearchRangeStart. For
    /// example, "A3:" followed by the column letters "AB" and then this "3" gives "A3:AB3", which
    /// is row 3 from column A through column AB.
    /// </summary>
    public const string ExcelHeaderSearchRangeEnd = "3";
    /// <summary>
    /// The start cell with its colon already attached, so only the end column's letters and
    /// ExcelHeaderSearchRangeEnd need to follow. MasterFileRules.GetColumnLetter turns a 1-based
    /// column number into those letters, for example 28 into "AB".
    /// </summary>
    public const string ExcelHeaderSearchRangeStart = "A3:";
    /// <summary>
    /// Formatting column letters and a row number builds a cell address.
    /// string.Format(ExcelRangeFormat, "AB", 12) gives "AB12", and
    /// MasterFileRules.GetColumnOrdinalFromAddress takes "AB" back out of that address.
    /// </summary>
    public const string ExcelRangeFormat = "{0}{1}";
    /// <summary>
    /// The same address with a leading colon, written as the end of a range. Appending ":AB12" to
    /// "A1" gives "A1:AB12".
    /// </summary>
    public const string ExcelRangeFormatWithBrackets = ":{0}{1}";
    /// <summary>
    /// "@" is Excel's Text number format. A cell formatted with it keeps what is entered as text,
    /// so an entry such as 0012 keeps its leading zeros and is not turned into the number 12.
    /// </summary>
    public const string ExcelTextNumberFormat = "@";
    /// <summary>
    /// The extension is ".xls" with no trailing x. An ordinal comparison of a file's extension with
    /// it does not match ".xlsx", and ".xls" is itself a prefix of ".xlsx".
    /// </summary>
    public const string FileExtensionFormatExcel = ".xls";
    /// <summary>
    /// This holds the same character as UserInterfaceConstant.UnderScore, but the two are separate
    /// constants, so editing one leaves the other unchanged.
    /// </summary>
    public const string FlexiSheetNameSplit = "_";
    public static readonly string InvalidFileNameCharacter = "#ApplicationConstants.InvalidFileNameCharacter";
    public static readonly string InvalidFileNameChars = "#ApplicationConstants.InvalidFileNameChars";
    /// <summary>
    /// Environment.NewLine is a property read when the program runs, not a compile-time constant,
    /// so this member can only be static readonly. Its value is "\r\n" on Windows and "\n" on
    /// Unix-like systems.
    /// </summary>
    public static readonly string NewLine = System.Environment.NewLine;
    public static readonly string NotInDataRetrieveFile = "#ApplicationConstants.NotInDataRetrieveFile";
    public static readonly string ProgressAlmostCompleteMessage = "#ApplicationConstants.ProgressAlmostCompleteMessage";
    public static readonly string ProgressCreatingTemplateHelpMessage = "#ApplicationConstants.ProgressCreatingTemplateHelpMessage";
    public static readonly string ProgressCreatingTemplateLinkedMessage = "#ApplicationConstants.ProgressCreatingTemplateLinkedMessage";
    public static readonly string ProgressCreatingTemplateMessage = "#ApplicationConstants.ProgressCreatingTemplateMessage";
    public static readonly string ProgressExampleDataMessage = "#ApplicationConstants.ProgressExampleDataMessage";
    public static readonly string ProgressUiCreatedentTemplateMessage = "#ApplicationConstants.ProgressUiCreatedentTemplateMessage";
    public static readonly string ReservationSystemInfo = "#ApplicationConstants.ReservationSystemInfo";
    public static readonly string SheetHiddenControlFieldAttribute = "#ApplicationConstants.SheetHiddenControlFieldAttribute";
    public static readonly string SheetHiddenControlFieldBridgeVersionNo = "#ApplicationConstants.SheetHiddenControlFieldBridgeVersionNo";
    public static readonly string SheetHiddenControlFieldBuildVersionNo = "#ApplicationConstants.SheetHiddenControlFieldBuildVersionNo";
    public static readonly string SheetHiddenControlFieldMasterFile = "#ApplicationConstants.SheetHiddenControlFieldMasterFile";
    public static readonly string SheetTwoHeaderMandatoryInsertionOnlyCellComment = "#ApplicationConstants.SheetTwoHeaderMandatoryInsertionOnlyCellComment";
    public static readonly string SheetTwoHeaderMandatoryInsertionOnlyCellComment2 = "#ApplicationConstants.SheetTwoHeaderMandatoryInsertionOnlyCellComment2";
    public static readonly string SheetTwoHeaderMandatoryInsertionOnlyCellComment3 = "#ApplicationConstants.SheetTwoHeaderMandatoryInsertionOnlyCellComment3";
    public static readonly string SheetTwoHeaderMandatoryInsertionOnlyEntryText = "#ApplicationConstants.SheetTwoHeaderMandatoryInsertionOnlyEntryText";
    public static readonly string SheetTwoHeaderMandatoryOptionalEntryText = "#ApplicationConstants.SheetTwoHeaderMandatoryOptionalEntryText";
    public static readonly string SheetTwoHeaderMandatoryStandardEntryText = "#ApplicationConstants.SheetTwoHeaderMandatoryStandardEntryText";
    public static readonly string Status = "#ApplicationConstants.Status";
}
/// <summary>
/// Despite its verb-like name, this is a class of fields and not a method. Its members are read as
/// GetMessage.AddExampleRow, with no call and no arguments.
/// </summary>
public static class GetMessage
{
    public static readonly string AddExampleRow = "#GetMessage.AddExampleRow";
    public static readonly string BadCombinedConfiguration = "#GetMessage.BadCombinedConfiguration";
    public static readonly string BadConfiguration = "#GetMessage.BadConfiguration";
    public static readonly string CannotOpen = "#GetMessage.CannotOpen";
    public static readonly string ContinueToUse = "#GetMessage.ContinueToUse";
    public static readonly string HelpTab = "#GetMessage.HelpTab";
    public static readonly string InferredRelationsAvailable = "#GetMessage.InferredRelationsAvailable";
    public static readonly string InferredRelationsNotAvailable = "#GetMessage.InferredRelationsNotAvailable";
    public static readonly string LockTheExcelTooltip = "#GetMessage.LockTheExcelTooltip";
    public static readonly string SomethingWrongCSV = "#GetMessage.SomethingWrongCSV";
    public static readonly string SomethingWrongPDF = "#GetMessage.SomethingWrongPDF";
    public static readonly string TemplateCannotLoad = "#GetMessage.TemplateCannotLoad";
    public static readonly string TemplateNotSaved = "#GetMessage.TemplateNotSaved";
    public static readonly string TemplateOutdated = "#GetMessage.TemplateOutdated";
    public static readonly string TemplateWillOnlyLoadDataCompatible = "#GetMessage.TemplateWillOnlyLoadDataCompatible";
}
/// <summary>
/// Despite its name, this is a static class of static readonly strings, not an enum. Because the
/// members are not constants, they cannot be used as case labels in a switch and must be compared
/// with == or Equals.
/// </summary>
public static class MessageEnum
{
    public static readonly string LoadingData = "#MessageEnum.LoadingData";
    public static readonly string LoadingFilter = "#MessageEnum.LoadingFilter";
}
public static class UserInterfaceConstant
{
    public const string UnderScore = "_";
}
public static class STATIC
{
    /// <summary>
    /// A fixed year-month-day order with hyphens. MasterFileRules.jdf returns it for the dates the
    /// service sends. The user's day/month choice only affects MasterFileRules.jde, so this format
    /// stays the same whatever the user chose.
    /// </summary>
    public const string LANGUAGE_CULTURE_DATE_FORMAT = "yyyy-MM-dd";
    public const string LITE_DB_FILE = "CALVAREN.db";
    public const string LITE_DB_TABLE = "AttributeValues";
    public const int UDM_GET_ATTRIBUTE_VALUES_COUNT = 1000;
}
public static class AssetHeaders
{
    public static readonly string Asset_Relations = "#AssetHeaders.Asset_Relations";
    public static readonly string Related_Attribute = "#AssetHeaders.Related_Attribute";
    public static readonly string Relationship_Value1 = "#AssetHeaders.Relationship_Value1";
}
public static class MainSheetHeaders
{
    public static readonly string AssetGroup = "#MainSheetHeaders.AssetGroup";
    public static readonly string Classification = "#MainSheetHeaders.Classification";
    public static readonly string Location = "#MainSheetHeaders.Location";
    public static readonly string MainAsset = "#MainSheetHeaders.MainAsset";
}
public static class CALVARENConstants
{
    public static readonly string Active = "#CALVARENConstants.Active";
    public static readonly string IdValue = "#CALVARENConstants.IdValue";
    public static readonly string RelationsPercent = "#CALVARENConstants.RelationsPercent";
}
public static class Auxiliaries
{
    public static readonly string AttributeFieldName = "#Auxiliaries.AttributeFieldName";
    public static readonly string RelatedContactCommunicationWay = "#Auxiliaries.RelatedContactCommunicationWay";
}
public static class RegularExpressions
{
    /// <summary>
    /// Anchored at both ends, so the whole string must be one or more ASCII digits. For example,
    /// "0012" matches, while "", "-5", "1.5" and " 7" do not. Without RegexOptions, $ also matches
    /// before a final "\n", so "12\n" passes too.
    /// </summary>
    public const string ONLY_NUMBERS = "^[0-9]+$";
}
public static class FieldCaption
{
    public static readonly string LoadersPermit = "#FieldCaption.LoadersPermit";
}
public static class TypeCaption
{
    public static readonly string String = "#TypeCaption.String";
}
public static class RelatedMasterFileName
{
    public static readonly string PermitToLoaders = "#RelatedMasterFileName.PermitToLoaders";
}
public static class MasterFileName
{
    public static readonly string ASSET_MASTERFILENAME = "#MasterFileName.ASSET_MASTERFILENAME";
    public static readonly string LogicalMasterFile = "#MasterFileName.LogicalMasterFile";
    public static readonly string TransDocArchive = "#MasterFileName.TransDocArchive";
    public static readonly string TransDocArchiveRecord = "#MasterFileName.TransDocArchiveRecord";
}
public static class MasterFileNames
{
    public static readonly string CardHolders = "#MasterFileNames.CardHolders";
    public static readonly string EventsClientIdentity = "#MasterFileNames.EventsClientIdentity";
    public static readonly string MFReservationSystemInfoCompSfwCardInfo = "#MasterFileNames.MFReservationSystemInfoCompSfwCardInfo";
    public static readonly string PersonalCards = "#MasterFileNames.PersonalCards";
    public static readonly string TFReservationSystemInfoGenSysCardLinkCode = "#MasterFileNames.TFReservationSystemInfoGenSysCardLinkCode";
}
/// <summary>
/// C# names are case-sensitive, so MasterFileName, MasterFileNames and this MasterfileNames are
/// three distinct classes. A member must be looked up in the class that declares it; for example,
/// Lookups exists only here.
/// </summary>
public static class MasterfileNames
{
    public static readonly string Lookups = "#MasterfileNames.Lookups";
    public static readonly string Matter = "#MasterfileNames.Matter";
    public static readonly string ProjectAddress = "#MasterfileNames.ProjectAddress";
}
public static class Errors
{
    public static readonly string CheckSpelling = "#Errors.CheckSpelling";
    public static readonly string CorrectStructureOrAddKey = "#Errors.CorrectStructureOrAddKey";
    public static readonly string InRows = "#Errors.InRows";
    public static readonly string MissingKeyFieldsFromMasterFile = "#Errors.MissingKeyFieldsFromMasterFile";
    public static readonly string OrphanValue = "#Errors.OrphanValue";
    public static readonly string OrphanValuesAddWarningNote = "#Errors.OrphanValuesAddWarningNote";
    public static readonly string WarningBecauseFieldIsKey = "#Errors.WarningBecauseFieldIsKey";
}
public static class Other
{
    public const string Comma = ",";
    public static readonly string ExcelRowProgressBar = "#Other.ExcelRowProgressBar";
    /// <summary>The default-value cell of a field that takes no default (the marker the server writes and reads too).</summary>
    public const string Na = "*#NODEFAULT#*";
}
public static class FieldName
{
    public static readonly string MainID = "#FieldName.MainID";
    public static readonly string MasterID = "#FieldName.MasterID";
    public static readonly string MasterMasterID = "#FieldName.MasterMasterID";
    public static readonly string RelatedMainID = "#FieldName.RelatedMainID";
    public static readonly string TransDocArchAuditTrail_SeqNo = "#FieldName.TransDocArchAuditTrail_SeqNo";
}
public static class CommonConstants
{
    public static readonly string EntityReference = "#CommonConstants.EntityReference";
}
public static class Constants
{
    public static readonly string AlertMessageControlSheetVersionQuestion = "#Constants.AlertMessageControlSheetVersionQuestion";
    public static readonly string AlertMessageControlSheetVersionWarning = "#Constants.AlertMessageControlSheetVersionWarning";
    public static readonly string AlertMessageControlSheetVersionWarning2 = "#Constants.AlertMessageControlSheetVersionWarning2";
    public static readonly string AlertMessageTroubleWithAutonumbering = "#Constants.AlertMessageTroubleWithAutonumbering";
    public static readonly string AlertMessageTroubleWithAutonumbering2 = "#Constants.AlertMessageTroubleWithAutonumbering2";
    public static readonly string AlertMessageTroubleWithWorkflow = "#Constants.AlertMessageTroubleWithWorkflow";
    public static readonly string AlertMessageTroubleWithWorkflow2 = "#Constants.AlertMessageTroubleWithWorkflow2";
    public static readonly string AlertMessageTroubleWithWorkflow3 = "#Constants.AlertMessageTroubleWithWorkflow3";
    public static readonly string AlertMessageUnknownReaderErrorMsg = "#Constants.AlertMessageUnknownReaderErrorMsg";
    public static readonly string AlertMessageUnknownReaderErrorMsgDebug = "#Constants.AlertMessageUnknownReaderErrorMsgDebug";
    public static readonly string AlertMessageUnknownReaderErrorTitle = "#Constants.AlertMessageUnknownReaderErrorTitle";
    public static readonly string AnalyzerAttributeid = "#Constants.AnalyzerAttributeid";
    public static readonly string ApplicationStructure = "#Constants.ApplicationStructure";
    /// <summary>
    /// Like ApplicationConstants.BridgeVersionNumber, this holds "1", but it is a separate const.
    /// Because it is a string, it compares textually and not as a number.
    /// </summary>
    public const string ControlSheetVersion = "1";
    /// <summary>
    /// A nested static class, so its member is reached as
    /// Constants.MasterFile.NotificationTaskType. It is distinct from the top-level MasterFileName
    /// and MasterFileNames classes despite the similar name.
    /// </summary>
    public static class MasterFile
    {
        public static readonly string NotificationTaskType = "#Constants.MasterFile.NotificationTaskType";
    }
    public static readonly string ProgressInitialMessage = "#Constants.ProgressInitialMessage";
}

namespace CALVAREN.Common.Resources
{
    public static class WarningTypes
    {
        public static readonly string PercentageNotSupported = "#WarningTypes.PercentageNotSupported";
    }

    public static class MessageHelper
    {
        /// <summary>
        /// Builds the text as the type, then ": ", then the values joined with ", ". For example,
        /// ("W", 5, "x") gives "W: 5, x". With no values the result is "W: ", and a null element
        /// becomes an empty entry. An explicit null array makes string.Join throw
        /// ArgumentNullException.
        /// </summary>
        public static string GetWarningMessage(string warningType, params object[] values) => warningType + ": " + string.Join(", ", values);
    }
}

namespace CALVAREN.Common.Context.FlexiField
{
    public static class FlexiFieldHeaders
    {
        public static readonly string DateTimeString = "#FlexiFieldHeaders.DateTimeString";
        public static readonly string EntityId = "#FlexiFieldHeaders.EntityId";
        public static readonly string FlexiIEntityReference = "#FlexiFieldHeaders.FlexiIEntityReference";
        public static readonly string FlexiIID = "#FlexiFieldHeaders.FlexiIID";
    }
}

namespace CALVAREN.Common.Structures
{
    /// <summary>
    /// This is not the same class as FlexiFieldHeaders in CALVAREN.Common.Context.FlexiField. Which
    /// member a file reaches depends on the namespace it imports.
    /// </summary>
    public static class FlexiField
    {
        public static readonly string ID = "#FlexiField.ID";
        public static readonly string Line = "#FlexiField.Line";
        public static readonly string StatusString = "#FlexiField.StatusString";
        public static readonly string ClientString = "#FlexiField.ClientString";
    }
}

namespace CALVAREN.Common.Types
{
    public static class ColumnNames
    {
        public static readonly string DeleteReference = "#ColumnNames.DeleteReference";
        public static readonly string IdOwnerTableIdValue = "#ColumnNames.IdOwnerTableIdValue";
        public static readonly string OwnerTableOwnerId = "#ColumnNames.OwnerTableOwnerId";
        public static readonly string OwnerTablesOwner = "#ColumnNames.OwnerTablesOwner";
    }

    public static class TableNames
    {
        public static readonly string FlexiTableNamePrefix = "#TableNames.FlexiTableNamePrefix";
    }

    public static class MasterFileValidationTypes
    {
        public static readonly string ValidationMasterFileOwnerSelected = "#MasterFileValidationTypes.ValidationMasterFileOwnerSelected";
        public static readonly string ValidationMasterFileParentChild = "#MasterFileValidationTypes.ValidationMasterFileParentChild";
        public static readonly string ValidationOwnerSelected = "#MasterFileValidationTypes.ValidationOwnerSelected";
        public static readonly string ValidationParentChild = "#MasterFileValidationTypes.ValidationParentChild";
    }
}

/// <summary>Attributes that carry addresses.</summary>
public static class AddressRules
{
    /// <summary>
    /// The set starts empty and nothing here adds to it, so Contains returns false for every
    /// attribute until other code fills it. The reference is readonly but the set itself can be
    /// changed. It uses the default string comparer, which is ordinal and case-sensitive, so "Addr"
    /// and "addr" are different entries.
    /// </summary>
    public static readonly System.Collections.Generic.HashSet<string> KnownAttributes = new System.Collections.Generic.HashSet<string>();
}

/// <summary>The oldest server version this client works with.</summary>
public static class VersionRequirements
{
    /// <summary>
    /// new Version(1, 0) leaves Build and Revision undefined (-1). Because of that it compares
    /// below new Version(1, 0, 0), but it equals any version that BooleanConverter.ToVersion has
    /// reduced to major.minor 1.0. For example, ToVersion(1.0.5) gives 1.0, which equals this
    /// value.
    /// </summary>
    public static readonly System.Version MinimumVersion = new System.Version(1, 0);
}

/// <summary>The master file of flexi attribute structures.</summary>
public static class FlexiAttributeStructure
{
    public static readonly string FlexiStructureType = "#FlexiAttributeStructure.FlexiStructureType";
}
