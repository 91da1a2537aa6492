/*
 * Reports a personnel record whose supplier id differs from its personnel id while a parameter
 * requires them to be equal. Here the sheet name is the first parameter, and only personnelId
 * passes through SetIdNumber.
 */
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class PersonnelInvalidSupplierException : CalvarenExceptionBase
    {
        public PersonnelInvalidSupplierException(string mfName, string personnelId, string supplierId) 
        {
            SetIdNumber(ref personnelId);
            ExcMessage = "Id: " + personnelId + ", Sheet: " + mfName + ". The personnel: \"" + personnelId + "\" has a supplier id value: \"" + supplierId + "\". As the parameter HS_EQUAL_ID is active, personnel id and supplier id fields must be equal";
        }
    }
}
