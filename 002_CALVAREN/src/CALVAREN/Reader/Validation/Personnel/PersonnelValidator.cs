/*
 * Reports inserted personnel master files whose Id differs from their SupplierId field, but only
 * while the HS_EQUAL_ID parameter exists with its Flag set. A mismatch is logged to the report
 * only. HasError is left unchanged, so the records continue through processing.
 */
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using System.Linq;

namespace CALVAREN.Reader.Validation.Personnel
{
    #region PersonnelValidator (Class)
    /// <summary>
    /// Validates personnel masterfiles.
    /// </summary>
    internal sealed class PersonnelValidator
    {
        #region Methods (1) 
        /// <summary>
        /// Validates the HS_EQUAL Masterfile Parameter
        /// </summary>
        /// <param name="masterFiles">The master files.</param>
        internal static void ValidateHsEqualParameter(IMasterFile[] masterFiles)
        {
            // A missing parameter or a cleared Flag makes the whole method do nothing.
            if (CalvarenContext.Parameters.TryGetValue("HS_EQUAL_ID", out var parameter) && parameter.Flag)
            {
                IMasterFile personnelRecord = null;
                // Only records with Operation.Insert are compared; updates and other operations
                // are skipped.
                foreach (IMasterFile masterfile in masterFiles.Where(masterFile => masterFile.Operation == Operation.Insert))
                {
                    personnelRecord = masterfile;
                    string newSupplierId = masterfile.GetFieldValue("SupplierId");
                    // The comparison is an ordinal string test. A missing SupplierId, returned as
                    // null or empty, differs from any non-empty Id and is reported.
                    if (personnelRecord.Id != newSupplierId)
                    {
                        Logger.Instance.LogToReport(new PersonnelInvalidSupplierException(personnelRecord.DisplayName, personnelRecord.Id, newSupplierId));
                    }
                }
            }
        }
        #endregion Methods 
    }
    #endregion PersonnelValidator (Class)
}
