/*
 * Reports a sheet whose relations need another sheet that is absent. No id is set, so Id stays as
 * the base class leaves it.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class MissingRelatedMasterFileException : CalvarenExceptionBase
    {
        public MissingRelatedMasterFileException(string mfName, string neededMfName)
        {
            ExcMessage = "The relations in sheet \"" + mfName + "\" needs the sheet: \"" + neededMfName + "\" to work and it does not exist";
        }
    }
}
