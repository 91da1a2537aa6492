/*
 * Holds one license as a JSON document whose snake_case field names come from the JsonProperty
 * attributes. The license check deserializes decrypted table rows and server responses into it,
 * then compares its ubw_ fields against the running installation, checking each field only when
 * its matching validate_ flag is set.
 */
using Newtonsoft.Json;
using System;

namespace CALVAREN.Common.License
{
    class LicenseRecord
    {
        /// <summary>
        /// A new record starts with the customer name and datasource checks on, the hardware ID and
        /// client checks off (the bool default), and an expiration of 1 January 1900 UTC, which the
        /// license check reads from a server response as not yet activated. With default Newtonsoft
        /// settings, fields missing from the JSON keep these values.
        /// </summary>
        public LicenseRecord()
        {
            RequestDate = DateTime.Now;
            ExpirationDate = DateTime.SpecifyKind(new DateTime(1900, 1, 1), DateTimeKind.Utc);
            ValidateCustomerName = true;
            ValidateDatasource = true;
        }

        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "ubw_customer_name")]
        public string UbwCustomerName { get; set; }

        [JsonProperty(PropertyName = "validate_customer_name")]
        public bool ValidateCustomerName { get; set; }

        [JsonProperty(PropertyName = "ubw_datasource")]
        public string UbwDatasource { get; set; }

        [JsonProperty(PropertyName = "validate_datasource")]
        public bool ValidateDatasource { get; set; }

        [JsonProperty(PropertyName = "ubw_hardware_id")]
        public string UbwHardwareId { get; set; }

        [JsonProperty(PropertyName = "validate_hardware_id")]
        public bool ValidateHardwareId { get; set; }

        [JsonProperty(PropertyName = "ubw_client")]
        public string UbwClient { get; set; }

        [JsonProperty(PropertyName = "validate_client")]
        public bool ValidateClient { get; set; }

        [JsonProperty(PropertyName = "comments")]
        public string Comments { get; set; }

        [JsonProperty(PropertyName = "request_date")]
        public DateTime RequestDate { get; set; }

        [JsonProperty(PropertyName = "expiration_date")]
        public DateTime ExpirationDate { get; set; }

        [JsonProperty(PropertyName = "save_stats")]
        public bool SaveStats { get; set; }

        [JsonProperty(PropertyName = "ubw_contract")]
        public string Contract { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "version_limit")]
        public string VersionLimit { get; set; }
    }
}
