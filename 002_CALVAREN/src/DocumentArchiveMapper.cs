using CALVAREN.Definition.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.DocArchive;
using Agresso.Meta;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Types.OtherStructures;
using Agresso.Interface.Common.Extensibility;
using Agresso.Foundation;
using System.Data;

internal sealed class DocumentArchiveMapper : RelatedEntitySyncBase<IDocArchive, DocumentEntity>
{
    internal String ClientName;

    public DocumentArchiveMapper(CalvarenServiceContext calvarenContext, DataCarrier agrCarrier, string agrClient = null) : base(calvarenContext, agrCarrier)
    {
        // A null or empty client falls back to the client of the service context.
        ClientName = string.IsNullOrEmpty(agrClient) ? GetServiceContext().Client : agrClient;
    }

    private static readonly IDocLibrary library = ObjectFactory.CreateInstance<IDocLibrary>();
    private static readonly IDocType type = ObjectFactory.CreateInstance<IDocType>();
    private static readonly IDocSystem system = ObjectFactory.CreateInstance<IDocSystem>();
    private bool _processed { get; set; }
    private static IDocLibrary get_library() => library;
    private static IDocType get_type() => type;

    private static IDocSystem get_system() => system;


    protected override string GetRelatedMasterFileName()
    {
        return "DocumentArchive";
    }

    protected override void MapToRelatedEntity(IRelatedMasterFile rmf, DocumentEntity agrEntity)
    {
        agrEntity.Title = rmf.GetFieldValue<string>("Title");
        var fileContent = rmf.GetFieldValue<string>("FileContent");
        // Content that is not valid Base64 throws FormatException, and null content throws
        // ArgumentNullException.
        agrEntity["FileContent"] = Convert.FromBase64String(fileContent);

        // FileContent is removed before MapEntityFromMasterFile, so the automatic mapping cannot
        // overwrite the decoded byte array set above.
        RemoveField(rmf, "FileContent", false);
        var indexes = GetIndexes(rmf, rmf.GetFieldValue<string>("DocType"));
        if (rmf.ParentMasterFile.MasterFileName == "TransactionDocumentArchive")
        {
            // For transaction documents, SequenceNo is removed so the automatic mapping does not
            // set it on the entity.
            RemoveField(rmf, "SequenceNo", false);
        }

        //Mapping from mf to entities
        MapEntityFromMasterFile(agrEntity, rmf);

        //Update data that could not be mapped automatically
        agrEntity.DocLibrary = GetLibrary();
        agrEntity.DocSystemId = GetSystem(agrEntity.DocLibrary, agrEntity.DocType);
        // Each document gets a new Guid, and its index rows are tied to that Guid.
        agrEntity.DocGuid = Guid.NewGuid().ToString();
        agrEntity.TotalPages = 1;
        agrEntity.LatestRevision = 1;

        // The result is kept in a flag so that AddedEntityAction, which runs after this
        // method, can drop a document that is already archived. The flag belongs to this
        // instance of the mapper.
        _processed = CheckForExsitingDoc(rmf.Id, agrEntity, indexes);

        //Checks if already in archive
        if (!_processed)
        {
            AddDudIndexes(agrEntity, indexes, GetDataCarrier(), GetMaxIndexPresent());
        }


    }

    protected override void AddedEntityAction(DocumentEntity agrEntity)
    {
        base.AddedEntityAction(agrEntity);
        // A duplicate is removed only after the base action has run. The flag is then reset so the
        // next document starts unmarked.
        if (_processed)
        {
            agrEntity.Remove();
            _processed = false;
        }
    }

    protected override TempTableQuery GetFilterQuery(IRelatedMasterFile rmf)
    {
        // Returning null means no filter query is applied.
        return null;
    }

    protected override DocumentEntity RetrieveRelatedEntity(IRelatedMasterFile rmf)
    {
        this.SuppressSetModified = true;
        var entity = GetDataCarrier().CreateDefault<DocumentEntity>();
        // The DocumentEntity table has no FileContent column of its own. It is added once per
        // table to hold the decoded bytes.
        if (!GetDataCarrier().GetTable<DocumentEntity>().ContainsColumn("FileContent"))
        {
            GetDataCarrier().GetTable<DocumentEntity>().AddColumn("FileContent", typeof(byte[]));
        }
        return entity;
    }

