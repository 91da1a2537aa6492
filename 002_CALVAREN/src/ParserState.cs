/*
 * Holds an integer stack value that can be copied from another value of kind 23 or cloned into a
 * new instance, with the tag carried along in both cases.
 */
using System;

internal sealed class ParserState : ThrowingAccessor
{
    private int value;

    public int
    GetValue() =>
        value;

    public void
    SetValue(int value) =>
        this.value = value;

    public override StackValue Assign(StackValue other)
    {
        SetTag(other.GetTag());
        // Only kind 23 is cast to ParserState and its integer copied, and any other kind throws.
        if (other.GetKind() == 23)
        {
            SetValue(((ParserState)other).GetValue());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override StackValue Clone()
    {
        ParserState result = new ParserState();
        result.SetValue(value);
        result.SetTag(GetTag());
        return result;
    }
}
