/*
 * Contract for retrieving master-file records that match filters. Factory.CreateObject creates the
 * implementation named in the Implement attribute.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.DataRetriever
{
    [Implement("CALVAREN.DataRetriever.Implementation.DataRetriever", "CALVAREN.DataRetriever")]
    public interface IDataRetriever
    {
        IEnumerable<IMasterFile> RetrieveData(IUiMasterFile masterFile, Filter[] filters, string attribute = null);
    }
}
