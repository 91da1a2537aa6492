/*
 * Flags every AP or AR transaction record that has no ExtInvRef, and writes a missing-reference
 * entry to the report for each one.
 */
using System.Linq;
using CALVAREN.Common.Exceptions.Types.Transaction;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

internal sealed class ExtInvRefValidator
{
	public static void FlagMissingExtInvRefs(IRelatedMasterFile[] masterFiles)
	{
		// A null or empty ExtInvRef counts as missing. Records of any other transaction type are
		// never flagged.
		foreach (var a in masterFiles.Where(masterFile => (masterFile.GetFieldValue("TransType") == "AP" || masterFile.GetFieldValue("TransType") == "AR") && string.IsNullOrEmpty(masterFile.GetFieldValue("ExtInvRef")))
			.ToArray())
		{
			a.HasError = true;
			Logger.Instance.LogToReport(new MissingExtInvRefException(a.GetFieldValue("SequenceNo"), a.GetFieldValue("TransType")));
		}
	}
}
