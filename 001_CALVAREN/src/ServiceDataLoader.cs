/*
 * Loads reference data for the desktop client from a remote service. Each loader method fills a
 * request body with credentials from aiod(), mostly adds the client value from
 * AppSettings.aiuv().atbd(), makes one call on the inherited aioc proxy, and reshapes the reply
 * into dictionaries, lists or structures. Some replies arrive as compressed strings and go through
 * Compressor.DecompressString. Tabular replies are turned into a DataSet by aioi, using the same
 * atdh() value that was sent as the compress flag. The loaders share no state of their own and can
 * be called in any order, but LoadLicence writes its results into the static LicenceState.
 */
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Connection.Parser;
using CALVAREN.Desktop.CALVARENServiceProxy;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Types.OtherStructures;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

/// <summary>
/// Only the two private helpers make no service call: ToAccessFlags and AddRelationValue turn raw
/// reply values into client structures for the loaders.
/// </summary>
internal sealed class ServiceDataLoader : ServiceClientBase
{
    #region Public Methods

    internal SystemInformation GetSystemInformation()
    {
        GetSystemInformationRequestBody request = new GetSystemInformationRequestBody
        {
            credentials = aiod()
        };

        // Returns the reply body's structure as received, without copying or checking it.
        GetSystemInformationResponse retVal = this.aioc.GetSystemInformation(new GetSystemInformationRequest(request));

        return retVal.Body.GetSystemInformationResult;
    }

    internal Dictionary<string, List<ValueDescriptionStructure>> GetSystemValueLists()
    {
        Dictionary<string, List<ValueDescriptionStructure>> retVal = new Dictionary<string, List<ValueDescriptionStructure>>();

        GetSystemListValuesRequestBody request = new GetSystemListValuesRequestBody
        {
            credentials = aiod()
        };

        GetSystemListValuesResponse response = this.aioc.GetSystemListValues(new GetSystemListValuesRequest(request));
        // Entries with a null or empty Name are dropped before grouping, because a null key would
        // make the dictionary throw.
        response.Body.GetSystemListValuesResult.Values.Where(val => !string.IsNullOrEmpty(val.Name)).ToList().ForEach(val =>
        {
            // Groups values by Name and keeps the server's order inside each list. For example,
            // rows (A,1), (B,7), (A,2) give A to [1,2] and B to [7].
            if (retVal.ContainsKey(val.Name))
            {
                List<ValueDescriptionStructure> valDescs = retVal[val.Name];

                ValueDescriptionStructure vds = new ValueDescriptionStructure();
                vds.SetDescription(val.Description);
                vds.Code = val.Value;
                valDescs.Add(vds);
            }
            else
            {
                ValueDescriptionStructure vds = new ValueDescriptionStructure();
                vds.SetDescription(val.Description);
                vds.Code = val.Value;
                retVal.Add(val.Name, new List<ValueDescriptionStructure>
                {
                    vds
                });
            }
        });

        return retVal;
    }

    internal Dictionary<string, AutonumberOption> GetParameters()
    {
        GetParametersRequestBody request = new GetParametersRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd()
        };

        GetParametersResponse response = this.aioc.GetParameters(new GetParametersRequest(request));

