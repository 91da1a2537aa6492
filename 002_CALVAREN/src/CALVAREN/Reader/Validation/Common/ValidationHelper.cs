using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Reader.Validation.Common
{
    #region ValidationHelper (Class)
    /// <summary>
    /// Common helpers for masterfile validation.
    /// </summary>
    internal sealed class ValidationHelper
    {
        #region Methods (1) 

        /// <summary>
        /// Sets error to all masterfiles flag where masterfiles are not yet valued.
        /// </summary>
        /// <param name="masterFiles">The array of master files where is included the related file.</param>
        internal static void SetErrorToAllMasterfiles(IEnumerable<IMasterFile> masterFiles)
        {
            // ToList copies the sequence first so each masterfile is flagged once; an empty
            // sequence flags nothing. Existing HasError values are overwritten with true, never
            // cleared.
            masterFiles.ToList().ForEach(
                delegate(IMasterFile masterFile) 
                { 
                    masterFile.HasError = true; 
                });
        }
        #endregion Methods 
    }
    #endregion ValidationHelper (Class)
}
