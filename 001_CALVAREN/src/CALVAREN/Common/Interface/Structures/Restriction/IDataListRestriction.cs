/*
 * Declares a restriction whose values come from a data list described by assembly, type and
 * argument strings, plus a database field and table name.
 */
namespace CALVAREN.Common.Interface.Structures.Restriction
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.Restriction.DataListRestriction", "CALVAREN.Internal")]
    public interface IDataListRestriction : IRestrictionBase
    {
        string Assembly { get; set; }
        string Type { get; set; }
        string Arguments { get; set; }
        string DbField { get; set; }
        string TableName { get; set; }
    }
}
