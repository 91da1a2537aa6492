/*
 * Describes a field value that could not be read as its expected type. The first constructor picks
 * one of two messages by the expected type. Dates quote the date format configured in the
 * settings, and every other type names the expected and given types through GetObjectTypeString.
 * The second constructor reports a date whose year is not accepted.
 */
using CALVAREN.Common.Exceptions.Base;
using System;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class InvalidFormatException : CalvarenExceptionBase
    {
        public InvalidFormatException(string id, string mfName, string fieldName, Type expectedType, Type givenType, string value)
        {
            SetIdNumber(ref id);

            // Only DateTime gets the date wording, and givenType is not used there. The format
            // description comes from casting the settings value to DateFormat.
            if (expectedType == typeof(DateTime))
            {
                ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid format in field \"" + fieldName + "\". The type of this field is a date in \"" + ((DateFormat)SettingsManager.GetSettings().DateFormat).DescriptionAttr() + "\" format. Also, cell format must be \"Text\" in Excel (" + value + ")";
                return;
            }
            else
            {
                ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid format in field \"" + fieldName + "\". The type of this field is \"" + GetObjectTypeString(expectedType.Name) + "\", but it received a type: \"" + GetObjectTypeString(givenType.Name) + "\" (" + value + ")";
                return;
            }
        }
        
        /// <summary>
        /// The year is only written into the text. The 1900–2099 bounds quoted in the message are
        /// not checked here.
        /// </summary>
        public InvalidFormatException(string id, string mfName, string fieldName, int year)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Invalid date in field \"" + fieldName + "\". " + string.Format("The year must be between 1900 and 2099 and your year is \"{0}\"", year);
        }

        /// <summary>
        /// Maps a Type.Name to user-facing wording. For example, typeof(int).Name is "Int32" and
        /// becomes "Numeric without decimals (.)", while a name with no case, such as "Decimal", is
        /// returned unchanged.
        /// </summary>
        private static string GetObjectTypeString(string input)
        {
            switch (input)
            {
                case "DateTime":
                    return "Date";
                case "Int32":
                    return "Numeric without decimals (.)";
                case "Float":
                case "Double":
                    return "Numeric with decimals (.)";
                case "String":
                    return "Alphanumeric";
                default:
                    return input;
            }
        }
    }
}
