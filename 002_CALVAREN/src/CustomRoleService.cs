/*
 * Imports a custom role master file into a role header entity. The select and filter queries both
 * match records on role_id. MapToEntity folds four boolean fields into bits of Bflag before the
 * remaining fields are mapped. CallCustomRelationServices hands the master file and entity to a
 * RoleDetailSync, which sets the role's relations.
 */
using System.Data;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Users;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.FieldFunctions;
using CALVAREN.Service.AgressoServices.Roles.Changelog;
using CALVAREN.Service.AgressoServices.Roles.Custom;
using CALVAREN.Service.Base;

internal sealed class CustomRoleService :
    MasterFileImporter<ICustomRoles, RoleHeaderEntity>
{
    /// <summary>
    /// Builds a new RoleDetailSync on each call from the current service context and data carrier,
    /// so no sync object is kept from one record to the next.
    /// </summary>
    private RoleDetailSync
        CreateRoleDetailSync()
    {
        return new RoleDetailSync(
            GetServiceContext(),
            GetDataCarrier()
        );
    }

    protected internal override void CallCustomRelationServices(
        IMasterFile masterFile,
        RoleHeaderEntity entity)
    {
        CreateRoleDetailSync().SetRelations(masterFile, entity);
    }

    protected internal override EntityQuery GetSelectQuery()
    {
        EntityQuery query = new EntityQuery(typeof(RoleHeaderEntity));
        query.AddFilter(
            "role_id",
            BinOpType.Eq,
            GetIdFilter()
        );
        return query;
    }

    protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
    {
        return new TempTableQuery().AppendExpression("role_id", TempTableOperator.Eq, masterFile.Id);
    }

    protected internal override void MapToEntity(
        IMasterFile masterFile,
        RoleHeaderEntity entity)
    {
        entity.RoleId = masterFile.GetFieldValue<string>("RoleId");

        // Each flag field sets or clears only its own bit and leaves the others alone, and a field
        // that is absent keeps its bit as loaded. For example, Bflag 0x05 with WorkFlow false
        // becomes 0x01, and Position true then gives 0x11.
        if (masterFile.FieldExists("MenuAccess", true))
        {
            if (masterFile.GetFieldValue<bool>("MenuAccess"))
                entity.Bflag |= 0x01;
            else
                entity.Bflag &= ~0x01;

            // The field is removed once it has been folded into Bflag, so the
            // MapEntityFromMasterFile call below does not receive it.
            RemoveField(masterFile, "MenuAccess");
        }

        if (masterFile.FieldExists("WorkFlow", true))
        {
            if (masterFile.GetFieldValue<bool>("WorkFlow"))
                entity.Bflag |= 0x04;
            else
                entity.Bflag &= ~0x04;

            RemoveField(masterFile, "WorkFlow");
        }

        if (masterFile.FieldExists("Position", true))
        {
            if (masterFile.GetFieldValue<bool>("Position"))
                entity.Bflag |= 0x10;
            else
                entity.Bflag &= ~0x10;

            RemoveField(masterFile, "Position");
        }

        if (masterFile.FieldExists("ShareTasks", true))
        {
            if (masterFile.GetFieldValue<bool>("ShareTasks"))
                entity.Bflag |= 0x20;
            else
                entity.Bflag &= ~0x20;

            RemoveField(masterFile, "ShareTasks");
        }

        MapEntityFromMasterFile(entity, masterFile);
    }
}
