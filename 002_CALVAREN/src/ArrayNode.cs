/// <summary>
/// Wraps a System.Array as a stack value and copies one in from other stack values according to
/// their type code.
/// </summary>
internal sealed class ArrayNode : StackValue
{
    private System.Array array;

    public System.Array GetArray()
    {
        return array;
    }

    public void SetArray(System.Array array)
    {
        this.array = array;
    }

    public override object GetValue()
    {
        return GetArray();
    }

    public override void SetValue(object value)
    {
        // Non-array values fail this cast, while null is stored as is.
        SetArray(((System.Array)value));
    }

    public override StackValue Clone()
    {
        var clone = new ArrayNode();
        // The clone shares this array instance rather than copying its elements.
        clone.SetArray(this.array);
        clone.SetFlags(GetFlags());
        return clone;
    }

    public override StackValue ReadFrom(StackValue other)
    {
        // Flags are overwritten even when the switch below then throws.
        SetFlags(other.GetFlags());

        switch (other.GetTypeCode())
        {
            case 7:
                SetArray((System.Array)((ObjectNode)other).GetObject());
                break;
            case 9:
                SetArray(((ArrayNode)other).GetArray());
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }

        return this;
    }
}
