/*
 * Default validation hooks: every related row passes, no validation data is loaded (an empty
 * DataCarrier is returned), and nothing is removed; the order-specific handlers override the load
 * and delete steps.
 */
using Agresso.Meta;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.ReportBase.Validation
{
	internal class ValidationHandler
    {
        internal virtual bool ValidateBeforeInsert(IMasterFileBase masterFile, IRelatedMasterFile relatedMasterFile, DataCarrier calvarenDataCarrier, string tableName, string client)
        {
            return true;
        }

        internal virtual DataCarrier SetValidationData(string client)
        {
            return new DataCarrier();
        }

        internal virtual void DeleteValidationData(DataCarrier calvarenDataCarrier)
        {
        }
    }
}
