using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

// ReSharper disable once CheckNamespace
namespace CALVAREN.Service.AgressoServices.Base
{
    /// <summary>
    /// The use-case calls of the service: an empty carrier, new rows in it, field checks and the
    /// save of the whole carrier.
    /// </summary>
    internal abstract partial class BaseService<TUseCase, TEntity>
        where TUseCase : IUseCase
        where TEntity : EntityBase, IRow
    {
        protected internal virtual void GetEmptyDataCarrier()
        {
            CalvarenDataCarrier = UseCase.GetEmpty(Client);
        }

        /// <summary>
        /// Adds a new row of the entity's table to the carrier and marks the current file's row as
        /// added, as the relation services' CreateRowAndRetrieveAsEntity do.
        /// </summary>
        protected internal virtual IRow GetNewRow()
        {
            RowAdded = true;
            return UseCase.AddRow(Client, CalvarenDataCarrier, Definition.TableName);
        }

        /// <summary>
        /// Adds a new row of the entity's table under the given parent row.
        /// </summary>
        protected virtual IRow UseCaseAddRow(EntityBase parent)
        {
            return UseCase.AddRow(Client, CalvarenDataCarrier, Definition.TableName, parent);
        }

        protected virtual bool UseCaseSave()
        {
            return UseCase.Save(CalvarenDataCarrier);
        }

        protected bool UseCaseValidateField(EntityBase entity, string propertyName)
        {
            return UseCase.ValidateField(entity, propertyName);
        }
    }
}
