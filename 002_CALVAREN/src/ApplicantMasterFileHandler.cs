/*
 * Imports applicant master-file records into the apsapplicant table as ApplicantEntity objects by
 * plugging applicant-specific pieces into the generic MasterFileImporter base. The factory
 * overrides build the flexi-field manager, address import and relation-value loader on the same
 * service context and service. Both queries are limited to the current client. When an id is
 * generated automatically, the new value replaces the old one on related relation values and
 * document index values, and only then on the applicant itself.
 */
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Applicant;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

internal sealed class ApplicantMasterFileHandler : MasterFileImporter<IApplicant, ApplicantEntity>
{
    protected internal override FlexiFieldManager<IApplicant, ApplicantEntity> CreateEntityFactory()
    {
        return new FlexiFieldManager<IApplicant, ApplicantEntity>(GetServiceContext(), GetService());
    }

    protected internal override AddressImport CreateWildcardQuery()
    {
        return new AddressImport(GetServiceContext(), GetService(), null);
    }

    protected internal override AssetBookSaverBase CreateAttachmentHandler()
    {
        return new RelValueRelationLoader(GetServiceContext(), GetService());
    }

    protected override string GetTableName()
    {
        return "apsapplicant";
    }

    protected override string GetEntityName()
    {
        return "applicant";
    }

    protected internal override EntityQuery GetSelectQuery()
    {
        var query = new EntityQuery(typeof(ApplicantEntity));
        query.AddFilter("client", GetClient());
        // A Like comparison lets the id filter match more than one applicant, unlike the exact
        // match used in GetFilterQuery.
        query.AddFilter("applicant", BinOpType.Like, GetIdFilter());
        return query;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        // Both expressions must hold, so this matches at most the one applicant with this id in
        // the current client.
        return new TempTableQuery()
            .AppendExpression("client", TempTableOperator.Equal, GetClient())
            .And()
            .AppendExpression("applicant", TempTableOperator.Equal, masterFile.Id);
    }

    protected internal override void MapToEntity(IMasterFile masterFile, ApplicantEntity entity)
    {
        // Base mapping runs first, and the applicant-specific values are then written over it.
        base.MapToEntity(masterFile, entity);
        SetAndValidateIfValueIsDifferent(entity, masterFile, "Applicant", "applicant");
        entity.SequenceNo = 0;
        MapEntityFromMasterFile(entity, masterFile);
    }

    protected override void SetAutonumberIdOnMainAndRelatedEntities(ApplicantEntity entity, string generatedId,
        IMasterFile masterFile)
    {
        // Each relation value gets the generated id in its from, to and value attributes. RelValue
        // is replaced only when it points back at this master file's attribute and original id.
        foreach (RelValueEntity relValue in entity.Details<RelValueEntity>())
        {
            if (relValue.RelAttrId == masterFile.AttributeId && relValue.RelValue == masterFile.Id)
            {
                relValue.RelValue = generatedId;
            }

            relValue.AttValFrom = generatedId;
            relValue.AttValTo = generatedId;
            relValue.AttValue = generatedId;
        }

        // Index values are found by comparing them with the applicant id before the change. For
        // example, an index value equal to the old id becomes the generated id, while other index
        // values stay as they are.
        foreach (DocIndexValueEntity indexValue in entity.GetDataCarrier().GetEntities<DocIndexValueEntity>()
                     .Where(item => item.IndexValue == entity.Applicant))
        {
            indexValue.IndexValue = generatedId;
        }

        // This is assigned last because the loop above finds index values by the old id. Changing
        // it earlier would make that loop match nothing.
        entity.Applicant = generatedId;
    }
}
