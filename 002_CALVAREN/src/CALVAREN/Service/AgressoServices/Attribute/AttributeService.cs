/*
 * Imports attribute values, each keyed by attribute, dimension value and period start, through the
 * master-file service base by overriding its hooks. The attribute id and optimistic concurrency
 * are set on the use case before parsing. Each master file is mapped onto an
 * AttributeValueMasterFileEntity. The save is stopped when entities with status "N" have
 * overlapping periods. After a successful save, descriptions from related language master files
 * are written through MultiLanguageHandler.
 */
using CALVAREN.Definition.Interfaces;
using CALVAREN.Utility;
using System;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Attribute
{
    internal sealed class AttributeService : BaseMasterFileService<ICustomAttribute, AttributeValueMasterFileEntity>
    {
        internal AttributeService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Each of these expression-bodied properties builds a new service instance on every
        /// access, sharing only Ctx and CalvarenDataCarrier.
        /// </summary>
        protected internal override FlexiFieldService<ICustomAttribute, AttributeValueMasterFileEntity> FlexiFieldService => new FlexiFieldService<ICustomAttribute, AttributeValueMasterFileEntity>(Ctx, CalvarenDataCarrier);
        protected internal override AddressService AddressService => new AddressService(Ctx, CalvarenDataCarrier, null);
        protected internal override IRelationService RelationService => new RelationService(Ctx, CalvarenDataCarrier);


        protected internal override bool AllowAutonumber => true;
        /// <summary>
        /// Ctx and the attribute id are pushed into UseCase before the base parsing starts, so the
        /// use case works on the same attribute as the queries below.
        /// </summary>
        protected internal override bool BeforeStartParsing()
        {
            UseCase.Ctx = Ctx;
            UseCase.SetAttributeId(AttributeId);
            UseCase.UseOptimisticConcurrency = true;
            return base.BeforeStartParsing();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            var query = new EntityQuery(typeof (AttributeValueMasterFileEntity));
            query.AddFilter("client", Client);
            query.AddFilter("attribute_id", AttributeId);
            // Limits the load to the dimension values that GetIdFilter returns for the DimValue
            // table, rather than every value of the attribute.
            query.AddFilter("dim_value", BinOpType.In, GetIdFilter(TableName.DimValue.ToString()));
            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            var tempTableQuery = new TempTableQuery()
                .AppendExpression("client", TempTableOperator.EqualTo, Client)
                .And().AppendExpression("attribute_id", TempTableOperator.EqualTo, AttributeId)
                .And().AppendExpression("dim_value", TempTableOperator.EqualTo, masterFile.Id);
            // The period_from term is added only when the master file carries a PeriodFrom value,
            // so a file without one matches a row on client, attribute and dimension value alone.
            if (masterFile.HasFieldWithValue(nameof(IPeriodField.PeriodFrom)))
                tempTableQuery.And().AppendExpression("period_from", TempTableOperator.EqualTo, masterFile.GetFieldValue<int>(nameof(IPeriodField.PeriodFrom)));
            return tempTableQuery;
        }

        protected internal override bool BeforeSave()
        {
            // Because && short-circuits, base.BeforeSave is not run at all once an overlap error
            // has been recorded.
            return ParserErrorExists() == false && base.BeforeSave();
        }


        protected internal override void MapToEntity(IMasterFile masterFile, AttributeValueMasterFileEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            // The base mapping runs first, and the "Attribute" field is removed after it.
            RemoveField(masterFile, "Attribute", false);
            // An absent PeriodFrom field defaults the entity to 0; otherwise the value is set and
            // validated through the period_from column.
            if (!masterFile.FieldExists(nameof(IPeriodField.PeriodFrom), true)) entity.PeriodFrom = 0;
            else SetAndValidateIfValueIsDifferent(entity, masterFile, nameof(IPeriodField.PeriodFrom), "period_from");
            entity.AttributeId = masterFile.AttributeId;
            entity.DimValue = masterFile.GetFieldValue<string>(nameof(AttributeValueMasterFileEntity.DimValue));
            entity.Status = masterFile.GetFieldValue<string>(nameof(AttributeValueMasterFileEntity.Status));
            // Value1 is reset to 0 only when the master file has no Value1 field; otherwise it is
            // left as it stands.
            if (!masterFile.FieldExists("Value1", true)) entity.Value1 = 0d;
            //Map the internal attribute value entity
            MapEntityFromMasterFile(entity, masterFile);
        }
        protected internal override bool PostSave(bool saveSuccessful)
        {
            // update the description for a attribute value for the selected language.
            if (saveSuccessful)
                SaveLanguages();
            return base.PostSave(saveSuccessful);
        }

        private void SaveLanguages()
        {
            // At this point we can only handle one attribute since language cannot be specify in the import. It will be exported when we export a specific attribute
            var attr = Ctx.MasterFiles.First().AttributeId;
            // Only related master files whose name contains "Language" are handled, and all of
            // them use the attribute id taken from the first master file.
            foreach (var relatedTo in Ctx.MasterFiles.SelectMany(i => i.RelatedMasterFiles.Where(r => r.MasterFileName.Contains("Language"))))
            {
                var lang = relatedTo.GetFieldValue<string>(ActStandardImportField.Language.ToString());
                var desc = relatedTo.GetFieldValue<string>(nameof(IDescriptionField.Description));
                // With auto-numbering the imported id is not the stored one, so the generated
                // dimension value is looked up by its original id.
                var dimValue = HasAutoNumbering ? GetHexagonIdForActId(relatedTo.Id) : relatedTo.Id;
                // Updates an existing description for this attribute, value, language and client,
                // or inserts one if none exists.
                if (MultiLanguageHandler.LanguageExist(attr, dimValue, lang, Ctx.Client))
                {
                    MultiLanguageHandler.UpdateLanguage(attr, dimValue, lang, desc, Ctx.Client);
                }
                else
                {
                    MultiLanguageHandler.InsertLanguage(attr, dimValue, lang, desc, Ctx.Client);
                }
            }
        }

        private string GetHexagonIdForActId(string actId)
        {
            // A null id becomes an empty string and single quotes are doubled inside the quoted
            // literal, e.g. O'Neil becomes O''Neil, before dim_value is read from the selected
            // row.
            return CalvarenDataCarrier.SelectOne("agldimvalue", "originalId = '" + (actId ?? string.Empty).Replace("'", "''") + "'")["dim_value"].ToString();
        }

        private bool ParserErrorExists()
        {
            var parserErrorExists = false;
            // Only status "N" entities are checked, grouped per attribute and dimension value.
            var groupedEntities = CalvarenDataCarrier.GetEntities<AttributeValueMasterFileEntity>().Where(e => e.Status == "N").GroupBy(e => new { e.AttributeId, e.DimValue }).Select(i => i.ToArray());
            foreach (var attributeValues in groupedEntities)
            {
                // Periods overlap when each starts before the other ends. For example,
                // 202001–202006 and 202004–202012 overlap, but 202001–202006 and 202006–202012 do
                // not, since 202006 > 202006 is false.
                if (attributeValues.SelectMany(found => attributeValues, (found, dupe) => new { found, dupe })
                        .Where(pair => !Equals(pair.found, pair.dupe))
                        .Where(pair => pair.found.PeriodFrom < pair.dupe.PeriodTo && pair.found.PeriodTo > pair.dupe.PeriodFrom)
                        .Select(pair => pair.dupe)
                        .Distinct()
                        .Any())
                {
                    // One error is added per overlapping group, and the loop continues so that
                    // every such group is reported.
                    Ctx.AddError("Attribute value: " + attributeValues.First().DimValue + ". Has overlapped periods.");
                    parserErrorExists = true;
                }
            }
            return parserErrorExists;
        }

        internal override void SetSavedIds(IMasterFile masterFile)
        {
            // Saved ids are recorded through the base class only when the attribute id is "B1";
            // for any other attribute, nothing is done.
            if (masterFile.AttributeId == "B1")
                base.SetSavedIds(masterFile);
        }
    }
}
