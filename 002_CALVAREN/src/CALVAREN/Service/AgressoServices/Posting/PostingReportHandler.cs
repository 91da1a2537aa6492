/*
 * Supplies the posting report handler with its table name and fills the report's parameter row
 * from a master file. SetRepOrderData writes four values straight into the first repparamdata row.
 * It turns the int and bool values into text as it does so. Every other field goes through
 * SetParameter, which gets the master file field name, the column name and the type to read the
 * field as. The order of the calls only sets the order in which columns are filled, since each one
 * writes its own column.
 */
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.ReportBase;

namespace CALVAREN.Service.AgressoServices.Posting
{
    internal sealed class PostingReportHandler : ReportHandler
    {
        #region Overrides of ReportHandler

        protected override string TableName
        {
            get { return "aglbatchinput"; }
        }

        /// <summary>
        /// Copies the posting options of one master file into the parameter row that the report is
        /// run with.
        /// </summary>
        protected override void SetRepOrderData(IMasterFile masterFile)
        {
            // Only row 0 is written, so the carrier must already hold at least one repparamdata
            // row; an empty set throws on rows[0].
            var rows = CalvarenDataCarrier.GetRows("repparamdata");

            rows[0]["interface"] = masterFile.GetFieldValue<string>("Interface");
            rows[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
            // Period and VouchFlag are read as typed values and stored as text, so Period 5 is
            // stored as "5" and VouchFlag true as "True".
            rows[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
            rows[0]["vouch_flag"] = masterFile.GetFieldValue<bool>("VouchFlag").ToString();

            // The first string is the master file field name and the second is the repparamdata
            // column, so FileName fills file_name. The type argument is the type the field is read
            // as, for example int for MaxErrors.
            SetParameter<string>(masterFile, rows, "FileName", "file_name");
            SetParameter<bool>(masterFile, rows, "Post", "post");
            SetParameter<bool>(masterFile, rows, "TrigStop", "trig_stop");
            SetParameter<bool>(masterFile, rows, "ComputeTax", "compute_tax");
            SetParameter<string>(masterFile, rows, "Format", "format");
            SetParameter<bool>(masterFile, rows, "AggTrans", "agg_trans");
            SetParameter<bool>(masterFile, rows, "KeepBatch", "keep_batch");
            SetParameter<bool>(masterFile, rows, "AggApar", "agg_apar");
            SetParameter<int>(masterFile, rows, "MaxErrors", "max_errors");
            SetParameter<string>(masterFile, rows, "ErrAcc", "err_acc");
            SetParameter<bool>(masterFile, rows, "TrigChk", "trig_chk");
            SetParameter<string>(masterFile, rows, "Query", "query");
            SetParameter<string>(masterFile, rows, "QueryParam1", "query_param1");
            SetParameter<string>(masterFile, rows, "QueryParam2", "query_param2");
            SetParameter<string>(masterFile, rows, "QueryParam3", "query_param3");
            SetParameter<bool>(masterFile, rows, "RecalcV2", "recalc_v2");
            SetParameter<bool>(masterFile, rows, "RecalcV3", "recalc_v3");
            SetParameter<bool>(masterFile, rows, "RecalcAmt", "recalc_amt");
            SetParameter<string>(masterFile, rows, "Company", "company");
            SetParameter<bool>(masterFile, rows, "OnlyErrors", "only_errors");
            SetParameter<bool>(masterFile, rows, "StartTps", "start_tps");
            SetParameter<bool>(masterFile, rows, "Registration", "registration");
            SetParameter<bool>(masterFile, rows, "Asqlflag", "asqlflag");
            SetParameter<string>(masterFile, rows, "ReportFile", "report_file");
            SetParameter<bool>(masterFile, rows, "MaxInvDiff", "max_inv_diff");
            SetParameter<bool>(masterFile, rows, "SeqNoFlag", "seq_no_flag");
            SetParameter<bool>(masterFile, rows, "InitAg16", "init_ag16");
            SetParameter<string>(masterFile, rows, "ChkVouDate", "chk_vou_date");
            SetParameter<string>(masterFile, rows, "ReportFile2", "report_file2");
            SetParameter<bool>(masterFile, rows, "MultVouDat", "mult_vou_dat");
            SetParameter<bool>(masterFile, rows, "OrphanTax", "orphan_tax");
        }

        #endregion
    }
}
