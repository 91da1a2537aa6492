/*
 * Reports a value that is not allowed for a field in a sheet.
 */
using CALVAREN.Common.Exceptions.Base;
using System;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidValueException : CalvarenExceptionBase
    {
        public InvalidValueException(string id, string mfName, string fieldName, string value)
        {
            SetIdNumber(ref id);

            // Null or empty values are shown as "(empty)", so the message never prints a bare pair
            // of quotes.
            if (String.IsNullOrEmpty(value))
                value = "(empty)";

            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid value: \"" + value + "\" for field: \"" + fieldName + "\".";
        }
    }
}
