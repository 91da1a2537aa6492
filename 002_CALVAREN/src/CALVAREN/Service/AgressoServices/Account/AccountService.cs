/*
 * Maps account master files onto account entities identified by client, account and period_from,
 * and writes each master file's relations once a save succeeds. The select query and the per-file
 * temp-table filter match on the same three columns. MapToEntity sets the key fields while the
 * "aglaccounts" primary key is switched off, then switches it back on before the generic field
 * copy. Relations are not loaded (LoadRelations is false), yet PostSave still writes them.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.AccountingStructure.Accounting;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.Account
{ 
	internal sealed class AccountService : BaseMasterFileService<IAccount, AccountEntity>
	{
		internal AccountService(CalvarenServiceContext ctx) : base(ctx) { }

	    protected internal override FlexiFieldService<IAccount, AccountEntity> FlexiFieldService => new FlexiFieldService<IAccount, AccountEntity>(Ctx, CalvarenDataCarrier);

        protected internal override IRelationService RelationService => new AccountRelationService(Ctx);

        protected internal override bool LoadRelations => false;

        /// <summary>
        /// Relations are written only after a save with no recorded errors. In any other case the
        /// result comes from the base PostSave.
        /// </summary>
        protected internal override bool PostSave(bool isSave)
	    {
	        base.PostSave(isSave);
	        if (!Ctx.HasErrors() && isSave)
	        {
	            try
	            {
	                var masterFileIds = Ctx.MasterFiles.Select((x, index) => new { index, x });
	                // The master files are handled in order, and each one gets its relations from
	                // the relation service.
	                foreach (var m in masterFileIds)
	                {
	                    ((AccountRelationService)RelationService).SetRelations(m.x);
	                }
	            }
	            catch (Exception x)
	            {
	                // An exception from any master file is recorded in the context and stops the
	                // loop. Files after the failing one get no relations.
	                Ctx.AddError(x);
	                return false;
	            }

	            // The result does not depend on the base PostSave call made at the start.
	            return true;
	        }

	        return base.PostSave(isSave);
	    }

        protected internal override EntityQuery GetSelectQuery()
		{
			var query = new EntityQuery(typeof(AccountEntity));
			query.AddFilter("client", Client);

			// Account and PeriodFrom must both match the id filter, so one account can have
			// several rows, one for each starting period.
			query.AddFilter("account", BinOpType.Equal, GetIdFilter("Account"));
			query.AddFilter("period_from", BinOpType.Equal, GetIdFilter("PeriodFrom"));

			return query;
		}

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
		{
			return new TempTableQuery()
				.AppendExpression("client", TempTableOperator.Equal, Client).And()
				.AppendExpression("account", TempTableOperator.Equal, masterFile.Id).And()
				.AppendExpression("period_from", TempTableOperator.Equal, masterFile.GetFieldValue<int>("PeriodFrom"));
		}


        protected internal override void MapToEntity(IMasterFile masterFile, AccountEntity entity)
		{
			base.MapToEntity(masterFile, entity);
			// The three key columns are assigned between PrimaryKeyOff and PrimaryKeyOn for
			// "aglaccounts". The key must be back on before MapEntityFromMasterFile copies the
			// remaining fields.
			CalvarenDataCarrier.PrimaryKeyOff("aglaccounts");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "Account", "account");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "PeriodFrom", "period_from");
			SetAndValidateIfValueIsDifferent(entity, masterFile, "PeriodTo", "period_to");
			CalvarenDataCarrier.PrimaryKeyOn("aglaccounts");
			MapEntityFromMasterFile(entity, masterFile);
		}

    }
}
