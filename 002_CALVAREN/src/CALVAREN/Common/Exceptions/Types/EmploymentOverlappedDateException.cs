/*
 * Signals that an employment's dates overlap with another employment.
 */
using CALVAREN.Common.Exceptions.Base;


namespace CALVAREN.Common.Exceptions.Types
{  
	public sealed class EmploymentOverlappedDateException : CalvarenExceptionBase
	{
		/// <summary>
		/// The sequence reference is used as the Id. The excel flag chooses whether the clash is
		/// reported against the excel data or against existing UBW data, with advice on relation
		/// values.
		/// </summary>
		public EmploymentOverlappedDateException(string sequenceReference, string resourceId, string positionId, bool excel)
		{
			SetIdNumber(ref sequenceReference);
            ExcMessage = excel ?
                $"Sequence reference: {sequenceReference}, Personnel: {resourceId}, Position: {positionId}. Have overlapped dates with another employment defined in the excel. Check the excel and UBW data."
                :
                $"Sequence reference: {sequenceReference}, Personnel: {resourceId}, Position: {positionId}. Have overlapped dates with another employment defined in the UBW. Please check that Poscode has already set the relation values as these values are populated automatically by UBW. If the values are correct, avoid inserting data in the personnel relations tab";
		}

	}
}
