using System;
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Writer
{
    /// <summary>
    /// Writes the ids that a save gave to new records back into the loaded workbook.
    /// </summary>
    [Implement("CALVAREN.Writer.Implementation.ExcelUpdater", "CALVAREN.Writer")]
    public interface IExcelUpdater : IDisposable
    {
        byte[] UpdateMasterFileIds(byte[] excelBytes, IMasterFile definition, List<SaveUpdateResult> result);
    }
}
