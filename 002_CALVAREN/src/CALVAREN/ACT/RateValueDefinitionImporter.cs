/*
 * Imports master-file rows as ValuedefEntity records through the MasterFileImporter pipeline, and
 * is switched off unless enabled. BeforeStartParsing must run first because it sets the shared
 * flag. That flag picks value_type 0 for a "RateValueReference" master file and 1 otherwise. The
 * select query, the per-row filter and the field mapping all read it.
 */
using Agresso.Foundation;
using Agresso.Interface.HRMS.RatesAndBalances;
using Agresso.Meta;
using CALVAREN.Communication;
using CALVAREN.Definition.Structures;
using System;
using System.Linq;

namespace CALVAREN.ACT
{
    internal class RateValueDefinitionImporter : MasterFileImporter<IValuedef, ValuedefEntity>
    {
        /// <summary>
        /// Stays false until BeforeStartParsing runs, so queries built before that use value_type
        /// 1.
        /// </summary>
        private bool isRateValueReference = false;

		protected override bool IsEnabledByDefault() { return false; }

		protected internal override bool BeforeStartParsing()
		{
			// First() throws if MasterFiles is empty, and only the first file's name decides the
			// type for the whole run.
			isRateValueReference = GetServiceContext().MasterFiles.First().MasterFileName == "RateValueReference";

			return base.BeforeStartParsing();
		}
		protected internal override EntityQuery GetSelectQuery()
		{
			var query = new EntityQuery(typeof(ValuedefEntity));
            query.AddFilter("client", GetClient());
            query.AddFilter("value_id", BinOpType.IN, GetIdFilter("ValueId"));
            query.AddFilter("value_type", BinOpType.EQ, isRateValueReference ? 0 : 1);			
			return query; 
		}

		protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
		{
			// Matches a single row by client, this master file's ValueId and the same value type.
			var query = new TempTableQuery()
				.AppendExpression("client", TempTableOperator.Equal, GetServiceContext().Client)
				.And()
				.AppendExpression("value_id", TempTableOperator.Equal, masterFile.GetFieldValue<string>("ValueId"))
				.And()
				.AppendExpression("value_type", TempTableOperator.Equal, isRateValueReference ? 0 : 1);

			return query;
		}

        protected internal override void MapToEntity(IMasterFile masterFile, ValuedefEntity entity)
        {
            base.MapToEntity(masterFile, entity);

			SetAndValidateIfValueIsDifferent(entity, masterFile, "ValueId", "value_id");

			if (isRateValueReference)
			{
				// For "RateValueReference" the type is 0 and only the virtual-rate and formula
				// fields are copied; other files get type 1 and the five timesheet and absence
				// fields.
				entity.ValueType = 0; 
				SetAndValidateIfValueIsDifferent(entity, masterFile, "IsVirtualRate", "is_virtual_rate");
				SetAndValidateIfValueIsDifferent(entity, masterFile, "FormulaId", "formula_id");
			}
			else
			{
				entity.ValueType = 1;
				SetAndValidateIfValueIsDifferent(entity, masterFile, "ShowTSE", "show_tse");
				SetAndValidateIfValueIsDifferent(entity, masterFile, "RegUnit", "reg_unit");
				SetAndValidateIfValueIsDifferent(entity, masterFile, "CompleteInTS", "complete_in_ts");
				SetAndValidateIfValueIsDifferent(entity, masterFile, "ShowAbsence", "show_absence");
				SetAndValidateIfValueIsDifferent(entity, masterFile, "CompleteInAbsence", "complete_in_absence");
			}

			// Runs after the explicit fields have been set.
			MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
