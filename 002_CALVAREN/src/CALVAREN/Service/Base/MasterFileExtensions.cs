using System.Collections.Generic;
using System.Linq;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Common
{
    internal static class MasterFileExtensions
    {
        /// <summary>The first master file of the batch, or null when it is empty.</summary>
        internal static IMasterFile FirstMasterFile(this IEnumerable<IMasterFile> masterFiles)
        {
            return masterFiles?.FirstOrDefault();
        }
    }
}