    public bool SaveDocumentBins()
    {
        try
        {
            // One document bin is created per DocumentEntity in the carrier. Each is built from
            // its own isolated carrier holding the entity and its index values.
            foreach (var document in GetDataCarrier().GetEntities<DocumentEntity>())
            {
                byte[] content = document["FileContent"] as byte[];
                var dataCarrier = GetDataCarrierFromEntity(document);
                get_system().CreateNewDocumentBin((ClientContext)ClientName, document.DocSystemId, document.DocGuid, dataCarrier, content, document.Title, document.FreeText);
            }
        }
        catch (Exception e)
        {
            // The first failure stops the loop, so the remaining documents are not stored. The
            // error is recorded and false is returned.
            GetServiceContext().AddError(e);
            return false;
        }


        return true;
    }

    // Method to create an isolated data carrier containing just the entity
    private static DataCarrier GetDataCarrierFromEntity(DocumentEntity entity)
    {
        var carrier = new DataCarrier();
        carrier.CreateTable<DocumentEntity>(true);
        carrier.AttachCopy(entity);
        var headerEntity = carrier.Get<DocumentEntity>();
        var indexes = entity.Details<DocIndexValueEntity>();
        for (int i = 0; i < indexes.Count; i++)
        {
            var docIndexVal = (DocIndexValueEntity)headerEntity.Create(typeof(DocIndexValueEntity));
            docIndexVal.DocGuid = headerEntity.DocGuid;
            // In the isolated carrier the indexes are renumbered from 1, whatever numbers they had
            // in the shared carrier.
            docIndexVal.SequenceNo = i + 1;
            docIndexVal.IndexValue = indexes[i].IndexValue;
            carrier.Attach(docIndexVal);
        }
        return carrier;
    }

    /// <summary>
    /// Create a collection of indexes.
    /// </summary>
    /// <returns></returns>
    private string[] GetIndexes(IRelatedMasterFile rmf, string docType)
    {

        var indexList = GetDefaultIndexValues(rmf, docType);
        // Only CustomIndex1 to CustomIndex10 are read. Each one is removed from the record even
        // when it is empty, so the automatic mapping never sees these fields. Empty values are not
        // added to the list.
        for (int i = 1; i <= 10; i++)

        {
            var customIndex = rmf.GetFieldValue<string>("CustomIndex" + i);
            RemoveField(rmf, "CustomIndex" + i, false);
            if (!string.IsNullOrEmpty(customIndex))
            {
                indexList.Add(customIndex);
            }
        }

        return indexList.ToArray();
    }

    /// <summary>
    /// Get the defatul index values from the Database for the configure Document type Key. 
    /// </summary>
    /// <returns></returns>
    private List<string> GetDefaultIndexValues(IRelatedMasterFile rmf, string docType)
    {
        var indexes = GetIndexes(docType).ToArray();
        // The first two index values are always the client and the record Id. The loop below
        // starts at 2 so these two keys are not added again.
        List<string> defaultIndexes = new List<string>() { ClientName, rmf.Id };

        if (indexes.Length > 2)
        {
            //There are indexes beyond the default Client and ID 
            for (int i = 2; i < indexes.Length; i++)
            {
                if (indexes[i].DataType == "S")
                {
                    // A string key with no default gets an empty value and an integer key gets
                    // "0". Keys of any other data type add nothing, which shifts the positions of
                    // the later values.
                    defaultIndexes.Add(string.IsNullOrEmpty(indexes[i].DefaultValue) ? "" : indexes[i].DefaultValue);
                }
                else if (indexes[i].DataType == "I")
                {
                    defaultIndexes.Add(string.IsNullOrEmpty(indexes[i].DefaultValue) ? "0" : indexes[i].DefaultValue);
                }
            }
        }
        return defaultIndexes;
    }

    /// <summary>
    /// Retreive fromm database the indexes configured for the doc type. 
    /// </summary>
    /// <param name="docType">Id of the document type. </param>
    /// <returns>Collection of indexes </returns>
    private IEnumerable<DocumentArchiveIndexes> GetIndexes(string docType)
    {
        using (DataTable table = new DataTable())
        {
            string sql = @"SELECT det.sequence_no SequenceNo,h.doc_key DocKey, h.doc_key_id DocKeyId, det.attribute_id AttributeId, " +

                         @"det.default_value DefaultValue, det.data_length DataLenght, det.data_type DataType, det.doc_type DocType, det.description Description " +
                         @"FROM adsdoctypehead h JOIN adsdoctypedet det ON h.doc_type = det.doc_type and h.doc_library = det.doc_library WHERE h.doc_type = '" + docType?.Replace("'", "''") + @"' and det.index_key_flag = 1 ORDER BY det.sequence_no";

            //Script query
            var fileRows = DatabaseContext.Current.Read(sql, table);
            var list = new List<DocumentArchiveIndexes>();

            if (fileRows > 0)
            {
                // Rows are read by position, so the returned list follows the sequence number
                // order of the query.
                for (int i = 0; i < fileRows; i++)
                {
                    var item = new DocumentArchiveIndexes()
                    {
                        DocKey = table.Rows[i]["DocKey"].ToString(),
                        DocKeyId = table.Rows[i]["DocKeyId"].ToString(),
                        AttributeId = table.Rows[i]["AttributeId"].ToString(),
                        DefaultValue = table.Rows[i]["DefaultValue"].ToString(),
                        DataLenght = table.Rows[i]["DataLenght"].ToString(),
                        DataType = table.Rows[i]["DataType"].ToString(),
                        DocType = table.Rows[i]["DocType"].ToString(),
                        Description = table.Rows[i]["Description"].ToString()
                    };

                    list.Add(item);

                }


            }
            return list;
        }
    }

