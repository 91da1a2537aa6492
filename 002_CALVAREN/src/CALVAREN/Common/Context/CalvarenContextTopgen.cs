/*
 * Holds two process-wide flags that any code can set; both start false.
 */
using Agresso.Server.Foundation;

namespace CALVAREN.Common.Context
{
    public sealed class CalvarenContextTopgen
    {
        public static bool ProceedIfAttributeHasWfAndAutoNumbering { get; set; }

        public static bool ProceedIfExcelVersionIsDifferent { get; set; }
    }
}
