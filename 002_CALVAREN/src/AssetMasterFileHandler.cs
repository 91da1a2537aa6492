/*
 * Imports asset master-file records into the asset table by mapping each parsed record onto an
 * asset entity and its relation-value and book details. BeforeStartParsing checks the batch
 * settings, MapToEntity copies and validates fields, and CallCustomRelationServices attaches book
 * relations. When the save succeeded and no errors were recorded, PostSave rewrites the attribute
 * on dimension values that match each saved asset. Selection merges asset rows with their relation
 * values, using the same id filter for both. When autonumbering assigns a new id, that id replaces
 * the old asset id in details, dimension columns and document index values.
 */
using Agresso.Foundation;
using Agresso.Interface.Financials.Asset.Asset;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using System;
using System.Linq;

internal sealed class AssetMasterFileHandler : MasterFileImporter<IAssetMasterFile, AssetEntity>
{
    private AssetBookMapper CreateAssetBookMapper()
    {
        AssetBookMapper result = new AssetBookMapper(GetServiceContext(), GetCurrentDataCarrier());

        return result;
    }

    private IAssetRelationValue CreateAssetRelationValue()
    {
        return Agresso.Foundation.ObjectFactory.CreateInstance<IAssetRelationValue>();
    }

    protected internal override FlexiFieldManager<IAssetMasterFile, AssetEntity> CreateEntityFactory()
    {
        FlexiFieldManager<IAssetMasterFile, AssetEntity> result = new FlexiFieldManager<IAssetMasterFile, AssetEntity>(GetServiceContext(), GetCurrentDataCarrier());

        return result;
    }

    protected internal override AddressImport CreateWildcardQuery()
    {
        AddressImport result = new AddressImport(GetServiceContext(), GetCurrentDataCarrier(), null);

        return result;
    }

    protected internal override AssetBookSaverBase CreateAttachmentHandler()
    {
        AssetRelvalueRelation result = new AssetRelvalueRelation(GetServiceContext(), GetCurrentDataCarrier());

        return result;
    }

