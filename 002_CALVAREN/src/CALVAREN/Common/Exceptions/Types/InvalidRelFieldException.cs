/*
 * Rejects a value entered in a field that the named relation attribute does not accept, and asks
 * the user to leave the default. The id passes through SetIdNumber first.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidRelFieldException : CalvarenExceptionBase
    {
        public InvalidRelFieldException(string id, string mfName, string relatedAttribute, string fieldName)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". The relation with the attribute: \"" + relatedAttribute + "\" does not accept values for the field: \"" + fieldName + "\". Please leave it with the default value";
        }
    }
}
