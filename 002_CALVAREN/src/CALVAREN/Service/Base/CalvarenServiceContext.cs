/*
 * Holds the state for one service run: the master files being processed, the saved-update
 * structure, and errors and messages kept in concurrent collections so several threads can add to
 * them. Errors are stored as exceptions, and GetErrors turns them into message text sorted by Id.
 * GetParentMasterFile finds a related record's parent within MasterFiles. ExtractErrors builds a
 * text explaining a failed DataCarrier by trying several sources in turn. If none of them gives
 * text, it uses the AppContext messages, and after that a fixed text.
 */
using AppContext = Agresso.Foundation.AppContext;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Action = System.Action;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base.Types;
using CALVAREN.Service.Base.Exceptions.Interface;

namespace CALVAREN.Service.Base
{
    public class CalvarenServiceContext
    {
        /// <summary>
        /// Not readonly, because the public setter can replace the whole set. GetParentMasterFile
        /// searches whichever set is current.
        /// </summary>
        private ConcurrentHashSet<IMasterFile> _masterFiles = new ConcurrentHashSet<IMasterFile>();
        private readonly ConcurrentBag<Exception> _exceptions = new ConcurrentBag<Exception>();
        private readonly ConcurrentBag<string> _appcontextMessages = new ConcurrentBag<string>();
        private readonly ConcurrentBag<string> _messages = new ConcurrentBag<string>();
        private SaveUpdateStructure _savedInformation = new SaveUpdateStructure();

        public CalvarenServiceContext()
        {
        }

        public ConcurrentHashSet<IMasterFile> MasterFiles
        {
            get => _masterFiles;
            set => _masterFiles = value;
        }

        public SaveUpdateStructure SavedInformation
        {
            get => _savedInformation;
            set => _savedInformation = value;
        }

        private ConcurrentBag<Exception> Exceptions => _exceptions;

        /// <summary>
        /// AddMessage and GetMessages use this bag. ExtractErrors uses the AppContextMessages bag
        /// instead.
        /// </summary>
        private ConcurrentBag<string> ServiceMessages => _appcontextMessages;

        public ConcurrentBag<string> AppContextMessages => _messages;

        /// <summary>
        /// Counts every stored exception, even one that GetErrors later drops because its message
        /// is empty.
        /// </summary>
        public bool HasErrors() => Exceptions.Any();
        public string Client => AppContext.Request.Client;
        public string UserId => AppContext.Session.UserId;
        public string UserName => AppContext.Session.UserId;
        /// <summary>
        /// Builds a new locator and repeats the lookup on every read.
        /// </summary>
        public AlternativeClientsDefinition AlternativeClients => new AlternativeClientsLocator().GetAlternativeClients(Client);

        public IMasterFile GetParentMasterFile(IRelatedMasterFile relatedMasterFile)
        {
            // For a DocumentArchive record, the parent is the entry whose SequenceNo matches the
            // record's SequenceNo and whose TransactionId matches the record's RelatedId. Both
            // Single calls throw if no entry or several entries match. The field lookups also
            // throw if any master file in the set lacks one of these fields.
            if (MasterFiles.Any(x => x.MasterFileName == "TransactionDocumentArchive") && relatedMasterFile.MasterFileName == "DocumentArchive")
            {
                return MasterFiles.Single(x =>
                    x.Fields.Single(y =>
                        y.FieldName == "SequenceNo").GetStringValue() == relatedMasterFile.Fields.Single(z => z.FieldName == "SequenceNo").GetStringValue() &&
                    x.Fields.Single(y =>
                        y.FieldName == "TransactionId").GetStringValue() == relatedMasterFile.Fields.Single(z => z.FieldName == "RelatedId").GetStringValue());
            }

            // For these relation types, First accepts several master files with the same Id and
            // takes the first in enumeration order. It still throws if none matches.
            if ((MasterFiles.Any(x => x.MasterFileName == "Attribute") && relatedMasterFile.MasterFileName == "Attribute_Relation") ||
                (MasterFiles.Any(x => x.MasterFileName == "Account") && relatedMasterFile.MasterFileName == "Account_Relation"))
            {
                return MasterFiles.First(x => x.Id == relatedMasterFile.Id);
            }

            // In every other case, exactly one master file must have the related record's Id,
            // otherwise Single throws.
            return MasterFiles.Single(x => x.Id == relatedMasterFile.Id);
        }
        public void AddError(Exception e) => Exceptions.Add(e);
        /// <summary>
        /// Wraps the text in a SimpleException so it is stored and reported like any other
        /// exception.
        /// </summary>
        public void AddError(string msg) => AddError(new global::CALVAREN.Service.Base.Exceptions.SimpleException(msg));

        public List<string> GetErrors()
        {
            var errors = new List<ICalvarenException>();

            // Exceptions that are not ICalvarenException are wrapped so every entry exposes a code and a
            // text.
            foreach (var exception in Exceptions)
            {
                if (exception is ICalvarenException e)
                {
                    errors.Add(e);
                }
                else
                {
                    errors.Add(new global::CALVAREN.Service.Base.Exceptions.UnhandledException(exception));
                }
            }

            // Drops entries with an empty message, then sorts by Id. For example, errors with Ids
            // 3 and 1 come out as the message of 1, then the message of 3.
            return errors
                .Where(x => !string.IsNullOrEmpty(x.Message))
                .OrderBy(x => x.Id)
                .Select(x => x.Message).ToList();
        }

