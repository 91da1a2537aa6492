/*
 * Fills one algbatchinput row by taking the batch id from the target master file and every other
 * column from the related master file.
 */
using System;
using CALVAREN.Definition.Structures;

internal sealed class Merge_ALGBATCHINPUT_ : BatchRecordBase
{

	protected override string GetTableName()
	{
		return "algbatchinput";
	}

	internal override void FillFromMasterFile(IMasterFile toMasterfile, IRelatedMasterFile fromMasterfile)
	{
		AddColumn("client", Agresso.Foundation.AppContext.Current.Session.Client);
		// The transaction type is a fixed literal, and the client always comes from the current
		// session rather than from either master file.
		AddColumn("trans_type", "51");

		Add<string>(toMasterfile, "BatchID", "batch_id");
		Add<DateTime>(fromMasterfile, "DelivDate", "deliv_date");
		Add<string>(fromMasterfile, "ExtOrdRef", "ext_ord_ref");
		Add<int>(fromMasterfile, "LineNo", "line_no");
		Add<string>(fromMasterfile, "Location", "location");
		Add<string>(fromMasterfile, "LongInfo", "long_info1");
		Add<string>(fromMasterfile, "Lot", "lot");
		Add<long>(fromMasterfile, "OrderId", "order_id");
		Add<string>(fromMasterfile, "SerialNo", "serial_no");
		AddProductValueOne(fromMasterfile);
		Add<string>(fromMasterfile, "VoucherType", "voucher_type");
		Add<string>(fromMasterfile, "Warehouse", "warehouse");
		// Each Add call reads the named master file field as the given type and stores it under
		// the column name.
		Add<double>(fromMasterfile, "UnitPrice", "unit_price");
	}
}
