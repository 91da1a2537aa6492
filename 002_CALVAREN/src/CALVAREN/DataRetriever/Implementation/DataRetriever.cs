/*
 * Loads master file records for a UI master file. It looks up the master file definition by name
 * and attribute, reads a data set through the data set handler with the given filters, and turns
 * that data set into master file objects.
 */
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Log;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.DataRetriever.Handlers;

using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.DataRetriever.Implementation;

public sealed class DataRetriever : IDataRetriever
{
    private readonly IDefinition _definition = Factory.CreateObject<IDefinition>();

    public IEnumerable<Definition.Structures.IMasterFile> RetrieveData(IUiMasterFile masterFile, Filter[] filters, string attribute = null)
    {
        // Without filters nothing is queried and an empty sequence is returned.
        if (filters == null || filters.Any() == false)
            return [];
        
        var masterFileDefinition = _definition.GetMasterFileDefinition(masterFile.MasterFileName, masterFile.Attribute);
        
        Logger.Instance.LogVerbose("Retrieving dataset");
        using (var dataSet = DataSetHandler.RetrieveDataSetFromAgresso(masterFileDefinition, masterFile, filters))
        {
            Logger.Instance.LogVerbose("Extracting dataset");
            return MasterFileDataLoader.LoadMasterFiles(masterFileDefinition, dataSet);
        }
    }
}
