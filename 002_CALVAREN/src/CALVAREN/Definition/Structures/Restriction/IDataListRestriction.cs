/*
 * A restriction described by assembly and type names given as strings, with an argument string,
 * plus a database field name and a table name.
 */
using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Definition.Structures.Restriction
{
    [Implement("CALVAREN.Internal.Implementation.Restriction.DataListRestriction", "CALVAREN.Internal")]
    public interface IDataListRestriction : IRestrictionBase
    {
        string Assembly { get; set; }
        string Type { get; set; }
        string Arguments { get; set; }
        string DbField { get; set; }
        string TableName { get; set; }
    }
}
