using CALVAREN.Common;

namespace CALVAREN.Definition.Structures
{
    /// <summary>
    /// A field of a master file or related master file.
    /// </summary>
    [Implement("CALVAREN.Internal.Implementation.Field", "CALVAREN.Internal")]
    public interface IField : IFieldBase
    {
    }
}
