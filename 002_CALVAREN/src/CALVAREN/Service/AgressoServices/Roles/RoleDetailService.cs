using Agresso.Interface.Fundamentals.Users;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.Base;
using System;

namespace CALVAREN.Service.AgressoServices.Roles
{
    /// <summary>
    /// Per-client role details; rows are matched by role id plus the client given in the file, not
    /// the context client.
    /// </summary>
    internal sealed class RoleDetailService : BaseMultipleRelationService<ICustomRoles, RoleDetailEntity>
    {
        /// <summary>
        /// With this off, the client comes from the "Client" field set in MapToRelatedEntity.
        /// </summary>
        internal RoleDetailService(CalvarenServiceContext serviceContext, DataCarrier dataCarrier) : base(serviceContext, dataCarrier)
        {
            // Needed since it judges between setting UserId or not
            SetClientByContext = false;
        }

        protected override string RelatedMasterFileName => "Role_Client";

        /// <summary>
        /// Primary key checking is switched off only around the add; MapToRelatedEntity switches it
        /// back on.
        /// </summary>
        protected override IRow UseCaseAddRow(EntityBase entity)
        {
            // Because 'aagroledetail' has no primary key we have to freely add to it or error.
            CalvarenDataCarrier.PrimaryKeyOff("aagroledetail");

            // Call the base method to add the general row.
            var returnRow = base.UseCaseAddRow(entity);

            return returnRow;
        }
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            // Client comes from the file row, so one role can carry details for several clients.
            return new TempTableQuery().
                AppendExpression("role_id", TempTableOperator.Equal, relatedMasterFile.ParentMasterFile.Id).And().
                AppendExpression("client", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<String>("Client"));
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, RoleDetailEntity entity)
        {
            // Set parent no.
            entity.RoleId = relatedMasterFile.ParentMasterFile.Id;
            // Set before the base mapping so the row keeps this client.
            entity.Client = relatedMasterFile.GetFieldValue<String>("Client");

            base.MapToRelatedEntity(relatedMasterFile, entity);

            // Switch this back on in case another call to Roles uses it.
            CalvarenDataCarrier.PrimaryKeyOn("aagroledetail");
        }
    }
}
