/*
 * Reports that the attribute a workbook was built for does not exist.
 */
using CALVAREN.Common.Exceptions.Base;
using System;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class NotExistingAttributeException : CalvarenExceptionBase
    {
        public NotExistingAttributeException(string attribute)
        {
            // Id is set directly to Int32.MaxValue as text, "2147483647", without going through
            // SetIdNumber.
            Id = Int32.MaxValue.ToString();
            ExcMessage = "This excel is created for attribute: " + attribute + " and this attribute does not exist";
        }
    }
}
