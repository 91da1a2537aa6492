/*
 * Syncs the related master files attached to an incoming master file into rows of one entity type
 * held in a data carrier. SetRelations walks each related master file whose name contains the
 * subclass's name, finds or creates a row for it, maps values onto it, and then marks the row as
 * added or modified. Three inherited flags carry state between these steps: SuppressSetModified
 * means a new row was created, SkipValidation means an existing row was found, and ValueChanged
 * must be raised during mapping for an edit to be recorded. Subclasses must override
 * GetRelatedMasterFileName and GetFilterQuery, which throw by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;

using Agresso.Interface.HRMS.Payroll;
using Agresso.Interface.CoreServices;
using Agresso.Interface.Fundamentals;

internal abstract class RelatedEntitySyncBase<TUseCase, TEntity> : MasterFileEntityAdapter<TUseCase, TEntity>, AssetBookSaverBase
    where TUseCase : IUseCase
    where TEntity : EntityBase, IRow
{
    #region [Fields]

    EntityBase _useCaseEntity;

    protected readonly Dictionary<string, List<TEntity>> relatedEntitiesByName = new Dictionary<string, List<TEntity>>();

    /// <summary>
    /// Backs ShouldAssignClient. It defaults to true, so the service context client is written onto
    /// each mapped row unless a subclass turns it off.
    /// </summary>
    bool _sendPropChanged = true;

    #endregion // [Fields]

    #region [Constructors]

    internal RelatedEntitySyncBase(CalvarenServiceContext context, DataCarrier db)
        : base(context)
    {
        relatedEntitiesByName.Clear();

        SetDataCarrier(db);
    }

    #endregion // [Constructors]

    #region [Public / Protected]

    protected EntityBase GetUseCaseEntity()
    {
        return _useCaseEntity;
    }

    protected void SetUseCaseEntity(EntityBase useCaseEntity)
    {
        _useCaseEntity = useCaseEntity;
    }

    protected bool ShouldAssignClient()
    {
        return _sendPropChanged;
    }

    protected void SetShouldAssignClient(bool shouldAssignClient)
    {
        _sendPropChanged = shouldAssignClient;
    }

    protected virtual string GetRelatedMasterFileName()
    {
        throw new NotImplementedException("Name of the related definition masterfile");
    }

    /// <summary>
    /// Both RetrieveValues overloads are no-op hooks for subclasses.
    /// </summary>
    public virtual void RetrieveValues(IMasterFile masterFile)
    {
    }

    public virtual void RetrieveValues(string[] relations)
    {
    }

    public virtual void SetRelations(IMasterFile entity, EntityBase modelEntity)
    {
        IRelatedMasterFile relatedEntity = null;

        // Stored first because CreateRowAndRetrieveAsEntity adds new rows under this entity.
        SetUseCaseEntity(modelEntity);

        foreach (IRelatedMasterFile item in GetRelatedMasterFiles(entity))
        {
            relatedEntity = item;

            // The flags are reset for each item so one related file's outcome does not carry over
            // to the next.
            SuppressSetModified = false;
            ValueChanged = false;
            SkipValidation = false;

            TEntity row = RetrieveRelatedEntity(relatedEntity);

            // A mapping failure is recorded as an error instead of being thrown, and the row still
            // goes through the state handling below.
            try
            {
                MapToRelatedEntity(relatedEntity, row);
            }
            catch (System.Exception fent)
            {
                GetServiceContext().AddError(fent);
            }

            // AcceptChanges clears the row's change state first, so the final state depends only
            // on the branches below. An existing row whose mapping raised no ValueChanged is left
            // unchanged.
            BeforeEntityAction(row);

            //Decide what kind of operation should take place on row.
            if (SuppressSetModified)
            {
                AddedEntityAction(row);
            }
            else if (SkipValidation && ValueChanged)
            {
                EditedEntityAction(row);
            }
        }
    }

    protected virtual IEnumerable<IRelatedMasterFile> GetRelatedMasterFiles(IMasterFile entity)
    {
        // This is a substring match: a base name of "Scale" also selects a related master file
        // named "PayScaleRel".
        return entity.RelatedMasterFiles.Where(rmf => rmf.MasterFileName.Contains(GetRelatedMasterFileName()));
    }

    protected virtual void BeforeEntityAction(TEntity row)
    {
        row.AcceptChanges();
    }

    protected virtual void EditedEntityAction(TEntity row)
    {
        row.SetModified();
        row.IsPersisted = true;
    }

    protected virtual void AddedEntityAction(TEntity row)
    {
        row.Attach();
        row.SetAdded();
    }

    protected virtual TEntity RetrieveRelatedEntity(IRelatedMasterFile relatedMF)
    {
        TempTableQuery filter = GetFilterQuery(relatedMF);
        TEntity entity = RetrieveEntityFromDataCarrier(relatedMF, filter);

        // An Insert operation always gets a fresh row, even when a matching row is already in the
        // carrier. A null lookup result also creates one. Only a found row with any other
        // operation sets SkipValidation.
        if (entity == null || relatedMF.Operation == CALVAREN.Common.Operation.Insert)
        {
            entity = CreateRowAndRetrieveAsEntity();
        }
        else
        {
            SkipValidation = true;
        }

        return entity;
    }

    protected virtual TEntity RetrieveEntityFromDataCarrier(IRelatedMasterFile relatedMF, TempTableQuery filter)
    {
        return GetDataCarrier().SelectOne<TEntity>(filter, false);
    }

    protected virtual TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMF)
    {
        throw new System.NotImplementedException("Specify how we filter this inside the DC");
    }

    protected virtual void MapToRelatedEntity(IRelatedMasterFile entityToMapFrom, TEntity entityToMapTo)
    {
        if (ShouldAssignClient())
        {
            entityToMapTo.SetValue("client", GetServiceContext().Client);
        }

        MapEntityFromMasterFile(entityToMapTo, entityToMapFrom);
    }

    protected virtual TEntity CreateRowAndRetrieveAsEntity()
    {
        // Set before the row is added so SetRelations treats the result as new and calls
        // AddedEntityAction.
        SuppressSetModified = true;

        IRow row = UseCaseAddRow(GetUseCaseEntity());

        // TEntity needs a public constructor that takes the added row. Activator throws if no such
        // constructor exists.
        return (TEntity)Activator.CreateInstance(typeof(TEntity), new object[] { row });
    }

    #endregion // [Public / Protected]
}
