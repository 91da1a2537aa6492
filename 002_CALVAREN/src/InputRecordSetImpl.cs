/*
 * Fills the parameter row of the repparamdata table for the aglbatchinput target from a master
 * file's fields. Interface, BatchID, Period and VouchFlag are assigned directly to row 0, with
 * Period and VouchFlag converted to text. Every other field goes through SetNotDefaultValue, each
 * call pairing one master file field with one column.
 */
using CALVAREN.Definition.Structures;

internal sealed class InputRecordSetImpl : ReportJobBase
{
    protected override string GetTargetName() => "aglbatchinput";
    protected override void ApplyMasterFile(IMasterFile masterFile)
    {
        // Only the first row is written, so the table must already hold at least one row, or
        // rows[0] throws.
        var rows = GetFactory().GetRows("repparamdata");
        rows[0]["interface"] = masterFile.GetFieldValue<string>("Interface");
        rows[0]["batch_id"] = masterFile.GetFieldValue<string>("BatchID");
        // Both values are read as typed values and stored as text: a period of 5 becomes "5", and
        // a true flag becomes "True".
        rows[0]["period"] = masterFile.GetFieldValue<int>("Period").ToString();
        rows[0]["vouch_flag"] = masterFile.GetFieldValue<bool>("VouchFlag").ToString();

        // Each call passes the master file field name, read as the given type, together with the
        // target column. No column appears twice, and none of these columns repeats the four
        // assigned above, so the order of the calls does not change the result.
        SetNotDefaultValue<string>(masterFile, rows, "FileName", "file_name");
        SetNotDefaultValue<bool>(masterFile, rows, "Post", "post");
        SetNotDefaultValue<bool>(masterFile, rows, "TrigStop", "trig_stop");
        SetNotDefaultValue<bool>(masterFile, rows, "ComputeTax", "compute_tax");
        SetNotDefaultValue<string>(masterFile, rows, "Format", "format");
        SetNotDefaultValue<bool>(masterFile, rows, "AggTrans", "agg_trans");
        SetNotDefaultValue<bool>(masterFile, rows, "KeepBatch", "keep_batch");
        SetNotDefaultValue<bool>(masterFile, rows, "AggApar", "agg_apar");
        SetNotDefaultValue<int>(masterFile, rows, "MaxErrors", "max_errors");
        SetNotDefaultValue<string>(masterFile, rows, "ErrAcc", "err_acc");
        SetNotDefaultValue<bool>(masterFile, rows, "TrigChk", "trig_chk");
        SetNotDefaultValue<string>(masterFile, rows, "Query", "query");
        SetNotDefaultValue<string>(masterFile, rows, "QueryParam1", "query_param1");
        SetNotDefaultValue<string>(masterFile, rows, "QueryParam2", "query_param2");
        SetNotDefaultValue<string>(masterFile, rows, "QueryParam3", "query_param3");
        SetNotDefaultValue<bool>(masterFile, rows, "RecalcV2", "recalc_v2");
        SetNotDefaultValue<bool>(masterFile, rows, "RecalcV3", "recalc_v3");
        SetNotDefaultValue<bool>(masterFile, rows, "RecalcAmt", "recalc_amt");
        SetNotDefaultValue<string>(masterFile, rows, "Company", "company");
        SetNotDefaultValue<bool>(masterFile, rows, "OnlyErrors", "only_errors");
        SetNotDefaultValue<bool>(masterFile, rows, "StartTps", "start_tps");
        SetNotDefaultValue<bool>(masterFile, rows, "Registration", "registration");
        SetNotDefaultValue<bool>(masterFile, rows, "Asqlflag", "asqlflag");
        SetNotDefaultValue<string>(masterFile, rows, "ReportFile", "report_file");
        SetNotDefaultValue<bool>(masterFile, rows, "MaxInvDiff", "max_inv_diff");
        SetNotDefaultValue<bool>(masterFile, rows, "SeqNoFlag", "seq_no_flag");
        SetNotDefaultValue<bool>(masterFile, rows, "InitAg16", "init_ag16");
        SetNotDefaultValue<string>(masterFile, rows, "ChkVouDate", "chk_vou_date");
        SetNotDefaultValue<string>(masterFile, rows, "ReportFile2", "report_file2");
        SetNotDefaultValue<bool>(masterFile, rows, "MultVouDat", "mult_vou_dat");
        SetNotDefaultValue<bool>(masterFile, rows, "OrphanTax", "orphan_tax");
    }
}
