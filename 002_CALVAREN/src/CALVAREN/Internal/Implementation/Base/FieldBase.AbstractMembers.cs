using CALVAREN.Definition.Structures;

namespace CALVAREN.Internal.Implementation.Base;

/// <summary>
/// The members each kind of field (Field, FlexiField) gives itself.
/// </summary>
internal abstract partial class FieldBase
{
    public abstract bool IsRelatedIdOrMainIdField();

    public abstract IField ShallowClone();
}
