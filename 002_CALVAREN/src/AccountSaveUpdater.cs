/*
 * Saves account entities keyed by client, account and period_from, without a local transaction. It
 * supplies a FlexiFieldManager factory and a RelationValueSync handler. After a save that
 * succeeded with no context errors, it saves the relations of each master file in the service
 * context.
 */
using System;
using System.Linq;

internal sealed class AccountSaveUpdater : MasterFileImporter<Agresso.Interface.AccountingStructure.Accounting.IAccount, Agresso.Interface.AccountingStructure.Accounting.AccountEntity> {

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override FlexiFieldManager<Agresso.Interface.AccountingStructure.Accounting.IAccount, Agresso.Interface.AccountingStructure.Accounting.AccountEntity> CreateEntityFactory() {
		var context = GetServiceContext();
		var smith = new FlexiFieldManager<Agresso.Interface.AccountingStructure.Accounting.IAccount, Agresso.Interface.AccountingStructure.Accounting.AccountEntity>(context, GetMetaRepository());
		return smith;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override AssetBookSaverBase CreateAttachmentHandler() {
		var smith = new RelationValueSync(GetServiceContext()
			);
		return smith;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override bool UseLocalTransaction() {
		return false;
	}

	/// <summary>
	/// base.PostSave always runs first. Because &amp; does not short-circuit, HasErrors is
	/// evaluated even when the save failed.
	/// </summary>
	protected internal override bool PostSave(bool saveSucceeded) {
		base.PostSave(saveSucceeded);
		if (!GetServiceContext().HasErrors() & saveSucceeded) {
			try {
				var indexedMasterFiles = GetServiceContext().MasterFiles
					.Select((masterFile, index) => new Pair<int, CALVAREN.Definition.Structures.IMasterFile>(index, masterFile));

				// A new handler is created for each master file. The index from the pairing is not
				// read; only the master file is passed on.
				foreach (var indexedMasterFile in indexedMasterFiles) {
					((RelationValueSync)(object)CreateAttachmentHandler()).SaveRelations(indexedMasterFile.value);
				}
			} catch (Exception error) {
				GetServiceContext().AddError(error);
				return false;
			}

			return true;
		}
		// If there are errors or the save failed, base.PostSave runs a second time and its result
		// is returned.
		return base.PostSave(saveSucceeded);
	}

	protected internal override Agresso.Foundation.EntityQuery GetSelectQuery() {
		var query = new Agresso.Foundation.EntityQuery(typeof(Agresso.Interface.AccountingStructure.Accounting.AccountEntity));
		query.AddFilter("client", GetClient());
		// The key values come from the id filters for Account and PeriodFrom, restricted to the
		// current client.
		query.AddFilter("account", Agresso.Foundation.BinOpType.Eq, GetIdFilter("Account"));
		query.AddFilter("period_from", Agresso.Foundation.BinOpType.Eq, GetIdFilter("PeriodFrom"));
		return query;
	}

	protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IMasterFile masterFile) {
		return new Agresso.Meta.TempTableQuery()
			.AppendExpression("client", Agresso.Meta.TempTableOperator.Equal, GetClient()).And()
				.AppendExpression("account", Agresso.Meta.TempTableOperator.Equal, masterFile.Id).And()
				.AppendExpression("period_from", Agresso.Meta.TempTableOperator.Equal, ((CALVAREN.Definition.Structures.IMasterFileBase)masterFile).GetFieldValue<int>("PeriodFrom"));
	}

	protected internal override void MapToEntity(CALVAREN.Definition.Structures.IMasterFile masterFile, Agresso.Interface.AccountingStructure.Accounting.AccountEntity repoRow) {
		base.MapToEntity(masterFile, repoRow);

		// The primary key is switched off only while the key fields are set. If a set throws,
		// PrimaryKeyOn is never reached.
		GetMetaRepository().PrimaryKeyOff("aglaccounts");
		SetAndValidateIfValueIsDifferent(
			repoRow, masterFile, "Account", "account");
		SetAndValidateIfValueIsDifferent(
			repoRow, masterFile, "PeriodFrom", "period_from");
		SetAndValidateIfValueIsDifferent(
			repoRow, masterFile, "PeriodTo", "period_to");
		GetMetaRepository().PrimaryKeyOn("aglaccounts");

		this.MapEntityFromMasterFile(repoRow, masterFile);
	}
}
