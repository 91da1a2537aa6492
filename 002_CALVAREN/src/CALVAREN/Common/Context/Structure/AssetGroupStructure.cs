/*
 * Serializable pair of an asset group and its base attribute, both plain settable strings that
 * stay null until assigned.
 */
using System;

namespace CALVAREN.Common.Context.Structure
{
    [Serializable]
    public class AssetGroupStructure
    {
        private string _assetGroup;
        private string _baseAttribute;

        public string AssetGroup
        {
            get { return _assetGroup; }
            set { _assetGroup = value; }
        }

        public string BaseAttribute
        {
            get { return _baseAttribute; }
            set { _baseAttribute = value; }
        }
    }
}
