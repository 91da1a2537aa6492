/*
 * Turns System.Data rows into the catalog's doc archive index, asset attribute, parameter, title,
 * matrix, asset group, settings and batch size structures, and supplies small selectors that pick
 * keys or collapse groups of those structures. Each mapper reads fixed column names and, apart
 * from the matrix cells, casts each cell straight to string, so a DBNull cell throws
 * InvalidCastException instead of giving a default. Every method takes one item and returns one
 * value, which fits LINQ select, key and group delegates. The nested class has no fields, so one
 * shared instance can serve every call.
 */
using System.Data;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Service.Base.Types;

internal sealed partial class AttributeCatalog
{
	/// <summary>
	/// One instance for the whole catalog; since DelegateCache keeps no state, calls through it
	/// never affect one another.
	/// </summary>
	private static readonly DelegateCache Map = new DelegateCache();

	private sealed partial class DelegateCache
	{
		/// <summary>
		/// A LINQ grouping always holds at least one element, so First cannot throw here; it keeps
		/// the earliest attribute in source order and drops the rest, e.g. two rows with the same
		/// key collapse to the first.
		/// </summary>
		internal AttributeStructure FirstOfAttributeGroup(IGrouping<string, AttributeStructure> group)
		{
			return group.First();
		}

		internal string GetAttributeName(AttributeStructure attribute)
		{
			return attribute.Attribute;
		}

		internal DocArchiveIndexStructure MapDocArchiveIndex(DataRow row)
		{
			DocArchiveIndexStructure docArchiveIndexStructure = new DocArchiveIndexStructure();
			docArchiveIndexStructure.Attribute = (string)row["att_name"];
			// int.Parse throws FormatException on text like "" or "12a" and OverflowException past
			// the Int32 range, so one bad length or sequence number fails the whole row.
			docArchiveIndexStructure.Length = int.Parse((string)row["data_length"]);
			docArchiveIndexStructure.SequenceNo = int.Parse((string)row["sequence_no"]);
			// char.Parse accepts exactly one character and throws on "" or "KY"; the character's
			// code is then cast to DocArchiveFlag, so "K" becomes the value 75 whether or not the
			// enum names it.
			docArchiveIndexStructure.Flag = (DocArchiveFlag)char.Parse((string)row["doc_key_flag"]);
			// Only the exact text "1" gives true; "0", "Y", "true" or " 1" all give false.
			docArchiveIndexStructure.AllowParked = (string)row["parked_flag"] == "1";
			docArchiveIndexStructure.AllowClosed = (string)row["closed_flag"] == "1";
			return docArchiveIndexStructure;
		}

		internal bool HasName(DataRow row)
		{
			// An empty name gives false, but a DBNull cell fails the cast and throws instead of
			// returning false.
			return !string.IsNullOrEmpty((string)row["Name"]);
		}

		internal AssetAttributeStructure MapAssetAttribute(DataRow row)
		{
			return new AssetAttributeStructure((string)row["Attribute"], (string)row["AttributeId"]);
		}

		internal string GetAssetAttributeId(AssetAttributeStructure assetAttribute)
		{
			return assetAttribute.AttributeId;
		}

		internal AssetAttributeStructure FirstOfAssetAttributeGroup(IGrouping<string, AssetAttributeStructure> group)
		{
			// Same rule as for attribute groups: the first asset attribute in source order wins
			// for each key.
			return group.First();
		}

		internal string GetAssetAttributeName(AssetAttributeStructure assetAttribute)
		{
			return assetAttribute.Attribute;
		}

		internal AssetAttributeStructure IdentityAssetAttribute(AssetAttributeStructure assetAttribute)
		{
			// Returns the same instance, not a copy, so changes made through the result change the
			// original.
			return assetAttribute;
		}

		internal string GetRowName(DataRow row)
		{
			return (string)row["Name"];
		}

		internal ParameterStructure MapParameter(DataRow row)
		{
			return new ParameterStructure((string)row["Value"], CALVAREN.Service.Base.Helper.ParseBool((string)row["Flag"]));
		}

		internal TitleDefinition MapTitleDefinition(DataRow row)
		{
			TitleDefinition titleDefinition = new TitleDefinition();
			titleDefinition.TitleId = (string)row["TitleNumber"];
			titleDefinition.Title = (string)row["Title"];
			return titleDefinition;
		}

