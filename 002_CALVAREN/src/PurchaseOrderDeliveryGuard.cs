/*
 * Blocks a receipt on a purchase order line when it would exceed the quantity still open, but only
 * while the parameter row's Active flag is 1. CreateCarrier merges articles, parameters and
 * delivered order lines into one carrier. CanApplyRow reads the parameter and delivery rows from
 * that carrier, and ProcessCarrier deletes those three tables afterwards.
 */
using System;
using System.Linq;

using Agresso.Meta;
using Agresso.Types;

using CALVAREN.Definition.Structures;


    #region MasterFile

    #region Item

    #region CONFIG

    internal sealed class PurchaseOrderDeliveryGuard : IMasterFileBaseExtensions
    {

        internal override Boolean CanApplyRow(IMasterFileBase omf, IRelatedMasterFile nmf, DataCarrier data, String roleId, String langCode)
        {
            IRow parameter = data.GetRows("aagparameter").FirstOrDefault();

            // With no parameter row, or Active not 1, no check runs and the base result decides.
            if(parameter != null && (int)parameter["Active"] == 1)
            {

                long v_poNo = nmf.GetFieldValue<Int64>("OrderId");
                int v_poLineNo = nmf.GetFieldValue<Int32>("LineNo");
                Double v_receiveValue = nmf.GetFieldValue<Double>("Value1");

                // Rows must match both order id and line number; only the first match is checked.
                IRow[] v_deliveryRows = data.GetRows("algdelivery").Where(p => (int)p["line_no"] == v_poLineNo & (long)p["order_id"] == v_poNo).ToArray();

                if (CollectionHelpers.ArrayHasItems(v_deliveryRows)) {
                    Double v_revise_value = Convert.ToDouble(v_deliveryRows[0]["rev_val"]);
                    Double v_reveived_value;
                    // If vow_val does not parse, the received value stays 0, so the whole revised
                    // value counts as open.
                    Double.TryParse(v_deliveryRows[0]["vow_val"].ToString(), out v_reveived_value);

                    // Example: revised 10 and received 6 leave 4, so receiving 5 throws and
                    // receiving 4 passes.
                    Double v_possible_value = v_revise_value - v_reveived_value;
                    if (v_possible_value < v_receiveValue)
                    {
                        throw new Exception(String.Format("The PO_STOP_OVER_DELIVERY is active, the Purchase order couldn't receive more than {0} units", v_possible_value));
                    }

                }
            }

            return base.CanApplyRow(omf, nmf, data, roleId, langCode);
        
        }


        internal override Agresso.Meta.DataCarrier CreateCarrier(String langCode)
        {
            var data = OrderQueries.LoadArticles(langCode);
            data.Merge(OrderQueries.LoadParameters(langCode));
            data.Merge(OrderQueries.LoadDeliveredOrderLines(langCode));
            return data;

        }

        internal override void ProcessCarrier(Agresso.Meta.DataCarrier vmData)
        {
            vmData.Delete("algarticle");
            vmData.Delete("aagparameter");
            vmData.Delete("algdelivery");
        }

    }

    #endregion

    #endregion

    #endregion
