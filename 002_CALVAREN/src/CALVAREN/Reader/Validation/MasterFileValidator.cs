/*
 * Runs every validation over one batch of master files read for a single definition, and marks
 * failing files through their HasError flag. DoValidations is the only entry point and fixes the
 * order. It first rejects operations that the configured mode does not allow. It then sorts
 * related files so that later checks see them in line order, runs insert and update checks, then
 * attribute checks, then checks chosen by master file name. When ContinueOnError is set, it
 * finally drops flagged files from the caller's dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Reader.Validation.Attribute;
using CALVAREN.Reader.Validation.Common;
using CALVAREN.Reader.Validation.DocArchive;
using CALVAREN.Reader.Validation.Personnel;
using CALVAREN.Reader.Validation.PersonnelEmployment;
using CALVAREN.Reader.Validation.Rate;
using CALVAREN.Reader.Validation.Relation;
using CALVAREN.Reader.Validation.Transaction;

namespace CALVAREN.Reader.Validation
{
	/// <summary>
	/// Provides validations for IMasterFile instances.
	/// </summary>
	internal class MasterFileValidator
	{
		/// <summary>
		/// Validators only set flags and write to the report, so every check still runs over files
		/// that are already flagged. Removal, when enabled, happens once after all checks, so it
		/// changes the dictionary the caller passed in.
		/// </summary>
		internal void DoValidations(IDictionary<IEnumerable<string>, IMasterFile> masterFiles, IMasterFile definition)
		{
			ValidateCalvarenMainOperation(masterFiles, definition.MasterFileName);

			OrderRelatedMasterfiles(masterFiles.Select(x => x.Value));

			CallMasterFileInsertValidations(
                masterFiles.Select(x => x.Value)
                			.Where(x => x.Operation == Operation.Insert), definition);
			CallMasterFileUpdateValidations(
                masterFiles.Select(x => x.Value)
                			.Where(x => x.Operation == Operation.Update));

			Logger.Instance.Log("Doing validations...");

			ValidateAttributes(masterFiles.Select(x => x.Value).ToArray(), definition);

			DoAmendmentValidation(masterFiles, definition);
			DoTransactionValidations(masterFiles, definition);
			DoDocArchiveValidations(masterFiles);
			DoRateValidations(masterFiles);
			DoPersonnelValidations(masterFiles);
			DoPersonnelEmploymentValidations(masterFiles);

			if (SettingsManager.GetSettings().ContinueOnError)
			{
				RemoveMasterFilesWithErrors(masterFiles);
			}
		}

		private static void RemoveMasterFilesWithErrors(IDictionary<IEnumerable<string>, IMasterFile> masterFiles)
		{
			// This query is lazy over the dictionary. ToList below copies the keys first, because
			// removing entries while enumerating the dictionary itself would throw.
			IEnumerable<IEnumerable<string>> removeList = 
				masterFiles.Where(x => x.Value.HasError)
							.Select(x => x.Key);

			foreach (IEnumerable<string> item in 
				removeList.ToList())
			{
				masterFiles.Remove(item);
			}
		}

		private static void OrderRelatedMasterfiles(IEnumerable<IMasterFile> masterfiles)
		{
			// Each file's related list is replaced by a new list sorted by LineNo, with SequenceNo
			// breaking ties among equal line numbers.
			foreach (IMasterFile item in masterfiles)
			{
				List<IRelatedMasterFile> relatedMasterFiles = item.RelatedMasterFiles;

				IOrderedEnumerable<IRelatedMasterFile> orderedMasterFiles = relatedMasterFiles
					.OrderBy(mf => mf.GetFieldValue("LineNo")).ThenBy(mf => mf.GetFieldValue("SequenceNo"));

				item.RelatedMasterFiles = orderedMasterFiles.ToList();
			}
		}

		private static void CallMasterFileUpdateValidations(IEnumerable<IMasterFile> masterFiles)
		{
			foreach (IMasterFile masterFile in masterFiles)
			{
				ExistingRelationValidator.ValidateExistingRelationsAreNotOverlapped(masterFile);
			}
		}

		private static void CallMasterFileInsertValidations(IEnumerable<IMasterFile> masterFiles, IMasterFile definition)
		{
			// Each insert file gets all five checks, whatever an earlier check found.
			foreach (IMasterFile masterFile in masterFiles)
			{
				masterFile.ValidateMandatoryFlexiFieldsExist();
				masterFile.ValidateMandatoryRelationsAreSet();
				masterFile.ValidateDirectMandatoryRelation();
				masterFile.ValidateMandatoryRelatedMasterFilesExist(definition);
				masterFile.ValidateGeneralAddressIsSet();
			}
		}

		private static void ValidateAttributes(IMasterFile[] masterFiles, IMasterFile definition)
		{
			try
			{
				// Only "Attribute" and "Asset" get the cross-file attribute checks, while
				// repeated-attribute checks depend on the helper's classification.
				if (definition.MasterFileName == "Attribute" || definition.MasterFileName == "Asset")
				{
					AttributeValidationHandler.ValidateAttributeExists(masterFiles, definition);
					AttributeValidationHandler.ValidateAttributeIsTheSameInAllMasterFiles(masterFiles, definition);
				}

				if (CommonHelper.IsAttributeMasterFile(definition.MasterFileName))
				{
					AttributeValidationHandler.ValidateRepeatedAttributes(masterFiles);
				}
			}
			catch (CalvarenExceptionBase ex)
			{
				Logger.Instance.LogToReport(ex);
			}
		}

		private static void ValidateCalvarenMainOperation(IDictionary<IEnumerable<string>, IMasterFile> masterFiles, string masterFileName)
		{
			// In InsertUpdate mode both operations are allowed, so nothing is checked. For
			// example, in Insert mode a file whose Operation is Update is flagged and an
			// OperationException with its Id is reported. Files with no Operation are never
			// flagged.
			if ((CalvarenOperation)SettingsManager.GetSettings().CalvarenOperation != CalvarenOperation.InsertUpdate)
			{
				List<IMasterFile> lista = masterFiles
					.Where(x => x.Value.Operation.HasValue &&
						((x.Value.Operation.Value == Operation.Insert && (CalvarenOperation)SettingsManager.GetSettings().CalvarenOperation == CalvarenOperation.Update) ||
						 (x.Value.Operation.Value == Operation.Update && (CalvarenOperation)SettingsManager.GetSettings().CalvarenOperation == CalvarenOperation.Insert)))
					.Select(x => x.Value).Reverse().ToList();

				lista.ForEach(x =>
				{
					x.HasError = true;
					Logger.Instance.LogToReport(new OperationException(x.Id));
				});
			}
		}

		private static void DoRateValidations(IDictionary<IEnumerable<string>, IMasterFile> masterFiles)
		{
			// The name comes from the first entry, not from the definition. An empty dictionary
			// gives a default pair with a null Value, so no case matches.
			switch (masterFiles.FirstOrDefault().Value?.MasterFileName)
			{
				case "Rate":
				case "PersonnelRate":
					RateValidator.ValidateOverlappedRateDates(masterFiles.Values.ToArray());
					break;
			}
		}

		private static void DoPersonnelValidations(IDictionary<IEnumerable<string>, IMasterFile> masterFiles)
		{
			if (masterFiles.FirstOrDefault().Value?.MasterFileName == "Personnel")
			{
				PersonnelValidator.ValidateHsEqualParameter(masterFiles.Values.ToArray());
			}
		}

		private static void DoPersonnelEmploymentValidations(IDictionary<IEnumerable<string>, IMasterFile> masterFiles)
		{
			if (masterFiles.FirstOrDefault().Value?.MasterFileName == "PersonnelEmployment")
			{
				PersonnelEmploymentValidator.ValidateOverlappedEmploymentDates(masterFiles.Values.ToArray());
				PersonnelEmploymentValidator.ValidateDefaultValuesForEmploymentRelations(masterFiles.Values.ToArray());
			}
		}

		private static void DoTransactionValidations(IDictionary<IEnumerable<string>, IMasterFile> masterFiles, IMasterFile definition)
		{
			if (CommonHelper.IsTransactionMasterFile(definition.MasterFileName))
			{
				// A transaction batch may hold only one master file. With two or more, every file
				// is flagged, one exception naming the first file's Id is reported, and the line
				// checks are skipped.
				if (masterFiles.Count > 1)
				{
					ValidationHelper.SetErrorToAllMasterfiles(masterFiles.Values);
					Logger.Instance.LogToReport(new MoreThan1TransactionException(masterFiles.First().Value.Id));

					return;
				}

				// Line files are the related files named after their parent plus "_Lines", so a
				// parent named "X" contributes only its "X_Lines" children.
				IRelatedMasterFile[] relatedMasterFiles = masterFiles
															.Select(p => p.Value)
															.Where(x => CommonHelper.IsTransactionMasterFile(x.MasterFileName))
															.SelectMany(p => p.RelatedMasterFiles
																.Where(r => r.MasterFileName == r.ParentMasterFile.MasterFileName + "_Lines")).ToArray();

				if (CollectionHelpers.ArrayHasItems(relatedMasterFiles))
				{
					// The five line validators run only when at least one line file exists.
					new AccountRuleValidationHandler().ValidateTransactionAccountRules(relatedMasterFiles);
					AmountValidationHandler.ValidateAmounts(relatedMasterFiles);
					PeriodValidator.ValidatePeriods(relatedMasterFiles);
					ExtInvRefValidator.ValidateExtInvRef(relatedMasterFiles);
					AparValidator.ValidateApar(relatedMasterFiles);
				}
			}
		}

		private static void DoAmendmentValidation(
			IDictionary<IEnumerable<string>, IMasterFile> masterFiles, IMasterFile definition)
		{
			if (CommonHelper.IsAmendmentMasterFile(definition.MasterFileName))
			{
				// One handler is shared by every master file in the batch. It is called once per
				// file, even when that file has no "_Details" children.
				AccountRuleValidationHandler sourceDocumentNumberValidator = new AccountRuleValidationHandler();

				foreach (KeyValuePair<IEnumerable<string>, IMasterFile> item in masterFiles)
				{
					sourceDocumentNumberValidator
						.ValidateAmendmentAccountRules(item.Value.RelatedMasterFiles.Where(x => x.MasterFileName == x.ParentMasterFile.MasterFileName + "_Details"));
				}
			}
		}

		private static void DoDocArchiveValidations(IDictionary<IEnumerable<string>, IMasterFile> masterFiles)
		{
			// This runs for every definition, because it selects related files named
			// "DocumentArchive" from any master file.
			IEnumerable<IMasterFile> documentArchiveInMasterFiles = masterFiles.Select(x => x.Value);

			foreach (IRelatedMasterFile item in
				documentArchiveInMasterFiles.SelectMany(x => x.RelatedMasterFiles.Where(r => r.MasterFileName == "DocumentArchive"))
											.ToArray())
			{
				CustomIndexesValidator.ValidateIndexes(item);
				FileValidator.ValidateFiles(item);
			}
		}
	}
}
