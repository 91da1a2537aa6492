/*
 * Builds a message for a flexi group whose related id points to a master file that does not exist.
 * The id passes through SetIdNumber before it is inserted.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidFlexiGroupException : CalvarenExceptionBase
    {
        public InvalidFlexiGroupException(string id, string mfName)
        {
            SetIdNumber(ref id);
            ExcMessage = "There is a flexi group in sheet \"" + mfName + "\" with RelatedId: \"" + id + "\" and said master file does not exist.";
        }
    }
}
