/*
 * Imports document archive master files with case save; no select or filter query is given, so
 * HandleMasterFile only sets each master file's relations on a fresh row loader.
 */
using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.DocArchive;
using Agresso.Meta;
using CALVAREN.Definition.Structures;

internal sealed class DocumentArchiveImporter : MasterFileImporter<IDocArchive, DocumentEntity>
{
	protected internal override EntityQuery GetSelectQuery() => null;

	protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile) => null;

	protected override bool UseCaseSave() => true;

	internal override void HandleMasterFile(int index, IMasterFile masterFile)
	{
		CreateRowLoader().SetRelations(masterFile, null);
	}
}
