/*
 * Synchronises the role detail rows in aagroledetail from "Role_Client" related master files.
 * Existing rows are matched by the parent role id and the client field. Primary key checking on
 * aagroledetail is switched off when a row is added and switched back on at the end of mapping.
 */
using Agresso.Interface.Fundamentals.Users;
using Agresso.Meta;
using CALVAREN.Common.Utils;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Roles.Custom;
using CALVAREN.Service.Base;

sealed class RoleDetailSync : RelatedEntitySyncBase<ICustomRoles, RoleDetailEntity>
{
    internal RoleDetailSync(CalvarenServiceContext context, DataCarrier carrier) : base(context, carrier)
    {
        // The base class does not assign the client; MapToRelatedEntity sets Client from the
        // related master file instead.
        SetShouldAssignClient(false);
    }

    protected override string GetRelatedMasterFileName()
    {
        return "Role_Client";
    }

    protected override Agresso.Types.IRow UseCaseAddRow(Agresso.Meta.EntityBase entity)
    {
        GetCurrentCarrier().PrimaryKeyOff("aagroledetail");

        return base.UseCaseAddRow(entity);
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        // For parent role "ADMIN" and Client "EN", this matches rows with role_id = "ADMIN" and
        // client = "EN".
        return new TempTableQuery()
	        .AppendExpression("role_id", TempTableOperator.Equals, relatedMasterFile.ParentMasterFile.Id).And()
	        .AppendExpression("client", TempTableOperator.Equals, relatedMasterFile.GetFieldValue<string>("Client"));
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, RoleDetailEntity entity)
    {
        entity.RoleId = relatedMasterFile.ParentMasterFile.Id;
        entity.Client = relatedMasterFile.GetFieldValue<string>("Client");
        base.MapToRelatedEntity(relatedMasterFile, entity);

        // Switches key checking back on after the base mapping has run.
        GetCurrentCarrier().PrimaryKeyOn("aagroledetail");
    }
}
