/*
 * Reports inserted personnel master files whose id differs from their SupplierId field, but only
 * when the HS_EQUAL_ID parameter exists and its flag is set. Mismatches are only logged to the
 * report: HasError is left untouched, and updates are not checked.
 */
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

internal sealed class PersonnelSupplierValidator
{
    internal static void ReportInvalidSuppliers(IMasterFile[] masterFiles)
    {
        ParameterStructure parameter;
        if (CalvarenContext.Parameters.TryGetValue("HS_EQUAL_ID", out parameter) && parameter.Flag)
        {
            foreach (IMasterFile masterFile in masterFiles.Where(item => item.Operation == Operation.Insert))
            {
                string supplierId = masterFile.GetFieldValue("SupplierId");
                // String != is an ordinal comparison, so a difference in case or padding also
                // counts as a mismatch.
                if (masterFile.Id != supplierId)
                {
                    Logger.Instance.LogToReport(
                        new PersonnelInvalidSupplierException(masterFile.DisplayName, masterFile.Id, supplierId));
                }
            }
        }
    }
}
