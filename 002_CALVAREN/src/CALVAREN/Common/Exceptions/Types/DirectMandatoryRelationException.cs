/*
 * Signals that a record lacks its required direct owner relation with the named relation.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
	public sealed class DirectMandatoryRelationException : CalvarenExceptionBase
	{
		public DirectMandatoryRelationException(string id, string relationName)
		{
			SetIdNumber(ref id);
			ExcMessage = "Id: " + id + 
						 ", must have a direct (Owner) relation with \"" + relationName + "\". " +
						 "If the excel does not contain the said column, regenerate it";
		}
		
	}
}
