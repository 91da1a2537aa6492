namespace CALVAREN.Service.AgressoServices.Base
{
    using System;
    using System.Linq;
    using Agresso.Foundation;
    using Agresso.Meta;
    using Agresso.Types;
    using CALVAREN.Common;
    using CALVAREN.Definition.Structures;
    using CALVAREN.Service.AgressoServices.Base.Interface;
    using CALVAREN.Service.Base;

    /// <summary>
    /// Extension of <see cref="BaseService{TInput,TEntity}"/> to be used where retrieval of related Agresso Entities should occur on the Use Case instead of directly on the passed Data Carrier.
    /// </summary>
    /// <typeparam name="TUseCase"><see cref="IUseCase"/> to query.</typeparam>
    /// <typeparam name="TEntity">Type of <see cref="IRelatedMasterFile"/> the relation service should process.</typeparam>
    internal abstract partial class BaseSingleRelationService<TUseCase, TEntity> : BaseService<TUseCase, TEntity>, IRelationService
        where TUseCase : IUseCase
        where TEntity : EntityBase, IRow
    {
        /// <summary>
        /// Held between calls so CreateRowAndRetrieveAsEntity can add the new row under the parent
        /// given to SetRelations.
        /// </summary>
        private EntityBase currentParentEntity;

        internal BaseSingleRelationService(CalvarenServiceContext calvarenContext, DataCarrier calvarenDataCarrier)
            : base(calvarenContext)
        {
            this.CalvarenDataCarrier = calvarenDataCarrier;
        }

        /// <summary>
        /// Gets or sets the current parent that child data relates to.
        /// </summary>
        protected EntityBase CurrentParentEntity
        {
            get => this.currentParentEntity;
            set => this.currentParentEntity = value;
        }

        /// <inheritdoc />
        public virtual void RetrieveValues(IMasterFile parentMasterFile)
        {
        }

        /// <inheritdoc />
        public virtual void RetrieveValues([JetBrains.Annotations.NotNull] string[] dataRows)
        {
        }

        /// <inheritdoc />
        public virtual void SetRelations(
            [JetBrains.Annotations.NotNull] IMasterFile masterFile,
            EntityBase internalChangeManagerEntity)
        {
            // This service only processes single relates for a primary use case
            this.CurrentParentEntity = internalChangeManagerEntity;
            // Counts by substring, so any related master file whose name contains
            // RelatedMasterFileName is included; more than one match records an error and maps
            // nothing for this course.
            if (masterFile.RelatedMasterFiles.Count(x => x.MasterFileName.Contains(this.RelatedMasterFileName)) > 1)
            {
                this.Ctx.AddError("Id: " + masterFile.Id + ". Cannot declare more than 1 " + this.RelatedMasterFileName);
                return;
            }

            // SingleOrDefault cannot throw here because the count check above already returned on
            // two or more matches.
            var mf = masterFile
                .RelatedMasterFiles
                .SingleOrDefault(x => x.MasterFileName.Contains(this.RelatedMasterFileName));

            // No matching related master file means the course has no link of this type and
            // nothing is created or changed.
            if (mf != null)
            {
                var entity = this.RetrieveRelatedEntity(mf, internalChangeManagerEntity);
                // Only mapping failures are caught and recorded on the context; a failure in
                // RetrieveRelatedEntity propagates to the caller.
                try
                {
                    this.MapToRelatedEntity(mf, entity);
                }
                catch (Exception ex)
                {
                    this.Ctx.AddError(ex);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="TempTableQuery"/> used to identify the correct <see cref="TEntity"/> to use.
        /// </summary>
        /// <param name="mf">MF to use as reference.</param>
        /// <returns><see cref="TempTableQuery"/> that is now.</returns>
        protected virtual TempTableQuery GetFilterQuery(IRelatedMasterFile mf)
        {
            // Derived services must override this, or every lookup of an existing related row
            // fails with this exception.
            throw new NotImplementedException("Specify how we filter this inside the DC");
        }

        /// <summary>
        /// Gets the existing or new <see cref="TEntity"/> to use.
        /// </summary>
        /// <param name="mf">Used to filter <see cref="TEntity"/>.</param>
        /// <param name="entity">Parent entity to create a new row for.</param>
        /// <returns>Existing <see cref="TEntity"/>, otherwise a new row is created.</returns>
        protected virtual TEntity RetrieveRelatedEntity(IRelatedMasterFile mf, EntityBase entity)
        {
            var rtq = this.GetFilterQuery(mf);
            var rel = this.CalvarenDataCarrier.SelectOne<TEntity>(rtq, false);

            // An Insert operation always gets a new row even when a matching one exists, so only
            // Update-style operations reuse existing rows.
            if (rel == null || mf.Operation == Operation.Insert)
            {
                rel = this.CreateRowAndRetrieveAsEntity();
            }
            else
            {
                // RowExists and RowAdded are flags on the service, so they record the outcome for
                // the most recent master file processed.
                this.RowExists = true;
            }

            return rel;
        }

        /// <summary>
        /// Creates a new Agresso <see cref="TEntity"/>.
        /// </summary>
        /// <returns>New <see cref="TEntity"/>.</returns>
        protected virtual TEntity CreateRowAndRetrieveAsEntity()
        {
            this.RowAdded = true;
            var rel = this.UseCaseAddRow(this.CurrentParentEntity);

            // TEntity must expose a public constructor taking the row returned by UseCaseAddRow,
            // or Activator throws at runtime.
            return (TEntity)Activator.CreateInstance(typeof(TEntity), rel);
        }

        /// <summary>
        /// Maps the Master File to the related Agresso <see cref="TEntity"/>.
        /// </summary>
        /// <param name="mf">The <see cref="IRelatedMasterFile"/> to use for mapping.</param>
        /// <param name="relatedEntity">The <see cref="EntityBase"/> to map to.</param>
        protected virtual void MapToRelatedEntity(IRelatedMasterFile mf, TEntity relatedEntity)
        {
            // Client is set before the generic field mapping, so a mapped field named client would
            // overwrite it.
            relatedEntity.SetValue("client", this.Ctx.Client);
            this.MapEntityFromMasterFile(relatedEntity, mf);
        }
    }
}
