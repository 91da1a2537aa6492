/*
 * Reports an id that lacks an address of the General type, shown with its code 1. The id passes
 * through SetIdNumber first.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class MandatoryGeneralAddressException : CalvarenExceptionBase
    {
        public MandatoryGeneralAddressException(string id)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", must have a \"General\" (1) address type";
        }
    }
}
