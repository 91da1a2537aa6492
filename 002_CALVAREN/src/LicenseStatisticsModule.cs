/*
 * Sends usage statistics for a master file load or generate to a licensing endpoint. Each
 * TrackStatistics overload builds its operation from the caller's figures, the current session and
 * settings, then passes it to PerformOperation. PerformOperation turns it into JSON, encrypts it
 * and posts it synchronously. Exceptions from the post reach the caller.
 */
using Agresso.ServerExtension;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.License;
using CALVAREN.License;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;

internal sealed class LicenseStatisticsModule
{
    /// <summary>
    /// One HttpClient is shared by all calls.
    /// </summary>
    private static readonly HttpClient _client = new HttpClient();

    private static HttpClient Client() => _client;

    public static void TrackStatistics(IServerDbAPI dbAPI, string masterfile, string file, int fileSize, int excelRecords, int loadedRecords)
    {
        // The operation is created with the server's "client" parameter, while stats.Client below
        // comes from the session.
        var stats = OperationRequestBuilder.CreateOperation<StatisticsLoadOperation>(dbAPI, ServerAPI.Current.GetParameter("client"));
        stats.Masterfile = masterfile;
        stats.UserId = Agresso.Foundation.AppContext.Session.UserId;
        stats.Client = Agresso.Foundation.AppContext.Session.Client;
        stats.ContinueOnError = SettingsManager.GetSettings().ContinueOnError;
        stats.ExcelRecords = excelRecords;
        stats.FileSize = fileSize;
        stats.FileName = file;
        stats.LoadedRecords = loadedRecords;

        PerformOperation(stats);
    }

    public static void TrackStatistics(IServerDbAPI dbAPI, CALVAREN.Writer.GenerateStructure generateStructure, int retrievedRecords)
    {
        var stats = OperationRequestBuilder.CreateOperation<StatisticsGenerateOperation>(dbAPI, ServerAPI.Current.GetParameter("client"));
        stats.Masterfile = generateStructure.MasterFile.MasterFileName;
        stats.UserId = Agresso.Foundation.AppContext.Session.UserId;
        stats.Client = Agresso.Foundation.AppContext.Session.Client;
        stats.AcceptedValues = generateStructure.AcceptedValues;
        // True only when the Filters array has items.
        stats.HasFilters = CollectionHelpers.ArrayHasItems<Filter>(generateStructure.Filters);
        stats.RetrievedRecords = retrievedRecords;
        stats.ProtectedWorkbook = generateStructure.ProtectedWorkbook;

        PerformOperation(stats);
    }

    public static void PerformOperation(StatisticsBaseOperation request)
    {
        using (var crypter = new Crypter())
        {
            // The body sent is the encrypted text of the JSON, made with the shared JsonSettings.
            var message = crypter.Encrypt(JsonConvert.SerializeObject(request, JsonSettings.Settings));

            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
            {
                // Blocks until the post finishes. After 10 seconds the token cancels it, and that
                // cancellation comes out of GetResult as an exception.
                Client().PostAsync("https://licensing.example/api/Operate", new StringContent(message), cts.Token).GetAwaiter().GetResult();
            }
        }
    }
}
