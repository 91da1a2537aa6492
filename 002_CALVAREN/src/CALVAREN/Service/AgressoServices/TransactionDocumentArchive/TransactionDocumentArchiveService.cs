/*
 * Handles transaction document-archive master files by attaching their archive relations directly,
 * without the usual query-and-map path. Both query builders return null. HandleMasterFile hands
 * every master file to DocumentArchiveService.SetRelations whatever the action id, and saving goes
 * through the use-case path.
 */
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.DocArchive;
using Agresso.Foundation;
using Agresso.Meta;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Service.AgressoServices.TransactionDocumentArchive
{
    /// <summary>
    /// Deliver interface with Agresso.
    /// </summary>
    internal sealed class TransactionDocumentArchiveService : BaseMasterFileService<IDocArchive, DocumentEntity>
    {
        internal TransactionDocumentArchiveService(CALVAREN.Service.Base.CalvarenServiceContext ctx) : base(ctx) { }

        protected internal override EntityQuery GetSelectQuery()
        {
            // No entity lookup is built, so selecting rows is not done by this service.
            return null;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return null;
        }

        protected override bool UseCaseSave()
        {
            return true;
        }

        internal override void HandleMasterFile(int actionId, IMasterFile masterFile)
        {
            // actionId is not used. Null is passed as the second argument to SetRelations.
            DocumentArchiveService.SetRelations(masterFile, null);
        }
    }
}
