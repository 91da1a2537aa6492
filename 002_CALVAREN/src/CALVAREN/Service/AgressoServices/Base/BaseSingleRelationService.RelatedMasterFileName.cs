namespace CALVAREN.Service.AgressoServices.Base
{
    using System;
    using Agresso.Foundation;
    using Agresso.Meta;
    using Agresso.Types;

    internal abstract partial class BaseSingleRelationService<TUseCase, TEntity>
    {
        /// <summary>
        /// Name of the related definition master file; subclasses must override it.
        /// </summary>
        protected virtual string RelatedMasterFileName
        {
            get => throw new NotImplementedException("Name of the related definition masterfile");
        }
    }
}
