/*
 * Decides whether the current tenant holds a valid license. It first checks encrypted licenses
 * stored in the amfllicence table and, if none passes, asks a remote license service over HTTP.
 * Stored licenses are decrypted, deserialized and checked for expiry and for each field they flag
 * for matching against operation data built for the tenant. The remote path posts an encrypted
 * validate operation, and a NotFound answer triggers a second post that files a license request.
 * The second tuple item always comes from the accepted license's SaveStats, and every remote
 * outcome other than a valid license returns (false, false).
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Agresso.Foundation;
using Agresso.ServerExtension;
using CALVAREN.Common;
using CALVAREN.Common.License;
using CALVAREN.Common.Log;
using CALVAREN.License;
using Newtonsoft.Json;

internal sealed class LicenseValidator
{
    /// <summary>
    /// One static client shared by all calls, so repeated validations reuse it instead of creating
    /// a new HttpClient each time.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient();

    private static HttpClient GetHttpClient()
    {
        return _httpClient;
    }
    
    /// <summary>
    /// The second tuple element is filled from SaveStats of whichever license is accepted. dBApi
    /// and tenantId are used only to build the operations.
    /// </summary>
    public static (bool isValidLicense, bool isDemoLicense) ValidateLicense(IServerDbAPI dBApi, string tenantId)
    {
        // The same crypter decrypts stored and returned licenses and encrypts outgoing requests,
        // and it is disposed when the method returns.
        using var crypter = new Crypter();
        
        // Built before the table check because its Ubw fields are compared against stored
        // licenses, and it is also the payload sent to the server if no stored license passes.
        var operationData = OperationRequestBuilder.CreateOperation<LicenseValidateOperation>(dBApi, tenantId);

        const string sql = "SELECT COUNT(*) FROM amfllicence";

        var count = 0;
        // If the read yields nothing, count stays 0 and the table path is skipped.
        DatabaseContext.Current.ReadValue(new Sql(sql), ref count);

        if (count > 0)
        {
            Logger.Instance.Log("Attempting to read licenses from table");
            
            using var table = new DataTable();
            // The column is declared up front so the read fills a string column that the cast in
            // the loop relies on.
            table.Columns.Add("licence", typeof(string));

            DatabaseContext.Current.Read("SELECT licence FROM amfllicence", table);
            
            // Rows are tried in table order, and the first one that passes both checks ends the
            // method.
            foreach (var encryptedLicense in table.Rows.Cast<DataRow>().Select(dbRow => (string)dbRow["licence"]))
            {
                try
                {
                    var tableLicense = JsonConvert.DeserializeObject<CALVAREN.ACT.LicenseRequest>(crypter.Decrypt(encryptedLicense));

                    // Expiry is compared against local time, so a license expiring earlier today
                    // is already rejected.
                    if (tableLicense.ExpirationDate < DateTime.Now)
                    {
                        Logger.Instance.LogToReportError($"Expired license found in table: {encryptedLicense}");
                        continue;
                    }
            
                    // Each comparison applies only when its flag is set on the license. For
                    // example, with ValidateDataSource true and a different data source, the row
                    // is rejected even if every other field matches.
                    if ((tableLicense.ValidateCustomerName && operationData.UbwCustomerName != tableLicense.CustomerName) ||
                        (tableLicense.ValidateDataSource && operationData.UbwDatasource != tableLicense.DataSource) ||
                        (tableLicense.ValidateHardwareId && operationData.UbwHardwareId != tableLicense.HardwareId) ||
                        (tableLicense.ValidateClient && operationData.UbwClient != tableLicense.Client))
                    {
                        Logger.Instance.LogError($"Invalid license found in table: {encryptedLicense}");
                        continue;
                    }

                    Logger.Instance.Log($"Valid license found in table: {encryptedLicense}. Expiration date: {tableLicense.ExpirationDate}");

                    return (true, tableLicense.SaveStats);
                }
                catch (Exception)
                {
                    // Decryption or JSON failures land here, and the loop moves on to the next row
                    // instead of aborting validation.
                    Logger.Instance.LogError($"Cannot parse the license found in table: {encryptedLicense}");
                }
            }
        }

        // Computed outside the try so the catch block can include it in its log message.
        var requestCode = crypter.Encrypt(JsonConvert.SerializeObject(operationData, JsonSettings.Settings));

        try
        {
            // These are process-wide ServicePointManager settings, so they also affect other
            // connections made by the process.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Logger.Instance.LogVerbose("Attempting to retrieve license from server");
            
            // The single 30-second token covers both posts in the NotFound branch, so the two
            // requests share one time budget.
            using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                var streamContent = new StringContent(requestCode);

                // Blocks synchronously on the async post because the method itself is synchronous.
                var response = GetHttpClient().PostAsync("https://calvaren-lic.example/api/Operate", streamContent, cancellationTokenSource.Token).GetAwaiter().GetResult();

                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        var responseCode = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        var licenseResponse = JsonConvert.DeserializeObject<CALVAREN.ACT.LicenseRequest>(crypter.Decrypt(responseCode), JsonSettings.Settings);

                        // An expiration of 1900-01-01 is treated as not yet activated. It is
                        // checked before the expiry test, which would otherwise reject it as
                        // simply expired.
                        if (licenseResponse.ExpirationDate == new DateTime(1900,1,1))
                        {
                            Logger.Instance.LogToReportError($"CALVAREN license is still not activated by LANLERIO. License ID: {licenseResponse.Id}");
                            return (false, false);
                        }

                        if (licenseResponse.ExpirationDate < DateTime.Now)
                        {
                            Logger.Instance.LogToReportError($"CALVAREN license is expired. ID: {licenseResponse.Id}");
                            return (false, false);
                        }

                        Logger.Instance.Log($"Valid license found in server. Expiration date: {licenseResponse.ExpirationDate}");
                        return (true, licenseResponse.SaveStats);
                    
                    // The server does not know this operation, so a LicenseRequestOperation is
                    // built and posted in place of the validate operation.
                    case HttpStatusCode.NotFound:
                        Logger.Instance.Log("License not found in server. Generating a request");

                        var licenseRequestOperation =
                            OperationRequestBuilder.CreateOperation<LicenseRequestOperation>(dBApi, tenantId);

                        requestCode = crypter.Encrypt(JsonConvert.SerializeObject(licenseRequestOperation,
                            JsonSettings.Settings));

                        streamContent = new StringContent(requestCode);

                        response = GetHttpClient().PostAsync("https://calvaren-lic.example/api/Operate", streamContent, cancellationTokenSource.Token).GetAwaiter().GetResult();

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // The response body is logged as the requested license ID, but the
                            // result stays invalid until the license is activated.
                            var requestedLicenseId = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            Logger.Instance.LogToReport($"CALVAREN license has been requested. Contact LANLERIO to activate it. License ID: {requestedLicenseId}");
                            return (false, false);
                        }

                        Logger.Instance.LogToReportError($"Could not request a license against LANLERIO server. Request code: {requestCode}");
                        return (false, false);
                    
                    // Any other status code is reported as a failed request.
                    default:
                        Logger.Instance.LogToReportError($"Could not request a license against LANLERIO server. Request code: {requestCode}");
                        return (false, false);
                }
            }
        }
        catch (Exception ex)
        {
            // Reached on timeout cancellation, network errors, or decryption and deserialization
            // failures of a server response.
            Logger.Instance.LogToReportError($"Exception while requesting a license against LANLERIO server. Request code: {requestCode}");
            Logger.Instance.LogError(ex);
            return (false, false);
        }
    }
}
