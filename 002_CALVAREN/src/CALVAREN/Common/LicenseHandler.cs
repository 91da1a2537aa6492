/*
 * Decides whether the extension is licensed and whether statistics may be saved, and returns
 * (licensed, saveStats). It tries the encrypted license rows stored in the database first, and the
 * first row that decrypts, is unexpired and matches the current installation wins. If no row does,
 * it encrypts the validate operation and posts it to the licensing server; a 404 makes it post a
 * license request operation instead. Every failure path, including any exception during the HTTP
 * exchange, returns (false, false).
 */
using CALVAREN.Common.License;
using CALVAREN.Common.Log;
using CALVAREN.License;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace CALVAREN.Common
{
    class LicenseHandler
    {
        /// <summary>
        /// Every call shares this one HttpClient instance, so the validate post and the request
        /// post reuse it rather than creating a client per check.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private static HttpClient GetHttpClient() => client;

        /// <summary>
        /// The first item is true only when a valid license was found. The second item is that
        /// license's SaveStats, and it is false whenever the first is false.
        /// </summary>
        public static (bool, bool) CheckLicense(Agresso.ServerExtension.IServerDbAPI context, string parameters)
        {
            OperationBase baseOperation;
            string sql;
            int count = 0;

            using (Crypter cryptor = new Crypter())
            {
                // Built once and used twice: to match the table rows and, if no row matches, as
                // the body posted to the server.
                baseOperation = OperationRequestBuilder.BuildOperation<LicenseValidateOperation>(context, parameters);
                sql = "SELECT COUNT(*) FROM amfllicence";
                // The count only decides whether the table is read; with zero rows the check goes
                // straight to the server.
                Agresso.Foundation.DatabaseContext.Current.ReadValue(new Agresso.Foundation.Sql(sql), ref count);

                if (count > 0)
                {
                    Logger.Instance.Log("Attempting to read licenses from table");
                    using (DataTable tableLicence = new DataTable())
                    {
                        tableLicence.Columns.Add("licence", typeof(string));
                        Agresso.Foundation.DatabaseContext.Current.Read("SELECT licence FROM amfllicence", tableLicence);

                        foreach (string cryptedLicense in tableLicence.Rows.Cast<DataRow>().Select(row => (string)row["licence"]))
                        {
                            try
                            {
                                // Decryption failures, malformed JSON and a null result (which
                                // throws on the next line) all land in the catch below, so one bad
                                // row is logged and the loop moves on.
                                LicenseRecord license = JsonConvert.DeserializeObject<LicenseRecord>(cryptor.Decrypt(cryptedLicense));

                                if (license.ExpirationDate < DateTime.Now)
                                {
                                    Logger.Instance.LogToReportError("Expired license found in table: " + cryptedLicense);
                                    continue;
                                }

                                // A field is compared only when its validate flag is set. Example:
                                // with ValidateDatasource false, differing datasources still pass
                                // if the customer names match and any enabled hardware ID and
                                // client checks also match.
                                if ((license.ValidateCustomerName && baseOperation.UbwCustomerName != license.UbwCustomerName) ||
                                     (license.ValidateDatasource && baseOperation.UbwDatasource != license.UbwDatasource) ||
                                     (license.ValidateHardwareId && baseOperation.UbwHardwareId != license.UbwHardwareId) ||
                                     (license.ValidateClient && baseOperation.UbwClient != license.UbwClient))
                                {
                                    Logger.Instance.LogError("Invalid license found in table: " + cryptedLicense);
                                    continue;
                                }

                                Logger.Instance.Log(string.Format("Valid license found in table: {0}. Expiration date: {1}", cryptedLicense, license.ExpirationDate));
                                // Rows are tried in the order the query returns them, and the
                                // first row that passes ends the search without contacting the
                                // server.
                                return (true, license.SaveStats);
                            }
                            catch (Exception)
                            {
                                Logger.Instance.LogError("Cannot parse the license found in table: " + cryptedLicense);
                            }
                        }
                    }
                }

                string jsonRequest = cryptor.Encrypt(JsonConvert.SerializeObject(baseOperation, JsonSettings.Settings));

                try
                {
                    // ServicePointManager settings are static and apply to the whole process, not
                    // just this client.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    Logger.Instance.LogVerbose("Attempting to retrieve license from server");
                    // The token is created once and passed to both posts, so the validate post and
                    // any follow-up request post share one 30-second budget. A cancellation
                    // surfaces as an exception, which the outer catch handles.
                    using (CancellationTokenSource cancelSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                    {
                        HttpResponseMessage result = GetHttpClient()
                            .PostAsync("https://licensing.example/api/Operate", new StringContent(jsonRequest), cancelSource.Token)
                            .GetAwaiter()
                            .GetResult();

                        switch (result.StatusCode)
                        {
                            case HttpStatusCode.OK:

                                LicenseRecord licenseServer = JsonConvert.DeserializeObject<LicenseRecord>(cryptor.Decrypt(result.Content.ReadAsStringAsync().GetAwaiter().GetResult()), JsonSettings.Settings);

                                // DateTime equality compares ticks and ignores Kind, so this
                                // matches the record's 1900-01-01 UTC default value.
                                if (licenseServer.ExpirationDate == new DateTime(1900, 1, 1))
                                {
                                    Logger.Instance.LogToReportError(string.Format("CALVAREN license is still not activated by LANLERIO. License ID: {0}", licenseServer.Id));
                                    return (false, false);
                                }

                                if (licenseServer.ExpirationDate < DateTime.Now)
                                {
                                    Logger.Instance.LogToReportError(string.Format("CALVAREN license is expired. ID: {0}", licenseServer.Id));
                                    return (false, false);
                                }

                                Logger.Instance.Log(string.Format("Valid license found in server. Expiration date: {0}", licenseServer.ExpirationDate));
                                return (true, licenseServer.SaveStats);

                            case HttpStatusCode.NotFound:
                                Logger.Instance.Log("License not found in server. Generating a request");

                                // A 404 means the server holds no license for this installation,
                                // so a request operation built from the same context and
                                // parameters is posted instead. This path still returns false
                                // because the new license must be activated first.
                                OperationBase licenseRequestOperation = OperationRequestBuilder.BuildOperation<LicenseRequestOperation>(context, parameters);

                                jsonRequest = cryptor.Encrypt(JsonConvert.SerializeObject(licenseRequestOperation, JsonSettings.Settings));
                                result = GetHttpClient()
                                    .PostAsync("https://licensing.example/api/Operate", new StringContent(jsonRequest), cancelSource.Token)
                                    .GetAwaiter()
                                    .GetResult();

                                if (result.StatusCode == HttpStatusCode.OK)
                                {
                                    // The response body is logged as the license ID exactly as
                                    // received, with no decryption.
                                    string id = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                                    Logger.Instance.LogToReport("CALVAREN license has been requested. Contact LANLERIO to activate it. License ID: " + id);
                                    return (false, false);
                                }

                                // By this point jsonRequest has been reassigned, so the logged
                                // request code is the encrypted request operation, not the
                                // validate one.
                                Logger.Instance.LogToReportError("Could not request a license against LANLERIO server. Request code: " + jsonRequest);
                                return (false, false);
                            default:
                                Logger.Instance.LogToReportError("Could not request a license against LANLERIO server. Request code: " + jsonRequest);
                                return (false, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogToReportError("Exception while requesting a license against LANLERIO server. Request code: " + jsonRequest);
                    Logger.Instance.LogError(ex);
                    return (false, false);
                }
            }
        }
    }
}
