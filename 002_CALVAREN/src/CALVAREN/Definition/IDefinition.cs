using CALVAREN.Common;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Definition
{
    /// <summary>
    /// Master-file definitions read from the embedded definition resources.
    /// </summary>
    [Implement("CALVAREN.Definition.Implementation.Definition", "CALVAREN.Definition")]
    public interface IDefinition
    {
        bool MasterFileExists(string masterFileName);
        IMasterFile GetMasterFileDefinition(string masterFileName, string attribute = null);
    }
}
