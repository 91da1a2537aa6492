/*
 * Filters UI fields down to the visible ones that are either mandatory or selected.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Writer.Helper
{
    internal static class WriterHelper
    {
        internal static List<T> GetActiveFields<T>(IEnumerable<T> fields) where T : IUiField
        {
            // Hidden overrides both flags, so a hidden mandatory field is still dropped.
            return fields
                .Where(f => (f.Mandatory.IsMandatory() || f.IsSelected) && !f.Hidden)
                .ToList();
        }
    }
}
