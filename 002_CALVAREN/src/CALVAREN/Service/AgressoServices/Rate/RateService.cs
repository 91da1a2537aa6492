/*
 * Keeps rate records keyed by client, a value id, two attribute ids, two dimension values and a
 * start date. GetSelectQuery builds an entity query filtered on client and the five id fields.
 * GetFilterQuery builds a temp-table lookup on the same fields plus date_from, which locates one
 * rate. MapToEntity copies the key fields, validating each one that changed, and then maps the
 * remaining fields. Numbering is off, so every key value comes from the incoming record.
 */
namespace CALVAREN.Service.AgressoServices.Rate
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Agresso.Foundation;
    using Agresso.Interface.HRMS.RatesAndBalances;
    using Agresso.Meta;
    using CALVAREN.Common;
    using CALVAREN.Definition.Structures;
    using global::CALVAREN.Service.AgressoServices.Base;

    internal sealed class RateService : BaseMasterFileService<IRate, RateEntity>
    {
        internal RateService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        #region Protected Properties

        /// <summary>
        /// False: the key is made up of fields supplied on the record, not a generated number.
        /// </summary>
        protected override bool HasAutoNumbering
        {
            get { return false; }
        }

        #endregion

        #region Protected Methods

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
            Justification = "OperationString")]
        protected internal override EntityQuery GetSelectQuery()
        {
            // Filters on client plus the five id fields; date_from is not part of this query,
            // unlike GetFilterQuery.
            var entityQuery = new EntityQuery(typeof (RateEntity));
            entityQuery.AddFilter("client", this.Client);
            entityQuery.AddFilter("value_id", BinOpType.Equal, GetIdFilter("ValueId"));
            entityQuery.AddFilter("attribute_id", BinOpType.Equal, GetIdFilter("AttributeId"));
            entityQuery.AddFilter("attribute_id2", BinOpType.Equal, GetIdFilter("AttributeId2"));
            entityQuery.AddFilter("dim_value", BinOpType.Equal, GetIdFilter("DimValue"));
            entityQuery.AddFilter("dim_value2", BinOpType.Equal, GetIdFilter("DimValue2"));

            return entityQuery;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
            Justification = "OperationString")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "masterFile is checked internally.")]
        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            // Null AttributeId, AttributeId2, DimValue and DimValue2 are replaced by an empty
            // string so they compare against empty column values. ValueId gets no such default,
            // and date_from must match exactly. For example, a null AttributeId with DimValue "D1"
            // yields attribute_id = '' and dim_value = 'D1'.
            var query = new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And().
                AppendExpression(
                    "value_id", TempTableOperator.Equal, masterFile.GetFieldValue<string>("ValueId")).And().AppendExpression
                    ("attribute_id", TempTableOperator.Equal, masterFile.GetFieldValue<string>("AttributeId") ?? string.Empty)
                    .And().
                AppendExpression(
                    "attribute_id2", TempTableOperator.Equal, masterFile.GetFieldValue<string>("AttributeId2") ?? string.Empty)
                .And().AppendExpression(
                    "dim_value", TempTableOperator.Equal, masterFile.GetFieldValue<string>("DimValue") ?? string.Empty).And().
                AppendExpression(
                    "dim_value2", TempTableOperator.Equal, masterFile.GetFieldValue<string>("DimValue2") ?? string.Empty).And()
                .AppendExpression("date_from", TempTableOperator.Equal, masterFile.GetFieldValue<DateTime>("DateFrom"));


            return query;
        }

        protected internal override void MapToEntity(IMasterFile masterFile, RateEntity entity)
        {
            // The base mapping runs first. The six key fields are then each set and validated only
            // when different, in this order: ValueId, AttributeId, DimValue, AttributeId2,
            // DimValue2, DateFrom. MapEntityFromMasterFile maps everything else last.
            base.MapToEntity(masterFile, entity);
            this.SetAndValidateIfValueIsDifferent(entity, masterFile, "ValueId", "value_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId", "attribute_id");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "DimValue", "dim_value");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "AttributeId2", "attribute_id2");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "DimValue2", "dim_value2");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "DateFrom", "date_from");
            MapEntityFromMasterFile(entity, masterFile);
        }

        #endregion
    }
}
