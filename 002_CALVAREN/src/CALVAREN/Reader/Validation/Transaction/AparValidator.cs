/*
 * Flags each row whose TransType disagrees with its AparType and AparId, setting HasError and
 * logging one report entry per flagged row.
 */
using System.Linq;
using CALVAREN.Common.Exceptions.Types.Transaction;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader.Validation.Transaction;

internal sealed class AparValidator
{
    public static void ValidateApar(IRelatedMasterFile[] relMasterFiles)
    {
        // Rows with an error on TransType, AparType or AparId are skipped. A row is flagged when
        // TransType is GL and AparType is P or R. It is also flagged when TransType is AP and
        // either AparType is not P or AparId is empty, or when TransType is AR and either AparType
        // is not R or AparId is empty. For example, AP with AparType P and no AparId is flagged.
        IRelatedMasterFile[] array = relMasterFiles.Where((IRelatedMasterFile relMasterFile) => !(relMasterFile.FieldHasError("TransType") || relMasterFile.FieldHasError("AparType") || relMasterFile.FieldHasError("AparId")) && ((((IMasterFileBase)relMasterFile).GetFieldValue("TransType") == "GL" && !string.IsNullOrEmpty(((IMasterFileBase)relMasterFile).GetFieldValue("AparType")) && (((IMasterFileBase)relMasterFile).GetFieldValue("AparType") == "P" || ((IMasterFileBase)relMasterFile).GetFieldValue("AparType") == "R")) || (((IMasterFileBase)relMasterFile).GetFieldValue("TransType") == "AP" && (((IMasterFileBase)relMasterFile).GetFieldValue("AparType") != "P" || string.IsNullOrEmpty(((IMasterFileBase)relMasterFile).GetFieldValue("AparId")))) || (((IMasterFileBase)relMasterFile).GetFieldValue("TransType") == "AR" && (((IMasterFileBase)relMasterFile).GetFieldValue("AparType") != "R" || string.IsNullOrEmpty(((IMasterFileBase)relMasterFile).GetFieldValue("AparId")))))).ToArray();
        foreach (IRelatedMasterFile item in array)
        {
            item.HasError = true;
            Logger.Instance.LogToReport(new InvalidAparException(((IMasterFileBase)item).GetFieldValue("SequenceNo"), ((IMasterFileBase)item).GetFieldValue("AparId"), ((IMasterFileBase)item).GetFieldValue("AparType"), ((IMasterFileBase)item).GetFieldValue("TransType")));
        }
    }
}
