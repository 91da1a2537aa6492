/*
 * Reports overlapping date ranges for one attribute value under a value reference. The value
 * reference takes the place of the id and passes through SetIdNumber.
 */
using CALVAREN.Common.Exceptions.Base;
using System;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class RateOverlappedDateException : CalvarenExceptionBase
    {
        public RateOverlappedDateException(string valueReference, string attribute, string attributeValue)
        {
            SetIdNumber(ref valueReference);
            ExcMessage = "Value reference: " + valueReference + ", Attribute: " + attribute + ", Attribute value " + attributeValue + ". Have overlapped dates.";
            
        }
    }
}
