/*
 * Sales-order validation that loads GetProductWithAmountSet data for the client, deletes the
 * "algarticle" table from the carrier afterwards, and accepts every row on insert.
 */
using Agresso.Meta;
using CALVAREN.Service.AgressoServices.ReportBase.DataBaseHelper;

namespace CALVAREN.Service.AgressoServices.ReportBase.Validation
{
    sealed class SalesOrderValidationHandler : ValidationHandler
    {
        internal override DataCarrier SetValidationData(string client)
        {
            return DataBaseAccessHelper.GetProductWithAmountSet(client);
        }

        internal override void DeleteValidationData(DataCarrier calvarenDataCarrier)
        {
            calvarenDataCarrier.Delete("algarticle");
        }
    }
}
