/*
 * Each public operation first checks the caller's credentials through Logon, which returns a new
 * CALVARENService for that call. It then calls that service and copies the result into the desktop
 * proxy's response types. Booleans go out as "1"/"0" strings, numbers as invariant-culture text,
 * and table-shaped results as DataSets. Serialize writes each DataSet as XML with its schema and
 * disposes it. The ServiceBehavior makes one shared instance that handles one call at a time, so
 * the injected log-on delegate and database are shared by every call. SaveUpdate also refreshes a
 * server context for the call and always cleans it up afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Agresso.Foundation;
using Agresso.ServerExtension;
using CALVAREN.ACT;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Implementation;
using CALVAREN.Desktop.CALVARENServiceProxy;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Types.OtherStructures;

namespace CALVAREN.Service.Web
{
    /// <summary>
    /// The SOAP layer of CALVARENService: each operation logs the caller on with its credentials, calls
    /// CALVARENService (or, for the operations it lacks, the code that holds the data) and encodes the
    /// result the way the desktop decodes it: short strings and DataSets compressed, lists flat.
    /// </summary>
    /// <remarks>
    /// Faults carry the exception's message and detail, as an ASMX service's faults do and as the
    /// desktop shows them (under Mono a FaultException's own reason reaches the caller only so).
    /// </remarks>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single,
        IncludeExceptionDetailInFaults = true, Namespace = "http://services.agresso.com/CALVARENService/CALVARENService")]
    public sealed class CALVARENWebService : ICALVARENService
    {
        /// <summary>The release key of .NET Framework 4.8, the framework the service is built for.</summary>
        private const int TargetFrameworkReleaseKey = 528040;

        /// <summary>
        /// The host's credential check; Logon calls it on every operation with user, company and
        /// password in that order.
        /// </summary>
        private readonly Func<string, string, string, bool> _logon;
        /// <summary>
        /// Read only by GetLicenceInformation and ValidateLicence, which pass it to the licence
        /// validator.
        /// </summary>
        private readonly IServerDbAPI _database;

        /// <param name="logon">The host's log-on: user, company, password; true when they are valid.</param>
        /// <param name="database">The ERP database the host runs on (for the licence check).</param>
        public CALVARENWebService(Func<string, string, string, bool> logon, IServerDbAPI database)
        {
            _logon = logon;
            _database = database;
        }

        private CALVARENService Logon(WSCredentials credentials)
        {
            // Null credentials fault straight away without calling the host's check, so the
            // delegate never receives a null credentials object.
            if (credentials == null || !_logon(credentials.Username, credentials.Client, credentials.Password))
            {
                // A FaultException, so the desktop receives this text as the fault reason rather
                // than a generic server error.
                throw new FaultException("The user, company or password is not valid.");
            }

            // Each operation gets its own service object, so no state from one call is carried
            // into the next through it.
            return new CALVARENService();
        }

        /// <summary>
        /// The schema is written with the data so the receiver can rebuild the columns and their
        /// types. The using disposes the DataSet it is given, so callers must not touch that
        /// DataSet afterwards. The compress flag is passed through unchanged from the request.
        /// </summary>
        private static DataSetSerialized Serialize(DataSet dataSet, bool compress)
        {
            using (dataSet)
            using (var stream = new MemoryStream())
            {
                dataSet.WriteXml(stream, XmlWriteMode.WriteSchema);
                return new DataSetSerialized(stream.ToArray(), compress);
            }
        }

        /// <summary>
        /// Turns a boolean into the one-character text the desktop reads, for example true gives
        /// "1" and false gives "0".
        /// </summary>
        private static string Flag(bool value) => value ? "1" : "0";

        public GetSystemInformationResponse GetSystemInformation(GetSystemInformationRequest request)
        {
            var information = Logon(request.Body.credentials).GetSystemInformation();
            // Registry.GetValue returns null when the key is missing. The value may also be of
            // another type. In both cases the next line falls back to the built-in release key.
            var releaseKey = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", null);
            information.NetFrameworkVersionKey = releaseKey is int key ? key : TargetFrameworkReleaseKey;
            information.AgressoVersion = VersionInfo.Version;
            // Version gets the same value as AgressoVersion.
            information.Version = VersionInfo.Version;
            information.MinimumCompatibleVersion = VersionInfo.MinimumCompatibleServiceVersion.ToString();
            return new GetSystemInformationResponse(new GetSystemInformationResponseBody { GetSystemInformationResult = information });
        }

        public GetSystemListValuesResponse GetSystemListValues(GetSystemListValuesRequest request)
        {
            var result = new SystemListValuesResponse();
            foreach (var list in Logon(request.Body.credentials).GetSystemListValues())
            {
                // Flattens the named lists into one list, tagging each value with the name of its
                // list. For example, a list "A" with three values gives three entries whose Name
                // is "A".
                result.Values.AddRange(list.Value.Select(v => new SystemListValue { Name = list.Key, Value = v.Value, Description = v.Description }));
            }

            return new GetSystemListValuesResponse(new GetSystemListValuesResponseBody { GetSystemListValuesResult = result });
        }

        public GetParametersResponse GetParameters(GetParametersRequest request)
        {
            var result = new ParametersResponse();
            // Gives one entry per parameter name, with the parameter's boolean flag sent as
            // "1"/"0".
            result.Values.AddRange(Logon(request.Body.credentials).GetParameters(request.Body.client)
                .Select(p => new ParameterDefinition { Name = p.Key, Value = p.Value.Value, Flag = Flag(p.Value.Flag) }));
            return new GetParametersResponse(new GetParametersResponseBody { GetParametersResult = result });
        }

        public GetCompanyLanguageResponse GetCompanyLanguage(GetCompanyLanguageRequest request)
        {
            var language = Logon(request.Body.credentials).GetCompanyLanguage(request.Body.client);
            // A null language is sent as a compressed empty string, so the desktop always has
            // something to decompress.
            return new GetCompanyLanguageResponse(new GetCompanyLanguageResponseBody { GetCompanyLanguageResult = Compressor.CompressString(language ?? string.Empty) });
        }

        public GetAssetAttributeIdsResponse GetAssetAttributeIds(GetAssetAttributeIdsRequest request)
        {
            var result = new AssetAttributesResponse();
            // Only the dictionary's values are sent; the keys are not part of the response.
            result.Values.AddRange(Logon(request.Body.credentials).GetAssetAttributeIds(request.Body.client).Values
                .Select(a => new AssetAttributeDefinition { Attribute = a.Attribute, AttributeId = a.AttributeId }));
            return new GetAssetAttributeIdsResponse(new GetAssetAttributeIdsResponseBody { GetAssetAttributeIdsResult = result });
        }

        public GetSystemSetupCodeResponse GetSystemSetupCode(GetSystemSetupCodeRequest request)
        {
            var setupCode = Logon(request.Body.credentials).GetSystemSetupCode(request.Body.client);
            // As with the company language, a null setup code becomes an empty string before it is
            // compressed.
            return new GetSystemSetupCodeResponse(new GetSystemSetupCodeResponseBody { GetSystemSetupCodeResult = Compressor.CompressString(setupCode ?? string.Empty) });
        }

        public GetAccountRulesDefinitionsResponse GetAccountRulesDefinitions(GetAccountRulesDefinitionsRequest request)
        {
            // Builds one flat entry per account and rule, so an account with two rules gives two
            // entries that share the same Account value.
            var result = new AccountRulesResponse { Values = new List<AccountRuleDefinition>() };
            foreach (var account in Logon(request.Body.credentials).GetAccountRulesDefinitions(request.Body.client))
            {
                foreach (var rule in account.Value)
                {
                    // The period numbers are written with the invariant culture, so they go out as
                    // plain digits with no culture-specific formatting.
                    var definition = new AccountRuleDefinition
                    {
                        Account = account.Key,
                        RuleName = rule.Name,
                        Type = rule.Type,
                        PeriodFrom = rule.PeriodFrom.ToString(CultureInfo.InvariantCulture),
                        PeriodTo = rule.PeriodTo.ToString(CultureInfo.InvariantCulture)
                    };

                    // Dim1..Dim7 and their Id, Flag, DefaultVal, Matrix, Rel and RelId columns.
                    for (var i = 0; i < rule.Dim.Length; i++)
                    {
                        var dim = rule.Dim[i];
                        // A null slot is skipped, so that Dim's properties stay unset in the
                        // definition while later slots are still filled.
                        if (dim == null)
                        {
                            continue;
                        }

                        // The slot index is zero-based and the property names are one-based: i = 2
                        // gives "Dim3", "Dim3Id", "Dim3Flag" and so on.
                        var prefix = "Dim" + (i + 1);
                        SetDim(definition, prefix, dim.Attribute);
                        SetDim(definition, prefix + "Id", dim.AttributeId);
                        // The flag's numeric value is cast to a char and sent as a one-character
                        // string.
                        SetDim(definition, prefix + "Flag", ((char)dim.Flag).ToString());
                        SetDim(definition, prefix + "DefaultVal", dim.DefaultValue);
                        SetDim(definition, prefix + "Matrix", dim.MatrixId.ToString(CultureInfo.InvariantCulture));
                        SetDim(definition, prefix + "Rel", dim.RelatedAttribute);
                        SetDim(definition, prefix + "RelId", dim.RelatedAttributeId);
                    }

                    result.Values.Add(definition);
                }
            }

            return new GetAccountRulesDefinitionsResponse(new GetAccountRulesDefinitionsResponseBody { GetAccountRulesDefinitionsResult = result });
        }

        /// <summary>
        /// Sets a property chosen by name through reflection. Every column name built above must
        /// exist on AccountRuleDefinition as a string property. If it does not, GetProperty returns
        /// null and SetValue throws.
        /// </summary>
        private static void SetDim(AccountRuleDefinition definition, string column, string value) =>
            typeof(AccountRuleDefinition).GetProperty(column).SetValue(definition, value);

        public GetAlternativeClientsTableResponse GetAlternativeClientsTable(GetAlternativeClientsTableRequest request)
        {
            var clients = Logon(request.Body.credentials).GetAlternativeClientsTable(request.Body.client);
            // Copies the three companies field by field into the response type.
            var result = new AlternativeClientsDefinition { CustomerClient = clients.CustomerClient, ExchRateClient = clients.ExchRateClient, SuppClient = clients.SuppClient };
            return new GetAlternativeClientsTableResponse(new GetAlternativeClientsTableResponseBody { GetAlternativeClientsTableResult = result });
        }

        public GetFlexiFieldDefinitionsResponse GetFlexiFieldDefinitions(GetFlexiFieldDefinitionsRequest request)
        {
            var result = new FlexiFieldDefinitionsResponse();
            foreach (var group in Logon(request.Body.credentials).GetFlexiFieldDefinitions(request.Body.client).Values)
            {
                // DefaultIfEmpty makes a group with no connected attributes still emit its fields
                // once, with an empty ConnectedAttribute.
                foreach (var connectedAttribute in group.ConnectedAttributes.DefaultIfEmpty(string.Empty))
                {
                    // Emits one row per field for each connected attribute. For example, a group
                    // with two connected attributes and three fields gives six rows that repeat
                    // the group's details.
                    result.Values.AddRange(group.Fields.Select(f => new ServiceFlexiFieldDefinition
                    {
                        Group = group.Name,
                        GroupDescription = group.Description,
                        IsTable = Flag(group.IsTable),
                        ConnectedAttribute = connectedAttribute,
                        Attribute = f.Attribute,
                        Title = f.DisplayName,
                        Column = f.FieldName,
                        Length = f.Length.ToString(CultureInfo.InvariantCulture),
                        Mandatory = Flag(f.Mandatory),
                        Type = f.Type,
                        Order = f.Order.ToString(CultureInfo.InvariantCulture),
                        OwnerColumn = f.Owner
                    }));
                }
            }

            return new GetFlexiFieldDefinitionsResponse(new GetFlexiFieldDefinitionsResponseBody { GetFlexiFieldDefinitionsResult = result });
        }

        public GetAssetGroupDefinitionsResponse GetAssetGroupDefinitions(GetAssetGroupDefinitionsRequest request)
        {
            var result = new AssetGroupsResponse();
            // Gives one entry per asset group, holding only its group and base attribute.
            result.Values.AddRange(Logon(request.Body.credentials).GetAssetGroupDefinitions(request.Body.client)
                .Select(g => new AssetGroupDefinition { AssetGroup = g.AssetGroup, BaseAttribute = g.BaseAttribute }));
            return new GetAssetGroupDefinitionsResponse(new GetAssetGroupDefinitionsResponseBody { GetAssetGroupDefinitionsResult = result });
        }

        /// <summary>
        /// The user's rights on the plug-in's menu entries (the menu access), as the desktop reads
        /// them: C=4, R=8, U=2 and D=1 added up.
        /// </summary>
        public GetAllUserAccessFlagsResponse GetAllUserAccessFlags(GetAllUserAccessFlagsRequest request)
        {
            // The returned service is not used. The call is there so that invalid credentials
            // fault before any rights are read.
            Logon(request.Body.credentials);
            var result = new UserAccessFlagsResponse();
            // Each right adds its own weight. For example, Read and Update give 8 + 2 = 10, and
            // all four rights give 15.
            result.Values.AddRange(EntityMenuAccess.GetUserRights().Select(r => new UserAccessFlag
            {
                MenuId = r.Key,
                AccessLevel = (r.Value.HasFlag(Agresso.Interface.CoreServices.AccessRights.Create) ? 4 : 0)
                              + (r.Value.HasFlag(Agresso.Interface.CoreServices.AccessRights.Read) ? 8 : 0)
                              + (r.Value.HasFlag(Agresso.Interface.CoreServices.AccessRights.Update) ? 2 : 0)
                              + (r.Value.HasFlag(Agresso.Interface.CoreServices.AccessRights.Delete) ? 1 : 0)
            }));
            return new GetAllUserAccessFlagsResponse(new GetAllUserAccessFlagsResponseBody { GetAllUserAccessFlagsResult = result });
        }

        public GetDocArchiveDefinitionResponse GetDocArchiveDefinition(GetDocArchiveDefinitionRequest request)
        {
            var result = new DocArchiveDefinitionResponse();
            // Only the definition's index list is sent, one entry per index.
            result.Values.AddRange(Logon(request.Body.credentials).GetDocArchiveDefinition(request.Body.client, request.Body.docType).Indexes
                .Select(i => new DocArchiveIndexDefinition
                {
                    Attribute = i.Attribute,
                    Length = i.Length.ToString(CultureInfo.InvariantCulture),
                    SequenceNo = i.SequenceNo.ToString(CultureInfo.InvariantCulture),
                    AllowParked = Flag(i.AllowParked),
                    AllowClosed = Flag(i.AllowClosed),
                    KeyFlag = ((char)i.Flag).ToString()
                }));
            return new GetDocArchiveDefinitionResponse(new GetDocArchiveDefinitionResponseBody { GetDocArchiveDefinitionResult = result });
        }

        /// <summary>
        /// The licence code's answer for the caller's company. A refused licence opens no master file
        /// and leaves the desktop in its restricted (demo) mode.
        /// </summary>
        public GetLicenceInformationResponse GetLicenceInformation(GetLicenceInformationRequest request)
        {
            // Logging on first means bad credentials fault before the licence is looked up.
            Logon(request.Body.credentials);
            // The licence is checked for the company in the credentials, and the second value of
            // the returned pair is ignored.
            var (valid, _) = LicenseValidator.ValidateLicense(_database, request.Body.credentials.Client);
            var result = new LicenseInformation { DemoVersion = !valid };
            // With a valid licence every menu id known to EntityMenuAccess is listed as licensed;
            // otherwise the list stays empty.
            if (valid)
                result.LicensedModules.AddRange(EntityMenuAccess.EntityMenuIds.Keys);
            return new GetLicenceInformationResponse(new GetLicenceInformationResponseBody { GetLicenceInformationResult = result });
        }

        /// <summary>A key is valid when the licence code then finds a valid licence; here it refuses.</summary>
        public ValidateLicenceResponse ValidateLicence(ValidateLicenceRequest request)
        {
            Logon(request.Body.credentials);
            // Runs the same check as GetLicenceInformation, so the answer depends only on the
            // database and the company in the credentials.
            var (valid, _) = LicenseValidator.ValidateLicense(_database, request.Body.credentials.Client);
            return new ValidateLicenceResponse(new ValidateLicenceResponseBody { ValidateLicenceResult = valid });
        }

        /// <summary>
        /// One row per attribute and relation (an attribute without relations has one row with an empty
        /// RelationType), as the desktop's attribute parser reads the relations.
        /// </summary>
        public GetAttributeDefinitionsResponse GetAttributeDefinitions(GetAttributeDefinitionsRequest request)
        {
            var attributes = Logon(request.Body.credentials).GetAttributeDefinitions(request.Body.client);
            // Every column is a string, so numbers and flags below are converted to text before
            // they are added.
            var table = new DataTable("Attributes");
            foreach (var column in new[]
                     {
                         "Attribute", "AttributeId", "DirectRelatedAttribute", "Length", "ValuesCount", "ActiveValuesCount", "MandatoryAddress",
                         "PeriodSet", "Value", "Status", "DimNo", "Maintenance", "Form", "IsInWorkflow", "HasAutonumbering", "Alphanumeric",
                         "HasDatesInRelations", "HasDocumentArchive", "RelationType", "RelationAttributeId", "IsMandatory", "AllowWildcard",
                         "AllowPercentage", "AllowDuplicates", "PeriodId", "AllowValue"
                     })
            {
                table.Columns.Add(column, typeof(string));
            }

            foreach (var a in attributes.Values)
            {
                // A single null stands in for "no relation", so an attribute without relations
                // still produces exactly one row.
                var relations = a.Relations.Count > 0 ? a.Relations.Cast<RelationStructure>() : new RelationStructure[] { null };
                foreach (var r in relations)
                {
                    // Values are added by position and must follow the order of the column list
                    // above. Without a relation, RelationType and RelationAttributeId are empty
                    // and the relation flags are "0", because r?.X == true is false for null. An
                    // empty PeriodId goes out as the literal text "null".
                    table.Rows.Add(a.Attribute, a.AttributeId, a.DirectRelatedAttribute, a.Length.ToString(CultureInfo.InvariantCulture),
                        a.ValuesCount.ToString(CultureInfo.InvariantCulture), a.ActiveValuesCount.ToString(CultureInfo.InvariantCulture),
                        Flag(a.MandatoryAddress), Flag(a.PeriodSet), Flag(a.Value), a.Status, a.DimNo, a.Maintenance, Flag(a.Form),
                        Flag(a.IsInWorkflow), Flag(a.HasAutonumbering), Flag(a.Alphanumeric), Flag(a.HasDatesInRelations),
                        Flag(a.HasDocumentArchive), r == null ? string.Empty : "R", r?.Attribute ?? string.Empty, Flag(r?.Mandatory == true),
                        Flag(r?.AllowWildcard == true), Flag(r?.AllowPercentage == true), Flag(r?.AllowDuplicates == true),
                        string.IsNullOrEmpty(r?.PeriodId) ? "null" : r.PeriodId, Flag(r?.AllowValue == true));
                }
            }

            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            // Serialize disposes this DataSet once it has been written.
            return new GetAttributeDefinitionsResponse(new GetAttributeDefinitionsResponseBody { GetAttributeDefinitionsResult = Serialize(dataSet, request.Body.compress) });
        }

        /// <summary>
        /// Rows fromRow (inclusive) to toRow (exclusive) of the attribute's values (of one value when
        /// dimValue is given), from the attribute catalog's value and relation tables: table 0 the
        /// values, table 1 their relations, under the column names the desktop reads.
        /// </summary>
        public GetAttributesTableResponse GetAttributesTable(GetAttributesTableRequest request)
        {
            var body = request.Body;
            var service = Logon(body.credentials);
            var dataSet = new DataSet();
            // The temporary tables last only until this using block ends, so both reads and all
            // copying from them happen inside it.
            using (var tempTables = new Common.TempTableContext())
            {
                // The service fills temporary value and relation tables for the requested
                // attribute and returns their names.
                var (valuesTable, relationsTable) = service.GetAttributeValuesTempTable(tempTables, body.attributeId);
                var values = new DataTable("Values");
                var relations = new DataTable("Relations");
                // The ORDER BY gives a fixed order, so the same fromRow and toRow select the same
                // rows on later calls.
                DatabaseContext.Current.Read("SELECT * FROM " + valuesTable + " ORDER BY value", values);
                DatabaseContext.Current.Read("SELECT * FROM " + relationsTable, relations);

                // All values are read and then filtered and paged in memory. Negative bounds are
                // clamped. For example, fromRow 20 and toRow 30 skip 20 rows and take 10; toRow
                // below fromRow takes none; fromRow -5 skips none.
                var page = values.Rows.Cast<DataRow>()
                    .Where(v => string.IsNullOrEmpty(body.dimValue) || Convert.ToString(v["value"]) == body.dimValue)
                    .Skip(Math.Max(body.fromRow, 0)).Take(Math.Max(body.toRow - body.fromRow, 0)).ToList();
                // Holds the values on this page, so that only their relations are sent.
                var pageValues = new HashSet<string>(page.Select(v => Convert.ToString(v["value"])));

                var valueTable = dataSet.Tables.Add("Values");
                // These are the column names the desktop reads; the loop below fills them in this
                // order from the catalog's columns.
                foreach (var column in new[] { "ITM_CODE", "IVL_CODE", "IVL_SYSTAT", "DESCRIPTION", "IVP_PERFROM", "IVP_PERTO", "DIRECTREL_VALUE" })
                {
                    valueTable.Columns.Add(column, typeof(string));
                }

                foreach (var v in page)
                {
                    // Copied by position: attribute, value, status, description, the period range
                    // and the direct relation value, in the order of the columns above.
                    valueTable.Rows.Add(v["attribute"], v["value"], v["status"], v["description"], v["period_from"], v["period_to"], v["direct_relation_value"]);
                }

                var relationTable = dataSet.Tables.Add("Relations");
                foreach (var column in new[] { "IVL_CODE", "RAL_LINENR", "RELATED_ATTRID", "DIRECTREL_VALUE", "RRL_PATR", "DESCRIPTION", "RRL_PEDAFR", "RRL_PEDATO" })
                {
                    relationTable.Columns.Add(column, typeof(string));
                }

                // Keeps only the relations whose value is on the page. A value with several
                // relations gives several rows.
                foreach (var r in relations.Rows.Cast<DataRow>().Where(r => pageValues.Contains(Convert.ToString(r["value"]))))
                {
                    // Copied by position: value, sort order, related attribute id, relation value,
                    // percentage, description and the two relation dates, in the order of the
                    // columns above.
                    relationTable.Rows.Add(r["value"], r["relation_sort_order"], r["rel_attr_id"], r["relation_value"], r["relation_percentage"],
                        r["relation_description"], r["relation_date_from"], r["relation_date_to"]);
                }
            }

            // The result DataSet was filled in memory, so it can be serialized after the temporary
            // tables are gone.
            return new GetAttributesTableResponse(new GetAttributesTableResponseBody { GetAttributesTableResult = Serialize(dataSet, body.compress) });
        }

        /// <summary>One row per employment and relation (an employment without relations has one row).</summary>
        public GetPersonnelEmploymentTableResponse GetPersonnelEmploymentTable(GetPersonnelEmploymentTableRequest request)
        {
            var body = request.Body;
            // The resource and sequence reference from the request are passed on to select the
            // employments.
            var employments = Logon(body.credentials).GetPersonnelEmploymentValues(body.client, body.resourceId, body.sequenceRef);
            var table = new DataTable("Employments");
            foreach (var column in new[] { "SequenceRef", "DateFrom", "DateTo", "Position", "Resource", "Value", "RelationDateFrom", "RelationDateTo", "RelatedAttribute", "LineNumber", "Description" })
            {
                // LineNumber is the only int column; all the others are strings.
                table.Columns.Add(column, column == "LineNumber" ? typeof(int) : typeof(string));
            }

            foreach (var e in employments)
            {
                // A list with one null entry makes an employment without relations produce one row
                // with empty relation columns.
                foreach (var r in e.Relations.Count > 0 ? e.Relations : new List<RelationValueStructure> { null })
                {
                    // Dates go out as invariant yyyyMMdd text. Relation dates are optional, so a
                    // missing date or a missing relation leaves the cell null.
                    table.Rows.Add(e.SequenceRef, e.DateFrom.ToString("yyyyMMdd", CultureInfo.InvariantCulture), e.DateTo.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                        e.Position, e.Resource, r?.Value, r?.DateFrom?.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                        r?.DateTo?.ToString("yyyyMMdd", CultureInfo.InvariantCulture), r?.RelatedAttribute, (object)r?.LineNumber ?? DBNull.Value, r?.Description);
                }
            }

            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return new GetPersonnelEmploymentTableResponse(new GetPersonnelEmploymentTableResponseBody { GetPersonnelEmploymentTableResult = Serialize(dataSet, body.compress) });
        }

        public GetSettingResponse GetSetting(GetSettingRequest request)
        {
            return new GetSettingResponse(new GetSettingResponseBody { GetSettingResult = Logon(request.Body.credentials).GetSetting() });
        }

        public SaveSettingsResponse SaveSettings(SaveSettingsRequest request)
        {
            // A missing batch-size list is treated as empty. Each entry is copied into the
            // server's own setting structure before saving.
            var batchSizes = (request.Body.batchSizes ?? new List<BatchSizeDefinition>())
                .Select(b => new Common.CommonStructures.BatchSizeSettingStructure { Name = b.Name, BatchSize = b.BatchSize, LockBatchSize = b.LockBatchSize }).ToList();
            Logon(request.Body.credentials).SaveSettings(request.Body.settings, batchSizes);
            return new SaveSettingsResponse(new SaveSettingsResponseBody());
        }

        public GetDataSetResponse GetDataSet(GetDataSetRequest request)
        {
            // The SQL text from the request is handed to the service as it is, and the resulting
            // DataSet is serialized and disposed.
            var dataSet = Logon(request.Body.credentials).GetDataSet(request.Body.sql);
            return new GetDataSetResponse(new GetDataSetResponseBody { GetDataSetResult = Serialize(dataSet, request.Body.compress) });
        }

        /// <summary>
        /// Shared by the three value/description operations below to copy each pair into the
        /// response list.
        /// </summary>
        private static ValueDescriptionsResponse ValueDescriptions(IEnumerable<Common.CommonStructures.ValueDescriptionStructure> values)
        {
            var result = new ValueDescriptionsResponse();
            result.Values.AddRange(values.Select(v => new ValueDescription { Value = v.Value, Description = v.Description }));
            return result;
        }

        public ExecuteValueDescriptionQueryResponse ExecuteValueDescriptionQuery(ExecuteValueDescriptionQueryRequest request)
        {
            var body = request.Body;
            // The request's columns, table, filter and order column are passed on in this order.
            var values = Logon(body.credentials).ExecuteValueDescriptionQuery(body.valueColumn, body.descriptionColumn, body.tableName, body.filter, body.orderColumn);
            return new ExecuteValueDescriptionQueryResponse(new ExecuteValueDescriptionQueryResponseBody { ExecuteValueDescriptionQueryResult = ValueDescriptions(values) });
        }

        public ExecuteRawQueryResponse ExecuteRawQuery(ExecuteRawQueryRequest request)
        {
            var values = Logon(request.Body.credentials).ExecuteRawQuery(request.Body.query);
            return new ExecuteRawQueryResponse(new ExecuteRawQueryResponseBody { ExecuteRawQueryResult = ValueDescriptions(values) });
        }

        public GetDataListValuesResponse GetDataListValues(GetDataListValuesRequest request)
        {
            var body = request.Body;
            // The assembly, type and arguments from the request are passed on with the field,
            // table and company.
            var values = Logon(body.credentials).GetDataListValues(body.assembly, body.type, body.arguments, body.fieldName, body.tableName, body.client);
            return new GetDataListValuesResponse(new GetDataListValuesResponseBody { GetDataListValuesResult = ValueDescriptions(values) });
        }

        public GetMatrixDefinitionResponse GetMatrixDefinition(GetMatrixDefinitionRequest request)
        {
            // The matrix definition is sent back without conversion.
            var matrix = Logon(request.Body.credentials).GetMatrixDefinition(request.Body.client, request.Body.matrixId);
            return new GetMatrixDefinitionResponse(new GetMatrixDefinitionResponseBody { GetMatrixDefinitionResult = matrix });
        }

        public RetrieveDataResponse RetrieveData(RetrieveDataRequest request)
        {
            var body = request.Body;
            var service = Logon(body.credentials);
            // Copies the main select into the server's retrieve type. The child selects below are
            // copied the same way, with a missing list or missing key-column list treated as
            // empty.
            var mainSelect = new Retrieve.MainSelect { Sql = body.mainSelect.Sql, TableName = body.mainSelect.TableName, DataSetTableName = body.mainSelect.DataSetTableName };
            var childSelects = (body.childSelects ?? new List<ChildSelect>()).Select(c => new Retrieve.ChildSelect
            {
                SqlWithFilter = c.SqlWithFilter,
                SqlNoFilter = c.SqlNoFilter,
                TableName = c.TableName,
                DataSetTableName = c.DataSetTableName,
                KeyParentColumns = (c.KeyParentColumns ?? new List<ParentColumnRelation>())
                    .Select(k => new Retrieve.ParentColumnRelation { KeyColumn = k.KeyColumn, ChildColumn = k.ChildColumn }).ToList()
            }).ToList();
            // The service runs the main and child selects, and the returned DataSet is serialized
            // and disposed.
            var dataSet = service.RetrieveData(mainSelect, childSelects);
            return new RetrieveDataResponse(new RetrieveDataResponseBody { RetrieveDataResult = Serialize(dataSet, body.compress) });
        }

        /// <summary>
        /// Rebuilds the records from the server's definitions (in a context refreshed for the call, as
        /// the server's loader does), saves them through CALVARENService.SaveUpdate and returns its
        /// errors, messages and the keys it gave.
        /// </summary>
        public SaveUpdateResponse SaveUpdate(SaveUpdateRequest request)
        {
            // Logging on happens before the try, so a failed log-on never touches the context.
            var service = Logon(request.Body.credentials);
            var context = new ContextHandler();
            // The refresh must come before the master files are read, because the reader builds
            // them from the server's definitions.
            context.RefreshContext();
            try
            {
                // A missing master-file list is read as empty. The encrypted flag tells the reader
                // how the values were sent.
                var masterFiles = WebServiceMasterFileReader.Read(request.Body.masterFiles ?? new List<WebServiceMasterFile>(), request.Body.encrypted);
                var saved = service.SaveUpdate(masterFiles);
                // Null error or message lists become empty lists, and a missing key set leaves
                // MasterFileName null.
                var result = new Desktop.CALVARENServiceProxy.SaveUpdateResult
                {
                    Errors = saved.Errors ?? new List<string>(),
                    Messages = saved.Messages ?? new List<string>(),
                    MasterFileName = saved.MasterFilesIds?.MasterFileName
                };
                // Adds one entry per key the save changed, with its field name and old and new
                // values; with no key set, nothing is added.
                result.MasterFileKeys.AddRange((saved.MasterFilesIds?.MasterFileKeys ?? new List<Common.CommonStructures.MasterFileKeys>()).Select(k => new MasterFileKeyDefinition
                {
                    KeyFieldName = k.KeyFieldName,
                    KeyFieldOldValue = k.KeyFieldOldValue,
                    KeyFieldNewValue = k.KeyFieldNewValue
                }));
                return new SaveUpdateResponse(new SaveUpdateResponseBody { SaveUpdateResult = result });
            }
            finally
            {
                // Runs whether the read or the save succeeds or throws, so the refreshed context
                // never outlives the call.
                context.CleanContext();
            }
        }
    }
}