    /// <summary>
    /// Switches DatabaseContext.Current to a nested connection before anything else, so later
    /// database calls such as UpdateDimValueAttributes run on it. Returns false only when the
    /// handler is enabled by default, autonumbering is off and the batch size exceeds 1. For
    /// example, a batch size of 5 records an error and stops, while a batch size of 1 passes. The
    /// error text mentions the document archive when the archive is enabled and has data.
    /// </summary>
    protected internal override bool BeforeStartParsing()
    {
        DatabaseContext.Current = DatabaseContext.CreateNestedConnection();

        bool result = IsEnabledByDefault();

        if (result)
        {
            if (!IsAutonumberEnabled() && GetBatchSize() > 1)
            {
                GetServiceContext().AddError(IsDocArchiveEnabled() && HasDocArchiveData() ? new Exception("Batch size must be set to 1 in order to insert data with document archive") : new Exception("Batch size must be set to 1 in order to save with autonumbering"));

                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Dimension values are updated only when the save succeeded and the service context holds no
    /// errors. The base result is returned in every case.
    /// </summary>
    protected internal override bool PostSave(bool saveSucceeded)
    {
        if (!GetServiceContext().HasErrors() && saveSucceeded)
            UpdateDimValueAttributes();

        return base.PostSave(saveSucceeded);
    }

    protected internal override void CallCustomRelationServices(IMasterFile masterFile, AssetEntity entity)
    {
        CreateAssetBookMapper().SetRelations(masterFile, entity);
    }

    /// <summary>
    /// Adds relation-value rows to the selected assets under the "aatrelvalue" key. They are
    /// filtered by client and by the same id filter as GetSelectQuery, so the details belong to the
    /// assets that were loaded.
    /// </summary>
    protected internal override DataCarrier UseCaseSelect(EntityQuery query)
    {
        DataCarrier result = base.UseCaseSelect(query);

        EntityQuery entityQuery = new EntityQuery(typeof(AssetRelvalueEntity));
        entityQuery.AddFilter("client", BinOpType.Equal, GetServiceContext().Client);
        entityQuery.AddFilter("asset_id", BinOpType.In, GetIdFilter());

        DataCarrier dataCarrier = CreateAssetRelationValue().Select(AppContext.Request.Client, entityQuery, null);
        result.Merge(dataCarrier, "aatrelvalue");

        return result;
    }

    protected internal override EntityQuery GetSelectQuery()
    {
        EntityQuery query = new EntityQuery(typeof(AssetEntity));
        query.AddFilter("client", GetClient());
        query.AddFilter("asset_id", BinOpType.In, GetIdFilter());

        return query;
    }

    /// <summary>
    /// Narrows the match to the one row whose client and asset id equal the record's id.
    /// </summary>
    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        TempTableQuery result = new TempTableQuery();
        result.AppendExpression("client", TempTableOperator.Equal, GetClient()).And()
                .AppendExpression("asset_id", TempTableOperator.Equal, masterFile.Id);

        return result;
    }

    /// <summary>
    /// The base mapping runs first, then the asset id and attribute are set. Asset group is taken
    /// only on insert. When the handler is enabled by default, the asset id is also copied to every
    /// relation-value entity in the current carrier. Attribute and AssetGroup are removed from the
    /// record before the generic MapEntityFromMasterFile call at the end.
    /// </summary>
    protected internal override void MapToEntity(IMasterFile masterFile, AssetEntity entity)
    {
        base.MapToEntity(masterFile, entity);

        entity.AssetId = masterFile.GetFieldValue<string>("AssetId");
        entity.AssetAttributeId = masterFile.AttributeId;

        if (masterFile.FieldExists("AssetGroup"))
        {
            if (masterFile.Operation == CALVAREN.Common.Operation.Insert)
            {
                entity.AssetGroup = masterFile.GetFieldValue<string>("AssetGroup");

                ValidateField(entity, masterFile, "asset_group", masterFile.GetFieldDisplayName("AssetGroup"));
                if (IsEnabledByDefault() && masterFile.Operation == CALVAREN.Common.Operation.Insert)
                {
                    entity.AssetId = masterFile.GetFieldValue<string>("AssetId");

                    foreach (AssetRelvalueEntity detail in (GetCurrentDataCarrier().GetEntities<AssetRelvalueEntity>()))
                    {
                        detail.AssetId = entity.AssetId;
                    }
                }

                // Keeps master_att_id equal to the attribute only when the entity has that column.
                if (entity.Contains("master_att_id"))
                    entity["master_att_id"] = entity.AssetAttributeId;

                masterFile.Attribute = CALVAREN.Common.Helpers.AttributeHelper.GetAttributeById(entity.AssetAttributeId);
            }
        }

        RemoveField(masterFile, "Attribute");
        RemoveField(masterFile, "AssetGroup");

        // All three dates are assigned before any of them is validated.
        if (masterFile.FieldExists("CapDateFrom"))
        {
            entity.CapDateFrom = masterFile.GetFieldValue<DateTime>("CapDateFrom");
        }

        if (masterFile.FieldExists("DateFrom"))
        {
            entity.DateFrom = masterFile.GetFieldValue<DateTime>("DateFrom");
        }

        if (masterFile.FieldExists("DateTo"))
        {
            entity.DateTo = masterFile.GetFieldValue<DateTime>("DateTo");
        }

        if (masterFile.FieldExists("CapDateFrom"))
        {
            ValidateField(entity, masterFile, "cap_date_from", masterFile.GetFieldDisplayName("CapDateFrom"));
        }

        if (masterFile.FieldExists("DateFrom"))
        {
            ValidateField(entity, masterFile, "date_from", masterFile.GetFieldDisplayName("DateFrom"));
        }

        if (masterFile.FieldExists("DateTo"))
        {
            ValidateField(entity, masterFile, "date_to", masterFile.GetFieldDisplayName("DateTo"));
        }

        // Covers the seven dimension pairs. For example, i = 3 maps field Dim3 to column dim_3 and
        // Dim3Fixed to dim_3_fixed.
        for (int i = 1; i <= 7; i++)
        {
            SetAndValidateIfValueIsDifferent(entity, masterFile, $"Dim{i}", $"dim_{i}");
            SetAndValidateIfValueIsDifferent(entity, masterFile, $"Dim{i}Fixed", $"dim_{i}_fixed");
        }

        MapEntityFromMasterFile(entity, masterFile);
    }

    /// <summary>
    /// For each asset in the current carrier, changes the attribute of agldimvalue rows from 'F0'
    /// to the asset's attribute. A row is changed only when its client, dim_value and last_update
    /// equal the asset's client, id and LastUpdate. Rows with any other attribute are left
    /// untouched.
    /// </summary>
    private void UpdateDimValueAttributes()
    {
        foreach (var asset in GetCurrentDataCarrier().GetEntities<AssetEntity>())
        {
            Sql sql = "UPDATE agldimvalue SET";
            sql.Append("        attribute_id = @attribute_id");
            sql.Append(" WHERE");
            sql.Append("        attribute_id = 'F0' AND ");
            sql.Append("        client = @client AND ");
            sql.Append("        dim_value = @dim_value AND");
            sql.Append("        last_update = @last_update");

            sql["attribute_id"] = asset.AssetAttributeId;
            sql["dim_value"] = asset.AssetId;
            sql["client"] = asset.Client;
            sql["last_update"] = asset.LastUpdate;

            DatabaseContext.Current.Execute(sql);
        }
    }

    /// <summary>
    /// Returns the title text, with "[NEW]" as its fallback, as the provisional id.
    /// </summary>
    protected override string GetNewAutonumberId(DataCarrier dataCarrier, AssetEntity entity)
    {
        return AppContext.Titles.GetTitle(44922, "[NEW]");
    }

    /// <summary>
    /// Every comparison below uses the old entity.AssetId, so the entity's own id must be replaced
    /// last. For example, with old id "[NEW]" and new id "A100", a book whose dim_2 is "[NEW]" gets
    /// "A100".
    /// </summary>
    protected override void SetAutonumberIdOnMainAndRelatedEntities(AssetEntity entity, string newId, IMasterFile masterFile)
    {
        foreach (AssetRelvalueEntity assetRelvalueEntity in entity.Details<AssetRelvalueEntity>())
        {
            // RelValue is replaced only when the relation points at this record's own attribute
            // and id. AssetId is replaced on every relation value.
            if (assetRelvalueEntity.RelAttrId == masterFile.AttributeId && assetRelvalueEntity.RelValue == masterFile.Id)
            {
                assetRelvalueEntity.RelValue = newId;
            }
            assetRelvalueEntity.AssetId = newId;
        }

        foreach (AssetBookEntity assetBookEntity in entity.Details<AssetBookEntity>())
        {
            assetBookEntity.AssetId = newId;

            for (int i = 1; i <= 7; i++)
            {
                string dimColumn = "dim_" + i;
                if (assetBookEntity.GetString(dimColumn) == entity.AssetId)
                {
                    assetBookEntity.SetString(dimColumn, newId);
                }
            }
        }

        // Searches the whole data carrier rather than only this entity's details, and updates each
        // document index value equal to the old id.
        foreach (var docIndexEntity in entity.GetDataCarrier().GetEntities<Agresso.Interface.DocArchive.DocIndexValueEntity>().Where(d => d.IndexValue == entity.AssetId))
        {
            docIndexEntity.IndexValue = newId;
        }

        for (int i = 1; i <= 7; i++)
        {
            string dimColumn = "dim_" + i;
            if (entity.GetString(dimColumn) == entity.AssetId)
            {
                entity.SetString(dimColumn, newId);
            }
        }

        entity.AssetId = newId;
    }

    /// <summary>
    /// The table and id column names tell the base importer where these assets are stored.
    /// </summary>
    protected override string GetTableName()
    {
        return "aatasset";
    }

    protected override string GetIdColumnName()
    {
        return "asset_id";
    }

    protected override Type RelatedEntityType()
    {
        return typeof(AssetRelvalueEntity);
    }
}