        internal void AddMessage(string m) => ServiceMessages.Add(m);
        /// <summary>
        /// Returns the bag's snapshot without its null or empty entries. The bag keeps no insertion
        /// order.
        /// </summary>
        public List<string> GetMessages() => ServiceMessages.Where(x => !string.IsNullOrEmpty(x)).ToList();

        /// <summary>
        /// Takes the first non-empty result from, in order: the DataCarrierErrorHelper text, row
        /// and column errors and messages, error tables, and finally the AppContext messages.
        /// </summary>
        public string ExtractErrors(DataCarrier dc)
        {
            var allErrors = string.Empty;
            // With no carrier there is nothing to report, so it returns an empty string rather
            // than the fallback text.
            if (dc == null) 
                return allErrors;
            
            allErrors = new DataCarrierErrorHelper(dc).ErrorText;
            if (string.IsNullOrEmpty(allErrors))
                allErrors = ExtractErrorDescriptionInError(dc);

            if (string.IsNullOrEmpty(allErrors))
                allErrors = ExtractTableErrors(dc);
            
            if (string.IsNullOrEmpty(allErrors))
            {
                // Copies the AppContext messages into the bag so they can be joined into one text,
                // one per line.
                foreach (var applicationMessage in AppContext.Message)
                    AppContextMessages.Add(applicationMessage.Message);

                allErrors = AppContextMessages.Any() ? string.Join(Environment.NewLine, AppContextMessages) : "Agresso did not save. LANLERIO CALVAREN could not extract the reason.";

                // Drains the bag so a later call does not report these messages again.
                while (!AppContextMessages.IsEmpty)
                    AppContextMessages.TryTake(out _);
            }

            return allErrors;
        }

        /// <summary>
        /// Runs two passes, first over the rows in error and then over the rows with messages. Each
        /// found item adds a line that starts with a newline, so a non-empty result begins with a
        /// line break.
        /// </summary>
        private static string ExtractErrorDescriptionInError(DataCarrier dataCarrier)
        {
            var allErrors = "";

            if (dataCarrier.HasErrors)
            {
                foreach (var tempTable in dataCarrier.GetTables().Where(x => x.HasErrors()))
                foreach (var rowInError in tempTable.GetRowsInError())
                {
                    var error = rowInError.GetError();
                    // A row-level error is reported on its own. Only when the row has no error of
                    // its own is each column with a non-empty error listed separately.
                    if(string.IsNullOrEmpty(error)) 
                    {
                        foreach (var columnName in rowInError.Columns)
                            if (!string.IsNullOrEmpty(rowInError.GetColumnError(columnName)))
                                allErrors += Environment.NewLine +
                                             "Table: " + tempTable.TableName +
                                             " RowIndex: " + rowInError.GetIndex() +
                                             " Column: " + columnName +
                                             " Error: " + rowInError.GetColumnError(columnName);
                    }
                    else
                        allErrors += Environment.NewLine +
                                     " Table: " + tempTable.TableName +
                                     " RowIndex: " + rowInError.GetIndex() + 
                                     " Error: " + error;
                }
            }

            // With no messages, it returns only the error text, which may be empty.
            if (!dataCarrier.HasMessages) 
                return allErrors;

            foreach (var tempTableWithMessages in dataCarrier.GetTables().Where(x => x.HasMessages()))
            foreach (var rowInError in tempTableWithMessages.GetRowsWithMessages())
            {
                var validationmessage = rowInError.GetRowMessage();

                // Handles a null row message the same way as an empty one and falls back to the
                // column messages.
                if (string.IsNullOrEmpty(validationmessage?.Message))
                    foreach (var columnName in rowInError.Columns)
                    {
                        var columnErrorMessage = rowInError.GetColumnMessage(columnName);
                        if(!string.IsNullOrEmpty(columnErrorMessage?.Message))
                            allErrors += Environment.NewLine +
                                         "Table: " + tempTableWithMessages.TableName +
                                         " RowIndex: " + rowInError.GetIndex() +
                                         " Column: " + columnName +
                                         " Message: " + columnErrorMessage.Message;
                    }
                else
                    allErrors += Environment.NewLine +
                                 "Table: " + tempTableWithMessages.TableName +
                                 " RowIndex: " + rowInError.GetIndex() +
                                 " Message: " + validationmessage.Message;
            }
            return allErrors;
        }

        private static string ExtractTableErrors(DataCarrier dataCarrier)
        {
            var allErrors = "";

            // Matches on the lowercased table name, so a table named "ErrorLog" or "ERRRORS" is
            // included.
            foreach (var tempTable in dataCarrier.GetTables().Where(x => x.TableName.ToLower().Contains("error") || x.TableName.ToLower().Contains("errror")))
            foreach (var tableRow in tempTable.GetRows())
                try
                {
                    // Reads the row's error_descr_id and turns it into a title text. If a row
                    // lacks the column, or its value does not cast to int, the catch below skips
                    // that row silently.
                    var errorId = (int) tableRow["error_descr_id"];
                    allErrors += Environment.NewLine + AppContext.Titles.GetTitle(errorId, null);
                }
                catch (Exception )
                {
                }

            return allErrors;
        }
    }
}
