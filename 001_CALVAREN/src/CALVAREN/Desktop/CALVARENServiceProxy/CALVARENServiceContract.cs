/*
 * The types form three layers. Plain data contracts hold values and results. The interface has
 * operations that each take and return one message contract. Each operation has a request and
 * response message pair whose single body member is a data contract carrying the actual parameters
 * or result. Every contract, body element and SOAP action shares the namespace in
 * ServiceNamespace.Value, and each action is that namespace plus "/" plus the operation name.
 * Field names, Name arguments and Order values fix the XML on the wire, so changing any of them
 * changes what the other side reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Service.Base.Types.OtherStructures;

// The CALVAREN web service contract, written once from the desktop's call sites: the operations, their
// wrapped request/response messages (every request carries the caller's credentials) and the data
// contracts of their results. Both parts build on it: the desktop's clients call it through WCF and the
// server's CALVARENWebService implements it. It is compiled into the server's assembly (CALVAREN.dll),
// which the desktop references, together with the rest of this folder.
namespace CALVAREN.Desktop.CALVARENServiceProxy
{
    /// <summary>
    /// The one namespace for every data contract, message body and action. The desktop and the
    /// server must use the identical string, because DataContractSerializer does not read members
    /// whose elements arrive in another namespace.
    /// </summary>
    internal static class ServiceNamespace
    {
        public const string Value = "http://services.agresso.com/CALVARENService/CALVARENService";
    }

    /// <summary>The ERP user, company and password a call runs under.</summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class WSCredentials
    {
        /// <summary>
        /// Order fixes the element sequence as Username, Client, Password. Moving the properties
        /// around in code changes nothing on the wire, but changing an Order value does.
        /// </summary>
        [DataMember(Order = 0)] public string Username { get; set; }

        [DataMember(Order = 1)] public string Client { get; set; }

        [DataMember(Order = 2)] public string Password { get; set; }
    }

    /// <summary>
    /// No Order is given here, so DataContractSerializer writes the members alphabetically:
    /// Description, Name, Value, whatever the declaration order.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class SystemListValue
    {
        [DataMember] public string Name { get; set; }

        [DataMember] public string Value { get; set; }

        [DataMember] public string Description { get; set; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class SystemListValuesResponse
    {
        /// <summary>
        /// Initializers like this one only help code that creates the object itself.
        /// DataContractSerializer runs no constructor or initializer when it reads a message, so a
        /// reply without this element leaves Values null.
        /// </summary>
        [DataMember] public List<SystemListValue> Values { get; set; } = new List<SystemListValue>();
    }

    /// <summary>
    /// Alphabetical order applies again, giving Flag, Name, Value. Flag is a string, and any typed
    /// meaning is left to the code that reads it.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ParameterDefinition
    {
        [DataMember] public string Name { get; set; }

        [DataMember] public string Value { get; set; }

        [DataMember] public string Flag { get; set; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ParametersResponse
    {
        [DataMember] public List<ParameterDefinition> Values { get; set; } = new List<ParameterDefinition>();
    }

    /// <summary>
    /// Attribute is written before AttributeId, because alphabetical ordering puts a name before
    /// any longer name it is a prefix of.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class AssetAttributeDefinition
    {
        [DataMember] public string Attribute { get; set; }

        [DataMember] public string AttributeId { get; set; }
    }

    /// <summary>
    /// Same shape as the other ...Response wrappers: a single Values list that the operation's
    /// result member points to.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class AssetAttributesResponse
    {
        [DataMember] public List<AssetAttributeDefinition> Values { get; set; } = new List<AssetAttributeDefinition>();
    }

    /// <summary>One field of a flexi-group, flat: the group's own values repeat on each of its fields.</summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ServiceFlexiFieldDefinition
    {
        /// <summary>
        /// Every member is a string, including Length, Order, Mandatory and IsTable, so numbers and
        /// flags arrive as text and must be parsed by the receiver. A length of ten, for instance,
        /// arrives as "10".
        /// </summary>
        [DataMember] public string Group { get; set; }

        [DataMember] public string GroupDescription { get; set; }

        [DataMember] public string IsTable { get; set; }

        [DataMember] public string ConnectedAttribute { get; set; }

        [DataMember] public string Attribute { get; set; }

        [DataMember] public string Title { get; set; }

        [DataMember] public string Column { get; set; }

        [DataMember] public string Length { get; set; }

        [DataMember] public string Mandatory { get; set; }

        [DataMember] public string Type { get; set; }

        [DataMember] public string Order { get; set; }

        [DataMember] public string OwnerColumn { get; set; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class FlexiFieldDefinitionsResponse
    {
        [DataMember] public List<ServiceFlexiFieldDefinition> Values { get; set; } = new List<ServiceFlexiFieldDefinition>();
    }

    /// <summary>
    /// Both members are strings. Alphabetically, AssetGroup is written before BaseAttribute.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class AssetGroupDefinition
    {
        [DataMember] public string AssetGroup { get; set; }

        [DataMember] public string BaseAttribute { get; set; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class AssetGroupsResponse
    {
        [DataMember] public List<AssetGroupDefinition> Values { get; set; } = new List<AssetGroupDefinition>();
    }

    /// <summary>The user's rights on one menu entry (C=4, R=8, U=2, D=1 added up).</summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class UserAccessFlag
    {
        /// <summary>
        /// AccessLevel is the sum of the flags listed above. So 12 means C and R (8 + 4), and 15
        /// means all four. Test one right with a bitwise AND: 12 &amp; 2 is 0, so U is absent.
        /// </summary>
        [DataMember] public string MenuId { get; set; }

        [DataMember] public int AccessLevel { get; set; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class UserAccessFlagsResponse
    {
        [DataMember] public List<UserAccessFlag> Values { get; set; } = new List<UserAccessFlag>();
    }

    /// <summary>
    /// Length, SequenceNo and the Allow and Key members are all strings on the wire, so the
    /// receiver does any conversion to numbers or flags.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class DocArchiveIndexDefinition
    {
        [DataMember] public string Attribute { get; set; }

        [DataMember] public string Length { get; set; }

        [DataMember] public string SequenceNo { get; set; }

        [DataMember] public string AllowParked { get; set; }

        [DataMember] public string AllowClosed { get; set; }

        [DataMember] public string KeyFlag { get; set; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class DocArchiveDefinitionResponse
    {
        [DataMember] public List<DocArchiveIndexDefinition> Values { get; set; } = new List<DocArchiveIndexDefinition>();
    }

    /// <summary>
    /// ExpiryDate and DemoVersion are nullable, so a reply can leave them out: a missing element
    /// stays null instead of becoming DateTime.MinValue or false. LicensedModules can likewise be
    /// null after reading, despite its initializer.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class LicenseInformation
    {
        [DataMember] public List<string> LicensedModules { get; set; } = new List<string>();

        [DataMember] public DateTime? ExpiryDate { get; set; }

        [DataMember] public string LicenceRequestCode { get; set; }

        [DataMember] public bool? DemoVersion { get; set; }
    }

    /// <summary>
    /// The pair that ExecuteValueDescriptionQuery, ExecuteRawQuery and GetDataListValues all
    /// return, each wrapping its rows in ValueDescriptionsResponse.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ValueDescription
    {
        [DataMember] public string Value { get; set; }

        [DataMember] public string Description { get; set; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ValueDescriptionsResponse
    {
        [DataMember] public List<ValueDescription> Values { get; set; } = new List<ValueDescription>();
    }

    /// <summary>
    /// Travels only inside SaveSettingsRequestBody.batchSizes. BatchSize and LockBatchSize default
    /// to 0 and false when a caller does not set them.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class BatchSizeDefinition
    {
        [DataMember] public string Name { get; set; }

        [DataMember] public int BatchSize { get; set; }

        [DataMember] public bool LockBatchSize { get; set; }
    }

    /// <summary>
    /// EnumMember without a Value makes the member names, Insert and Update, the wire values. The
    /// numbers 0 and 1 are not sent, so renaming a member changes the message but reordering does
    /// not.
    /// </summary>
    [DataContract(Name = "Operation", Namespace = ServiceNamespace.Value)]
    public enum Operation
    {
        [EnumMember] Insert,
        [EnumMember] Update
    }

    /// <summary>One field of a record to save; with encryption on, its strings are encrypted.</summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class WebServiceField
    {
        /// <summary>
        /// One shape serves main fields, related-record fields and flexi fields, since
        /// WebServiceMasterFile, WebServiceRelatedMasterFile and WebServiceFlexiGroup all hold
        /// lists of it. Without Order values it is written alphabetically, starting
        /// AutonumberingKeyField, ColumnName, DisplayName.
        /// </summary>
        [DataMember] public string FieldName { get; set; }

        [DataMember] public string ColumnName { get; set; }

        [DataMember] public string DisplayName { get; set; }

        [DataMember] public bool KeyField { get; set; }

        [DataMember] public bool AutonumberingKeyField { get; set; }

        /// <summary>
        /// Type and value both travel as strings, so a value of any type crosses the wire as text
        /// next to a string naming its type.
        /// </summary>
        [DataMember] public string TypeStr { get; set; }

        [DataMember] public string ValueStr { get; set; }

        [DataMember] public bool ForceEmpty { get; set; }
    }

    /// <summary>
    /// A related record carries only a name, a display name and its fields. The Operation lives on
    /// the owning WebServiceMasterFile alone.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class WebServiceRelatedMasterFile
    {
        [DataMember] public string Name { get; set; }

        [DataMember] public string DisplayName { get; set; }

        [DataMember] public List<WebServiceField> Fields { get; set; } = new List<WebServiceField>();
    }

    /// <summary>
    /// A flexi-group is identified only by GroupName and carries its fields in FlexiFields, the
    /// same WebServiceField shape as ordinary fields.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class WebServiceFlexiGroup
    {
        [DataMember] public string GroupName { get; set; }

        [DataMember] public List<WebServiceField> FlexiFields { get; set; } = new List<WebServiceField>();
    }

    /// <summary>A record to save, with its related records and flexi-groups.</summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class WebServiceMasterFile
    {
        /// <summary>
        /// Each record states its own Operation, so one SaveUpdate request can carry inserts and
        /// updates side by side in masterFiles.
        /// </summary>
        [DataMember] public Operation Operation { get; set; }

        [DataMember] public string AttributeId { get; set; }

        [DataMember] public string Name { get; set; }

        [DataMember] public string DisplayName { get; set; }

        [DataMember] public List<WebServiceField> Fields { get; set; } = new List<WebServiceField>();

        /// <summary>
        /// The element name is RelatedMasterFile, singular, even though it holds a list. It is the
        /// wire name, so it cannot be renamed on one side only.
        /// </summary>
        [DataMember] public List<WebServiceRelatedMasterFile> RelatedMasterFile { get; set; } = new List<WebServiceRelatedMasterFile>();

        [DataMember] public List<WebServiceFlexiGroup> FlexiGroups { get; set; } = new List<WebServiceFlexiGroup>();
    }

    /// <summary>A key the save changed: its field, the value sent and the value the ERP gave.</summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class MasterFileKeyDefinition
    {
        /// <summary>
        /// Sent back inside SaveUpdateResult.MasterFileKeys, one entry per changed key, so a caller
        /// can match old values against the ones it sent.
        /// </summary>
        [DataMember] public string KeyFieldName { get; set; }

        [DataMember] public string KeyFieldOldValue { get; set; }

        [DataMember] public string KeyFieldNewValue { get; set; }
    }

    /// <summary>
    /// Errors and Messages are separate text lists. Because initializers are skipped on reading,
    /// either can be null on the client when the reply has no element for it.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class SaveUpdateResult
    {
        [DataMember] public List<string> Errors { get; set; } = new List<string>();

        [DataMember] public List<string> Messages { get; set; } = new List<string>();

        [DataMember] public string MasterFileName { get; set; }

        [DataMember] public List<MasterFileKeyDefinition> MasterFileKeys { get; set; } = new List<MasterFileKeyDefinition>();
    }

    /// <summary>
    /// Name makes the contract appear as CALVARENServiceSoap rather than as the interface name.
    /// Client and server endpoints match on that name plus the namespace.
    /// </summary>
    [ServiceContract(Namespace = ServiceNamespace.Value, Name = "CALVARENServiceSoap")]
    public interface ICALVARENService
    {
        /// <summary>
        /// ReplyAction "*" sets no fixed action for the reply. Each operation takes exactly one
        /// request message and returns one response message, so all parameters live in the request
        /// body classes further down.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetSystemInformation", ReplyAction = "*")]
        GetSystemInformationResponse GetSystemInformation(GetSystemInformationRequest request);

        /// <summary>
        /// Takes nothing but credentials, and answers with the SystemListValuesResponse wrapper of
        /// name, value and description triples.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetSystemListValues", ReplyAction = "*")]
        GetSystemListValuesResponse GetSystemListValues(GetSystemListValuesRequest request);

        /// <summary>
        /// The request body carries a client member next to credentials.Client. Both values travel,
        /// and this contract does not say which one the server uses.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetParameters", ReplyAction = "*")]
        GetParametersResponse GetParameters(GetParametersRequest request);

        /// <summary>
        /// Returns a bare string result. GetSystemSetupCode below has the same request and reply
        /// shape.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetCompanyLanguage", ReplyAction = "*")]
        GetCompanyLanguageResponse GetCompanyLanguage(GetCompanyLanguageRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetAssetAttributeIds", ReplyAction = "*")]
        GetAssetAttributeIdsResponse GetAssetAttributeIds(GetAssetAttributeIdsRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetSystemSetupCode", ReplyAction = "*")]
        GetSystemSetupCodeResponse GetSystemSetupCode(GetSystemSetupCodeRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetAccountRulesDefinitions", ReplyAction = "*")]
        GetAccountRulesDefinitionsResponse GetAccountRulesDefinitions(GetAccountRulesDefinitionsRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetAlternativeClientsTable", ReplyAction = "*")]
        GetAlternativeClientsTableResponse GetAlternativeClientsTable(GetAlternativeClientsTableRequest request);

        /// <summary>
        /// The reply flattens flexi-groups into fields: see ServiceFlexiFieldDefinition, where
        /// group values repeat on each field.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetFlexiFieldDefinitions", ReplyAction = "*")]
        GetFlexiFieldDefinitionsResponse GetFlexiFieldDefinitions(GetFlexiFieldDefinitionsRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetAssetGroupDefinitions", ReplyAction = "*")]
        GetAssetGroupDefinitionsResponse GetAssetGroupDefinitions(GetAssetGroupDefinitionsRequest request);

        /// <summary>
        /// Sends only credentials, so the user whose access flags come back is the one named in the
        /// credentials.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetAllUserAccessFlags", ReplyAction = "*")]
        GetAllUserAccessFlagsResponse GetAllUserAccessFlags(GetAllUserAccessFlagsRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetDocArchiveDefinition", ReplyAction = "*")]
        GetDocArchiveDefinitionResponse GetDocArchiveDefinition(GetDocArchiveDefinitionRequest request);

        /// <summary>
        /// GetLicenceInformation returns the full LicenseInformation, while ValidateLicence sends
        /// one key string and gets a bool. Operation names spell Licence and the data type spells
        /// License, and both spellings are wire names.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetLicenceInformation", ReplyAction = "*")]
        GetLicenceInformationResponse GetLicenceInformation(GetLicenceInformationRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/ValidateLicence", ReplyAction = "*")]
        ValidateLicenceResponse ValidateLicence(ValidateLicenceRequest request);

        /// <summary>
        /// GetAttributeDefinitions, GetAttributesTable and GetPersonnelEmploymentTable all return
        /// DataSetSerialized and take a compress flag, as do GetDataSet and RetrieveData.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetAttributeDefinitions", ReplyAction = "*")]
        GetAttributeDefinitionsResponse GetAttributeDefinitions(GetAttributeDefinitionsRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetAttributesTable", ReplyAction = "*")]
        GetAttributesTableResponse GetAttributesTable(GetAttributesTableRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetPersonnelEmploymentTable", ReplyAction = "*")]
        GetPersonnelEmploymentTableResponse GetPersonnelEmploymentTable(GetPersonnelEmploymentTableRequest request);

        /// <summary>
        /// GetSetting returns the same SettingStructure type that SaveSettings sends, so a value
        /// read here can be changed and sent back.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetSetting", ReplyAction = "*")]
        GetSettingResponse GetSetting(GetSettingRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/SaveSettings", ReplyAction = "*")]
        SaveSettingsResponse SaveSettings(SaveSettingsRequest request);

        /// <summary>
        /// Sends a whole SQL text in sql and gets a DataSetSerialized back.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetDataSet", ReplyAction = "*")]
        GetDataSetResponse GetDataSet(GetDataSetRequest request);

        /// <summary>
        /// ExecuteValueDescriptionQuery names value column, description column, table, filter and
        /// order column separately. ExecuteRawQuery sends one query string. Both answers come back
        /// as ValueDescriptionsResponse.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/ExecuteValueDescriptionQuery", ReplyAction = "*")]
        ExecuteValueDescriptionQueryResponse ExecuteValueDescriptionQuery(ExecuteValueDescriptionQueryRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/ExecuteRawQuery", ReplyAction = "*")]
        ExecuteRawQueryResponse ExecuteRawQuery(ExecuteRawQueryRequest request);

        /// <summary>
        /// Sends assembly and type names with an argument string, plus field, table and client, and
        /// receives value and description pairs.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/GetDataListValues", ReplyAction = "*")]
        GetDataListValuesResponse GetDataListValues(GetDataListValuesRequest request);

        [OperationContract(Action = ServiceNamespace.Value + "/GetMatrixDefinition", ReplyAction = "*")]
        GetMatrixDefinitionResponse GetMatrixDefinition(GetMatrixDefinitionRequest request);

        /// <summary>
        /// Takes one MainSelect and a list of ChildSelect and returns a single DataSetSerialized
        /// for all of them.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/RetrieveData", ReplyAction = "*")]
        RetrieveDataResponse RetrieveData(RetrieveDataRequest request);

        /// <summary>
        /// Saves every record of the request in one call and returns one SaveUpdateResult covering
        /// them all.
        /// </summary>
        [OperationContract(Action = ServiceNamespace.Value + "/SaveUpdate", ReplyAction = "*")]
        SaveUpdateResponse SaveUpdate(SaveUpdateRequest request);
    }

    /// <summary>
    /// IsWrapped = false with one body member named after the operation yields a SOAP body whose
    /// only child is a GetSystemInformation element in the service namespace, holding the body's
    /// fields. Every message class below follows this pattern.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public sealed class GetSystemInformationRequest
    {
        [MessageBodyMember(Name = "GetSystemInformation", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetSystemInformationRequestBody Body;

        /// <summary>
        /// The parameterless constructor leaves Body null. The second one builds the message from a
        /// ready body in one step.
        /// </summary>
        public GetSystemInformationRequest() { }

        public GetSystemInformationRequest(GetSystemInformationRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetSystemInformationRequestBody
    {
        /// <summary>
        /// Field names are element names: this field is written as an element called credentials.
        /// That is why these lowercase public fields keep their names.
        /// </summary>
        [DataMember(Order = 0)] public WSCredentials credentials;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetSystemInformationResponse
    {
        /// <summary>
        /// The response body element is the operation name plus Response, matching the naming on
        /// the request side.
        /// </summary>
        [MessageBodyMember(Name = "GetSystemInformationResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetSystemInformationResponseBody Body;

        public GetSystemInformationResponse() { }

        public GetSystemInformationResponse(GetSystemInformationResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetSystemInformationResponseBody
    {
        /// <summary>
        /// The result member is the operation name plus Result, a pattern every response body below
        /// repeats.
        /// </summary>
        [DataMember(Order = 0)] public SystemInformation GetSystemInformationResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetSystemListValuesRequest
    {
        [MessageBodyMember(Name = "GetSystemListValues", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetSystemListValuesRequestBody Body;

        public GetSystemListValuesRequest() { }

        public GetSystemListValuesRequest(GetSystemListValuesRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetSystemListValuesRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetSystemListValuesResponse
    {
        [MessageBodyMember(Name = "GetSystemListValuesResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetSystemListValuesResponseBody Body;

        public GetSystemListValuesResponse() { }

        public GetSystemListValuesResponse(GetSystemListValuesResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetSystemListValuesResponseBody
    {
        [DataMember(Order = 0)] public SystemListValuesResponse GetSystemListValuesResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetParametersRequest
    {
        [MessageBodyMember(Name = "GetParameters", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetParametersRequestBody Body;

        public GetParametersRequest() { }

        public GetParametersRequest(GetParametersRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetParametersRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// client comes after credentials at Order 1. With Order set, the element order in the
        /// message follows these numbers.
        /// </summary>
        [DataMember(Order = 1)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetParametersResponse
    {
        [MessageBodyMember(Name = "GetParametersResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetParametersResponseBody Body;

        public GetParametersResponse() { }

        public GetParametersResponse(GetParametersResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetParametersResponseBody
    {
        [DataMember(Order = 0)] public ParametersResponse GetParametersResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetCompanyLanguageRequest
    {
        [MessageBodyMember(Name = "GetCompanyLanguage", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetCompanyLanguageRequestBody Body;

        public GetCompanyLanguageRequest() { }

        public GetCompanyLanguageRequest(GetCompanyLanguageRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetCompanyLanguageRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// Same two members as the GetParameters body. Only the operation name on the body element
        /// tells the two requests apart.
        /// </summary>
        [DataMember(Order = 1)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetCompanyLanguageResponse
    {
        [MessageBodyMember(Name = "GetCompanyLanguageResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetCompanyLanguageResponseBody Body;

        public GetCompanyLanguageResponse() { }

        public GetCompanyLanguageResponse(GetCompanyLanguageResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetCompanyLanguageResponseBody
    {
        /// <summary>
        /// A plain string result. It stays null if the reply has no such element.
        /// </summary>
        [DataMember(Order = 0)] public string GetCompanyLanguageResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAssetAttributeIdsRequest
    {
        [MessageBodyMember(Name = "GetAssetAttributeIds", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAssetAttributeIdsRequestBody Body;

        public GetAssetAttributeIdsRequest() { }

        public GetAssetAttributeIdsRequest(GetAssetAttributeIdsRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAssetAttributeIdsRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAssetAttributeIdsResponse
    {
        [MessageBodyMember(Name = "GetAssetAttributeIdsResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAssetAttributeIdsResponseBody Body;

        public GetAssetAttributeIdsResponse() { }

        public GetAssetAttributeIdsResponse(GetAssetAttributeIdsResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAssetAttributeIdsResponseBody
    {
        /// <summary>
        /// Each AssetAttributeDefinition in the result pairs an Attribute with an AttributeId, both
        /// as text.
        /// </summary>
        [DataMember(Order = 0)] public AssetAttributesResponse GetAssetAttributeIdsResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetSystemSetupCodeRequest
    {
        [MessageBodyMember(Name = "GetSystemSetupCode", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetSystemSetupCodeRequestBody Body;

        public GetSystemSetupCodeRequest() { }

        public GetSystemSetupCodeRequest(GetSystemSetupCodeRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetSystemSetupCodeRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetSystemSetupCodeResponse
    {
        [MessageBodyMember(Name = "GetSystemSetupCodeResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetSystemSetupCodeResponseBody Body;

        public GetSystemSetupCodeResponse() { }

        public GetSystemSetupCodeResponse(GetSystemSetupCodeResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetSystemSetupCodeResponseBody
    {
        /// <summary>
        /// Another bare string result. Like GetCompanyLanguage, it needs no wrapper class.
        /// </summary>
        [DataMember(Order = 0)] public string GetSystemSetupCodeResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAccountRulesDefinitionsRequest
    {
        [MessageBodyMember(Name = "GetAccountRulesDefinitions", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAccountRulesDefinitionsRequestBody Body;

        public GetAccountRulesDefinitionsRequest() { }

        public GetAccountRulesDefinitionsRequest(GetAccountRulesDefinitionsRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAccountRulesDefinitionsRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAccountRulesDefinitionsResponse
    {
        [MessageBodyMember(Name = "GetAccountRulesDefinitionsResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAccountRulesDefinitionsResponseBody Body;

        public GetAccountRulesDefinitionsResponse() { }

        public GetAccountRulesDefinitionsResponse(GetAccountRulesDefinitionsResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAccountRulesDefinitionsResponseBody
    {
        /// <summary>
        /// The result type is taken from the imported namespaces rather than declared in this
        /// contract file.
        /// </summary>
        [DataMember(Order = 0)] public AccountRulesResponse GetAccountRulesDefinitionsResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAlternativeClientsTableRequest
    {
        [MessageBodyMember(Name = "GetAlternativeClientsTable", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAlternativeClientsTableRequestBody Body;

        public GetAlternativeClientsTableRequest() { }

        public GetAlternativeClientsTableRequest(GetAlternativeClientsTableRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAlternativeClientsTableRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAlternativeClientsTableResponse
    {
        [MessageBodyMember(Name = "GetAlternativeClientsTableResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAlternativeClientsTableResponseBody Body;

        public GetAlternativeClientsTableResponse() { }

        public GetAlternativeClientsTableResponse(GetAlternativeClientsTableResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAlternativeClientsTableResponseBody
    {
        /// <summary>
        /// The result is an AlternativeClientsDefinition, taken from the imported namespaces like
        /// the account rules result.
        /// </summary>
        [DataMember(Order = 0)] public AlternativeClientsDefinition GetAlternativeClientsTableResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetFlexiFieldDefinitionsRequest
    {
        [MessageBodyMember(Name = "GetFlexiFieldDefinitions", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetFlexiFieldDefinitionsRequestBody Body;

        public GetFlexiFieldDefinitionsRequest() { }

        public GetFlexiFieldDefinitionsRequest(GetFlexiFieldDefinitionsRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetFlexiFieldDefinitionsRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetFlexiFieldDefinitionsResponse
    {
        [MessageBodyMember(Name = "GetFlexiFieldDefinitionsResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetFlexiFieldDefinitionsResponseBody Body;

        public GetFlexiFieldDefinitionsResponse() { }

        public GetFlexiFieldDefinitionsResponse(GetFlexiFieldDefinitionsResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetFlexiFieldDefinitionsResponseBody
    {
        /// <summary>
        /// Unlike most replies, this one is a flat field list that the receiver has to regroup by
        /// Group.
        /// </summary>
        [DataMember(Order = 0)] public FlexiFieldDefinitionsResponse GetFlexiFieldDefinitionsResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAssetGroupDefinitionsRequest
    {
        [MessageBodyMember(Name = "GetAssetGroupDefinitions", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAssetGroupDefinitionsRequestBody Body;

        public GetAssetGroupDefinitionsRequest() { }

        public GetAssetGroupDefinitionsRequest(GetAssetGroupDefinitionsRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAssetGroupDefinitionsRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAssetGroupDefinitionsResponse
    {
        [MessageBodyMember(Name = "GetAssetGroupDefinitionsResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAssetGroupDefinitionsResponseBody Body;

        public GetAssetGroupDefinitionsResponse() { }

        public GetAssetGroupDefinitionsResponse(GetAssetGroupDefinitionsResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAssetGroupDefinitionsResponseBody
    {
        /// <summary>
        /// Each entry pairs an AssetGroup with its BaseAttribute, both strings.
        /// </summary>
        [DataMember(Order = 0)] public AssetGroupsResponse GetAssetGroupDefinitionsResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAllUserAccessFlagsRequest
    {
        [MessageBodyMember(Name = "GetAllUserAccessFlags", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAllUserAccessFlagsRequestBody Body;

        public GetAllUserAccessFlagsRequest() { }

        public GetAllUserAccessFlagsRequest(GetAllUserAccessFlagsRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAllUserAccessFlagsRequestBody
    {
        /// <summary>
        /// There is no client member, so the only company this request names is credentials.Client.
        /// </summary>
        [DataMember(Order = 0)] public WSCredentials credentials;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAllUserAccessFlagsResponse
    {
        [MessageBodyMember(Name = "GetAllUserAccessFlagsResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAllUserAccessFlagsResponseBody Body;

        public GetAllUserAccessFlagsResponse() { }

        public GetAllUserAccessFlagsResponse(GetAllUserAccessFlagsResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAllUserAccessFlagsResponseBody
    {
        /// <summary>
        /// Each flag's AccessLevel is a summed value, as described on UserAccessFlag.
        /// </summary>
        [DataMember(Order = 0)] public UserAccessFlagsResponse GetAllUserAccessFlagsResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetDocArchiveDefinitionRequest
    {
        [MessageBodyMember(Name = "GetDocArchiveDefinition", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetDocArchiveDefinitionRequestBody Body;

        public GetDocArchiveDefinitionRequest() { }

        public GetDocArchiveDefinitionRequest(GetDocArchiveDefinitionRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetDocArchiveDefinitionRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
        /// <summary>
        /// docType is the third element, after credentials and client.
        /// </summary>
        [DataMember(Order = 2)] public string docType;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetDocArchiveDefinitionResponse
    {
        [MessageBodyMember(Name = "GetDocArchiveDefinitionResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetDocArchiveDefinitionResponseBody Body;

        public GetDocArchiveDefinitionResponse() { }

        public GetDocArchiveDefinitionResponse(GetDocArchiveDefinitionResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetDocArchiveDefinitionResponseBody
    {
        /// <summary>
        /// The result lists DocArchiveIndexDefinition entries, all of whose members are strings.
        /// </summary>
        [DataMember(Order = 0)] public DocArchiveDefinitionResponse GetDocArchiveDefinitionResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetLicenceInformationRequest
    {
        [MessageBodyMember(Name = "GetLicenceInformation", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetLicenceInformationRequestBody Body;

        public GetLicenceInformationRequest() { }

        public GetLicenceInformationRequest(GetLicenceInformationRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetLicenceInformationRequestBody
    {
        /// <summary>
        /// Credentials only. The licence data returned does not depend on a client member.
        /// </summary>
        [DataMember(Order = 0)] public WSCredentials credentials;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetLicenceInformationResponse
    {
        [MessageBodyMember(Name = "GetLicenceInformationResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetLicenceInformationResponseBody Body;

        public GetLicenceInformationResponse() { }

        public GetLicenceInformationResponse(GetLicenceInformationResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetLicenceInformationResponseBody
    {
        [DataMember(Order = 0)] public LicenseInformation GetLicenceInformationResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class ValidateLicenceRequest
    {
        [MessageBodyMember(Name = "ValidateLicence", Namespace = ServiceNamespace.Value, Order = 0)]
        public ValidateLicenceRequestBody Body;

        public ValidateLicenceRequest() { }

        public ValidateLicenceRequest(ValidateLicenceRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ValidateLicenceRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// The key is sent as a plain string member.
        /// </summary>
        [DataMember(Order = 1)] public string key;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class ValidateLicenceResponse
    {
        [MessageBodyMember(Name = "ValidateLicenceResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public ValidateLicenceResponseBody Body;

        public ValidateLicenceResponse() { }

        public ValidateLicenceResponse(ValidateLicenceResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ValidateLicenceResponseBody
    {
        /// <summary>
        /// A bool member has no null state, so a reply without this element reads as false.
        /// </summary>
        [DataMember(Order = 0)] public bool ValidateLicenceResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAttributeDefinitionsRequest
    {
        [MessageBodyMember(Name = "GetAttributeDefinitions", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAttributeDefinitionsRequestBody Body;

        public GetAttributeDefinitionsRequest() { }

        public GetAttributeDefinitionsRequest(GetAttributeDefinitionsRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAttributeDefinitionsRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
        /// <summary>
        /// compress defaults to false when a caller does not set it.
        /// </summary>
        [DataMember(Order = 2)] public bool compress;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAttributeDefinitionsResponse
    {
        [MessageBodyMember(Name = "GetAttributeDefinitionsResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAttributeDefinitionsResponseBody Body;

        public GetAttributeDefinitionsResponse() { }

        public GetAttributeDefinitionsResponse(GetAttributeDefinitionsResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAttributeDefinitionsResponseBody
    {
        [DataMember(Order = 0)] public DataSetSerialized GetAttributeDefinitionsResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAttributesTableRequest
    {
        [MessageBodyMember(Name = "GetAttributesTable", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAttributesTableRequestBody Body;

        public GetAttributesTableRequest() { }

        public GetAttributesTableRequest(GetAttributesTableRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAttributesTableRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
        /// <summary>
        /// attributeId and dimValue are strings. fromRow and toRow are ints that stay 0 when unset,
        /// and the contract puts no rule on their order or range.
        /// </summary>
        [DataMember(Order = 2)] public string attributeId;
        [DataMember(Order = 3)] public string dimValue;
        [DataMember(Order = 4)] public int fromRow;
        [DataMember(Order = 5)] public int toRow;
        [DataMember(Order = 6)] public bool compress;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetAttributesTableResponse
    {
        [MessageBodyMember(Name = "GetAttributesTableResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetAttributesTableResponseBody Body;

        public GetAttributesTableResponse() { }

        public GetAttributesTableResponse(GetAttributesTableResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetAttributesTableResponseBody
    {
        [DataMember(Order = 0)] public DataSetSerialized GetAttributesTableResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetPersonnelEmploymentTableRequest
    {
        [MessageBodyMember(Name = "GetPersonnelEmploymentTable", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetPersonnelEmploymentTableRequestBody Body;

        public GetPersonnelEmploymentTableRequest() { }

        public GetPersonnelEmploymentTableRequest(GetPersonnelEmploymentTableRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetPersonnelEmploymentTableRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
        /// <summary>
        /// resourceId and sequenceRef both travel as strings between client and compress.
        /// </summary>
        [DataMember(Order = 2)] public string resourceId;
        [DataMember(Order = 3)] public string sequenceRef;
        [DataMember(Order = 4)] public bool compress;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetPersonnelEmploymentTableResponse
    {
        [MessageBodyMember(Name = "GetPersonnelEmploymentTableResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetPersonnelEmploymentTableResponseBody Body;

        public GetPersonnelEmploymentTableResponse() { }

        public GetPersonnelEmploymentTableResponse(GetPersonnelEmploymentTableResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetPersonnelEmploymentTableResponseBody
    {
        [DataMember(Order = 0)] public DataSetSerialized GetPersonnelEmploymentTableResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetSettingRequest
    {
        [MessageBodyMember(Name = "GetSetting", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetSettingRequestBody Body;

        public GetSettingRequest() { }

        public GetSettingRequest(GetSettingRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetSettingRequestBody
    {
        /// <summary>
        /// Credentials alone. The returned SettingStructure is the same type SaveSettings sends.
        /// </summary>
        [DataMember(Order = 0)] public WSCredentials credentials;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetSettingResponse
    {
        [MessageBodyMember(Name = "GetSettingResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetSettingResponseBody Body;

        public GetSettingResponse() { }

        public GetSettingResponse(GetSettingResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetSettingResponseBody
    {
        [DataMember(Order = 0)] public SettingStructure GetSettingResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class SaveSettingsRequest
    {
        [MessageBodyMember(Name = "SaveSettings", Namespace = ServiceNamespace.Value, Order = 0)]
        public SaveSettingsRequestBody Body;

        public SaveSettingsRequest() { }

        public SaveSettingsRequest(SaveSettingsRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class SaveSettingsRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public SettingStructure settings;
        /// <summary>
        /// Batch sizes travel next to the settings in the same call. A null list is written as a
        /// nil element rather than left out.
        /// </summary>
        [DataMember(Order = 2)] public List<BatchSizeDefinition> batchSizes;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class SaveSettingsResponse
    {
        [MessageBodyMember(Name = "SaveSettingsResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public SaveSettingsResponseBody Body;

        public SaveSettingsResponse() { }

        public SaveSettingsResponse(SaveSettingsResponseBody body) { Body = body; }
    }

    /// <summary>
    /// This data contract is empty, yet it still produces the SaveSettingsResponse element. The
    /// reply only signals that the call finished without a fault.
    /// </summary>
    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class SaveSettingsResponseBody
    {
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetDataSetRequest
    {
        [MessageBodyMember(Name = "GetDataSet", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetDataSetRequestBody Body;

        public GetDataSetRequest() { }

        public GetDataSetRequest(GetDataSetRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetDataSetRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// The query text travels as a single string, followed by the compress flag at Order 2.
        /// </summary>
        [DataMember(Order = 1)] public string sql;
        [DataMember(Order = 2)] public bool compress;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetDataSetResponse
    {
        [MessageBodyMember(Name = "GetDataSetResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetDataSetResponseBody Body;

        public GetDataSetResponse() { }

        public GetDataSetResponse(GetDataSetResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetDataSetResponseBody
    {
        [DataMember(Order = 0)] public DataSetSerialized GetDataSetResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class ExecuteValueDescriptionQueryRequest
    {
        [MessageBodyMember(Name = "ExecuteValueDescriptionQuery", Namespace = ServiceNamespace.Value, Order = 0)]
        public ExecuteValueDescriptionQueryRequestBody Body;

        public ExecuteValueDescriptionQueryRequest() { }

        public ExecuteValueDescriptionQueryRequest(ExecuteValueDescriptionQueryRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ExecuteValueDescriptionQueryRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// Five separate strings at Orders 1 to 5 describe the query instead of one SQL text.
        /// </summary>
        [DataMember(Order = 1)] public string valueColumn;
        [DataMember(Order = 2)] public string descriptionColumn;
        [DataMember(Order = 3)] public string tableName;
        [DataMember(Order = 4)] public string filter;
        [DataMember(Order = 5)] public string orderColumn;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class ExecuteValueDescriptionQueryResponse
    {
        [MessageBodyMember(Name = "ExecuteValueDescriptionQueryResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public ExecuteValueDescriptionQueryResponseBody Body;

        public ExecuteValueDescriptionQueryResponse() { }

        public ExecuteValueDescriptionQueryResponse(ExecuteValueDescriptionQueryResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ExecuteValueDescriptionQueryResponseBody
    {
        [DataMember(Order = 0)] public ValueDescriptionsResponse ExecuteValueDescriptionQueryResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class ExecuteRawQueryRequest
    {
        [MessageBodyMember(Name = "ExecuteRawQuery", Namespace = ServiceNamespace.Value, Order = 0)]
        public ExecuteRawQueryRequestBody Body;

        public ExecuteRawQueryRequest() { }

        public ExecuteRawQueryRequest(ExecuteRawQueryRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ExecuteRawQueryRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// Just credentials and a single query string. The reply is still reduced to value and
        /// description pairs.
        /// </summary>
        [DataMember(Order = 1)] public string query;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class ExecuteRawQueryResponse
    {
        [MessageBodyMember(Name = "ExecuteRawQueryResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public ExecuteRawQueryResponseBody Body;

        public ExecuteRawQueryResponse() { }

        public ExecuteRawQueryResponse(ExecuteRawQueryResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class ExecuteRawQueryResponseBody
    {
        [DataMember(Order = 0)] public ValueDescriptionsResponse ExecuteRawQueryResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetDataListValuesRequest
    {
        [MessageBodyMember(Name = "GetDataListValues", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetDataListValuesRequestBody Body;

        public GetDataListValuesRequest() { }

        public GetDataListValuesRequest(GetDataListValuesRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetDataListValuesRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// client comes last here, at Order 6. In most other bodies it follows credentials at Order
        /// 1. The numbers, not the position in the class, set the element order.
        /// </summary>
        [DataMember(Order = 1)] public string assembly;
        [DataMember(Order = 2)] public string type;
        [DataMember(Order = 3)] public string arguments;
        [DataMember(Order = 4)] public string fieldName;
        [DataMember(Order = 5)] public string tableName;
        [DataMember(Order = 6)] public string client;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetDataListValuesResponse
    {
        [MessageBodyMember(Name = "GetDataListValuesResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetDataListValuesResponseBody Body;

        public GetDataListValuesResponse() { }

        public GetDataListValuesResponse(GetDataListValuesResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetDataListValuesResponseBody
    {
        /// <summary>
        /// Same result type as the two query operations, so one reader handles all three replies.
        /// </summary>
        [DataMember(Order = 0)] public ValueDescriptionsResponse GetDataListValuesResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetMatrixDefinitionRequest
    {
        [MessageBodyMember(Name = "GetMatrixDefinition", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetMatrixDefinitionRequestBody Body;

        public GetMatrixDefinitionRequest() { }

        public GetMatrixDefinitionRequest(GetMatrixDefinitionRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetMatrixDefinitionRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        [DataMember(Order = 1)] public string client;
        /// <summary>
        /// matrixId is an int, 0 when unset.
        /// </summary>
        [DataMember(Order = 2)] public int matrixId;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class GetMatrixDefinitionResponse
    {
        [MessageBodyMember(Name = "GetMatrixDefinitionResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public GetMatrixDefinitionResponseBody Body;

        public GetMatrixDefinitionResponse() { }

        public GetMatrixDefinitionResponse(GetMatrixDefinitionResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class GetMatrixDefinitionResponseBody
    {
        /// <summary>
        /// The matrix result type comes from the CALVAREN.Common.Context.Matrix namespace imported
        /// at the top.
        /// </summary>
        [DataMember(Order = 0)] public MatrixStructure GetMatrixDefinitionResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class RetrieveDataRequest
    {
        [MessageBodyMember(Name = "RetrieveData", Namespace = ServiceNamespace.Value, Order = 0)]
        public RetrieveDataRequestBody Body;

        public RetrieveDataRequest() { }

        public RetrieveDataRequest(RetrieveDataRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class RetrieveDataRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// One main selection plus a list of child selections go out in one request. A null
        /// childSelects list is sent as a nil element.
        /// </summary>
        [DataMember(Order = 1)] public MainSelect mainSelect;
        [DataMember(Order = 2)] public List<ChildSelect> childSelects;
        [DataMember(Order = 3)] public bool compress;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class RetrieveDataResponse
    {
        [MessageBodyMember(Name = "RetrieveDataResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public RetrieveDataResponseBody Body;

        public RetrieveDataResponse() { }

        public RetrieveDataResponse(RetrieveDataResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class RetrieveDataResponseBody
    {
        /// <summary>
        /// One DataSetSerialized carries the result of the main and child selections together.
        /// </summary>
        [DataMember(Order = 0)] public DataSetSerialized RetrieveDataResult;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class SaveUpdateRequest
    {
        [MessageBodyMember(Name = "SaveUpdate", Namespace = ServiceNamespace.Value, Order = 0)]
        public SaveUpdateRequestBody Body;

        public SaveUpdateRequest() { }

        public SaveUpdateRequest(SaveUpdateRequestBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class SaveUpdateRequestBody
    {
        [DataMember(Order = 0)] public WSCredentials credentials;
        /// <summary>
        /// One encrypted flag covers every record in masterFiles. A request cannot mix encrypted
        /// and plain records.
        /// </summary>
        [DataMember(Order = 1)] public List<WebServiceMasterFile> masterFiles;
        [DataMember(Order = 2)] public bool encrypted;
    }

    [MessageContract(IsWrapped = false)]
    public sealed class SaveUpdateResponse
    {
        [MessageBodyMember(Name = "SaveUpdateResponse", Namespace = ServiceNamespace.Value, Order = 0)]
        public SaveUpdateResponseBody Body;

        public SaveUpdateResponse() { }

        public SaveUpdateResponse(SaveUpdateResponseBody body) { Body = body; }
    }

    [DataContract(Namespace = ServiceNamespace.Value)]
    public sealed class SaveUpdateResponseBody
    {
        /// <summary>
        /// The member shares its name with its type, SaveUpdateResult. C# allows this, and the
        /// element is named SaveUpdateResult either way.
        /// </summary>
        [DataMember(Order = 0)] public SaveUpdateResult SaveUpdateResult;
    }
}
