using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    /// <summary>
    /// Raised when a numeric field is above its allowed maximum.
    /// </summary>
    public sealed class ValueOutOfMaxLimitException : CalvarenExceptionBase
    {
        public ValueOutOfMaxLimitException(string id, string mfName, string displayName, double value, int maxValue)
        {
            SetIdNumber(ref id);
            this.ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid Value in field \"" + displayName + "\". " + string.Format("Maximum is: \"{0}\" Current value is: \"{1}\"", maxValue, value);
        }
    }
}
