/*
 * Groups several master files with the versions they fit and a map from each parent master file
 * name to its links. It resolves those links by name, either to child master files or to the link
 * records themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Interface.Structures;

namespace CALVAREN.Internal.Implementation
{
    internal sealed class CombinedMasterFile : ICombinedMasterFile
    {
        public List<IMasterFile> MasterFiles { get; set; } = new List<IMasterFile>();

        public IEnumerable<Version> CompatibleVersions { get; set; } = new List<Version>();

        public Dictionary<string, List<MasterFileLink>> Links { get; set; } = new Dictionary<string, List<MasterFileLink>>();

        public string CombinedMasterFileName { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Results are yielded lazily in link order, and links whose child name matches no entry in
        /// MasterFiles are skipped. An unknown parent gives an empty sequence.
        /// </summary>
        public IEnumerable<IMasterFile> GetLinkedMasterFiles(string parentMasterFile)
        {
            if (Links.ContainsKey(parentMasterFile))
            {
                foreach (var link in Links[parentMasterFile])
                {
                    var masterFile = MasterFiles.FirstOrDefault(m => m.MasterFileName == link.ChildMasterFileName);
                    if (masterFile != null)
                        yield return masterFile;
                }
            }
        }

        /// <summary>
        /// Returns null when the parent has no links or when none of them names that child.
        /// </summary>
        public MasterFileLink GetLinkedStructure(string parentMasterFileName, string childMasterFileName)
        {
            if (Links.ContainsKey(parentMasterFileName))
                return Links[parentMasterFileName].FirstOrDefault(l => l.ChildMasterFileName == childMasterFileName);
            return null;
        }
    }
}
