/*
 * Declares an asynchronous, disposable Excel writer that saves either a combined master file or a
 * single master file to a workbook at a path, with optional help tab and workbook protection, and
 * a progress event.
 */
using System;
using System.Threading.Tasks;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Interface.Structures.UI;

namespace CALVAREN.Common.Interface
{
    [CALVARENComponent("CALVAREN.Writer.Implementation.ExcelWriter", "CALVAREN.Writer")]
    public interface IExcelWriter : IDisposable
    {
        Task Write(IUiCombinedMasterFile uiCombinedMasterFile, ICombinedMasterFile combinedMasterFile, string path, bool createHelpTab, bool protectWorkbook, string workbookPassword);
        /// <summary>
        /// The single-file overload also takes extra master files to add and can add example rows;
        /// its password parameter is spelled woorkbookPassword, so named arguments must use that
        /// spelling.
        /// </summary>
        Task Write(IUiMasterFile uiMasterFile, IMasterFile masterFile, IMasterFile[] masterFilesToAdd, string path, bool addExampleRows, bool createHelpTab, bool protectWorkbook, string woorkbookPassword);
        event EventHandler<ProgressEventArgs> ProgressEvt;
    }
}
