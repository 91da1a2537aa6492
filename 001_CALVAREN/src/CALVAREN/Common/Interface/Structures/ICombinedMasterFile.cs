/*
 * Describes a group of master files handled as one, with its display name, the versions it is
 * compatible with, and links between master files.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Common.Interface.Structures
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.CombinedMasterFile", "CALVAREN.Internal")]
    public interface ICombinedMasterFile
    {
        string CombinedMasterFileName { get; set; }
        string DisplayName { get; set; }
        List<IMasterFile> MasterFiles { get; set; }
        /// <summary>
        /// Links is keyed by a string; the lookup methods below take parent and child master file
        /// names.
        /// </summary>
        Dictionary<string, List<MasterFileLink>> Links { get; set; }
        IEnumerable<Version> CompatibleVersions { get; set; }
        IEnumerable<IMasterFile> GetLinkedMasterFiles(string parentMasterFile);
        MasterFileLink GetLinkedStructure(string parentMasterFile, string childMasterFile);
    }
}
