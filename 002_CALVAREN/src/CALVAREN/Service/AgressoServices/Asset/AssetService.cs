/*
 * Imports asset master files on top of the generic master-file service. Before parsing it opens a
 * nested database connection and rejects batches of more than one record when autonumbering is on
 * and not allowed. Each record is mapped onto an AssetEntity with its fields validated, and
 * existing assets are selected together with their relation values. After a successful save it
 * updates matching dimension-value rows. Autonumbering replaces the asset id on the asset and on
 * its relation values, asset books, document index values and dimension fields. The helper
 * services are created anew on every property read and share only Ctx and CalvarenDataCarrier.
 */
using CALVAREN.Common.Helpers;
using AppContext = Agresso.Foundation.AppContext;
using System;
using System.Linq;

using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Financials.Asset.Asset;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;

namespace CALVAREN.Service.AgressoServices.Asset
{
    /// <summary>
    /// Handles the Agresso service for Asset
    /// </summary>
    internal sealed class AssetService : BaseMasterFileService<IAssetMasterFile, AssetEntity>
    {
        internal AssetService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Expression-bodied, so each read builds a new AssetBookService and no state carries
        /// between uses.
        /// </summary>
        private AssetBookService AssetBookService => new AssetBookService(Ctx, CalvarenDataCarrier);
        /// <summary>
        /// Each read asks the object factory for a new instance, so every select call works with
        /// its own use case.
        /// </summary>
        private IAssetRelationValue assetRelationValue => Agresso.Foundation.ObjectFactory.CreateInstance<IAssetRelationValue>();

        protected internal override FlexiFieldService<IAssetMasterFile, AssetEntity> FlexiFieldService => new FlexiFieldService<IAssetMasterFile, AssetEntity>(Ctx, CalvarenDataCarrier);
        protected internal override AddressService AddressService => new AddressService(Ctx, CalvarenDataCarrier, null);
        protected internal override IRelationService RelationService => new AssetRelationService(Ctx, CalvarenDataCarrier);

