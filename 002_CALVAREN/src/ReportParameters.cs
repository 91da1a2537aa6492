/*
 * Holds six generically typed report parameters that cannot change after construction, with
 * equality, hashing and text form all based on those six values rather than on the reference.
 * Equals and GetHashCode visit the fields in the same order with EqualityComparer<T>.Default, so
 * two instances holding equal values are equal and hash alike, which lets them act as dictionary
 * keys or set members.
 */
using System;
using System.Collections.Generic;

internal sealed class ReportParameters<TMandatory, TRule, TSection, TSectionName, TStatus, TTab>
{
    private readonly TMandatory _mandatory;
    private readonly TRule _rule;
    private readonly TSection _section;
    private readonly TSectionName _sectionName;
    private readonly TStatus _status;
    private readonly TTab _tab;

    public ReportParameters(TMandatory mandatory, TRule rule, TSection section, TSectionName sectionName, TStatus status, TTab tab)
    {
        _mandatory = mandatory;
        _rule = rule;
        _section = section;
        _sectionName = sectionName;
        _status = status;
        _tab = tab;
    }

    /// <summary>
    /// Each property returns its constructor argument unchanged; the names differ in casing and are
    /// used as written.
    /// </summary>
    public TMandatory mandatory => this._mandatory;
    public TRule Rule => this._rule;
    public TSection section => this._section;
    public TSectionName sectionName => this._sectionName;
    public TStatus status => this._status;
    public TTab Tab => this._tab;

    public override bool Equals(object obj)
    {
        // The as cast yields null for a null argument or any other type, including a
        // ReportParameters with different type arguments, so those compare unequal.
        var other = obj as ReportParameters<TMandatory, TRule, TSection, TSectionName, TStatus, TTab>;
        // A shared reference is equal at once, without comparing fields.
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        return other != null
            && EqualityComparer<TMandatory>.Default.Equals(_mandatory, other._mandatory)
            && EqualityComparer<TRule>.Default.Equals(_rule, other._rule)
            && EqualityComparer<TSection>.Default.Equals(_section, other._section)
            && EqualityComparer<TSectionName>.Default.Equals(_sectionName, other._sectionName)
            && EqualityComparer<TStatus>.Default.Equals(_status, other._status)
            && EqualityComparer<TTab>.Default.Equals(_tab, other._tab);
    }

    public override int GetHashCode()
    {
        // unchecked lets the multiplications wrap around instead of throwing inside a checked
        // context.
        unchecked
        {
            int hash = 758977755;
            // Each step adds one field's hash and then multiplies, so field order matters and
            // swapping two values usually changes the result; a null field contributes 0.
            hash = (hash + EqualityComparer<TMandatory>.Default.GetHashCode(_mandatory)) * -1521134295;
            hash = (hash + EqualityComparer<TRule>.Default.GetHashCode(_rule)) * -1521134295;
            hash = (hash + EqualityComparer<TSection>.Default.GetHashCode(_section)) * -1521134295;
            hash = (hash + EqualityComparer<TSectionName>.Default.GetHashCode(_sectionName)) * -1521134295;
            hash = (hash + EqualityComparer<TStatus>.Default.GetHashCode(_status)) * -1521134295;
            // The last field is added without a final multiplication.
            return hash + EqualityComparer<TTab>.Default.GetHashCode(_tab);
        }
    }

    public override string ToString()
    {
        // Doubled braces print literal braces, and a null field prints as empty text, e.g. "{
        // mandatory = 1, rule = , ... }".
        return string.Format((IFormatProvider)null,
            "{{ mandatory = {0}, rule = {1}, section = {2}, sectionName = {3}, status = {4}, tab = {5} }}",
            new object[]
            {
                _mandatory != null ? _mandatory.ToString() : null,
                _rule != null ? _rule.ToString() : null,
                _section != null ? _section.ToString() : null,
                _sectionName != null ? _sectionName.ToString() : null,
                _status != null ? _status.ToString() : null,
                _tab != null ? _tab.ToString() : null
            });
    }
}
