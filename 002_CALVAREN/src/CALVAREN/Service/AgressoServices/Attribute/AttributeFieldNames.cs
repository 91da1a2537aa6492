// Names of the attribute master file's fields, as AttributeService refers to them
// (nameof(...) / ToString()).
namespace CALVAREN.Definition.Interfaces
{
    /// <summary>A master file with a period range.</summary>
    internal interface IPeriodField
    {
        int PeriodFrom { get; }
        int PeriodTo { get; }
    }

    /// <summary>A master file with a description.</summary>
    internal interface IDescriptionField
    {
        string Description { get; }
    }
}

namespace CALVAREN.Utility
{
    /// <summary>Fields of the attribute value table.</summary>
    internal enum TableName
    {
        DimValue
    }

    /// <summary>Fields of the standard attribute import.</summary>
    internal enum ActStandardImportField
    {
        Language
    }
}
