using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace CALVAREN.Service.AgressoServices.Shared
{
    internal sealed partial class FlexiFieldService<TUseCase, TEntity>
    {
        /// <summary>
        /// A new row of the current flexi table for the master record and line number; it is
        /// saved as an insert.
        /// </summary>
        private IRow CreateFlexiRow(DataCarrier pDC, EntityBase pEntity)
        {
            var row = pDC.AddRow(FlexiTableName(), pEntity);
            row["client"] = Ctx.Client;
            row["attribute_id"] = AttributeId;
            row["dim_value"] = GetAttributeId();
            row["line_no"] = GetLineNumber();
            _isInsert = true;
            return row;
        }
    }
}
