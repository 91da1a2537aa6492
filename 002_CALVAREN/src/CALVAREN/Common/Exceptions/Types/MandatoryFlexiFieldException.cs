/*
 * Reports a missing required flexi field, naming the field and its group. This message has no
 * sheet name, only the id.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class MandatoryFlexiFieldException : CalvarenExceptionBase
    {
        public MandatoryFlexiFieldException(string id, string ffFieldName, string ffGroup)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ". Field \"" + ffFieldName + "\" in flexi field group \"" + ffGroup + "\" is mandatory";
        }
    }
}