        /// <summary>
        /// functionality before parsing starts
        /// </summary>
        /// <returns></returns>
        protected internal override bool BeforeStartParsing()
        {
            // Replaces the current database context before any parsing runs; the UPDATE statements
            // in SetValuesInGldDimValue later execute through DatabaseContext.Current.
            DatabaseContext.Current = DatabaseContext.CreateNestedConnection();

            if (HasAutoNumbering)
            {
                //testing with > 1 for when iterating the data management
                if (!AllowAutonumber && NumberOfMasterFiles > 1)
                {
                    // The message depends on HasDocumentArchive and HasInserts. For example, two
                    // master files containing inserts with a document archive get the
                    // document-archive message. Returning false stops parsing.
                    Ctx.AddError(HasDocumentArchive && HasInserts
                      ? new Exception("Batch size must be set to 1 in order to insert data with document archive")
                      : new Exception("Batch size must be set to 1 in order to save with autonumbering"));

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// fuctionality after original save has happened
        /// </summary>
        /// <param name="success"></param>
        /// <returns></returns>
        protected internal override bool PostSave(bool success)
        {
            // Dimension values are updated only when the save succeeded and Ctx holds no errors;
            // base.PostSave runs in every case.
            if (!Ctx.HasErrors() && success)
            {
                SetValuesInGldDimValue();
            }
            return base.PostSave(success);
        }

        protected internal override void CallCustomRelationServices(IMasterFile masterFile, AssetEntity entity)
        {
            AssetBookService.SetRelations(masterFile, entity);
        }

        protected internal override DataCarrier UseCaseSelect(EntityQuery query)
        {
            // Starts from the base selection, then loads relation values for the same client and
            // id filter. These are merged into the carrier under "aatrelvalue", so callers get
            // assets and their relation values together.
            var newDataCarrier = base.UseCaseSelect(query);
            EntityQuery entityQueryTrelValue = new EntityQuery(typeof(AssetRelvalueEntity));
            entityQueryTrelValue.AddFilter("client", BinOpType.Equal, Ctx.Client);
            entityQueryTrelValue.AddFilter("asset_id", BinOpType.In, GetIdFilter());
            var relValues = ((IUseCase)assetRelationValue).Select((ClientContext)AppContext.Request.Client, entityQueryTrelValue, null);
            newDataCarrier.Merge(relValues, "aatrelvalue");
            return newDataCarrier;

        }

        protected internal override EntityQuery GetSelectQuery()
        {
            EntityQuery query = new EntityQuery(typeof(AssetEntity));
            query.AddFilter("client", Client);
            query.AddFilter("asset_id", BinOpType.In, GetIdFilter());
            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            // Matches a single master file by client and asset id.
            return new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, Client)
        .And()
        .AppendExpression("asset_id", TempTableOperator.Equal, masterFile.Id)

        ;
        }

        protected internal override void MapToEntity(IMasterFile masterFile, AssetEntity entity)
        {
            base.MapToEntity(masterFile, entity);
            // AssetId is read before the group block, so updates get it too.
            entity.AssetId = masterFile.GetFieldValue<string>("AssetId");

            entity.AssetAttributeId = masterFile.AttributeId;

            if (masterFile.FieldExists("AssetGroup", true))
            {
                // Group, attribute and relation-value ids are set only for inserts; on updates the
                // AssetGroup field is just removed below.
                if (masterFile.Operation == Operation.Insert)
                {
                    entity.AssetGroup = masterFile.GetFieldValue<string>("AssetGroup");
                    ValidateField(entity, masterFile, "asset_group", masterFile.GetFieldDisplayName("AssetGroup"));

                    if (HasAutoNumbering && masterFile.Operation == Operation.Insert)
                    {
                        // Every relation value in the whole data carrier, not only this asset's,
                        // receives this entity's AssetId.
                        entity.AssetId = masterFile.GetFieldValue<string>("AssetId");

                        foreach (var relValue in CalvarenDataCarrier.GetEntities<AssetRelvalueEntity>())
                        {
                            relValue.AssetId = (entity).AssetId;
                        }
                    }

                    // Written only when the entity has this column, keeping it equal to
                    // AssetAttributeId.
                    if (entity.Contains("master_att_id"))
                    {
                        entity["master_att_id"] = entity.AssetAttributeId;
                    }

                    // The master file's Attribute is replaced by the one looked up from the
                    // entity's AssetAttributeId.
                    masterFile.Attribute =
                       AttributeHelper.GetAttributeById(entity.AssetAttributeId);
                }
            }

            // Both fields are removed before the generic MapEntityFromMasterFile call at the end
            // of the method.
            RemoveField(masterFile, "Attribute", false);
            RemoveField(masterFile, "AssetGroup", false);

            // All three dates are copied first and validated in a second pass, so each validation
            // sees every date already assigned.
            if (masterFile.FieldExists("CapDateFrom", true))
            {
                entity.CapDateFrom = masterFile.GetFieldValue<DateTime>("CapDateFrom");
            }

            if (masterFile.FieldExists("DateFrom", true))
            {
                entity.DateFrom = masterFile.GetFieldValue<DateTime>("DateFrom");
            }

            if (masterFile.FieldExists("DateTo", true))
            {
                entity.DateTo = masterFile.GetFieldValue<DateTime>("DateTo");
            }


            if (masterFile.FieldExists("CapDateFrom", true))
            {
                ValidateField(entity, masterFile, "cap_date_from", masterFile.GetFieldDisplayName("CapDateFrom"));
            }

            if (masterFile.FieldExists("DateFrom", true))
            {
                ValidateField(entity, masterFile, "date_from", masterFile.GetFieldDisplayName("DateFrom"));
            }

            if (masterFile.FieldExists("DateTo", true))
            {
                ValidateField(entity, masterFile, "date_to", masterFile.GetFieldDisplayName("DateTo"));
            }

            // Covers dim_1 to dim_7 and their fixed flags, fourteen calls in all.
            for (int i = 1; i <= 7; i++)
            {
                SetAndValidateIfValueIsDifferent(entity, masterFile, $"Dim{i}", $"dim_{i}");
                SetAndValidateIfValueIsDifferent(entity, masterFile, $"Dim{i}Fixed", $"dim_{i}_fixed");
            }

            MapEntityFromMasterFile(entity, masterFile);

        }


        /// <summary>
        /// After all is done, sets attribute_id to the latest attribute_id on the entity in gldDimValue.
        /// </summary>
        private void SetValuesInGldDimValue()
        {
            // Runs one UPDATE per asset in the carrier, after the save.
            foreach (var asset in CalvarenDataCarrier.GetEntities<AssetEntity>())
            {
                // Sets attribute_id only on rows whose attribute_id is still 'F0' and whose
                // client, dim_value and last_update equal the saved asset's values.
                Sql sql = @"  UPDATE agldimvalue SET" +
                String.Format("        {0} = @{0}", "attribute_id") +
                " WHERE" +
                String.Format("        {0} = 'F0' AND ", "attribute_id") +
                String.Format("        {0} = @{0} AND ", "client") +
                String.Format("        {0} = @{0} AND", "dim_value") +
                String.Format("        {0} = @{0}", "last_update");

                sql["attribute_id"] = asset.AssetAttributeId;
                sql["dim_value"] = asset.AssetId;
                sql["client"] = asset.Client;
                sql["last_update"] = asset.LastUpdate;

                // Uses the nested connection set in BeforeStartParsing.
                DatabaseContext.Current.Execute(sql);
            }
        }


        protected override string GetNewAutonumberId(DataCarrier dataCarrier, AssetEntity entity)
        {
            // The new id is a title text read through GetTitle, with "[NEW]" as the fallback
            // argument.
            return AppContext.Titles.GetTitle(44922, "[NEW]");
        }

        protected override void SetAutonumberIdOnMainAndRelatedEntities(AssetEntity entity, string newId, IMasterFile masterFile)
        {
            // RelValue is replaced only when it refers to this master file's own attribute and id;
            // AssetId is replaced on every relation value.
            foreach (var relValueEntity in entity.Details<AssetRelvalueEntity>())
            {
                if (relValueEntity.RelAttrId == masterFile.AttributeId && relValueEntity.RelValue == masterFile.Id)
                {
                    relValueEntity.RelValue = newId;
                }

                relValueEntity.AssetId = newId;
            }

            foreach (var assetBookEntity in entity.Details<AssetBookEntity>())
            {
                assetBookEntity.AssetId = newId;

                for (int j = 1; j <= 7; j++)
                {
                    // For example, if the old AssetId is "X", a book whose dim_3 is "X" gets newId
                    // there, while a dim_2 of "Y" stays unchanged.
                    if ((assetBookEntity).GetString("dim_" + j) == (entity).AssetId)
                    {
                        assetBookEntity.SetString("dim_" + j, newId);
                    }
                }
            }

            // Searches the entity's whole data carrier for index values equal to the old AssetId.
            foreach (DocIndexValueEntity item in entity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where((DocIndexValueEntity docIndexValue) => docIndexValue.IndexValue == (entity).AssetId))
            {
                item.IndexValue = newId;
            }

            for (int i = 1; i <= 7; i++)
            {
                if (entity.GetString("dim_" + i) == entity.AssetId)
                {
                    entity.SetString("dim_" + i, newId);
                }
            }

            // Assigned last, because every comparison above uses the old AssetId; assigning it
            // earlier would make them match nothing.
            entity.AssetId = newId;
        }

        /// <summary>
        /// The table and field are what the base autonumbering uses to generate ids.
        /// </summary>
        protected override string AutoNumberEntityTable => "aatasset";

        protected override string AutoNumberField => "asset_id";

        /// <summary>
        /// The relation entity type used by the base autonumbering.
        /// </summary>
        protected override Type AutoNumberRelationEntity => typeof(AssetRelvalueEntity);


    }
}
