using CALVAREN.Common.Context.Structure;

namespace CALVAREN.Common.Context.Matrix
{
    /// <summary>
    /// The account-rule matrices by id, each read once through the connection (the server's copy
    /// reads them through its own service).
    /// </summary>
    public class MatrixValueDictionary : CachedDictionary<int, MatrixStructure>
    {
        protected override void AddValuesFromService(int key)
        {
            Dictionary.Add(key, ServiceCaller.GetMatrixDefinition(key));
        }
    }
}
