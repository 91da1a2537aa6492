/*
 * Reports an id that has no relation for the given attribute. The attribute text is quoted exactly
 * as passed.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class MandatoryRelValueException : CalvarenExceptionBase
    {
        public MandatoryRelValueException(string id, string attribute)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", must have a relation with the attribute \"" + attribute + "\".";
        }
    }
}
