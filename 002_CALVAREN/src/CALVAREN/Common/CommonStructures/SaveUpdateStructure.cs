/*
 * Names one master file and keeps a list of MasterFileKeys entries for it.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.CommonStructures
{
    public class SaveUpdateStructure
    {
        private string _masterFileName = null;
        private readonly List<MasterFileKeys> _masterFileKeys = new List<MasterFileKeys>();

        public string MasterFileName
        {
            get { return _masterFileName; }
            set { _masterFileName = value; }
        }

        /// <summary>
        /// Read-only property: the list can't be replaced, but entries can be added to the returned
        /// instance.
        /// </summary>
        public List<MasterFileKeys> MasterFileKeys
        {
            get { return _masterFileKeys; }
        }
    }
}
