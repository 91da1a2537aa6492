/*
 * Turns related master file rows into document archive entities, skips any whose title and
 * description already exist for the same index values, and later stores the file content through
 * the document system provider. For each row, MapToRelatedEntity decodes the Base64 content and
 * builds the index value list from the document type's index definitions plus up to ten custom
 * indexes. It then fills the library, document system, guid and revision fields and runs a
 * duplicate search. The search result sits in an instance field that AddedEntityAction reads and
 * clears, so each mapping must be followed by its own add before the next mapping.
 * SaveDocumentArchive walks every DocumentEntity in the shared data carrier and sends each one,
 * with a renumbered copy of its index values, to CreateNewDocumentBin.
 */
using Agresso.Foundation;
using Agresso.Interface.ApplicationServices.DocArchiveServices;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.DocArchive;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Types.OtherStructures;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace CALVAREN.Service.AgressoServices.Shared
{
	internal sealed class DocumentArchiveService : CALVAREN.Service.AgressoServices.Base.BaseMultipleRelationService<Agresso.Interface.Fundamentals.DocArchive.IDocArchive, Agresso.Interface.DocArchive.DocumentEntity>
	{



		/// <summary>
		/// Client passed to every provider call and used as the first index value; it falls back to
		/// Ctx.Client when the constructor argument is null or empty.
		/// </summary>
		internal string OverrideClient;

		public DocumentArchiveService(CALVAREN.Service.Base.CalvarenServiceContext calvarenContext, Agresso.Meta.DataCarrier calvarenDataCarrier, string overrideClient = null) 
			: base(calvarenContext, calvarenDataCarrier)
		{
			OverrideClient = string.IsNullOrEmpty(overrideClient) ? Ctx.Client : overrideClient;
		}

		/// <summary>
		/// Set by the duplicate check in MapToRelatedEntity and read by AddedEntityAction; true
		/// means the entity just mapped must be dropped.
		/// </summary>
		private bool haveAllColumnsBeenRemoved = false;

		/// <summary>
		/// The three provider instances are static, so one set is created for the type and shared
		/// by every instance of this service.
		/// </summary>
		private static readonly Agresso.Interface.Fundamentals.DocArchive.IDocLibrary docLibrarySvc = Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.DocArchive.IDocLibrary>();

		private static readonly Agresso.Interface.Fundamentals.DocArchive.IDocType docTypeSvc = Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.DocArchive.IDocType>();

		private static readonly Agresso.Interface.Fundamentals.DocArchive.IDocSystem docSystemProvider = Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.DocArchive.IDocSystem>();

		protected override string RelatedMasterFileName => "DocumentArchive";

		protected override void MapToRelatedEntity(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile, DocumentEntity relatedEntity)
		{
			relatedEntity.Title = relatedMasterFile.GetFieldValue<string>("Title");
			string contentBase64 =  relatedMasterFile.GetFieldValue<string>("FileContent");
			// The decoded bytes go into the FileContent column that RetrieveRelatedEntity adds to
			// the table; text that is not valid Base64 makes Convert.FromBase64String throw.
			relatedEntity["FileContent"] = Convert.FromBase64String(contentBase64);
			
			// FileContent, the ten custom index fields and, for a TransactionDocumentArchive
			// parent, SequenceNo are all removed before MapEntityFromMasterFile runs on the master
			// file.
			RemoveField(relatedMasterFile,"FileContent");
			// DocType is read straight from the master file, because the index list has to be
			// built before the entity is mapped.
			var indexes = GetIndexesFromMasterFile(relatedMasterFile, relatedMasterFile.GetFieldValue<string>("DocType"));
			if (relatedMasterFile.ParentMasterFile.MasterFileName == "TransactionDocumentArchive") RemoveField(relatedMasterFile, "SequenceNo");

			MapEntityFromMasterFile(relatedEntity, relatedMasterFile);

			relatedEntity.DocLibrary = GetDocLibraryName();

			// Uses the library set on the line above; the result is null when the library and type
			// give no document type header.
			relatedEntity.DocSystemId = GetDocSystemIdFromDocType(relatedEntity.DocLibrary, relatedEntity.DocType);

			relatedEntity.DocGuid = Guid.NewGuid().ToString();

			relatedEntity.TotalPages = 1;

			relatedEntity.LatestRevision = 1;

			// The duplicate check builds its search from the same index list that is inserted, so
			// a match means this title and description already exist for the same index values.
			// The result is kept on this instance until
			// AddedEntityAction resets it.
			haveAllColumnsBeenRemoved = AreSameFilenameOrDescription(relatedMasterFile.Id,relatedEntity,indexes);

			// New index rows continue after the highest SequenceNo already in the carrier, so with
			// an existing maximum of 4 and three indexes they get 5, 6 and 7.
			if (!haveAllColumnsBeenRemoved) InsertIndexes(relatedEntity, indexes, CalvarenDataCarrier, GetTotalNumberOfIndexes());
        }

        protected override void AddedEntityAction(DocumentEntity relatedEntity)
        {
            base.AddedEntityAction(relatedEntity);
			
            // The base add has already run, so a duplicate is removed from the carrier afterwards
            // and the flag is reset for the next entity.
            if (haveAllColumnsBeenRemoved)
            {
				relatedEntity.Remove();
				haveAllColumnsBeenRemoved = false;
			}
		}

		protected override TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IRelatedMasterFile calvarenRelatedMasterFile)
		{
			return null;
		}

		protected override DocumentEntity RetrieveRelatedEntity(CALVAREN.Definition.Structures.IRelatedMasterFile calvarenRelatedMasterFile)
		{
			RowAdded = true;

			var entity = CalvarenDataCarrier.CreateDefault<DocumentEntity>();

			// The byte array column is added only on the first retrieval for a carrier; later
			// calls find it present.
			if(!CalvarenDataCarrier.GetTable<DocumentEntity>().ContainsColumn("FileContent")) CalvarenDataCarrier.GetTable<DocumentEntity>().AddColumn("FileContent",typeof(byte[]));

            return entity;
		}

        public bool SaveDocumentArchive()
        {
            try
            {
                // The first exception ends the loop and is reported through Ctx.AddError, and the
                // method returns false; entities after the failing one are not sent.
                foreach (var currentEntity in CalvarenDataCarrier.GetEntities<DocumentEntity>())
                {
                    var fileContent = currentEntity["FileContent"] as byte[];
                    var dataCarrier = GetNewAndOldConnectionDataCarrier(currentEntity);

					((IDocSystemProvider)docSystemProvider).CreateNewDocumentBin((Agresso.Foundation.ClientContext)OverrideClient, currentEntity.DocSystemId, currentEntity.DocGuid, dataCarrier, fileContent, currentEntity.Title, currentEntity.FreeText);
				}
                
                return true;
            }
            catch (Exception generalException)
            {
				Ctx.AddError(generalException);
				return false;
            }

		}

		/// <summary>
		/// Sends a copy of the entity to the provider in a carrier of its own, with index values
		/// numbered again from 1 in Details order, so rows stored as 5, 6, 7 are sent as 1, 2, 3.
		/// </summary>
		private static DataCarrier GetNewAndOldConnectionDataCarrier(DocumentEntity relatedEntity)
		{
			var dataCarrier = new DataCarrier();

            dataCarrier.CreateTable<DocumentEntity>(true);
            dataCarrier.AttachCopy(relatedEntity);

            var entityCopy = dataCarrier.Get<DocumentEntity>();
            var indexes = relatedEntity.Details<DocIndexValueEntity>();

            for(int i=0;i<indexes.Count;i++)
            {
                var indexValue = (DocIndexValueEntity)entityCopy.Create(typeof(DocIndexValueEntity));
                indexValue.DocGuid = entityCopy.DocGuid;
                indexValue.SequenceNo = i+1;
                indexValue.IndexValue = indexes[i].IndexValue;
                dataCarrier.Attach(indexValue);
            }
			return dataCarrier;
		}

		private string[] GetIndexesFromMasterFile(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile, string docType)
		{
			var indexes = GetIndexesTypeFromDocType(relatedMasterFile, docType);

			// Custom indexes 1 to 10 come after the type's indexes; each field is removed even
			// when empty, and empty values are not added.
			for (int i = 1; i <= 10; i++)
			{
				var customIndex = relatedMasterFile.GetFieldValue<string>("CustomIndex" + i);
				RemoveField(relatedMasterFile, "CustomIndex" + i);
				if(!string.IsNullOrEmpty(customIndex))  indexes.Add(customIndex);
			}

			return indexes.ToArray();
		}

		private List<string> GetIndexesTypeFromDocType(CALVAREN.Definition.Structures.IRelatedMasterFile relatedMasterFile, string docType)
		{
			var documentArchiveIndexes = GetDocumentArchiveIndexes(docType).ToArray();
            var indexes = new List<string> { OverrideClient, relatedMasterFile.Id };

            if (documentArchiveIndexes.Length > 2)
			{
				for (int i = 2; i < documentArchiveIndexes.Length; i++)
				{
					if (documentArchiveIndexes[i].DataType == "S")
					{
						indexes.Add(string.IsNullOrEmpty(documentArchiveIndexes[i].DefaultValue) ? "" : documentArchiveIndexes[i].DefaultValue);
					}
					else if (documentArchiveIndexes[i].DataType == "I")
					{
						indexes.Add(string.IsNullOrEmpty(documentArchiveIndexes[i].DefaultValue) ? "0" : documentArchiveIndexes[i].DefaultValue);
					}
					
				}
			}

			return indexes;
		}

		private IEnumerable<DocumentArchiveIndexes> GetDocumentArchiveIndexes(string docType)
		{
			// The table is disposed in finally whether Read succeeds or throws.
			var dt = new DataTable();
			try
			{
				// The document type is put into the SQL text with single quotes doubled so that it
				// stays one string literal. The rows are ordered by sequence number.
				var query = "SELECT det.sequence_no SequenceNo,h.doc_key DocKey, h.doc_key_id DocKeyId, det.attribute_id AttributeId, det.default_value DefaultValue, det.data_length DataLenght, det.data_type DataType, det.doc_type DocType, det.description Description FROM adsdoctypehead h JOIN adsdoctypedet det ON h.doc_type = det.doc_type and h.doc_library = det.doc_library WHERE h.doc_type = '" + docType?.Replace("'", "''") + "' and det.index_key_flag = 1 ORDER BY det.sequence_no";
				var rows = Agresso.Foundation.DatabaseContext.Current.Read(query, dt);

				List<DocumentArchiveIndexes> indexes = new List<DocumentArchiveIndexes>();
				// Read returns the row count, and exactly that many rows are copied; zero rows
				// gives an empty list.
				if (rows > 0)
				{
					for (int i = 0; i < rows; i++)
					{
						var index = new DocumentArchiveIndexes()
						{
							DocKey = dt.Rows[i]["DocKey"].ToString(),
							DocKeyId = dt.Rows[i]["DocKeyId"].ToString(),
							AttributeId = dt.Rows[i]["AttributeId"].ToString(),
							DefaultValue = dt.Rows[i]["DefaultValue"].ToString(),
							DataLenght = dt.Rows[i]["DataLenght"].ToString(),
							DataType = dt.Rows[i]["DataType"].ToString(),
							DocType = dt.Rows[i]["DocType"].ToString(),
							Description = dt.Rows[i]["Description"].ToString()
						};
						indexes.Add(index);
					}
				}

				return indexes;
			}
			finally
			{
				dt.Dispose();
			}
		}

		private bool AreSameFilenameOrDescription(string Id, DocumentEntity relatedEntity, string[] indexes)
		{

			DataCarrier dataCarrier = new DataCarrier();
			// The search carrier uses a fresh guid and numbers the index values from 1, matching
			// the order in which they will be inserted.
			Guid g = Guid.NewGuid();

			var docGuid = g.ToString();
            for (int i = 0; i < indexes.Length; i++)
			{
				var docEntity = dataCarrier.Create<DocIndexValueEntity>();
				docEntity.DocGuid = docGuid;
				docEntity.SequenceNo = i+1;
				docEntity.IndexValue = indexes[i];
				dataCarrier.Attach(docEntity);
            }


			Agresso.Meta.DataCarrier searchResult = dataCarrier;
			var docSystemprovider = (IDocSystemProvider)docSystemProvider;
			var client = (Agresso.Foundation.ClientContext)OverrideClient;
			var docSystemId = relatedEntity.DocSystemId;

			g = Guid.NewGuid();
			var revisionGuid = g.ToString();

			var response = docSystemprovider.SearchDocument(client, docSystemId, revisionGuid, relatedEntity.DocLibrary, relatedEntity.DocType, dataCarrier);

			// searchResult and dataCarrier are the same carrier, so the provider response is
			// merged into the carrier that holds the search indexes.
			searchResult.Merge(response);
			// A null Title or Description becomes an empty text through the null-conditional call,
			// so the filter then matches an empty title or description.
			string query = "title = '" + relatedEntity.Title?.Replace("'", "''") + "' AND description = '" + relatedEntity.Description?.Replace("'", "''") + "'";
			var isAnentityWithTheSameDescriptionAndTitle = searchResult.SelectEntities<DocumentEntity>(query).Any();
			if (isAnentityWithTheSameDescriptionAndTitle)
			{
				string message = "Id: "+Id + ". WARNING. No document archive was inserted as there is already one with the same FileName and Description";
				// Only values after the client and the Id are listed, because those two start
				// every index list.
				if (indexes.Length > 2)
				{
					message = "Id: " +Id + ". Indexes: " + String.Join(", ", indexes.Skip(2)) + ". WARNING. No document archive was inserted as there is already one with the same FileName and Description";
				}
				Ctx.AddMessage(message);
				
			}

			return isAnentityWithTheSameDescriptionAndTitle;
		}

		private void InsertIndexes(DocumentEntity relatedEntity, string[] indexes, Agresso.Meta.DataCarrier dataCarrier, int sequenceNoStart)
		{
			for (int i = 0; i < indexes.Length; i++)
            {
				var index = (DocIndexValueEntity)relatedEntity.Create(typeof(DocIndexValueEntity));
				index.DocGuid = relatedEntity.DocGuid;
				// Numbering starts after sequenceNoStart, so the first index gets sequenceNoStart
				// plus 1.
				index.SequenceNo = sequenceNoStart + i + 1;
				index.IndexValue = indexes[i];
				dataCarrier.Attach(index);
			}
		}

        private string GetDocLibraryName()
		{

			var docLibraryProvider = (IDocLibraryProvider)docLibrarySvc;
			var enttiyDoc = docLibraryProvider.GetForClient(OverrideClient, false);
			// Takes the first LibraryEntity returned for the client.
			var docLibrary = enttiyDoc.Get<LibraryEntity>().DocLibrary;
			return docLibrary;
		}



        private static string GetDocSystemIdFromDocType(string DocLibraryName, string DocType)
        {
			var docTypeProvider = (IDocTypeProvider)docTypeSvc;
			var docTypeData = docTypeProvider.GetDocType(DocLibraryName, DocType);

			if (docTypeData == null) return null;

			var docType = docTypeData.Get<DocTypeHeaderEntity>();
			if (docType == null) return null;

			return docType.DocSystemId;
        }

        private int GetTotalNumberOfIndexes()
        {
			// Returns 0 when there are no index rows, since Max on an empty sequence throws.
			if (!CalvarenDataCarrier.GetEntities<DocIndexValueEntity>().Any()) return 0;

			return CalvarenDataCarrier.GetEntities<DocIndexValueEntity>().Max(y=>y.SequenceNo);
        }
    }
}
