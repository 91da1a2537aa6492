/*
 * Flags every master file in the given sequence as erroneous by setting HasError on each one.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Definition.Structures;

internal sealed class MasterFileErrorMarker
{
    internal static void MarkAllWithError(IEnumerable<IMasterFile> masterFiles)
    {
        masterFiles.ToList().ForEach(masterFile => masterFile.HasError = true);
    }
}
