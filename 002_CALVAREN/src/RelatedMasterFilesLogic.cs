/*
 * Finds related invoice rows whose TransType, AparType and AparId values do not fit together. It
 * marks each of them HasError and logs one InvalidAparException per row to the report, carrying
 * its sequence number and the three field values.
 */
using System.Linq;

using CALVAREN.Common.Log;
using CALVAREN.Common.Exceptions.Types.Transaction;
using CALVAREN.Definition.Structures;

internal sealed class RelatedMasterFilesLogic
{
    public static void ValidateInvAparRelation(IRelatedMasterFile[] invAparEntities)
    {
        // ToArray collects the matches before any row is changed, so setting HasError cannot
        // change which rows the filter returns.
        foreach (var invoice in invAparEntities.Where(x => HasInvAparError(x)).ToArray())
        {
            invoice.HasError = true;
            Logger.Instance.LogToReport(new InvalidAparException(
                invoice.GetFieldValue("SequenceNo"),
                invoice.GetFieldValue("AparId"),
                invoice.GetFieldValue("AparType"),
                invoice.GetFieldValue("TransType")));
        }
    }

    /// <summary>
    /// A row with a field error on any of the three fields is never flagged here. For example, GL
    /// with AparType P is flagged, and so is AP with AparType R or with an empty AparId; types
    /// other than GL, AP and AR are never flagged.
    /// </summary>
    private static bool HasInvAparError(IRelatedMasterFile invoice) =>
        !invoice.FieldHasError("TransType") &&
        !invoice.FieldHasError("AparType") &&
        !invoice.FieldHasError("AparId") &&

        ((invoice.GetFieldValue("TransType") == "GL" &&
                !string.IsNullOrEmpty(invoice.GetFieldValue("AparType")) &&
                (invoice.GetFieldValue("AparType") == "P" ||
                 invoice.GetFieldValue("AparType") == "R")) ||

            (invoice.GetFieldValue("TransType") == "AP" &&
                (invoice.GetFieldValue("AparType") != "P" ||
                 string.IsNullOrEmpty(invoice.GetFieldValue("AparId")))) ||

            (invoice.GetFieldValue("TransType") == "AR" &&
                (invoice.GetFieldValue("AparType") != "R" ||
                 string.IsNullOrEmpty(invoice.GetFieldValue("AparId")))));
}
