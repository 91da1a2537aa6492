namespace CALVAREN.Common.CommonStructures
{
    /// <summary>
    /// The comparison of a filter row (Filter.Operator); the filter grid shows them and the
    /// query builder turns them into SQL.
    /// </summary>
    public enum SqlOperator
    {
        Equal,
        NotEqual,
        Like,
        NotLike,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        Between,
        NotBetween,
        InList,
        NotInList,
        Empty,
        NotEmpty,
        True,
        False
    }
}
