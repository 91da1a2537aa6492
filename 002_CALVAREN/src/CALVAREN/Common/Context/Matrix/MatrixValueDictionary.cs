/*
 * Caches matrix definitions by integer key. AddValuesFromService loads the definition for a key
 * from CALVARENService, using the current session's client, and adds it to the shared Dictionary.
 */
using CALVAREN.Common.Context.Structure;
using CALVAREN.Service;

namespace CALVAREN.Common.Context.Matrix
{
    public class MatrixValueDictionary : CachedDictionary<int, MatrixStructure>
    {
        /// <summary>
        /// Each dictionary instance creates its own service object when it is constructed and keeps
        /// it for all later loads.
        /// </summary>
        private readonly CALVARENService _matrixValuesService = new CALVARENService();

        public MatrixValueDictionary()
        {
        }

        public MatrixValueDictionary(System.Collections.Generic.IDictionary<int, MatrixStructure> dictionary)
            : base(dictionary)
        {
        }

        protected override void AddValuesFromService(int key)
        {
            // The client is read from the current session at load time, but the cache key is only
            // the integer, so an entry stays tied to whichever client first loaded it.
            Dictionary.Add(key, _matrixValuesService.GetMatrixDefinition(Agresso.Interface.CommonExtension.CurrentContext.Session.Client, key));
        }
    }
}
