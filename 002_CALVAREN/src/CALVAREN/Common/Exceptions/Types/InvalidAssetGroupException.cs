/*
 * Reports an asset group that must be related to a given base attribute.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
	public sealed class InvalidAssetGroupException : CalvarenExceptionBase
	{
		public InvalidAssetGroupException(string id, string mfName, string assetGroup, string baseAsetGroup)
		{
			SetIdNumber(ref id);
			ExcMessage = $"Id: {id}, Sheet: {mfName}. Invalid Asset group \"" + assetGroup + "\". This asset group must be related with the attribute: " +
	        "\"" + baseAsetGroup + "\"";
		}

	}
}