        // ToDictionary throws ArgumentException if two parameters share a Name, and
        // ArgumentNullException if a Name is null. Each Value and Flag pair is wrapped in an
        // AutonumberOption.
        return response.Body.GetParametersResult.Values.ToDictionary(p => p.Name, p => new AutonumberOption(p.Value, p.Flag));
    }

    internal string GetCompanyLanguage()
    {
        GetCompanyLanguageRequestBody request = new GetCompanyLanguageRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd()
        };

        GetCompanyLanguageResponse response = this.aioc.GetCompanyLanguage(new GetCompanyLanguageRequest(request));

        // The reply is a compressed string, so it is expanded here before being returned.
        return Compressor.DecompressString(response.Body.GetCompanyLanguageResult);
    }

    internal IDictionary<string, AssetAttributeStructure> GetAssetAttributes()
    {
        GetAssetAttributeIdsRequestBody request = new GetAssetAttributeIdsRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd()
        };

        GetAssetAttributeIdsResponse response = this.aioc.GetAssetAttributeIds(new GetAssetAttributeIdsRequest(request));

        // Entries are first reduced to one per AttributeId, keeping the first seen. The dictionary
        // is then keyed by Attribute, so two different ids with the same Attribute name still
        // throw ArgumentException.
        return response.Body.
            GetAssetAttributeIdsResult.
            Values.
            Select(item => new AssetAttributeStructure(item.Attribute, item.AttributeId)).
            GroupBy(item => item.AttributeId).
            Select(group => group.First()).
            ToDictionary(keySelector: item => item.Attribute, elementSelector: item => item);
    }

    internal string GetSystemSetupCode()
    {
        GetSystemSetupCodeRequestBody request = new GetSystemSetupCodeRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd()
        };

        GetSystemSetupCodeResponse response = this.aioc.GetSystemSetupCode(new GetSystemSetupCodeRequest(request));

        // Like GetCompanyLanguage, the reply is expanded from its compressed form before being
        // returned.
        return Compressor.DecompressString(response.Body.GetSystemSetupCodeResult);
    }

    /// <summary>
    /// Returns rules grouped by account, in reply order. Every rule always carries exactly seven
    /// AccountDimRule entries, Dim1 to Dim7, in that order.
    /// </summary>
    internal IDictionary<string, List<AccountRuleStructure>> GetAccountRules()
    {
        Dictionary<string, List<AccountRuleStructure>> retList = new Dictionary<string, List<AccountRuleStructure>>();
        GetAccountRulesDefinitionsRequestBody request = new GetAccountRulesDefinitionsRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd()
        };

        GetAccountRulesDefinitionsResponse response = this.aioc.GetAccountRulesDefinitions(new GetAccountRulesDefinitionsRequest(request));

        foreach (AccountRuleDefinition definitionValue in response.Body.GetAccountRulesDefinitionsResult.Values)
        {
            // An account's list is created on first sight, so every key in the result has at least
            // one rule.
            if (!retList.ContainsKey(definitionValue.Account))
            {
                retList.Add(definitionValue.Account, new List<AccountRuleStructure>());
            }

            // PeriodFrom and PeriodTo come as strings, and int.Parse throws FormatException if
            // either one is empty or not a whole number, which aborts the whole load.
            var rule = new AccountRuleStructure
            {
                Name = definitionValue.RuleName,
                Type = definitionValue.Type,
                PeriodFrom = int.Parse(definitionValue.PeriodFrom),
                PeriodTo = int.Parse(definitionValue.PeriodTo),
                Dim = new[]
                {
                    new AccountDimRule(
                        attribute       : definitionValue.Dim1,
                        attributeId     : definitionValue.Dim1Id,
                        dimFlag         : definitionValue.Dim1Flag,
                        defaultValue    : definitionValue.Dim1DefaultVal,
                        matrixId        : definitionValue.Dim1Matrix,
                        relatedAttr     : definitionValue.Dim1Rel,
                        relatedAttrId   : definitionValue.Dim1RelId),
                    new AccountDimRule(
                        attribute       : definitionValue.Dim2,
                        attributeId     : definitionValue.Dim2Id,
                        dimFlag         : definitionValue.Dim2Flag,
                        defaultValue    : definitionValue.Dim2DefaultVal,
                        matrixId        : definitionValue.Dim2Matrix,
                        relatedAttr     : definitionValue.Dim2Rel,
                        relatedAttrId   : definitionValue.Dim2RelId),
                    new AccountDimRule(
                        attribute       : definitionValue.Dim3,
                        attributeId     : definitionValue.Dim3Id,
                        dimFlag         : definitionValue.Dim3Flag,
                        defaultValue    : definitionValue.Dim3DefaultVal,
                        matrixId        : definitionValue.Dim3Matrix,
                        relatedAttr     : definitionValue.Dim3Rel,
                        relatedAttrId   : definitionValue.Dim3RelId),
                    new AccountDimRule(
                        attribute       : definitionValue.Dim4,
                        attributeId     : definitionValue.Dim4Id,
                        dimFlag         : definitionValue.Dim4Flag,
                        defaultValue    : definitionValue.Dim4DefaultVal,
                        matrixId        : definitionValue.Dim4Matrix,
                        relatedAttr     : definitionValue.Dim4Rel,
                        relatedAttrId   : definitionValue.Dim4RelId),
                    new AccountDimRule(
                        attribute       : definitionValue.Dim5,
                        attributeId     : definitionValue.Dim5Id,
                        dimFlag         : definitionValue.Dim5Flag,
                        defaultValue    : definitionValue.Dim5DefaultVal,
                        matrixId        : definitionValue.Dim5Matrix,
                        relatedAttr     : definitionValue.Dim5Rel,
                        relatedAttrId   : definitionValue.Dim5RelId),
                    new AccountDimRule(
                        attribute       : definitionValue.Dim6,
                        attributeId     : definitionValue.Dim6Id,
                        dimFlag         : definitionValue.Dim6Flag,
                        defaultValue    : definitionValue.Dim6DefaultVal,
                        matrixId        : definitionValue.Dim6Matrix,
                        relatedAttr     : definitionValue.Dim6Rel,
                        relatedAttrId   : definitionValue.Dim6RelId),
                    new AccountDimRule(
                        attribute       : definitionValue.Dim7,
                        attributeId     : definitionValue.Dim7Id,
                        dimFlag         : definitionValue.Dim7Flag,
                        defaultValue    : definitionValue.Dim7DefaultVal,
                        matrixId        : definitionValue.Dim7Matrix,
                        relatedAttr     : definitionValue.Dim7Rel,
                        relatedAttrId   : definitionValue.Dim7RelId)
                }
            };

            // Rules are appended without checks for repeats, so the same rule name can appear more
            // than once under an account.
            retList[definitionValue.Account].Add(rule);
        }

        return retList;
    }

    internal Tuple<string, string, string> GetAlternativeClientsTable()
    {
        GetAlternativeClientsTableRequestBody request = new GetAlternativeClientsTableRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd()
        };

        GetAlternativeClientsTableResponse response = this.aioc.GetAlternativeClientsTable(new GetAlternativeClientsTableRequest(request));
        var result = response.Body.GetAlternativeClientsTableResult;
        // The three client values keep their order in the tuple: Item1 is SuppClient, Item2 is
        // CustomerClient and Item3 is ExchRateClient.
        return new Tuple<string, string, string>(result.SuppClient, result.CustomerClient, result.ExchRateClient);
    }

    /// <summary>
    /// Builds one FlexiGroupContextStructure per Group value from flat field definition rows.
    /// Group-level data comes from the first row of each group, and later rows only add attributes
    /// and fields.
    /// </summary>
    internal Dictionary<string, FlexiGroupContextStructure> GetFlexiGroups()
    {
        Dictionary<string, FlexiGroupContextStructure> flexiGroupsContext = new Dictionary<string, FlexiGroupContextStructure>();

        GetFlexiFieldDefinitionsRequestBody request = new GetFlexiFieldDefinitionsRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd()
        };

        GetFlexiFieldDefinitionsResponse response = this.aioc.GetFlexiFieldDefinitions(new GetFlexiFieldDefinitionsRequest(request));

        foreach (ServiceFlexiFieldDefinition serviceFlexiFieldDefinition in response.Body.GetFlexiFieldDefinitionsResult.Values)
        {
            string groupName = serviceFlexiFieldDefinition.Group;

            // Description and IsTable are read only when a group is first created; differing
            // values on later rows of the same group are ignored.
            if (!flexiGroupsContext.TryGetValue(groupName, out FlexiGroupContextStructure flexiGroupContext))
            {
                /* Create Group Structure if not exist */
                flexiGroupContext = new FlexiGroupContextStructure()
                {
                    Name = groupName,
                    Description = serviceFlexiFieldDefinition.GroupDescription,
                    IsTable = serviceFlexiFieldDefinition.IsTable == ResourceStrings.hjs(-994879347)
                };

                flexiGroupsContext.Add(groupName, flexiGroupContext);
            }

            /* Add connected attribute to Group */
            if (!flexiGroupContext.ConnectedAttributes.Contains(serviceFlexiFieldDefinition.ConnectedAttribute))
            {
                // ConnectedAttributes stays free of repeats, because many field rows usually carry
                // the same attribute.
                flexiGroupContext.ConnectedAttributes.Add(serviceFlexiFieldDefinition.ConnectedAttribute);
            }

            /* Add to Flexi Fields if not exist */
            if (flexiGroupContext.Fields.All(field => field.FieldName != serviceFlexiFieldDefinition.Column))
            {
                // A field is added only if no field with the same Column exists yet, so the first
                // definition wins. ParentFlexiGroup links back to the group, and Length and Order
                // throw FormatException if they are not integers.
                flexiGroupContext.Fields.Add(new FlexiFieldContextDefinition()
                {
                    ParentFlexiGroup = flexiGroupContext,
                    Attribute = serviceFlexiFieldDefinition.Attribute,
                    DisplayName = serviceFlexiFieldDefinition.Title,
                    FieldName = serviceFlexiFieldDefinition.Column,
                    Length = int.Parse(serviceFlexiFieldDefinition.Length),
                    Mandatory = serviceFlexiFieldDefinition.Mandatory == ResourceStrings.hjs(-994879347),
                    Type = serviceFlexiFieldDefinition.Type,
                    Order = int.Parse(serviceFlexiFieldDefinition.Order),
                    Owner = serviceFlexiFieldDefinition.OwnerColumn
                });
            }
        }

        return flexiGroupsContext;
    }

    internal List<AssetGroupStructure> GetAssetGroups()
    {
        List<AssetGroupStructure> retVal = new List<AssetGroupStructure>();

        GetAssetGroupDefinitionsRequestBody request = new GetAssetGroupDefinitionsRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd()
        };

        GetAssetGroupDefinitionsResponse response = this.aioc.GetAssetGroupDefinitions(new GetAssetGroupDefinitionsRequest(request));

        // Maps each definition one to one, in reply order, with no filtering or removal of
        // repeats.
        retVal.AddRange(response.Body.GetAssetGroupDefinitionsResult.Values.Select(a => new AssetGroupStructure
        {
            AssetGroup = a.AssetGroup,
            BaseAttribute = a.BaseAttribute
        }));
        return retVal;
    }

    internal List<UserAccessStructure> GetUserAccessFlags()
    {
        GetAllUserAccessFlagsRequestBody request = new GetAllUserAccessFlagsRequestBody
        {
            credentials = aiod()
        };

        GetAllUserAccessFlagsResponse response = this.aioc.GetAllUserAccessFlags(new GetAllUserAccessFlagsRequest(request));

        // Only entries whose MenuId passes CombinedFileHelper.sdt are kept. MasterFileName comes
        // from CombinedFileHelper.sds on that same MenuId, and the numeric level goes through
        // ToAccessFlags.
        return response.Body.GetAllUserAccessFlagsResult.Values.
            Where(ual => CombinedFileHelper.sdt(ual.MenuId)).
            Select(a => new UserAccessStructure
            {
                MasterFileName = CombinedFileHelper.sds(a.MenuId),
                AccessLevel = ToAccessFlags(a.AccessLevel),
                MenuId = a.MenuId
            }).ToList();
    }

    /// <summary>
    /// The returned structure always has DocType set, even when the reply lists no indexes.
    /// </summary>
    public DocArchiveValueStructure GetDocArchiveDefinition(string pDocType)
    {
        var lDocArch = new DocArchiveValueStructure()
        {
            DocType = pDocType,
        };
        GetDocArchiveDefinitionRequestBody request = new GetDocArchiveDefinitionRequestBody
        {
            credentials = aiod(),
            docType = pDocType,
            client = AppSettings.aiuv().atbd()
        };
        GetDocArchiveDefinitionResponse response = this.aioc.GetDocArchiveDefinition(new GetDocArchiveDefinitionRequest(request));
        // KeyFlag must be exactly one character, or char.Parse throws. Its character code is then
        // cast straight to DocArchiveFlag. SequenceNo and Length must parse as integers, and
        // indexes keep reply order.
        lDocArch.Indexes.AddRange(response.Body.GetDocArchiveDefinitionResult.Values.Select(x => new DocArchiveIndexStructure()
        {
            AllowClosed = x.AllowClosed == ResourceStrings.hjs(-994879347),
            AllowParked = x.AllowParked == ResourceStrings.hjs(-994879347),
            SequenceNo = int.Parse(x.SequenceNo),
            Attribute = x.Attribute,
            Length = int.Parse(x.Length),
            Flag = (DocArchiveFlag)char.Parse(x.KeyFlag)
        }));

        return lDocArch;
    }

    internal void LoadLicence()
    {
        GetLicenceInformationRequestBody request = new GetLicenceInformationRequestBody
        {
            credentials = aiod()
        };

        var response = this.aioc.GetLicenceInformation(new GetLicenceInformationRequest(request));

        LicenseInformation licenceInformation = response.Body.GetLicenceInformationResult;

        // Copying the modules into a HashSet removes repeats. The HashSet constructor throws
        // ArgumentNullException if LicensedModules is null, and then none of the four LicenceState
        // values are set.
        LicenceState.acba(new HashSet<string>(licenceInformation.LicensedModules));
        LicenceState.acay(licenceInformation.ExpiryDate);
        LicenceState.acaw(licenceInformation.LicenceRequestCode);
        LicenceState.acau(licenceInformation.DemoVersion);
    }

    /// <summary>
    /// Validate license online. Returns true if license is valid; false otherwise
    /// </summary>
    /// <param name="pLicenseKey">The installation activation key</param>
    /// <returns>Validation result</returns>
    internal bool ValidateLicence(string pLicenseKey)
    {
        var request = new ValidateLicenceRequestBody
        {
            credentials = aiod(),
            key = pLicenseKey
        };

        // Only the key and credentials are sent; unlike most loaders, this request has no client
        // value.
        var response = this.aioc.ValidateLicence(new ValidateLicenceRequest(request));

        return response.Body.ValidateLicenceResult;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Reads the level as bits and ignores the lowest one: 2 adds Update, 4 adds Create and 8 adds
    /// Read, while 14 or 15 gives All. For example, 10 is 8 plus 2, so it gives Read | Update, and
    /// 11 gives the same. Values 0, 1, negatives and anything above 15 give None.
    /// </summary>
    private AccessFlags ToAccessFlags(int accessLevel)
    {
        return accessLevel switch
        {
            2 or 3 => AccessFlags.Update,
            4 or 5 => AccessFlags.Create,
            6 or 7 => AccessFlags.Update | AccessFlags.Create,
            8 or 9 => AccessFlags.Read,
            10 or 11 => AccessFlags.Read | AccessFlags.Update,
            12 or 13 => AccessFlags.Read | AccessFlags.Create,
            14 or 15 => AccessFlags.All,
            _ => AccessFlags.None,
        };
    }

    internal Dictionary<string, AttributeStructure> GetAttributeDefinitions()
    {
        var attributes = new List<AttributeStructure>();

        GetAttributeDefinitionsRequestBody request = new GetAttributeDefinitionsRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd(),
            compress = AppSettings.aiuv().atdh()
        };

        GetAttributeDefinitionsResponse response = this.aioc.GetAttributeDefinitions(new GetAttributeDefinitionsRequest(request));

        // The same atdh() value is sent as compress and passed to aioi, which keeps the request
        // and its decoding in step.
        DataSet outDataSet = aioi(response.Body.GetAttributeDefinitionsResult, AppSettings.aiuv().atdh());

        // All rows are collected first because GetRelations needs the full row list, not just the
        // current row, to work out each attribute's relations.
        var rows = outDataSet.Tables[0].Rows.Cast<DataRow>().ToList();
        rows.ForEach(row =>
        {
            // The columns are read as strings with direct casts, so a DBNull value throws
            // InvalidCastException. The count and length columns also throw FormatException if
            // they are not integers. Each flag is true only when its column equals the same
            // resource string used for flags elsewhere in this class.
            var attributeStructure = new AttributeStructure
            {
                Attribute = (string)row[ResourceStrings.hjs(-994897004)],
                AttributeId = (string)row[ResourceStrings.hjs(-994847595)],
                DirectRelatedAttribute = (string)row[ResourceStrings.hjs(-994847581)],
                Length = int.Parse((string)row[ResourceStrings.hjs(-994847676)]),
                ValuesCount = int.Parse((string)row[ResourceStrings.hjs(-994847655)]),
                ActiveValuesCount = int.Parse((string)row[ResourceStrings.hjs(-994847641)]),
                Relations = AttributeDefinitionsContextParser.GetRelations(rows, row).ToList(),
                MandatoryAddress = (string)row[ResourceStrings.hjs(-994847729)] == ResourceStrings.hjs(-994879347),
                PeriodSet = (string)row[ResourceStrings.hjs(-994847722)] == ResourceStrings.hjs(-994879347),
                Value = (string)row[ResourceStrings.hjs(-994847706)] == ResourceStrings.hjs(-994879347),
                Status = (string)row[ResourceStrings.hjs(-994847686)],
                DimNo = (string)row[ResourceStrings.hjs(-994847281)],
                Maintenance = (string)row[ResourceStrings.hjs(-994847293)],
                Form = (string)row[ResourceStrings.hjs(-994847279)] == ResourceStrings.hjs(-994879347),
                IsInWorkflow = (string)row[ResourceStrings.hjs(-994847260)] == ResourceStrings.hjs(-994879347),
                HasAutonumbering = (string)row[ResourceStrings.hjs(-994847245)] == ResourceStrings.hjs(-994879347),
                Alphanumeric = (string)row[ResourceStrings.hjs(-994847334)] == ResourceStrings.hjs(-994879347),
                HasDatesInRelations = (string)row[ResourceStrings.hjs(-994847319)] == ResourceStrings.hjs(-994879347),
                HasDocumentArchive = (string)row[ResourceStrings.hjs(-994847409)] == ResourceStrings.hjs(-994879347)
            };

            attributes.Add(attributeStructure);
        });

        // The DataSet is disposed here because only the copied structures leave this method.
        outDataSet.Dispose();

        // Repeated Attribute values are reduced to the first row's structure, so building the
        // dictionary cannot throw for duplicate keys.
        return attributes.GroupBy(x => x.Attribute).Select(x => x.First()).ToDictionary(x => x.Attribute);
    }

    /// <summary>
    /// Returns one window of an attribute's table, from fromRow to toRow as the server reads them.
    /// A null dimValue is sent as an empty string. The caller owns the returned DataSet and should
    /// dispose it.
    /// </summary>
    internal DataSet GetAttributesTable(string attributeId, string dimValue, int fromRow, int toRow)
    {
        GetAttributesTableRequestBody request = new GetAttributesTableRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd(),
            attributeId = attributeId,
            dimValue = dimValue ?? string.Empty,
            fromRow = fromRow,
            toRow = toRow,
            compress = AppSettings.aiuv().atdh()
        };

        GetAttributesTableResponse response = this.aioc.GetAttributesTable(new GetAttributesTableRequest(request));

        var retVal = aioi(response.Body.GetAttributesTableResult, AppSettings.aiuv().atdh());

        return retVal;
    }

    /// <summary>
    /// Builds employment records from a table that can have several rows for one sequence
    /// reference. Each row may also add one relation value to its record.
    /// </summary>
    internal List<PersonnelEmploymentStructure> GetPersonnelEmployments(string resourceId, string sequenceRef)
    {
        Dictionary<string, PersonnelEmploymentStructure> allRecords = new Dictionary<string, PersonnelEmploymentStructure>();

        GetPersonnelEmploymentTableRequestBody request = new GetPersonnelEmploymentTableRequestBody
        {
            credentials = aiod(),
            client = AppSettings.aiuv().atbd(),
            resourceId = resourceId,
            sequenceRef = sequenceRef,
            compress = AppSettings.aiuv().atdh()
        };

        GetPersonnelEmploymentTableResponse response = this.aioc.GetPersonnelEmploymentTable(new GetPersonnelEmploymentTableRequest(request));

        var dataSet = aioi(response.Body.GetPersonnelEmploymentTableResult, AppSettings.aiuv().atdh());

        foreach (DataRow row in dataSet.Tables[0].Rows)
        {
            // Return first sequence if ref param is empty
            if (string.IsNullOrEmpty(sequenceRef))
            {
                // After this assignment sequenceRef is no longer empty, so the first row's value
                // is kept as the key for every later row in the loop.
                sequenceRef = row[ResourceStrings.hjs(-994847369)].ToString();
            }

            /* There are more than 1 wordings for the sequence reference */
            if (allRecords.Any(d => d.Key == sequenceRef))
            {
                // Rows that repeat an existing key add only their relation values; dates, position
                // and resource come from the first row for that key.
                var localRecord = allRecords[sequenceRef];
                AddRelationValue(row, localRecord);
            }
            else
            {
                // DateFrom and DateTo must match the MasterFileRules.jdf() format exactly under
                // the invariant culture, or ParseExact throws FormatException.
                allRecords.Add(sequenceRef, new PersonnelEmploymentStructure
                {
                    SequenceRef = sequenceRef,
                    DateFrom = DateTime.ParseExact((string)row[ResourceStrings.hjs(-994847486)], MasterFileRules.jdf(), CultureInfo.InvariantCulture),
                    DateTo = DateTime.ParseExact((string)row[ResourceStrings.hjs(-994847445)], MasterFileRules.jdf(), CultureInfo.InvariantCulture),
                    Position = (string)row[ResourceStrings.hjs(-994847438)],
                    Resource = (string)row[ResourceStrings.hjs(-994847040)],
                    Relations = new List<RelationValueStructure>()
                });

                AddRelationValue(row, allRecords[sequenceRef]);
            }
        }

        return allRecords.Values.ToList();
    }

    /// <summary>
    /// Adds a relation to the record only when all six relation columns are present, so rows with
    /// no relation data are skipped quietly.
    /// </summary>
    private static void AddRelationValue(DataRow row, PersonnelEmploymentStructure localRecord)
    {
        // If any one of the six columns is DBNull, no relation is added, not even a partial one.
        if (row.IsNull(ResourceStrings.hjs(-994891033)) ||
            row.IsNull(ResourceStrings.hjs(-994891075)) ||
            row.IsNull(ResourceStrings.hjs(-994891198)) ||
            row.IsNull(ResourceStrings.hjs(-994891042)) ||
            row.IsNull(ResourceStrings.hjs(-994846994)) ||
            row.IsNull(ResourceStrings.hjs(-994891114)))
        {
            return;
        }

        // LineNumber is unboxed straight to int, so that column must hold Int32 values. The two
        // dates use the same exact format as the employment dates.
        localRecord.Relations.Add(new RelationValueStructure
        {
            Value = (string)row[ResourceStrings.hjs(-994891033)],
            DateFrom = DateTime.ParseExact((string)row[ResourceStrings.hjs(-994891075)], MasterFileRules.jdf(), CultureInfo.InvariantCulture),
            DateTo = DateTime.ParseExact((string)row[ResourceStrings.hjs(-994891198)], MasterFileRules.jdf(), CultureInfo.InvariantCulture),
            RelatedAttribute = (string)row[ResourceStrings.hjs(-994891042)],
            LineNumber = (int)row[ResourceStrings.hjs(-994846994)],
            Description = (string)row[ResourceStrings.hjs(-994891114)]
        });
    }

    #endregion Private Methods
}
