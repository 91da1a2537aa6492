using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Users;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Roles
{
    /// <summary>
    /// The service class for roles.
    /// </summary>
    internal sealed class RoleService : BaseMasterFileService<ICustomRoles, RoleHeaderEntity>
    {
        internal RoleService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        /// <summary>
        /// Bit values in Bflag: 1, 4, 16 and 32. Each present field sets or clears its own bit and
        /// leaves the others as they were; e.g. Bflag 5 with WorkFlow false becomes 1.
        /// </summary>
        private const long MenuAccessFlag = 1L;
        private const long WorkFlowFlag = 4L;
        private const long PositionFlag = 16L;
        private const long ShareTasksFlag = 32L;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleDetailService"/> class.
        /// </summary>
        /// <returns>A <see cref="RoleDetailService"/> object.</returns>
        private RoleDetailService CreateRoleDetailService()
        {
            // A new detail service is built per call, sharing this service's context and data
            // carrier.
            return new RoleDetailService(Ctx, CalvarenDataCarrier);
        }

        /// <summary>
        /// Procedures that will always be called regardless of the caller.
        /// </summary>
        /// <param name="masterFile">The master file.</param>
        /// <param name="entity">The <see cref="RoleHeaderEntity"/>.</param>
        protected internal override void CallCustomRelationServices(IMasterFile masterFile, RoleHeaderEntity entity)
        {
            // Role details are written on every save, whatever the caller.
            CreateRoleDetailService().SetRelations(masterFile, entity);
        }

        /// <summary>
        /// Method to get a filter query for selecting of a given role id.
        /// Used for bootstraping selecting a single master en masse.
        /// </summary>
        /// <returns>An <see cref="EntityQuery"/> instance.</returns>
        protected internal override EntityQuery GetSelectQuery()
        {
            // Selects role headers by role id only; client is not part of the filter.
            return (new EntityQuery(typeof(RoleHeaderEntity))).AddFilter("role_id", BinOpType.Equal, GetIdFilter());
        }

        /// <summary>
        /// Set the filter for selecting a single master file.
        /// </summary>
        /// <param name="masterFile">The master file to filter out.</param>
        /// <returns>A <see cref="TempTableQuery"/> that contains the filter.</returns>
        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            // Role id alone identifies the header row.
            return new TempTableQuery().
               AppendExpression("role_id", TempTableOperator.Equal, masterFile.Id);
        }

        /// <summary>
        /// Method to create a single <see cref="RoleHeaderEntity"/> entity.
        /// </summary>
        /// <param name="masterFile">The master file with data in it.</param>
        /// <param name="entity">The Agresso Role entity.</param>
        protected internal override void MapToEntity(IMasterFile masterFile, RoleHeaderEntity entity)
        {
            // Override basic mapping of id.
            entity.RoleId = masterFile.GetFieldValue<String>("RoleId");

            // Flags. These are required to set on the Role_Element to be used so just doing on master file.
            if (masterFile.FieldExists("MenuAccess", true))
            {
                // Only fields present in the file change a bit; an absent field keeps the current
                // bit value.
                if (masterFile.GetFieldValue<Boolean>("MenuAccess"))
                {
                    entity.Bflag |= MenuAccessFlag;
                }
                else
                {
                    entity.Bflag &= ~MenuAccessFlag;
                }
                // Need to remove the field so that later it isn't put into Role_Default.    
                RemoveField(masterFile, "MenuAccess", false);
            }
            // Same pattern as MenuAccess, for bit 4.
            if (masterFile.FieldExists("WorkFlow", true))
            {
                if (masterFile.GetFieldValue<Boolean>("WorkFlow"))
                {
                    entity.Bflag |= WorkFlowFlag;
                }
                else
                {
                    entity.Bflag &= ~WorkFlowFlag;
                }
                // Need to remove the field so that later it isn't put into Role_Default.
                RemoveField(masterFile, "WorkFlow", false);
            }
            // Same pattern, for bit 16.
            if (masterFile.FieldExists("Position", true))
            {
                if (masterFile.GetFieldValue<Boolean>("Position"))
                {
                    entity.Bflag |= PositionFlag;
                }
                else
                {
                    entity.Bflag &= ~PositionFlag;
                }
                // Need to remove the field so that later it isn't put into Role_Default.
                RemoveField(masterFile, "Position", false);
            }
            // Same pattern, for bit 32.
            if (masterFile.FieldExists("ShareTasks", true))
            {
                if (masterFile.GetFieldValue<Boolean>("ShareTasks"))
                {
                    entity.Bflag |= ShareTasksFlag;
                }
                else
                {
                    entity.Bflag &= ~ShareTasksFlag;
                }

                // Removed so it is not carried into Role_Default by the general mapping.
                RemoveField(masterFile, "ShareTasks", false);
            }
            // Map fields from master to entity here.
            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
