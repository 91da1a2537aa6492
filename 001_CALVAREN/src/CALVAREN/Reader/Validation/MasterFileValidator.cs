/*
 * Runs a fixed sequence of validation passes over a batch of master files of one kind, described
 * by a definition record. DoValidations is the only entry point. It first flags records whose
 * operation the configured main operation or access flags do not permit, then sorts each record's
 * related files and runs the create- and update-specific checks. After that it reports progress
 * and dispatches to kind-specific validators, chosen either by the definition's name or by the
 * first record's name. Problems are recorded by setting HasError and logging through ErrorLogger,
 * and an app setting can remove flagged records from the caller's dictionary at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;

namespace CALVAREN.Reader.Validation
{
      internal class MasterFileValidator : ValidatorBase
      {
            public MasterFileValidator()
            {
                  
            }

            /// <summary>
            /// Passes run in this order, so the operation check has set HasError before any other
            /// pass runs. Related lists are also sorted before the create checks and the
            /// kind-specific passes read them. Removal comes last, so every pass sees the whole
            /// batch.
            /// </summary>
            internal void DoValidations(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles, CALVAREN.Common.Interface.Structures.IMasterFile definition)
            {
                  ValidateCalvarenMainOperation(masterFiles, definition.MasterFileName);
                  // Each record's RelatedMasterFiles list is replaced by a new sorted list rather
                  // than reordered in place.
                  OrderRelatedMasterfiles(masterFiles.Select(a => a.Value));
                  // Only Create records get the insert checks and only Update records the update
                  // checks. A record with any other or a null operation skips both.
                  CallMasterFileInsertValidations(masterFiles.Select(a => a.Value).Where(a => a.Operation == OperationType.Create), definition);
                  CallMasterFileUpdateValidations(masterFiles.Select(a => a.Value).Where(a => a.Operation == OperationType.Update));
                  // Progress is reported at 50 once the per-operation checks finish, before the
                  // kind-specific passes.
                  ReportProgress(ResourceStrings.Get(-994856604), 50);
                  ValidateAttributes(masterFiles.Select(a => a.Value).ToArray(), definition);
                  DoAmendmentValidation(masterFiles, definition);
                  DoTransactionValidations(masterFiles, definition);
                  DoDocArchiveValidations(masterFiles);
                  DoRateValidations(masterFiles);
                  DoPersonnelValidations(masterFiles);
                  DoPersonnelEmploymentValidations(masterFiles);
                  // Without this setting, flagged records stay in the dictionary with HasError set
                  // and are returned to the caller.
                  if (AppSettings.GetInstance().HandleHasErrorInCalvarenMainOperation())
                  {
                        RemoveMasterFilesWithErrors(masterFiles);
                  }
            }

            /// <summary>
            /// The keys are copied into a list first, so the dictionary is not modified while it is
            /// being enumerated.
            /// </summary>
            private static void RemoveMasterFilesWithErrors(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles)
            {
                  foreach (var masterFilekey in masterFiles.Where(a => a.Value.HasError).Select(a => a.Key).ToList())
                  {
                        masterFiles.Remove(masterFilekey);
                  }
            }

            /// <summary>
            /// Sorts by one field value and then breaks ties with a second. Because OrderBy is a
            /// stable sort, records equal on both fields keep their earlier relative order.
            /// </summary>
            private static void OrderRelatedMasterfiles(IEnumerable<CALVAREN.Common.Interface.Structures.IMasterFile> masterfiles)
            {
                  foreach (var masterFile in masterfiles)
                  {
                        var sortedList = masterFile.RelatedMasterFiles.OrderBy(a => a.GetFieldValue(ResourceStrings.Get(-994848689))).ThenBy(a => a.GetFieldValue(ResourceStrings.Get(-994844315)));

                        masterFile.RelatedMasterFiles = sortedList.ToList();
                  }
            }

            private static void CallMasterFileUpdateValidations(IEnumerable<CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles)
            {
                  foreach (var masterFile in masterFiles)
                  {
                        MasterFileUpdateValidator.Validate(masterFile);
                  }
            }

            /// <summary>
            /// Five checks run on each created record in a fixed order, and only the mandatory
            /// related-files check receives the definition.
            /// </summary>
            private static void CallMasterFileInsertValidations(IEnumerable<CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles, CALVAREN.Common.Interface.Structures.IMasterFile definition)
            {
                  foreach (var masterFile in masterFiles)
                  {
                        masterFile.ValidateMandatoryFlexiFieldsExist();
                        masterFile.ValidateMandatoryRelationsAreSet();
                        masterFile.ValidateDirectMandatoryRelation();
                        masterFile.ValidateMandatoryRelatedMasterFilesExist(definition);
                        masterFile.ValidateGeneralAddressIsSet();
                  }
            }
            
            /// <summary>
            /// Any exception from the attribute checks is logged and swallowed, so the later passes
            /// in DoValidations still run. The cadre checks and the payhead check are tested
            /// independently, so a name matching both would run both.
            /// </summary>
            private static void ValidateAttributes(CALVAREN.Common.Interface.Structures.IMasterFile[] masterFiles, CALVAREN.Common.Interface.Structures.IMasterFile definition)
            {
                  try
                  {
                        if (definition.MasterFileName == ResourceStrings.Get(-994897004) || definition.MasterFileName == ResourceStrings.Get(-994897024))
                        {
                            AttributeValidator.ValidateCadreInsertUpdate(masterFiles, definition);
                            AttributeValidator.ValidateCadreDelete(masterFiles, definition);
                        }
		          if (MasterFileRules.IsPayhead(definition.MasterFileName))
		          {
			          AttributeValidator.ValidatePayheads(masterFiles);
		          }
                  }
                  catch (System.Exception ex)
                  {
                        ErrorLogger.Log(ex);
                  }

            }

            /// <summary>
            /// A main operation setting of 2 skips this check. Otherwise, a Create record is
            /// flagged when the setting is 1 or the access flags are not one of All, Create, or
            /// Update|Create. An Update record is flagged when the setting is 0 or the flags are
            /// not one of All, Update, or Update|Create. The flags are compared by exact equality,
            /// not by bit tests. For example, with setting 0 and flags Create, Create records pass
            /// and Update records are flagged. Records with a null operation are never flagged.
            /// </summary>
            private static void ValidateCalvarenMainOperation(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles, string masterFileName)
            {
                  var accessFlags = MasterFileRules.GetAccessFlags(masterFileName);
                  if (AppSettings.GetInstance().GetCalvarenMainOperation() != 2)
                  {
                        masterFiles
                              .Where(a =>
                                    a.Value.Operation != null && 
                                    (a.Value.Operation == OperationType.Create && (AppSettings.GetInstance().GetCalvarenMainOperation() == 1 || !(accessFlags == AccessFlags.All || accessFlags == AccessFlags.Create || accessFlags == (AccessFlags.Update | AccessFlags.Create))) || 
                                     a.Value.Operation == OperationType.Update && (AppSettings.GetInstance().GetCalvarenMainOperation() == 0 || !(accessFlags == AccessFlags.All || accessFlags == AccessFlags.Update || accessFlags == (AccessFlags.Update | AccessFlags.Create)))))
                              .Select(a => a.Value).Reverse().ToList()
                              .ForEach(a =>
                              {
                                    a.HasError = true;
                                    ErrorLogger.Log(new MasterFileErrorException(a.Id));
                              });
                  }
            }
            /// <summary>
            /// The kind is taken from the first record. On an empty dictionary, FirstOrDefault
            /// returns a default pair with a null Value, so the comparison is false and no
            /// validation runs.
            /// </summary>
            private static void DoRateValidations(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles)
            {
                  if (masterFiles.FirstOrDefault().Value?.MasterFileName == ResourceStrings.Get(-994890343) || masterFiles.FirstOrDefault().Value?.MasterFileName == ResourceStrings.Get(-994890682))
                  {
                        RateValidator.ValidateZone(masterFiles.Values.ToArray());
                  }
            }
            /// <summary>
            /// Same first-record selection as the rate pass, so an empty batch skips it.
            /// </summary>
            private static void DoPersonnelValidations(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles)
            {
                  if (masterFiles.FirstOrDefault().Value?.MasterFileName == ResourceStrings.Get(-994890512))
                  {
                        PersonnelValidator.Validate(masterFiles.Values.ToArray());
                  }
            }
            /// <summary>
            /// Both calls receive a fresh array built from the same records.
            /// </summary>
            private static void DoPersonnelEmploymentValidations(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles)
            {
                  if (masterFiles.FirstOrDefault().Value?.MasterFileName == ResourceStrings.Get(-994890592))
                  {
                        PersonnelEmploymentValidator.ValidateGroupedFiles(masterFiles.Values.ToArray());
                        PersonnelEmploymentValidator.LogFlaggedRelatedFiles(masterFiles.Values.ToArray());
                  }
            }
            /// <summary>
            /// When a transaction batch has more than one record, the whole batch goes to the error
            /// handler and the first record's Id is logged. The method then returns without
            /// processing related transactions. With one record, its related files whose name
            /// equals the parent's name plus a fixed suffix are gathered and passed to five
            /// handlers in turn.
            /// </summary>
            private static void DoTransactionValidations(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles, CALVAREN.Common.Interface.Structures.IMasterFile definition)
            {
                  if (MasterFileRules.IsTransaction(definition.MasterFileName))
                  {
                        if (masterFiles.Count > 1)
                        {
                              TransactionChecker.HandleTransactionMasterfileError(masterFiles.Values);
                              var kvp = masterFiles.First();
                              ErrorLogger.Log(new MasterFileIdException(kvp.Value.Id));
                              return;
                        }
                        var relatedTransactions = masterFiles.Select(a => a.Value).Where(a => MasterFileRules.IsTransaction(a.MasterFileName)).SelectMany(a => a.RelatedMasterFiles.Where(related => related.MasterFileName == related.ParentMasterFile.MasterFileName + ResourceStrings.Get(-994947548))).ToArray();

                        // The five handlers run only when at least one matching related
                        // transaction was found.
                        if (CollectionHelper.HasItems(relatedTransactions))
                        {
                              RelatedFileProcessor.HandleAccountTransactionEvents(relatedTransactions);
                              TransactionRelationsWriter.HandleWalletTransactionEvents(relatedTransactions);
                              TransactionRelationsPersister.HandleCoinsTransactionEvents(relatedTransactions);
                              TransactionRelationsCommitter.HandlePatronTransferEvents(relatedTransactions);
                              TransactionRelationsNotifier.HandleRegistrarTransactionEvents(relatedTransactions);
                        }
                  }
            }
            /// <summary>
            /// For each record, it passes along the related files whose name is the parent's name
            /// plus a different suffix. The call is made once per record even when nothing matches.
            /// </summary>
            private static void DoAmendmentValidation(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles, CALVAREN.Common.Interface.Structures.IMasterFile definition)
            {
                  if (MasterFileRules.IsAmendment(definition.MasterFileName))
                  {
                        foreach (var masterfile in masterFiles)
                        {
                              RelatedFileProcessor.DoAmendmentValidations(masterfile.Value.RelatedMasterFiles.Where(a => a.MasterFileName == a.ParentMasterFile.MasterFileName + ResourceStrings.Get(-994947527)));
                        }
                  }
            }
            /// <summary>
            /// Runs for every kind of batch, not only a named one. Matching related files from all
            /// records are collected into an array before any handler runs, and each file is
            /// written before it is cleaned.
            /// </summary>
            private static void DoDocArchiveValidations(IDictionary<IEnumerable<string>, CALVAREN.Common.Interface.Structures.IMasterFile> masterFiles)
            {
                  foreach (var relatedmasterFile in masterFiles.Select(a => a.Value).SelectMany(a => a.RelatedMasterFiles.Where(related => related.MasterFileName == ResourceStrings.Get(-994845790))).ToArray())
                  {
                        DocArchiveWriter.HandleDocArchiveFile(relatedmasterFile);
                        DocArchiveCleaner.Handle(relatedmasterFile);
                  }
            }
      }
}
