/*
 * Base for services that write the rows related to a parent entity. SetRelations walks the
 * definition's related master files whose names contain RelatedMasterFileName. For each one,
 * RetrieveRelatedEntity looks for a matching row in the data carrier using the subclass's filter
 * query, or adds a new row under CurrentParentEntity. It then maps values onto the entity and
 * marks it added or modified. Subclasses must override RelatedMasterFileName and GetFilterQuery,
 * which otherwise throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.Base
{
	abstract class BaseMultipleRelationService<TUseCase, TEntity> : BaseService<TUseCase, TEntity>, IRelationService
		where TUseCase : IUseCase
		where TEntity : EntityBase, IRow
	{
		protected EntityBase CurrentParentEntity { get; set; }
		protected bool SetClientByContext { get; set; } = true;
		protected readonly Dictionary<string, List<TEntity>> Entities = new Dictionary<string, List<TEntity>>();
		protected virtual string RelatedMasterFileName
		{
			// Throws unless a subclass overrides it, and GetRelatedMasterFiles reads it for every
			// call to SetRelations.
			get => throw new NotImplementedException("Name of the related definition masterfile");
		}

		internal BaseMultipleRelationService(CalvarenServiceContext calvarenSvcContext, DataCarrier calvarenDataCarrier) :
			base(calvarenSvcContext)
		{
			Entities.Clear();
			CalvarenDataCarrier = calvarenDataCarrier;
		}

		public virtual void RetrieveValues(IMasterFile definitionMasterFile)
		{ }

		public virtual void RetrieveValues(string[] primaryKey)
		{ }

		public virtual void SetRelations(IMasterFile definitionMasterFile, EntityBase agressoProcessParentEntity)
		{

			// Must be set before the loop, because CreateRowAndRetrieveAsEntity adds new rows
			// under this parent.
			CurrentParentEntity = agressoProcessParentEntity;
			foreach (var item in GetRelatedMasterFiles(definitionMasterFile))
			{
				// The flags are shared base state, so they are reset per item to keep one item's
				// result from deciding the next item's action.
				RowAdded = false;
				RowModified = false;
				RowExists = false;
				var entityToUse = RetrieveRelatedEntity(item);

				// A mapping failure is recorded on the context instead of thrown, so the loop goes
				// on and the entity still reaches its add or edit action.
				try
				{
					MapToRelatedEntity(item, entityToUse);
				}
				catch (Exception ex)
				{
					Ctx.AddError(ex);
				}

				// AcceptChanges runs first, so the row state afterwards comes only from SetAdded
				// or SetModified; an existing row without RowModified stays unchanged.
				BeforeEntityAction(entityToUse);
				if (RowAdded)
					AddedEntityAction(entityToUse);
				else if (RowExists && RowModified)
					EditedEntityAction(entityToUse);
			}
		}

		protected virtual IEnumerable<IRelatedMasterFile> GetRelatedMasterFiles(IMasterFile definitionMasterFile) =>
			definitionMasterFile.RelatedMasterFiles.Where(x => x.MasterFileName.Contains(RelatedMasterFileName));

		protected virtual void BeforeEntityAction(TEntity entity) => entity.AcceptChanges();

		protected virtual void EditedEntityAction(TEntity entity)
		{
			entity.SetModified();
			entity.IsPersisted = true;
		}

		protected virtual void AddedEntityAction(TEntity entity)
		{
			entity.Attach();
			entity.SetAdded();
		}

		protected virtual TEntity RetrieveRelatedEntity(IRelatedMasterFile relMasterFile)
		{
			var query = GetFilterQuery(relMasterFile);

			var entity = RetrieveEntityFromDataCarrier(relMasterFile, query);

			// An Insert operation always creates a new row, even when the carrier holds a match,
			// and RowExists then stays false.
			if (entity == null || relMasterFile.Operation == CALVAREN.Common.Operation.Insert)
			{
				entity = CreateRowAndRetrieveAsEntity();
			}
			else
			{
				RowExists = true;
			}

			return entity;
		}

		protected virtual TEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile relMasterFile, TempTableQuery query)
		{
			return CalvarenDataCarrier.SelectOne<TEntity>(query, false);
		}

		protected virtual TempTableQuery GetFilterQuery(IRelatedMasterFile relMasterFile)
		{
			throw new NotImplementedException("Specify how we filter this inside the DC");
		}

		protected virtual void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, TEntity relatedEntity)
		{
			// On by default; set it to false where the entity should not get the context's client
			// value.
			if (SetClientByContext)
				((RowBase)relatedEntity).SetValue("client", Ctx.Client);

			MapEntityFromMasterFile(relatedEntity, relatedMasterFile);
		}

		protected virtual TEntity CreateRowAndRetrieveAsEntity()
		{
			RowAdded = true;

			var newRow = UseCaseAddRow(CurrentParentEntity);
			// TEntity needs a public constructor that accepts the row returned by UseCaseAddRow,
			// or CreateInstance throws at runtime.
			return (TEntity)Activator.CreateInstance(typeof(TEntity), newRow);
		}
	}
}
