/*
 * Returns a new list of the UI fields that are mandatory or selected; a hidden field is always
 * excluded.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Definition.Structures.UI;

internal static class UiFieldHelper
{
    internal static List<T> GetRequiredVisibleFields<T>(IEnumerable<T> fields)
            where T : IUiField => fields
        .Where(field =>
            (field.Mandatory.IsMandatory() ||
             field.IsSelected) &&
            !field.Hidden).ToList();
}