		internal MatrixValue MapMatrixValue(DataRow row)
		{
			MatrixValue matrixValue = new MatrixValue();
			// These nine cells go through ReadValueOrDefault rather than the direct cast used by
			// every other mapper here.
			matrixValue.Attribute1ValueFrom = ReadValueOrDefault<string>(row["att_val_from_1"]);
			matrixValue.Attribute1ValueTo = ReadValueOrDefault<string>(row["att_val_to_1"]);
			matrixValue.Attribute2ValueFrom = ReadValueOrDefault<string>(row["att_val_from_2"]);
			matrixValue.Attribute2ValueTo = ReadValueOrDefault<string>(row["att_val_to_2"]);
			matrixValue.Attribute3ValueFrom = ReadValueOrDefault<string>(row["att_val_from_3"]);
			matrixValue.Attribute3ValueTo = ReadValueOrDefault<string>(row["att_val_to_3"]);
			matrixValue.Attribute4ValueFrom = ReadValueOrDefault<string>(row["att_val_from_4"]);
			matrixValue.Attribute4ValueTo = ReadValueOrDefault<string>(row["att_val_to_4"]);
			matrixValue.DimAttributeValue = ReadValueOrDefault<string>(row["dim_value"]);
			return matrixValue;
		}

		internal AssetGroupStructure MapAssetGroup(DataRow row)
		{
			AssetGroupStructure assetGroupStructure = new AssetGroupStructure();
			assetGroupStructure.AssetGroup = (string)row["AssetGroup"];
			assetGroupStructure.BaseAttribute = (string)row["BaseAttribute"];
			return assetGroupStructure;
		}

		internal SettingStructure MapSettings(DataRow row)
		{
			SettingStructure settingStructure = new SettingStructure();
			// A missing column (ArgumentException), a DBNull cell or unparsable text in any of the
			// fourteen columns throws, so no partly filled SettingStructure is returned.
			settingStructure.DateFormat = int.Parse((string)row["date_format"]);
			settingStructure.TestMode = CALVAREN.Service.Base.Helper.ParseBool((string)row["test_mode"]);
			settingStructure.ProtectWorkbook = CALVAREN.Service.Base.Helper.ParseBool((string)row["protect_workbook"]);
			settingStructure.AddHelpTab = CALVAREN.Service.Base.Helper.ParseBool((string)row["add_help_tab"]);
			settingStructure.CalvarenOperation = int.Parse((string)row["calvaren_operation"]);
			settingStructure.WorkBookPassword = (string)row["work_book_password"];
			settingStructure.ContinueOnError = CALVAREN.Service.Base.Helper.ParseBool((string)row["continue_on_error"]);
			settingStructure.ValidateAmount = CALVAREN.Service.Base.Helper.ParseBool((string)row["validate_amount"]);
			settingStructure.MaxHelpTabItems = int.Parse((string)row["max_help_tab_items"]);
			settingStructure.StopWhenTransactionWarning = CALVAREN.Service.Base.Helper.ParseBool((string)row["stop_when_transaction_warning"]);
			settingStructure.AllowEmptyCsvFields = CALVAREN.Service.Base.Helper.ParseBool((string)row["allow_empty_csv_fields"]);
			settingStructure.DetailLog = CALVAREN.Service.Base.Helper.ParseBool((string)row["detail_log"]);
			settingStructure.SkipAccRuleValidation = CALVAREN.Service.Base.Helper.ParseBool((string)row["skip_acc_rule_val"]);
			settingStructure.SkipAttributeValidation = CALVAREN.Service.Base.Helper.ParseBool((string)row["skip_attr_val"]);
			return settingStructure;
		}

		internal BatchSizeSettingStructure MapBatchSizeSetting(DataRow row)
		{
			BatchSizeSettingStructure batchSizeSettingStructure = new BatchSizeSettingStructure();
			batchSizeSettingStructure.Name = (string)row["name"];
			// The batch size must parse as an Int32; a blank or non-numeric cell throws rather
			// than falling back to a default.
			batchSizeSettingStructure.BatchSize = int.Parse((string)row["batch_size"]);
			batchSizeSettingStructure.LockBatchSize = CALVAREN.Service.Base.Helper.ParseBool((string)row["lock_batch_size"]);
			return batchSizeSettingStructure;
		}

		internal string GetBatchSizeSettingName(BatchSizeSettingStructure batchSizeSetting)
		{
			return batchSizeSetting.Name;
		}

		internal BatchSizeSettingStructure IdentityBatchSizeSetting(BatchSizeSettingStructure batchSizeSetting)
		{
			return batchSizeSetting;
		}
	}
}
