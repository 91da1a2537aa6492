/*
 * Imports rate rows from a master file into RateEntity records, and this importer is off unless
 * enabled. The select query narrows entities by client and five key IDs taken from GetIdFilter.
 * The filter query matches a single master-file row on those keys plus its start date. MapToEntity
 * sets the key fields one by one and then maps the rest of the master file onto the entity.
 */
using System;

using CALVAREN.Common;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using CALVAREN.EntityDefinition.Structures;
using CALVAREN.Updater.EntityInterface;

using Agresso.Foundation;
using Agresso.Interface.HRMS.RatesAndBalances;

using static CALVAREN.Common.Constants.TableNames;

namespace CALVAREN.Updater.Updaters
{
    internal sealed class RateEntityMapper : MasterFileImporter<IRate, RateEntity>
    {
		protected override bool IsEnabledByDefault { 
			get {
				return false;
			} 
		}

		protected internal override EntityQuery GetSelectQuery()
		{
			EntityQuery entityQuery = new EntityQuery(typeof(RateEntity));
			entityQuery.AddFilter("client", base.GetClient());
			entityQuery.AddFilter("value_id", BinOpType.Eq, base.GetIdFilter("ValueId"));
			entityQuery.AddFilter("attribute_id", BinOpType.Eq, base.GetIdFilter("AttributeId"));
			entityQuery.AddFilter("attribute_id2", BinOpType.Eq, base.GetIdFilter("AttributeId2"));
			entityQuery.AddFilter("dim_value", BinOpType.Eq, base.GetIdFilter("DimValue"));
			entityQuery.AddFilter("dim_value2", BinOpType.Eq, base.GetIdFilter("DimValue2"));
			return entityQuery;
		}

		protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(IMasterFile masterFile)
		{
			// Null optional keys are sent as empty strings. ValueId and DateFrom are passed as
			// read. DateFrom takes part in this match but not in the select query.
			return new Agresso.Meta.TempTableQuery().AppendExpression("client", Agresso.Meta.TempTableOperator.Eq, this.GetServiceContext().Client).And()
				.AppendExpression("value_id", Agresso.Meta.TempTableOperator.Eq, masterFile.GetFieldValue<string>("ValueId")).And()
				.AppendExpression("attribute_id", Agresso.Meta.TempTableOperator.Eq, masterFile.GetFieldValue<string>("AttributeId") ?? string.Empty).And()
				.AppendExpression("attribute_id2", Agresso.Meta.TempTableOperator.Eq, masterFile.GetFieldValue<string>("AttributeId2") ?? string.Empty).And()
				.AppendExpression("dim_value", Agresso.Meta.TempTableOperator.Eq, masterFile.GetFieldValue<string>("DimValue") ?? string.Empty).And()
				.AppendExpression("dim_value2", Agresso.Meta.TempTableOperator.Eq, masterFile.GetFieldValue<string>("DimValue2") ?? string.Empty).And()
				.AppendExpression("date_from", Agresso.Meta.TempTableOperator.Eq, masterFile.GetFieldValue<DateTime>("DateFrom"));
		}

		protected internal override void MapToEntity(IMasterFile masterFile, RateEntity entity)
		{
			// The base mapping runs first. The key fields, including DateFrom, are then set before
			// the general mapping, which gets an empty string array.
			base.MapToEntity(masterFile, entity);
			SetAndValidateIfValueIsDifferent(entity, masterFile, "ValueId", "value_id");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId", "attribute_id");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "DimValue", "dim_value");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId2", "attribute_id2");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "DimValue2", "dim_value2");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "DateFrom", "date_from");
			MapEntityFromMasterFile(entity, masterFile, new string[0]);
		}
    }
}
