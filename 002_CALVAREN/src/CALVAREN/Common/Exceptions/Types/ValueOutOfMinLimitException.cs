using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    /// <summary>
    /// Raised when a numeric field is below its allowed minimum.
    /// </summary>
    public sealed class ValueOutOfMinLimitException : CalvarenExceptionBase
    {
        public ValueOutOfMinLimitException(string id, string mfName, string displayName, double value, int minValue)
        {
            SetIdNumber(ref id);
            this.ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid Value in field \"" + displayName + "\". " + string.Format("Minimum is: \"{0}\" Current value is: \"{1}\"", minValue, value);
        }
    }
}
