using System.ComponentModel;

namespace CALVAREN.Common
{
    /// <summary>
    /// What a record of an import file does in the ERP. Related files and flexi groups take it from
    /// their parent; null means not yet known.
    /// </summary>
    public enum Operation
    {
        Insert,
        Update
    }

    /// <summary>
    /// The load type chosen in the settings (stored as an int, default InsertUpdate): which
    /// operations a load may carry out. InsertUpdate filters nothing.
    /// </summary>
    public enum CalvarenOperation
    {
        Insert,
        Update,
        InsertUpdate
    }

    /// <summary>
    /// When a field must have a value: never, always, only when the record is inserted.
    /// Yes marks a field the user cannot unselect.
    /// </summary>
    public enum Mandatory
    {
        Never,
        Always,
        InsertionOnly,
        Yes
    }

    /// <summary>
    /// The date format setting (stored as an int, default 0).
    /// </summary>
    public enum DateFormat
    {
        [Description("DD/MM/YYYY")]
        DayMonthYear,
        [Description("MM/DD/YYYY")]
        MonthDayYear
    }

    /// <summary>
    /// The ERP's database provider, cast from the provider number that the system information
    /// carries.
    /// </summary>
    public enum DbProvider
    {
        MsSqlServer,
        Oracle
    }

    /// <summary>
    /// Operators of a retrieve filter.
    /// </summary>
    public enum SqlOperator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        Like,
        NotLike,
        Between,
        NotBetween,
        InList,
        NotInList,
        True,
        False,
        Empty,
        NotEmpty
    }

    /// <summary>
    /// Menu access rights; the value is the letter the ERP stores in the user's access string.
    /// </summary>
    public enum AccessFlags
    {
        Create = 'C',
        Read = 'R',
        Update = 'U'
    }
}
