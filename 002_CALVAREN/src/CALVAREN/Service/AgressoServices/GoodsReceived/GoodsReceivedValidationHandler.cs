/*
 * Rejects a goods receipt that would take more than the remaining quantity of a purchase order
 * line, but only while the stop-over-delivery parameter row is active. SetValidationData gathers
 * article, parameter and delivery rows into one DataCarrier. ValidateBeforeInsert reads that
 * carrier for each incoming row and then defers to the base checks. DeleteValidationData drops the
 * same three tables afterwards.
 */
using System;
using System.Linq;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase.DataBaseHelper;
using CALVAREN.Service.AgressoServices.ReportBase.Validation;

namespace CALVAREN.Service.AgressoServices.GoodsReceived
{
    internal sealed class GoodsReceivedValidationHandler : ValidationHandler
    {
        internal override bool ValidateBeforeInsert(IMasterFileBase masterFile, IRelatedMasterFile relatedMasterFile, DataCarrier validationData, string formAction, string userId)
        {
            var aagParameter = validationData.GetRows("aagparameter").FirstOrDefault();
            // If no parameter row was loaded, the over-delivery check is skipped and only the base
            // validation runs.
            if (aagParameter != null)
            {
                var isActive = (int) aagParameter["Active"] == 1;
                if (isActive)
                {
                    var orderId = relatedMasterFile.GetFieldValue<long>("OrderId");
                    var lineNumber = relatedMasterFile.GetFieldValue<int>("LineNo");
                    var value = relatedMasterFile.GetFieldValue<double>("Value1");
                    // Delivery rows must match both the line number and the order id, and only the
                    // first match is used below.
                    var algDelivery = validationData.GetRows("algdelivery").Where(x => (int) x["line_no"] == lineNumber && (long) x["order_id"] == orderId).ToArray();
                    if (algDelivery.Any())
                    {
                        var purchaseOrderQuantity = Convert.ToDouble(algDelivery.First()["rev_val"]);
                        double quantityReceived;
                        // If vow_val does not parse, quantityReceived stays 0, so the whole
                        // ordered quantity counts as remaining. For example, with rev_val 10 and
                        // vow_val 4 the difference is 6: a Value1 of 7 throws, while 6 passes.
                        double.TryParse(algDelivery.First()["vow_val"].ToString(), out quantityReceived);
                        var differenceQuantity = purchaseOrderQuantity - quantityReceived;
                        //the value in PO can't be less than the receive value
                        if (differenceQuantity < value)
                            throw new Exception($"The PO_STOP_OVER_DELIVERY is active, the Purchase order couldn't receive more than {differenceQuantity} units");
                    }
                }
            }

            // The base validation is reached only when the over-delivery check did not throw.
            return base.ValidateBeforeInsert(masterFile, relatedMasterFile, validationData, formAction, userId);
        }

        internal override DataCarrier SetValidationData(string userId)
        {
            var validationData = DataBaseAccessHelper.GetProductWithAmountSet(userId);
            // The parameter and delivery tables are merged into the product carrier, so one
            // DataCarrier holds all the tables ValidateBeforeInsert reads.
            validationData.Merge(DataBaseAccessHelper.GetPOStopOverParameter(userId));
            validationData.Merge(DataBaseAccessHelper.GetDeliveryPurchaseOrderQuantityReceive(userId));
            return validationData;
        }

        internal override void DeleteValidationData(DataCarrier validationData)
        {
            validationData.Delete("algarticle");
            validationData.Delete("aagparameter");
            validationData.Delete("algdelivery");
        }
    }
}
