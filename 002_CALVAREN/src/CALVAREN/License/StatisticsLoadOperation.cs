/*
 * Holds the figures recorded for one statistics load as a serializable operation: the source file
 * name and size, the number of records found in the Excel file, how many were actually loaded, and
 * whether loading was set to go on past errors. Its OperationType is fixed to StatisticsLoad, so
 * handlers working with StatisticsBaseOperation values can tell this kind apart.
 */
using System;

namespace CALVAREN.License
{
    /// <summary>
    /// Runtime serialization stores fields, so the five private fields below are what gets
    /// persisted, not the properties.
    /// </summary>
    [Serializable]
    internal sealed class StatisticsLoadOperation : StatisticsBaseOperation
    {
        string fileName;

        int fileSize;

        int excelRecords;

        int loadedRecords;

        bool continueOnError;

        /// <summary>
        /// Fixed per class and has no setter, so it cannot vary between instances.
        /// </summary>
        public override OperationType OperationType => OperationType.StatisticsLoad;

        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
            }
        }

        public int FileSize
        {
            get
            {
                return this.fileSize;
            }
            set
            {
                this.fileSize = value;
            }
        }

        public int ExcelRecords
        {
            get
            {
                return this.excelRecords;
            }
            set
            {
                this.excelRecords = value;
            }
        }

        public int LoadedRecords
        {
            get
            {
                return this.loadedRecords;
            }
            set
            {
                this.loadedRecords = value;
            }
        }

        public bool ContinueOnError
        {
            get
            {
                return this.continueOnError;
            }
            set
            {
                this.continueOnError = value;
            }
        }
    }
}
