using Meta = Agresso.Meta;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Common;
using Agresso.Interface.HRMS.Position;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Position
{
    /// <summary>
    /// Service class for handling Position roles.
    /// </summary>
    internal sealed class PositionRoleService : BaseMultipleRelationService<IPositionRole, PositionRoleEntity>
    {
        internal PositionRoleService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        /// <summary>
        /// Gets the name of the related master file.
        /// </summary>
        protected override string RelatedMasterFileName => "Role";

        /// <summary>
        /// New role rows are created directly in the carrier rather than through the base row
        /// creation.
        /// </summary>
        protected override IRow UseCaseAddRow(EntityBase entity) => (PositionRoleEntity)CalvarenDataCarrier.Create(typeof(PositionRoleEntity));

        /// <summary>
        /// Retrieves a Position role filter query.
        /// </summary>
        /// <param name="relatedMasterFile">The related master file.</param>
        /// <returns>The query for retrieving Position roles.</returns>
        protected override Meta.TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new Meta.TempTableQuery()
                .AppendExpression("client", Meta.TempTableOperator.Eq, Ctx.Client).And()
                .AppendExpression("attribute_id", Meta.TempTableOperator.Eq, "CG").And()
                .AppendExpression("dim_value", Meta.TempTableOperator.Eq, relatedMasterFile.ParentMasterFile.Id).And()
                .AppendExpression("role_id", Meta.TempTableOperator.Eq, relatedMasterFile.GetFieldValue<string>("RoleId"));
        }

        /// <summary>
        /// Maps Master data to a Position role entity.
        /// </summary>
        /// <param name="relatedMasterFile">The related master file.</param>
        /// <param name="entity">The entity to which data is mapped.</param>
        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, PositionRoleEntity entity)
        {
            // Only new rows are filled. An existing row matched by the filter is left unchanged.
            if (RowAdded)
            {
                entity.AttributeId = "CG";
                entity.Client = Ctx.Client;
                entity.LastUpdate = Agresso.Types.TDate.Today;
                entity.UserId = AppContext.Session.UserId;
                entity.DimValue = relatedMasterFile.ParentMasterFile.Id;
                entity.RoleId = relatedMasterFile.GetFieldValue<string>("RoleId");
                // Validation runs after the fields are set. A failed check adds an error but the
                // row stays populated.
                ValidateRole(entity.RoleId);
            }
        }

        /// <summary>
        /// Validates a Position role by role ID.
        /// </summary>
        /// <param name="roleid">The role ID to validate.</param>
        private void ValidateRole(string roleid)
        {
            // Single quotes are doubled so the id stays one SQL literal, e.g. a'b becomes a''b. A
            // null id gives an empty literal.
            var sqlBflags = new Sql($"SELECT bflag FROM aagrole WHERE role_id = '{roleid?.Replace("'", "''")}'");
            // bFlag starts at 0, so unless a value is read, the flag test below fails.
            int bFlag = 0;
            DatabaseContext.Current.ReadValue(sqlBflags, ref bFlag);
            // Bit 16 must be set. For example, bflag 17 passes because 17 & 16 = 16, and bflag 8
            // fails.
            if ((bFlag & 16) == 0)
            {
                string errorMessage = $"{CurrentParentEntity["post_id"]}: The specified Role {roleid} is not valid for position.";
                Ctx.AddError(errorMessage);

                return;
            }
        }
    }
}
