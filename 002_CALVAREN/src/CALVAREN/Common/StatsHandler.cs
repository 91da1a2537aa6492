/*
 * Gathers usage figures for a load or a generate run, encrypts them and posts them to a fixed
 * stats endpoint. Both builders start from OperationRequestBuilder with the server's client
 * parameter. They then fill in the master file, the session's user and client, and counts for that
 * kind of run. After that they hand off to SendStats, which makes the blocking HTTP call.
 */
using CALVAREN.Common.License;
using CALVAREN.Common.Settings;
using CALVAREN.License;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace CALVAREN.Common
{
    internal class StatsHandler
    {
        /// <summary>
        /// One client is shared by every call for the life of the process rather than created for
        /// each post.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private const string ApiUri = "https://stats-service.example/api/Operate";

        private static HttpClient GetHttpClient()
        {
            return HttpClient;
        }

        public static void SendLoadStats(Agresso.ServerExtension.IServerDbAPI serverDatabase, string masterFile, string fileName, int fileSize, int excelRecords, int loadedRecords)
        {
            var statsLoadOperation = OperationRequestBuilder.BuildOperation<StatisticsLoadOperation>(serverDatabase, Agresso.ServerExtension.ServerAPI.Current.GetParameter("client"));
            statsLoadOperation.Masterfile = masterFile;
            statsLoadOperation.UserId = Agresso.Foundation.AppContext.Session.UserId;
            statsLoadOperation.Client = Agresso.Foundation.AppContext.Session.Client;
            // This value comes from the settings cache that SettingsManager holds; the caller does
            // not pass it in.
            statsLoadOperation.ContinueOnError = SettingsManager.GetSettings().ContinueOnError;
            statsLoadOperation.ExcelRecords = excelRecords;
            statsLoadOperation.FileSize = fileSize;
            statsLoadOperation.FileName = fileName;
            statsLoadOperation.LoadedRecords = loadedRecords;

            SendStats(statsLoadOperation);
        }

        public static void SendGenerateStats(Agresso.ServerExtension.IServerDbAPI serverDatabase, Writer.GenerateStructure generateStructure, int retrievedRecords)
        {
            var statsOperation = OperationRequestBuilder.BuildOperation<StatisticsGenerateOperation>(serverDatabase, Agresso.ServerExtension.ServerAPI.Current.GetParameter("client"));
            statsOperation.Masterfile = generateStructure.MasterFile.MasterFileName;
            statsOperation.UserId = Agresso.Foundation.AppContext.Session.UserId;
            statsOperation.Client = Agresso.Foundation.AppContext.Session.Client;
            statsOperation.AcceptedValues = generateStructure.AcceptedValues;
            // Only whether any filter exists is sent, not the filters themselves.
            statsOperation.HasFilters = generateStructure.Filters.Any();
            statsOperation.RetrievedRecords = retrievedRecords;
            statsOperation.ProtectedWorkbook = generateStructure.ProtectedWorkbook;

            SendStats(statsOperation);
        }

        public static void SendStats(StatisticsBaseOperation operation)
        {
            using (var crypter = new Crypter())
            {
                // The whole operation is serialized with the shared JsonSettings, and the
                // encrypted text becomes the request body.
                var signature = crypter.Encrypt(JsonConvert.SerializeObject(operation, JsonSettings.Settings));
                using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                {
                    // The call blocks for up to ten seconds; when the token fires, the post is
                    // cancelled and the wait throws. The response is not read, so a non-success
                    // status raises nothing here.
                    GetHttpClient().PostAsync(ApiUri, new StringContent(signature), cancellationTokenSource.Token).GetAwaiter().GetResult();
                }
            }
        }

    }
}
