/*
 * Maps a related Role master file onto a PositionRoleEntity row keyed by client, attribute CG, the
 * parent's Id and the role id. It fills the row only when SuppressSetModified is set, then checks
 * the role's flags in aagrole.
 */
using System;
using Agresso.Interface.HRMS.Position;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Exceptions;

internal sealed class PositionRoleMapper : RelatedEntitySyncBase<IPositionRole,PositionRoleEntity>
{
    private const TempTableOperator EqualOperator = (TempTableOperator) 5;

    protected override string GetRelatedMasterFileName()
    {
        return "Role";
    }
    protected override IRow UseCaseAddRow(EntityBase parentEntity)
    {
        return (PositionRoleEntity) GetEntityFactory().Create(typeof(PositionRoleEntity));
    }
    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
    {
        // These are four And-joined expressions: attribute_id is the fixed value CG and dim_value
        // is the parent master file's Id.
        return new TempTableQuery().AppendExpression("client", EqualOperator, (object) GetServiceContext().Client).And().AppendExpression("attribute_id", EqualOperator, (object) "CG").And().AppendExpression("dim_value", EqualOperator, (object) relatedMasterFile.ParentMasterFile.Id).And().AppendExpression("role_id", EqualOperator, (object) ((IMasterFileBase) relatedMasterFile).GetFieldValue<string>("RoleId"));
    }
    protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, PositionRoleEntity entity)
    {
        // When SuppressSetModified is false, the method returns at once and leaves the entity as
        // it was.
        if (!this.SuppressSetModified)
            return;
        // These are the same CG and parent Id values the filter query uses.
        entity.AttributeId = "CG";
        entity.Client = this.GetServiceContext().Client;
        entity.LastUpdate = (DateTime) TDate.Today;
        entity.UserId = Agresso.Foundation.AppContext.Session.UserId;
        entity.DimValue = relatedMasterFile.ParentMasterFile.Id;
        entity.RoleId = ((IMasterFileBase) relatedMasterFile).GetFieldValue<string>("RoleId");
        this.ValidateRoleForPosition(entity.RoleId);
    }

    private void ValidateRoleForPosition(string roleId)
    {
        int flags = 0;
        // Quotes in the role id are doubled, so A'B is sent as A''B, and a null id becomes an
        // empty string.
        Agresso.Foundation.DatabaseContext.Current.ReadValue((Agresso.Foundation.ISql) new Agresso.Foundation.Sql("SELECT bflag FROM aagrole WHERE role_id = '" + (roleId ?? string.Empty).Replace("'", "''") + "'"), ref flags);
        // flags starts at 0, so the role passes only if the read stores a value with bit 16 set.
        // Otherwise an error prefixed by the use-case entity's post_id is added.
        if ((flags & 16) != 0)
            return;
        this.GetServiceContext().AddError(((object) ((RowBase) this.GetUseCaseEntity())["post_id"]).ToString() + ": The specified Role " + roleId + " is not valid for position.");
    }
}
