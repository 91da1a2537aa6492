using System;

using Agresso.Driver.Oracle;
using Agresso.Foundation.WebControls;
using Agresso.Interface.Common;
using Agresso.Interface.CommonExtension;
using Agresso.Interface.CoreServices;
using Agresso.Interface.PCB.Project;
using Agresso.Interface.PCB.Project.Behaviours;
using Agresso.Interface.PCB.Project.DataStructures;
using Agresso.Interface.PCB.Project.DataStructures.Row;
using Agresso.Interface.ReportTemplate;
using Agresso.Interface.TemplateManager;
using Agresso.PCB.PublicInterface;
using Agresso.ServerExtension;
using Agresso.ServerExtension.Modules.Financials;
using Agresso.ServerExtension.Modules.Financials.AlgorithmCodeGenerator;
using Agresso.Types;

/// <summary>
/// Maps one posting-algorithm record onto one row of the algbatchinput import table. The master
/// file supplies the batch key and the related master file supplies the line fields.
/// </summary>
internal sealed class AlgbatchinputBuildEntityData : BatchRecordBase {

        /// <summary>
        /// Gets the master SQL table name.
        /// </summary>
        /// <returns>The master SQL table name.</returns>
        protected override string GetTableName() {
            // This procedure returns the name of the master database table used to make update of for each specific algroutes author. This is usually a
            // temporary table (tmp..), but may be any database table, such as any master file table.
            return "algbatchinput";
        }

        /// <summary>
        /// Gets the master table.
        /// </summary>
        /// <returns>The master table.</returns>
        protected override string GetHeaderTableName() {
            // This procedure returns the logical name of the master table needed to retrieve current key values. This is usually a tmp master
            // file (e.g. TmpRates), but may be any existing master file.
            return "algbatchinput";
        }

        /// <summary>
        /// Sets the key values.
        /// </summary>
        internal override void FillFromMasterFile(CALVAREN.Definition.Structures.IMasterFile masterFile, CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile) {
            // This procedure sets the unique key values needed when importing data using this algroutes author. These are the data key(s) found in
            // the row objects in the MasterFile(s) passed to procedure AlgorithmExecuted when a generated manual posting algorithm has been used.
            this.AddColumn("client",Agresso.Foundation.AppContext.Current.Session.Client);
            // Every row gets the fixed transaction type "49" and the session's client, whatever
            // the master file holds.
            this.AddColumn("trans_type", "49");
			// Only the batch id comes from the header master file. All the later columns are read
			// from the related master file, so passing the two files swapped would mix header and
			// line values.
			this.AddColumnFromMasterFile<string>(masterFile, "BatchID", "batch_id");
			// The type argument must match the field's type in the master file row. OrderId and
			// VoucherRef are read as long, and LineNo, AmountSet and Period as int.
			this.AddColumnFromMasterFile<long>(relatedMasterFile, "OrderId", "order_id");
			this.AddColumnFromMasterFile<int>(relatedMasterFile, "LineNo", "line_no");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Account", "account");
			// Amount and Value1 are read as double, not decimal, so the amounts written to the
			// import table carry binary floating-point rounding.
			this.AddColumnFromMasterFile<double>(relatedMasterFile, "Amount", "amount");
			this.AddColumnFromMasterFile<int>(relatedMasterFile, "AmountSet", "amount_set");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Article", "article");
			// Dim1 to Dim7 fill dim_1 to dim_7 one to one. A new dimension needs both the field
			// name and the column name added.
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Dim1", "dim_1");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Dim2", "dim_2");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Dim3", "dim_3");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Dim4", "dim_4");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Dim5", "dim_5");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Dim6", "dim_6");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Dim7", "dim_7");
			this.AddColumnFromMasterFile<int>(relatedMasterFile, "Period", "period");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "RelValue", "rel_value");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Responsible", "responsible");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "TaxCode", "tax_code");
			this.AddColumnFromMasterFile<long>(relatedMasterFile, "VoucherRef", "voucher_ref");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "VoucherType", "voucher_type");
			this.AddColumnFromMasterFile<double>(relatedMasterFile, "Value1", "value_1");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Location", "location");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "SerialNo", "serial_no");
			// DelivDate is read as a DateTime and written to deliv_date as that type.
			this.AddColumnFromMasterFile<DateTime>(relatedMasterFile, "DelivDate", "deliv_date");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "DelivAttention", "deliv_attention");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Warehouse", "warehouse");
			this.AddColumnFromMasterFile<string>(relatedMasterFile, "Lot", "lot");
        }

    }
