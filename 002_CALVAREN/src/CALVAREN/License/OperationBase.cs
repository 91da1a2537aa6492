/*
 * Defines the operation records for licensing and statistics. Each concrete class fixes its own
 * OperationType, and all of them share the customer, hardware, data source and client fields.
 * Statistics operations add who acted, on which master file and when.
 */
using System;
using Newtonsoft.Json;

namespace CALVAREN.License
{
    [Serializable]
    internal sealed class LicenseRequestOperation : OperationBase
    {
        /// <summary>
        /// This fixed value is what OperationBaseConverter reads back to rebuild this subclass.
        /// </summary>
        public override OperationType OperationType => OperationType.LicenseRequest;
    }

    [Serializable]
    internal sealed class LicenseValidateOperation : OperationBase
    {
        public override OperationType OperationType => OperationType.LicenseValidate;
    }

    [Serializable]
    internal abstract class OperationBase
    {
        public abstract OperationType OperationType { get; }
        public string UbwCustomerName { get; set; }
        public string UbwHardwareId { get; set; }
        public string UbwDatasource { get; set; }
        public string UbwClient { get; set; }
    }

    [Serializable]
    internal abstract class StatisticsBaseOperation : OperationBase
    {
        protected StatisticsBaseOperation()
        {
        }

        public string Masterfile { get; set; }
        public string UserId { get; set; }
        public string Client { get; set; }
        /// <summary>
        /// Defaults to the UTC time the object is constructed; a deserialized value replaces it
        /// when the JSON carries one.
        /// </summary>
        public DateTime UtcDate { get; set; } = DateTime.UtcNow;
    }

    [Serializable]
    internal sealed class StatisticsGenerateOperation : StatisticsBaseOperation
    {
        public override OperationType OperationType => OperationType.StatisticsGenerate;
        public bool AcceptedValues { get; set; }
        public bool ProtectedWorkbook { get; set; }
        public bool HasFilters { get; set; }
        public int RetrievedRecords { get; set; }
    }
}
