/*
 * Groups the inputs for producing a workbook: the master file, filters, the accepted-values flag,
 * and optional workbook protection with its password.
 */
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Writer
{
    public class GenerateStructure
    {
        public IUiMasterFile MasterFile { get; set; }
        public Filter[] Filters { get; set; }
        public bool AcceptedValues { get; set; }
        public bool ProtectedWorkbook { get; set; }
        public string WorkBookPassword { get; set; }
    }
}
