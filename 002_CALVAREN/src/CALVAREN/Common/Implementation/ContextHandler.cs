/*
 * Keeps the shared static context in step with the server. CleanContext empties its cached
 * collections and helper caches. RefreshContext calls it and then reloads everything through one
 * service instance, using the session client for each client-specific lookup. Loading is strictly
 * sequential, and each step logs verbosely before it runs. Connected is set only at the very end,
 * so an exception from any step leaves it as it was and the context partly reloaded.
 */
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Log;
using CALVAREN.Service;
using CALVAREN.Service.Base.Types;

namespace CALVAREN.Common.Implementation
{
    public class ContextHandler : IContextHandler
    {
        private readonly CALVARENService _svc = new CALVARENService();
        public void CleanContext()
        {
            // Collections are cleared in place. The setup code, company language, asset group
            // definitions, alternative clients and Connected are not touched here and are replaced
            // only by RefreshContext.
            CalvarenContext.AttributeDefinitions.Clear();
            CalvarenContext.Parameters.Clear();
            CalvarenContext.Titles.Clear();
            CalvarenContext.SystemValues.Clear();
            CalvarenContext.AssetAttributes.Clear();
            CalvarenContext.DocumentArchive.Clear();
            AttributeHelper.Clear();
            CalvarenContext.PersonnelEmployments.Clear();
            CalvarenContext.FlexiFields.Clear();
            CalvarenContext.SystemSetupValues.Clear();
            CalvarenContextRestrictionCache.Clear();
        }

        public void RefreshContext()
        {
            this.CleanContext();

            Logger.Instance.LogVerbose("Getting System information");
            var systemInformation = this._svc.GetSystemInformation();
            // The reported version text must parse as a System.Version, otherwise the constructor
            // throws and the rest of the refresh is skipped.
            var ubwVersion = new System.Version(systemInformation.InstalledAgressoVersion);
            var databaseType = systemInformation.DataBaseProvider;
            Context.CalvarenContext.InstalledAgressoVersion = ubwVersion;
            // The provider arrives as a number; a C# enum cast accepts any number, so an unlisted
            // value is stored as that number.
            Context.CalvarenContext.DataBaseProvider = (DbProvider)databaseType;

            Logger.Instance.LogVerbose(string.Format("UBW Version: {0}", Context.CalvarenContext.InstalledAgressoVersion));
            Logger.Instance.LogVerbose(string.Format("DB Provider: {0}", Context.CalvarenContext.DataBaseProvider));

            Logger.Instance.LogVerbose("Getting System values");
            CalvarenContext.SystemValues = this._svc.GetSystemListValues();
            Logger.Instance.LogVerbose("Getting System parameters");
            CalvarenContext.Parameters =
                this._svc.GetParameters(Agresso.Foundation.AppContext.Session.Client);
            Logger.Instance.LogVerbose("Getting System setup code");
            CalvarenContext.SystemSetupCode =
                this._svc.GetSystemSetupCode(Agresso.Foundation.AppContext.Session.Client);
            Logger.Instance.LogVerbose("Getting company language");
            CalvarenContext.CompanyLanguage =
                this._svc.GetCompanyLanguage(Agresso.Foundation.AppContext.Session.Client);
            Logger.Instance.LogVerbose("Getting asset group definitions");
            CalvarenContext.AssetGroupDefinitions =
                this._svc.GetAssetGroupDefinitions(Agresso.Foundation.AppContext.Session.Client);
            Logger.Instance.LogVerbose("Getting flexi fields definitions");
            CalvarenContext.FlexiFields = this._svc.GetFlexiFieldDefinitions(Agresso.Foundation.AppContext.Session.Client);
            Logger.Instance.LogVerbose("Getting attribute definitions");
            CalvarenContext.AttributeDefinitions =
                this._svc.GetAttributeDefinitions(Agresso.Foundation.AppContext.Session.Client);
            // Called right after the attribute definitions are assigned; keep it after that
            // assignment when reordering the loads.
            AttributeHelper.Init();
            Logger.Instance.LogVerbose("Getting asset attributes");
            CalvarenContext.AssetAttributes = this._svc.GetAssetAttributeIds(Agresso.Foundation.AppContext.Session.Client);
            Logger.Instance.LogVerbose("Getting alternative clients");
            // One lookup supplies all three alternative clients, which are stored in their own
            // static holder rather than in CalvarenContext.
            var alternativeClients = this._svc.GetAlternativeClientsTable(Agresso.Foundation.AppContext.Session.Client);
            CalvarenContextAlternativeClient.SupplierClient = alternativeClients.SuppClient;
            CalvarenContextAlternativeClient.CustomerClient = alternativeClients.CustomerClient;
            CalvarenContextAlternativeClient.ExchangeRateClient = alternativeClients.ExchRateClient;
            Logger.Instance.LogVerbose("Supplier client: " + CalvarenContextAlternativeClient.SupplierClient);
            Logger.Instance.LogVerbose("Customer client: " + CalvarenContextAlternativeClient.CustomerClient);
            Logger.Instance.LogVerbose("Exchange rate client: " + CalvarenContextAlternativeClient.ExchangeRateClient);
            CalvarenContext.Connected = true;
        }
    }
}
