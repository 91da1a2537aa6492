/*
 * Reports an incorrect percentage on a relation with the given attribute. As with the other
 * messages here, the id is passed to SetIdNumber before it is written.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidRelPercentageException : CalvarenExceptionBase
    {
        public InvalidRelPercentageException(string id, string mfName, string relatedAttribute)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". The relation with the attribute: \"" + relatedAttribute + "\" the value for the percentage is not correct. Please change it or leave it with the default value";
        }
    }
}
