using System;

namespace CALVAREN.Common.Context.Structure
{
    /// <summary>
    /// One relation of an attribute to a related attribute, as defined in aglrelation.
    /// </summary>
    [Serializable]
    public sealed class RelationStructure
    {
        public string Attribute;
        public bool Mandatory;
        public bool AllowWildcard;
        public bool AllowPercentage;
        public bool AllowDuplicates;
        public string PeriodId;
        public bool AllowValue;
    }
}