    /// <summary>
    /// Checks if there is an archive already there. 
    /// </summary>
    /// <param name="id">Masterfile or transaction ref</param>
    /// <param name="docEntity">Document created </param>
    /// <param name="indexes">Indexes that need to be matched</param>
    /// <returns>Document exists </returns>
    private bool CheckForExsitingDoc(string id, DocumentEntity docEntity, string[] indexes)
    {

        Guid guid;
        DataCarrier docCarrier = new DataCarrier();
        // All search index rows share this one Guid, so the search treats them as the values of a
        // single document.
        guid = Guid.NewGuid();

        var docGuid = guid.ToString();
        for (int i = 0; i < indexes.Length; i++)
        {
            var index = docCarrier.Create<DocIndexValueEntity>();
            index.DocGuid = docGuid;
            index.SequenceNo = i + 1;
            index.IndexValue = indexes[i];
            docCarrier.Attach(index);
        }

        docCarrier.Merge(
get_system().SearchDocument(
                (ClientContext)ClientName,
                docEntity.DocSystemId,
                Guid.NewGuid().ToString(),
                docEntity.DocLibrary,
                docEntity.DocType,
                docCarrier
            )
        );

        // Single quotes are doubled because the title and description are placed inside a
        // DataTable filter expression.
        var filter = $"title = '{docEntity.Title?.Replace("'", "''")}' AND description = '{docEntity.Description?.Replace("'", "''")}'";
        var exists = docCarrier.SelectEntities<DocumentEntity>(filter).Any();
        if (exists)
        {
            var warning = $"Id: {id}. WARNING. No document archive was inserted as there is already one with the same FileName and Description";
            // The warning lists only the indexes after the client and Id, since those two are
            // already known.
            if (indexes.Length > 2)
            {
                warning = $"Id: {id}. Indexes: {string.Join(", ", indexes.Skip(2))}. WARNING. No document archive was inserted as there is already one with the same FileName and Description";
            }
            GetServiceContext().AddMessage(warning);
        }
        return exists;
    }

    private void AddDudIndexes(DocumentEntity entity, string[] indexes, DataCarrier dataCarrier, int sequenceNo)
    {
        for (int i = 0; i < indexes.Length; i++)
        {
            var index = (DocIndexValueEntity)entity.Create(typeof(DocIndexValueEntity));
            index.DocGuid = entity.DocGuid;
            // Numbering continues after the highest SequenceNo already in the carrier, so index
            // rows from several documents in one carrier never share a number. For example, if the
            // maximum is 3 and there are 2 indexes, the new rows get 4 and 5.
            index.SequenceNo = sequenceNo + i + 1;
            index.IndexValue = indexes[i];
            dataCarrier.Attach(index);
        }
    }

    /// <summary>
    /// Get the library for the client.
    /// </summary>
    /// <returns>Doc library name</returns>
    private string GetLibrary()
    {
        return get_library().GetForClient(ClientName).Get<LibraryEntity>().DocLibrary;

    }



    /// <summary>
    /// Get the system for a specified library and doc type. 
    /// </summary>
    /// <param name="docLibrary">Doc Libriary</param>
    /// <param name="docType">Doc Type</param>
    /// <returns>Doc System that belongs to the library and doc type</returns>
    private static string GetSystem(string docLibrary, string docType)
    {
        // This returns null when the document type is not found in the library.
        return get_type().GetDocType(docLibrary, docType)?.Get<DocTypeHeaderEntity>()?.DocSystemId;

    }

    private int GetMaxIndexPresent()
    {
        // Max throws on an empty sequence, so an empty carrier returns 0 and numbering starts at
        // 1.
        if (!GetDataCarrier().GetEntities<DocIndexValueEntity>().Any())
        {
            return 0;
        }
        return GetDataCarrier().GetEntities<DocIndexValueEntity>().Max(docIndexEntity => docIndexEntity.SequenceNo);
    }

}
