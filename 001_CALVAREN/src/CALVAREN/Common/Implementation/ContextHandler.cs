namespace CALVAREN.Common.Implementation
{
    using System;
    using System.Threading.Tasks;

    using CALVAREN.Common.Interface;

    /// <summary>
    ///     The context handler.
    /// </summary>
    public class ContextHandler : ValidatorBase, IContextHandler
    {
        /// <summary>
        ///     The service caller.
        /// </summary>
        private readonly Lazy<IConnection> _serviceCaller = new Lazy<IConnection>(ServiceLocator.GetInstance<IConnection>);

        /// <summary>
        ///     Initializes a new instance of the <see cref="ContextHandler" /> class.
        /// </summary>
        public ContextHandler()
        {
            // Subscribing here forces the lazy connection to resolve through the service locator
            // as soon as the handler is built, so a missing IConnection registration fails at
            // construction rather than at the first refresh; the handler then re-raises every
            // progress report the connection publishes.
            this._serviceCaller.Value.ProgressEvt += this.ProgressEventHandler;
        }

        /// <summary>
        ///     Cleans the context.
        /// </summary>
        public void CleanContext()
        {
            // Empties every registry collection and cache so that a refresh never mixes values
            // loaded from a previous service session with the new ones; this runs before the
            // service is started, so a refresh that fails part-way leaves the context empty rather
            // than stale.
            AttributeRegistry.GetAccountRules().Clear();
            AttributeRegistry.GetSystemValues().Clear();
            AttributeRegistry.GetTableReferences().Clear();
            AttributeRegistry.GetItemIds().Clear();
            AttributeRegistry.GetFlexiGroups().Clear();
            AttributeRegistry.GetAttributes().Clear();
            AttributeRegistry.GetPersonnelEmployments().Clear();
            AttributeRegistry.GetMatrices().Clear();
            AttributeRegistry.GetIdChecks().Clear();
            AttributeRegistry.GetAssetAttributes().Clear();
            AttributeRegistry.GetDocArchives().Clear();
            AttributeRegistry.GetParameters().Clear();
            AttributeRegistry.GetAssetGroups().Clear();
            // The database, error-log and definition caches are cleared along with the registry,
            // so cached lookups from GetDefinitionValues and GetDataListValues are fetched again
            // after every refresh.
            DatabaseCache.Clean();
            ErrorLogger.Clear();
            DefinitionCache.Clean();
        }

        /// <summary>
        ///     The refresh context.
        /// </summary>
        /// <param name="showProgressBar">
        ///     The show Progress Bar.
        /// </param>
        /// <exception cref="ContextException">
        ///     Thrown when an Exception has occurred.
        /// </exception>
        public async Task RefreshContext(bool showProgressBar = true)
        {
            // Full asynchronous refresh: clean, open the service clients, load system information,
            // run the compatibility checks, then load the licence, settings and definitions in
            // sequence, reporting progress from 5 up to 95.
            this.CleanContext();

            // Every fetch below goes through the ContextService property, which throws
            // ContextException until this call has created the clients.
            this._serviceCaller.Value.StartContextService();

            // Service information must be loaded before CheckSystemIssues, because the checks
            // compare the versions that this call stores in the registry.
            await this.SetServiceInformation(showProgressBar, ResourceStrings.ServiceInformation, 5);

            // Runs on the calling thread after the await; any version mismatch throws here, before
            // the licence or any definitions are loaded.
            CheckSystemIssues();

            // The licence step reports the same message as the service-information step; only the
            // progress number moves, from 5 to 10.
            await this.ValidateLicence(showProgressBar, ResourceStrings.ServiceInformation, 10);
            await this.RefreshSettings(showProgressBar, ResourceStrings.LicenceProgressDescriptionOne, 20);

            // Initialized after the settings are loaded and before the definitions; the
            // synchronous refresh calls it after the settings as well.
            CombinedFileHelper.Initialize();
            await this.GetSystemValues(showProgressBar, ResourceStrings.SystemValues, 25);
            await this.GetParameters(showProgressBar, ResourceStrings.Parameters, 30);
            await this.GetSystemSetupCode(showProgressBar, ResourceStrings.SystemSetupCode, 35);
            await this.GetAssetAttributes(showProgressBar, ResourceStrings.AssetAttributes, 40);
            await this.GetCompanyLanguageCode(showProgressBar, ResourceStrings.CompanyLanguage, 42);
            await this.GetAssetGroupsDefinitions(showProgressBar, ResourceStrings.AssetGroupProgressDescription, 45);
            // The progress jump from 45 to 75 gives attribute definitions the largest share of the
            // bar.
            await this.GetAttributeDefinitions(showProgressBar, ResourceStrings.AttributeDefinitions, 75);
            await this.GetAccountRuleDefinitions(showProgressBar, ResourceStrings.AccountRuleDefinitions, 80);
            await this.GetFlexiFieldDefinitions(showProgressBar, ResourceStrings.FlexigroupDefinitions, 90);
            await this.GetAlternativeClients(showProgressBar, ResourceStrings.AlternativeClientCodes, 93);
            // Each step is awaited before the next starts, so the registry setters are never
            // called concurrently even though each fetch runs on a pool thread.
            await this.GetUserAccessDefinitions(showProgressBar, ResourceStrings.UserAccessDefinitions, 95);

            // This is reached only when every step succeeded; on a failing fetch the connection
            // has already disposed the clients itself before the exception surfaces here.
            this._serviceCaller.Value.DisposeContextService();

            ApplicationState.GetInstance().SetSystemTranslatorArray();
            // Set only at the very end, so the flag stays at whatever value it had before if any
            // step throws.
            AttributeRegistry.LicenseValidated = true;
            // The final report is sent even when showProgressBar is false, and it carries progress
            // number 0.
            InvokeProgressMessageEvent(ResourceStrings.GeneratingContextMessage, 0);
        }

        /// <summary>
        /// Synchronous counterpart of RefreshContext with no progress reports; it loads the same
        /// data in a different order, and when save is true it leaves the current application
        /// settings untouched instead of reloading them from the service.
        /// </summary>
        public void RefreshContext_TopGen(bool save = false)
        {
            this.CleanContext();

            this._serviceCaller.Value.StartContextService();

            // As in the asynchronous path, the system information must be stored before
            // CheckSystemIssues reads the versions.
            this._serviceCaller.Value.SetServiceInformation();

            CheckSystemIssues();

            this._serviceCaller.Value.SetLicenseInformation();

            var systemValues = this._serviceCaller.Value.GetSystemValues();
            AttributeRegistry.SetSystemValues(systemValues);

            var parameters = this._serviceCaller.Value.GetParameters();
            AttributeRegistry.SetParameters(parameters);

            var systemSetupCode = this._serviceCaller.Value.GetSystemSetupCode();
            AttributeRegistry.SetSystemSetupCode(systemSetupCode);

            var language = this._serviceCaller.Value.GetCompanyLanguage();
            AttributeRegistry.SetCompanyLanguage(language);

            var assetGroup = this._serviceCaller.Value.GetAssetGroupsDefinitions();
            AttributeRegistry.SetAssetGroupStructureRange(assetGroup);

            var attributeDefinitions = this._serviceCaller.Value.GetAttributeDefinitions();
            AttributeRegistry.SetAttributeStructureRange(attributeDefinitions);

            var accountRuleDefinitions = this._serviceCaller.Value.GetAccountRuleDefinitions();
            AttributeRegistry.SetAccountRuleStructureRange(accountRuleDefinitions);

            var assetAttributes = this._serviceCaller.Value.GetAssetAttributes();
            AttributeRegistry.SetAssetAttributeStructureRange(assetAttributes);

            var flexiGroupDefinitions = this._serviceCaller.Value.GetFlexiFieldDefinitions();
            AttributeRegistry.SetFlexiGroupContextStructureRange(flexiGroupDefinitions);

            var alternativeClientDefinitions = this._serviceCaller.Value.GetAlternativeClientDefinitions();
            // The service returns the three alternative-client attributes as a tuple: the
            // attribute, the e-mail attribute and the invoice-method attribute, in that order.
            AlternativeClientSettings.SetAlternativeClientAttribute(alternativeClientDefinitions.Item1);
            AlternativeClientSettings.SetAlternativeClientEmailAttribute(alternativeClientDefinitions.Item2);
            AlternativeClientSettings.SetAlternativeClientInvoiceMethodAttribute(alternativeClientDefinitions.Item3);
            
            // Skipped while saving so that reloading from the service cannot replace settings that
            // are about to be saved.
            if (!save)
            {
                AppSettings.GetSettings(this._serviceCaller.Value);
            }

            // Here the initialization follows the definition loads, unlike the asynchronous path
            // where it comes before them.
            CombinedFileHelper.Initialize();

            var userAccessDefinitions = this._serviceCaller.Value.GetUserAccessDefinitions();
            AttributeRegistry.SetUserAccessStructureRange(userAccessDefinitions);

            this._serviceCaller.Value.DisposeContextService();
            // Unlike RefreshContext, this path does not rebuild the system translator array.
            AttributeRegistry.LicenseValidated = true;
        }

        /// <summary>
        ///     The check system issues.
        /// </summary>
        /// <exception cref="ContextException">
        ///     Thrown when an Exception has occurred.
        /// </exception>
        private static void CheckSystemIssues()
        {
            // Every check throws a ContextException flagged true and stops the refresh at the
            // first failure, so the order of the checks decides which message the user sees.
            if (!MasterFileRules.SupportsForwardSlashInWriteValues(AttributeRegistry.GetNetFrameworkVersionKeyValue()))
            {
                throw new ContextException(ResourceStrings.ForwardSlashMessage + Environment.NewLine + ResourceStrings.ForwardSlashRecommendation, true);
            }

            // Only the major numbers have to match: a service of version 5.2 against a local 5.0
            // passes, while 6.0 against 5.9 fails.
            if (AttributeRegistry.GetServiceVersion().Major != AttributeRegistry.GetMllVersion().Major)
            {
                throw new ContextException(string.Format(ResourceStrings.ContextHandlerMllVersion, AttributeRegistry.GetMllVersion()) + Environment.NewLine + string.Format(ResourceStrings.ContextHandlerPresentationVersion, AttributeRegistry.GetServiceVersion()) + Environment.NewLine + ResourceStrings.ContinueExecution, true);
            }

            // Uses Version comparison, so 5.10 counts as newer than 5.9.
            if (AttributeRegistry.GetServiceVersion() < VersionRequirements.MinimumVersion)
            {
                throw new ContextException(string.Format(ResourceStrings.ContextHandlerPresentationVersion, AttributeRegistry.GetServiceVersion()) + Environment.NewLine + string.Format(ResourceStrings.ContextHandlerMinimumVersionRequired, VersionRequirements.MinimumVersion) + ResourceStrings.ForDatabaseVersions + Environment.NewLine + ResourceStrings.ContinueExecution, true);
            }

            // The local version must be at least the minimum the service reports as compatible.
            if (AttributeRegistry.GetMllVersion() < AttributeRegistry.GetServiceMinimumRequired())
            {
                throw new ContextException(string.Format(ResourceStrings.ServiceMllVersion, AttributeRegistry.GetMllVersion()) + Environment.NewLine + string.Format(ResourceStrings.ServiceMinimumVersionRequired, AttributeRegistry.GetServiceMinimumRequired()) + ResourceStrings.ForDatabaseVersions + Environment.NewLine + ResourceStrings.ServiceIncompatibilityRecommendation, true);
            }

            if (AttributeRegistry.GetAgressoVersion().Major != AttributeRegistry.GetAgressoInstalledVersion().Major || AttributeRegistry.GetAgressoVersion().Minor != AttributeRegistry.GetAgressoInstalledVersion().Minor || AttributeRegistry.GetAgressoVersion().Build != AttributeRegistry.GetAgressoInstalledVersion().Build)
            {
                throw new ContextException(ResourceStrings.AgrMasterFilesAgressoVersionTwo + $@"{AttributeRegistry.GetAgressoInstalledVersion().Major}.{AttributeRegistry.GetAgressoInstalledVersion().Minor}.{AttributeRegistry.GetAgressoInstalledVersion().Build}" + Environment.NewLine + ResourceStrings.CompatibleWithAgressoVersion + Environment.NewLine + $@"{AttributeRegistry.GetAgressoVersion().Major}.{AttributeRegistry.GetAgressoVersion().Minor}.{AttributeRegistry.GetAgressoVersion().Build}" + Environment.NewLine + ResourceStrings.ContinueExecutionAgressoVersion, true);
            }
        }

        /// <summary>
        /// The progress event handler.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ProgressEventHandler(object sender, ProgressEventArgs e)
        {
            // Forwards the connection's progress reports to this handler's own listeners without
            // change.
            InvokeProgressMessageEvent(e.Description, e.Number);
        }

        /// <summary>
        /// The refresh settings.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task" />.
        /// </returns>
        private Task RefreshSettings(bool showProgressBar, string progressMessage, int progressNumber)
        {
            // Each step reports its progress before the work starts, so the bar shows the step
            // that is running, not the one that has just finished.
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            // The settings are read through the settings client created by StartContextService.
            return Task.Run(() => { AppSettings.GetSettings(this._serviceCaller.Value); });
        }

        /// <summary>
        /// The set service information.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task SetServiceInformation(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            // Runs on the thread pool; an exception thrown inside surfaces at the await in
            // RefreshContext.
            return Task.Run(() => this._serviceCaller.Value.SetServiceInformation());
        }

        /// <summary>
        /// The validate license.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task ValidateLicence(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(() => this._serviceCaller.Value.SetLicenseInformation());
        }

        /// <summary>
        /// The get system values.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetSystemValues(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            // The fetched value is stored in the registry inside the task; the value returned is
            // discarded, because the method is typed as a plain Task.
            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetSystemValues();
                        AttributeRegistry.SetSystemValues(result);
                        return result;
                    });
        }

        /// <summary>
        /// The get parameters.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetParameters(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetParameters();
                        AttributeRegistry.SetParameters(result);
                        return result;
                    });
        }

        /// <summary>
        /// The get system setup code.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetSystemSetupCode(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetSystemSetupCode();
                        AttributeRegistry.SetSystemSetupCode(result);
                        return result;
                    });
        }

        /// <summary>
        /// The get asset attributes.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetAssetAttributes(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetAssetAttributes();
                        AttributeRegistry.SetAssetAttributeStructureRange(result);
                        return result;
                    });
        }

        /// <summary>
        /// The get company language code.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetCompanyLanguageCode(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetCompanyLanguage();
                        AttributeRegistry.SetCompanyLanguage(result);
                        return result;
                    });
        }

        /// <summary>
        /// The get asset groups definitions.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetAssetGroupsDefinitions(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetAssetGroupsDefinitions();
                        AttributeRegistry.SetAssetGroupStructureRange(result);
                        return result;
                    });
        }

        /// <summary>
        ///     The get user access definitions.
        /// </summary>
        /// <param name="showProgressBar">
        ///     The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        ///     The progress message.
        /// </param>
        /// <param name="progressNumber">
        ///     The progress number.
        /// </param>
        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        private Task GetUserAccessDefinitions(
            bool showProgressBar,
            string progressMessage,
            int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetUserAccessDefinitions();
                        AttributeRegistry.SetUserAccessStructureRange(result);
                        return result;
                    });
        }

        /// <summary>
        /// The get attribute definitions.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetAttributeDefinitions(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetAttributeDefinitions();
                        AttributeRegistry.SetAttributeStructureRange(result);
                        return result;
                    });
        }

        /// <summary>
        /// The get flexi field definitions.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetFlexiFieldDefinitions(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetFlexiFieldDefinitions();
                        AttributeRegistry.SetFlexiGroupContextStructureRange(result);
                        return result;
                    });
        }

        /// <summary>
        /// The get alternative clients.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetAlternativeClients(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            // Unlike the other steps, the tuple from the service is split across three settings
            // instead of being stored as one registry value.
            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetAlternativeClientDefinitions();
                        AlternativeClientSettings.SetAlternativeClientAttribute(result.Item1);
                        AlternativeClientSettings.SetAlternativeClientEmailAttribute(result.Item2);
                        AlternativeClientSettings.SetAlternativeClientInvoiceMethodAttribute(result.Item3);
                    });
        }

        /// <summary>
        /// The get account rule definitions.
        /// </summary>
        /// <param name="showProgressBar">
        /// The show progress bar.
        /// </param>
        /// <param name="progressMessage">
        /// The progress message.
        /// </param>
        /// <param name="progressNumber">
        /// The progress number.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        private Task GetAccountRuleDefinitions(bool showProgressBar, string progressMessage, int progressNumber)
        {
            if (showProgressBar)
            {
                InvokeProgressMessageEvent(progressMessage, progressNumber);
            }

            return Task.Run(
                () =>
                    {
                        var result = this._serviceCaller.Value.GetAccountRuleDefinitions();
                        AttributeRegistry.SetAccountRuleStructureRange(result);
                        return result;
                    });
        }
    }
}
