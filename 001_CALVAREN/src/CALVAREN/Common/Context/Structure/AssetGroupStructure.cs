/*
 * Serializable pairing of an asset group with its base attribute.
 */
using System;

namespace CALVAREN.Common.Context.Structure
{
    [Serializable]
    public class AssetGroupStructure
    {
        public string AssetGroup { get; set; }
        public string BaseAttribute { get; set; }
    }
}
