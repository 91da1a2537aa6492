/*
 * A record related to a master file. ParentMasterFile links back, and Mandatory marks a required
 * relation.
 */
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures
{
    [Implement("CALVAREN.Internal.Implementation.RelatedMasterFile", "CALVAREN.Internal")]
    public interface IRelatedMasterFile : IMasterFileBase
    {
        IMasterFile ParentMasterFile { get; set; }
        bool Mandatory { get; set; }
    }
}
