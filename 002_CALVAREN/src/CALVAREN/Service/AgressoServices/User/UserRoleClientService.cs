/*
 * Keeps the role-per-client rows of a user in step with the user's RoleClient related master
 * files. For each related record, RetrieveRelatedEntity first stores the role id in _roleId, then
 * builds a filter of user, client and role. It then either finds the matching user-detail row or
 * adds one through the use case and reads it back. MapToRelatedEntity then copies the role and
 * client onto that row.
 */
using Agresso.Interface.Fundamentals.Users;
using Agresso.Foundation;
using Agresso.Meta;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Definition.Structures;
using CALVAREN.Common;

namespace CALVAREN.Service.AgressoServices.User
{
    /// <summary>
    /// Deliver interface with Agresso.
    /// </summary>
    internal sealed class UserRoleClientService : BaseMultipleRelationService<IUser, UserDetailEntity>
    {
        internal UserRoleClientService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        /// <summary>
        /// The role of the related record currently being handled, shared between
        /// RetrieveRelatedEntity and GetFilterQuery.
        /// </summary>
        private string _roleId;

        protected override string RelatedMasterFileName
        {
            get { return "RoleClient"; }
        }

        protected override UserDetailEntity RetrieveRelatedEntity(IRelatedMasterFile relatedMasterFile)
        {
            // A missing RoleId becomes an empty string. It must be set before GetFilterQuery,
            // which reads it.
            _roleId = relatedMasterFile.GetFieldValue<string>("RoleId") ?? "";
            TempTableQuery filterQuery = GetFilterQuery(relatedMasterFile);
            UserDetailEntity entity = RetrieveEntityFromDataCarrier(relatedMasterFile, filterQuery);
            // A new row is added when none matches or the record is marked Insert. With Insert, a
            // row is added even if a match already exists.
            if (entity == null || (relatedMasterFile.Operation != null && relatedMasterFile.Operation == Operation.Insert))
            {
                UseCase.AddUserDetailRow(CalvarenDataCarrier, relatedMasterFile.GetFieldValue<string>("Client"), _roleId, true, relatedMasterFile.Id);
                RowAdded = true;
                // The row is read again with the same filter so the caller gets the freshly added
                // row.
                entity = RetrieveEntityFromDataCarrier(relatedMasterFile, filterQuery);
            }
            else
                RowExists = true; // Not new row but still need to do Save in case the role id has been changed.

            return entity;
        }

        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            TempTableQuery tempTableQuery = new TempTableQuery();
            tempTableQuery
                .AppendExpression("user_id", TempTableOperator.EqualTo, relatedMasterFile.Id)
                .And().AppendExpression("client", TempTableOperator.EqualTo, relatedMasterFile.GetFieldValue<string>("Client")).And()
                .AppendExpression("role_id", TempTableOperator.EqualTo, _roleId);
            return tempTableQuery;
        }

        protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, UserDetailEntity entity)
        {
            // An empty RoleId is removed from the master file rather than written, so the entity
            // keeps its current role.
            if (!masterFile.HasFieldWithValue("RoleId"))
                RemoveField(masterFile, "RoleId", true);
            else
                entity.RoleId = masterFile.GetFieldValue<string>("RoleId");
            // Client is always copied, even when it is null on the master file.
            entity.Client = masterFile.GetFieldValue<string>("Client");
            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
