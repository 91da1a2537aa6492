/*
 * Flags AP and AR rows that have no ExtInvRef, setting HasError and logging one report entry for
 * each.
 */
using System.Linq;
using CALVAREN.Common.Exceptions.Types.Transaction;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader.Validation.Transaction;

internal sealed class ExtInvRefValidator
{
	public static void ValidateExtInvRef(IRelatedMasterFile[] relMasterFiles)
	{
		// Unlike the Apar check, rows are not skipped for earlier field errors, and rows with any
		// other TransType are never flagged.
		IRelatedMasterFile[] array = relMasterFiles.Where((IRelatedMasterFile relMasterFile) => (((IMasterFileBase)relMasterFile).GetFieldValue("TransType") == "AP" || ((IMasterFileBase)relMasterFile).GetFieldValue("TransType") == "AR") && string.IsNullOrEmpty(((IMasterFileBase)relMasterFile).GetFieldValue("ExtInvRef"))).ToArray();
		foreach (IRelatedMasterFile item in array)
		{
			item.HasError = true;
			Logger.Instance.LogToReport(new MissingExtInvRefException(((IMasterFileBase)item).GetFieldValue("SequenceNo"), ((IMasterFileBase)item).GetFieldValue("TransType")));
		}
	}
}
