namespace CALVAREN.Connection.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading.Tasks;
    using System.Xml;

    using CALVAREN.Common.CommonStructures;
    using CALVAREN.Common.Context.Matrix;
    using CALVAREN.Common.Context.Structure;
    using CALVAREN.Common.Interface;
    using CALVAREN.Common.Interface.Structures;
    using CALVAREN.Desktop.CALVARENServiceProxy;

    /// <summary>
    ///     The connection.
    /// </summary>
    internal sealed class Connection : ValidatorBase, IConnection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Connection"/> class.
        /// </summary>
        public Connection()
        {
        }

        /// <summary>
        /// Gets or sets the context service.
        /// </summary>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        private ServiceDataLoader ContextService
        {
            // Guards every context call: using the property before StartContextService, or after a
            // dispose, throws ContextException instead of a null reference.
            get
            {
                if (this._contextService == null)
                {
                    throw new ContextException(ResourceStrings.ConnectionInstanceNotCreatedMessage, true);
                }

                return this._contextService;
            }

            set
            {
                this._contextService = value;
            }
        }

        /// <summary>
        /// Gets or sets the settings service.
        /// </summary>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        private SettingsServiceClient SettingsService
        {
            // The same guard as ContextService; GetSetting fails the same way outside a started
            // session.
            get
            {
                if (this._settingsService == null)
                {
                    throw new ContextException(ResourceStrings.ConnectionInstanceNotCreatedMessage, true);
                }

                return this._settingsService;
            }

            set
            {
                this._settingsService = value;
            }
        }

        /// <summary>
        /// The _context service.
        /// </summary>
        private ServiceDataLoader _contextService;

        /// <summary>
        /// The _settings service.
        /// </summary>
        private SettingsServiceClient _settingsService;

        /// <summary>
        /// The start context service.
        /// </summary>
        public void StartContextService()
        {
            // Creates a fresh pair of clients on each start; a pair still held from an earlier
            // start is replaced without being disposed.
            this.ContextService = new ServiceDataLoader();
            this.SettingsService = new SettingsServiceClient();
        }

        /// <summary>
        /// The dispose context service.
        /// </summary>
        public void DisposeContextService()
        {
            // Disposes through the guarded properties, so calling this twice throws
            // ContextException on the second call, because the fields are already null.
            this.ContextService.Dispose();
            this.ContextService = null;
            this.SettingsService.Dispose();
            this.SettingsService = null;
        }

        /// <summary>
        /// The set service information.
        /// </summary>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public void SetServiceInformation()
        {
            try
            {
                // Every version is parsed with new Version, so a malformed version string throws
                // inside the try and is reported with the system-information message.
                var si = this.ContextService.GetSystemInformation();

                AttributeRegistry.SetNetFrameworkVersionKeyValue(si.NetFrameworkVersionKey);
                AttributeRegistry.SetAgressoVersion(new Version(si.InstalledAgressoVersion));
                AttributeRegistry.SetServiceVersion(new Version(si.AgressoVersion));
                // The integer sent by the service is cast straight to DatabaseProvider; a number
                // with no matching member is stored as it is.
                AttributeRegistry.SetDataBaseProvider((DatabaseProvider)si.DataBaseProvider);
                AttributeRegistry.SetMllVersion(new Version(si.Version));
                AttributeRegistry.SetServiceMinimumRequired(new Version(si.MinimumCompatibleVersion));
            }
            catch (Exception exception)
            {
                // Every context-fetch failure closes both service clients before the exception is
                // rethrown, so the next call needs StartContextService first.
                this.DisposeContextService();
                // HandleServiceExceptions always throws, so the return null that follows is never
                // reached; it is there only to satisfy the compiler.
                HandleServiceExceptions(exception, ResourceStrings.ContextHandlerSystemInfoMessage);
            }
        }

        /// <summary>
        /// Gets the system values.
        /// </summary>
        /// <returns>
        /// The system values.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public IDictionary<string, List<ValueDescriptionStructure>> GetSystemValues()
        {
            try
            {
                return this.ContextService.GetSystemValueLists();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.SystemValuesFetchMessage);
            }

            return null;
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <returns>
        /// The parameters.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public IDictionary<string, AutonumberOption> GetParameters()
        {
            try
            {
                return this.ContextService.GetParameters();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionParameterRetrieve);
            }

            return null;
        }

        /// <summary>
        /// The get company language.
        /// </summary>
        /// <returns>Language code</returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public string GetCompanyLanguage()
        {
            try
            {
                return this.ContextService.GetCompanyLanguage();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionCompanyLanguageRetrieve);
            }

            return null;
        }

        /// <summary>
        /// The get system setup code.
        /// </summary>
        /// <returns>
        /// The system setup code.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public string GetSystemSetupCode()
        {
            try
            {
                return this.ContextService.GetSystemSetupCode();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionSystemSetupCode);
            }

            return null;
        }

        /// <summary>
        /// Gets the asset attributes.
        /// </summary>
        /// <returns>
        /// The asset attributes.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public IDictionary<string, AssetAttributeStructure> GetAssetAttributes()
        {
            try
            {
                return this.ContextService.GetAssetAttributes();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionAssetAttributes);
            }

            return null;
        }

        /// <summary>
        /// Gets the attribute values.
        /// </summary>
        /// <param name="attributeId">Attribute id.</param>
        /// <param name="dimValue">Dimension value.</param>
        /// <param name="fromRow">From row.</param>
        /// <param name="toRow">To row.</param>
        /// <returns>
        /// A dic containing keys.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public DataSet GetAttributeValues(string attributeId, string dimValue, int fromRow, int toRow)
        {
            try
            {
                return this.ContextService.GetAttributesTable(attributeId, dimValue, fromRow, toRow);
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionAttributeValuesRetrieve + attributeId);
            }

            return null;
        }

        /// <summary>
        /// The get personnel employment values.
        /// </summary>
        /// <param name="resourceId">
        /// The resource id.
        /// </param>
        /// <param name="sequenceRef">
        /// The sequenceRef id.
        /// </param>
        /// <returns>
        /// The <see cref="List{PersonnelEmploymentStructure}"/>.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public List<PersonnelEmploymentStructure> GetPersonnelEmploymentValues(string resourceId, string sequenceRef)
        {
            try
            {
                return this.ContextService.GetPersonnelEmployments(resourceId, sequenceRef);
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(
                    exception,
                    ResourceStrings.ConnectionPersonnelEmployment + sequenceRef + ResourceStrings.ConnectionPersonnelResourceId + resourceId);
            }

            return null;
        }

        /// <summary>
        /// The get doc archive structure.
        /// </summary>
        /// <param name="docType">
        /// The doc Type.
        /// </param>
        /// <returns>
        /// The <see cref="DocArchiveValueStructure"/>.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public DocArchiveValueStructure GetDocArchiveStructure(string docType)
        {
            try
            {
                return this.ContextService.GetDocArchiveDefinition(docType);
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionDocArchiveRetrieveError);
            }

            return null;
        }

        /// <summary>
        ///     Returns asset group definitions.
        /// </summary>
        /// <returns>
        ///     List of asset group structures.
        /// </returns>
        public List<AssetGroupStructure> GetAssetGroupsDefinitions()
        {
            try
            {
                return this.ContextService.GetAssetGroups();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionAssetGroupsRetrieve);
            }

            return null;
        }

        public List<UserAccessStructure> GetUserAccessDefinitions()
        {
            try
            {
                return ContextService.GetUserAccessFlags();
            }
            catch (Exception exception)
            {
                DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionUserAccessRetrieve);
            }

            return null;
        }

        /// <summary>
        ///     The get attribute definitions.
        /// </summary>
        /// <returns>
        ///     The <see cref="Dictionary" />.
        /// </returns>
        /// <exception cref="ContextException">
        ///     Thrown when an Exception has occurred.
        /// </exception>
        public IDictionary<string, AttributeStructure> GetAttributeDefinitions()
        {
            try
            {
                return this.ContextService.GetAttributeDefinitions();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionAttributeDefinitionsRetrieve);
            }

            return null;
        }

        /// <summary>
        /// Gets the flexi field definitions.
        /// </summary>
        /// <returns>
        /// The flexi field dictionary.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public IDictionary<string, FlexiGroupContextStructure> GetFlexiFieldDefinitions()
        {
            try
            {
                return this.ContextService.GetFlexiGroups();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionFlexiGroupDefinition);
            }

            return null;
        }

        /// <summary>
        /// The get alternative client.
        /// </summary>
        /// <returns>
        /// Alternative client attribute.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public Tuple<string, string, string> GetAlternativeClientDefinitions()
        {
            try
            {
                return this.ContextService.GetAlternativeClientsTable();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionAlternativeClients);
            }

            return null;
        }

        /// <summary>
        ///     Gets the account rule definitions.
        /// </summary>
        /// <returns>
        ///     The account rule definitions.
        /// </returns>
        /// <exception cref="ContextException">
        ///     Thrown when an Exception has occurred.
        /// </exception>
        public IDictionary<string, List<AccountRuleStructure>> GetAccountRuleDefinitions()
        {
            try
            {
                return this.ContextService.GetAccountRules();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionAccountRulesRetrieve);
            }

            return null;
        }

        /// <summary>
        /// The set license information.
        /// </summary>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public void SetLicenseInformation()
        {
            try
            {
                this.ContextService.LoadLicence();
            }
            catch (Exception exception)
            {
                this.DisposeContextService();
                HandleServiceExceptions(exception, ResourceStrings.ConnectionLicenceCheck);
            }
        }

        /// <summary>
        ///     The validate license.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        /// <returns>
        ///     True if Valid.
        /// </returns>
        /// <exception cref="ContextException">
        ///     Thrown when an Exception has occurred.
        /// </exception>
        public bool ValidateLicense(string key)
        {
            try
            {
                return this.ContextService.ValidateLicence(key);
            }
            catch (Exception e)
            {
                this.DisposeContextService();
                HandleServiceExceptions(e, ResourceStrings.ConnectionValidateLicenceKey);
            }

            // Never reached, because HandleServiceExceptions always throws; a rejected key comes
            // back only as the service's own false.
            return false;
        }

        /// <summary>
        /// The retrieve data.
        /// </summary>
        /// <param name="mainSelect">
        /// The main select.
        /// </param>
        /// <param name="childSelects">
        /// The child selects.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public DataSet RetrieveData(MainSelect mainSelect, List<ChildSelect> childSelects)
        {
            // Each call makes its own short-lived client and does not use ContextService, so it
            // also works outside a context session, and a failure here leaves the session clients
            // open.
            using (var request = new DataRetriever())
            {
                try
                {
                    return request.Execute(mainSelect, childSelects);
                }
                catch (Exception exception)
                {
                    // The exception is thrown inside the using block, so the client is still
                    // disposed on failure.
                    HandleServiceExceptions(exception, ResourceStrings.ConnectionRetrieveData);
                }

                return null;
            }
        }

        /// <summary>
        ///     The get data set.
        /// </summary>
        /// <param name="query">
        ///     The query.
        /// </param>
        /// <returns>
        ///     The <see cref="DataSet" />.
        /// </returns>
        /// <exception cref="ContextException">
        ///     Thrown when an Exception has occurred.
        /// </exception>
        public DataSet GetDataSet(string query)
        {
            using (var request = new DataQueryClient())
            {
                try
                {
                    return request.GetDataSet(query);
                }
                catch (Exception exception)
                {
                    HandleServiceExceptions(exception, ResourceStrings.ConnectionDataFetchException);
                }

                return null;
            }
        }

        /// <summary>
        ///     The get definition values.
        /// </summary>
        /// <param name="tableName">
        ///     The table name.
        /// </param>
        /// <param name="valueColumn">
        ///     The value column.
        /// </param>
        /// <param name="descriptionColumn">
        ///     The description column.
        /// </param>
        /// <param name="filter">
        ///     The filter.
        /// </param>
        /// <param name="orderColumn">
        ///     The order column.
        /// </param>
        /// <returns>
        ///     The <see cref="List" />.
        /// </returns>
        /// <exception cref="ContextException">
        ///     Thrown when an Exception has occurred.
        /// </exception>
        public IEnumerable<ValueDescriptionStructure> GetDefinitionValues(
            string tableName,
            string valueColumn,
            string descriptionColumn,
            string filter,
            string orderColumn = "")
        {
            // The cache key is all five arguments; the empty default for orderColumn is a separate
            // key from any other order column.
            var cache = DefinitionCache.GetListValues(tableName, valueColumn, descriptionColumn, filter, orderColumn);
            if (cache != null)
            {
                return cache;
            }

            using (var request = new DataQueryClient())
            {
                try
                {
                    var list = request.Execute(valueColumn, descriptionColumn, tableName, filter, orderColumn);

                    // Stored only after a successful fetch, so failures are never cached;
                    // CleanContext empties this cache on every refresh.
                    DefinitionCache.StoreListValues(tableName, valueColumn, descriptionColumn, filter, orderColumn, list);

                    return list;
                }
                catch (Exception exception)
                {
                    HandleServiceExceptions(exception, ResourceStrings.ConnectionDefaultValuesRetrieve);
                }

                return null;
            }
        }

        /// <summary>
        /// The get data list values.
        /// </summary>
        /// <param name="assembly">
        /// The assembly.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <param name="arguments">
        /// The arguments.
        /// </param>
        /// <param name="dbField">
        /// The database field.
        /// </param>
        /// <param name="tableName">
        /// The table nameF.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public IEnumerable<ValueDescriptionStructure> GetDataListValues(
            string assembly,
            string type,
            string arguments,
            string dbField,
            string tableName)
        {
            var cache = DefinitionCache.GetDataListValues(assembly, type, arguments, dbField, tableName);
            if (cache != null)
            {
                return cache;
            }

            using (var request = new DataQueryClient())
            {
                try
                {
                    var list = request.ExecuteObjectData(assembly, type, arguments, dbField, tableName, AppSettings.aiuv().atbd());

                    DefinitionCache.StoreDataListValues(assembly, type, arguments, dbField, tableName, list);

                    return list;
                }
                catch (Exception exception)
                {
                    HandleServiceExceptions(exception, ResourceStrings.ConnectionDataListValuesRetrieve);
                }

                return null;
            }
        }

        /// <summary>
        /// The data matrix values.
        /// </summary>
        /// <param name="matrixId">
        /// The matrix Id.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public MatrixStructure GetMatrixDefinition(int matrixId)
        {
            using (var request = new DataQueryClient())
            {
                try
                {
                    return request.GetMatrixDefinition(AppSettings.aiuv().atbd(), matrixId);
                }
                catch (Exception exception)
                {
                    HandleServiceExceptions(exception, ResourceStrings.MatrixValues);
                }

                return null;
            }
        }

        /// <summary>
        /// The get setting.
        /// </summary>
        /// <returns>
        /// The result.
        /// </returns>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        public SettingStructure GetSetting()
        {
            // Unlike the context fetches, a settings failure does not dispose the session clients.
            try
            {
                return this.SettingsService.GetSetting();
            }
            catch (Exception e)
            {
                HandleServiceExceptions(e, ResourceStrings.SharedResourceNotRetrieved);
            }

            return null;
        }

        /// <summary>
        /// Save settings.
        /// </summary>
        /// <param name="settings">Setting structure.</param>
        /// <exception cref="ContextException">
        /// If the setting file could not be saved.
        /// </exception>
        public void SaveSettings(SettingStructure settings)
        {
            // Saving uses a separate client of its own, so it works without a started context
            // session.
            using (var request = new SettingsServiceClient())
            {
                try
                {
                    request.SaveSettings(settings, settings.GetBatchSizes());
                }
                catch (Exception e)
                {
                    HandleServiceExceptions(e, ResourceStrings.SharedResourceNotSaved);
                }
            }
        }

        /// <summary>
        ///     The get definition values.
        /// </summary>
        /// <param name="query">
        ///     The query.
        /// </param>
        /// <returns>
        ///     The <see cref="List" />.
        /// </returns>
        /// <exception cref="ContextException">
        ///     Thrown when an Exception has occurred.
        /// </exception>
        public IEnumerable<ValueDescriptionStructure> GetDefinitionValues(string query)
        {
            var cache = DefinitionCache.GetDoubleStringList(query);

            if (cache != null)
            {
                return cache;
            }

            using (var request = new DataQueryClient())
            {
                try
                {
                    var list = request.Execute(query);

                    DefinitionCache.StoreDoubleStringList(query, list);

                    return list;
                }
                catch (Exception exception)
                {
                    HandleServiceExceptions(exception, ResourceStrings.ConnectionDefaultValuesRetrieveQuery + query);
                }

                return null;
            }
        }

        /// <summary>
        /// The work runs on a pool thread and progress is raised from there, so UI listeners must
        /// marshal to their own thread.
        /// </summary>
        public Task<List<KeyResult>> SaveUpdate(IEnumerable<IMasterFile> masterFiles)
        {
            return Task.Run(
                () =>
                    {
                        using (var request = new MasterFileSaver())
                        {
                            // The handler is attached to a saver that lives only for this call, so
                            // nothing needs unsubscribing afterwards.
                            request.ProgressEvt += this.ProgressEventHandler;

                            var result = new List<KeyResult>();

                            try
                            {
                                // The results are added only when the saver returns; because a
                                // failure rethrows, a partial list is never returned.
                                result.AddRange(request.HandleSaveRequests(masterFiles.ToArray()));
                            }
                            catch (Exception exception)
                            {
                                HandleServiceExceptions(exception, ResourceStrings.ConnectionSaveUpdate);
                            }

                            return result;
                        }
                    });
        }

        private void ProgressEventHandler(object sender, ProgressEventArgs e)
        {
            InvokeProgressMessageEvent(e.Description, e.Number);
        }

        /// <summary>
        /// Handle service exception.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <param name="errorMsg">
        /// The error Msg.
        /// </param>
        /// <exception cref="ContextException">
        /// Thrown when an Exception has occurred.
        /// </exception>
        private static void HandleServiceExceptions(Exception e, string errorMsg)
        {
            // Always throws. Service faults yield the reason, the fault detail text when present
            // and the full fault; any other exception yields a plain wrapped message.
            if (e is FaultException faultException)
            {
                MessageFault faultMessage = faultException.CreateMessageFault();

                if (faultMessage.HasDetail)
                {
                    // Only the inner text of the detail element is kept, so markup in the detail
                    // is dropped from the message.
                    XmlElement detailXmlElement = faultMessage.GetDetail<XmlElement>();

                    throw new ContextException(
                        errorMsg + Environment.NewLine 
                                 + Environment.NewLine + string.Format(ResourceStrings.ConnectionExceptionMessage, faultMessage.Reason) 
                                 + Environment.NewLine + Environment.NewLine + detailXmlElement.InnerText 
                                 + Environment.NewLine + Environment.NewLine + string.Format(ResourceStrings.ConnectionExceptionMessage, faultException), true);
                }

                throw new ContextException(
                    errorMsg + Environment.NewLine 
                             + Environment.NewLine + string.Format(ResourceStrings.ConnectionExceptionMessage, faultMessage.Reason) 
                             + Environment.NewLine + Environment.NewLine + string.Format(ResourceStrings.ConnectionExceptionMessage, faultException), true);
            }

            throw new ContextException(
                string.Format(ResourceStrings.ConnectionFaileException, errorMsg, Environment.NewLine, Environment.NewLine, e), true);
        }
    }
}
