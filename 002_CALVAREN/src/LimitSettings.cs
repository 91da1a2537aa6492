/*
 * Holds five integer limits with fixed starting values, each read and written through its own
 * get/set pair with no range checks, and compares instances by value. Equality and hashing both
 * read all five limits through the getters, so instances with equal limits are equal and hash
 * alike. Changing a limit on an object already used as a hash key changes its hash.
 */
using System;

internal sealed class LimitSettings : IEquatable<LimitSettings>
{
    private int primaryLimit = 255;
    private int secondaryLimit = 12;
    private int tertiaryLimit = 96;
    private int quaternaryLimit = 10;
    private int quinaryLimit = 4;

    public int GetPrimaryLimit() => this.primaryLimit;

    public void SetPrimaryLimit(int value)
    {
        this.primaryLimit = value;
    }

    public int GetSecondaryLimit() => this.secondaryLimit;

    public void SetSecondaryLimit(int value)
    {
        this.secondaryLimit = value;
    }

    public int GetTertiaryLimit() => this.tertiaryLimit;

    public void SetTertiaryLimit(int value)
    {
        this.tertiaryLimit = value;
    }

    public int GetQuaternaryLimit() => this.quaternaryLimit;

    public void SetQuaternaryLimit(int value)
    {
        this.quaternaryLimit = value;
    }

    public int GetQuinaryLimit() => this.quinaryLimit;

    public void SetQuinaryLimit(int value)
    {
        this.quinaryLimit = value;
    }

    /// <summary>
    /// Returns one shared static instance on every call, so a setter called on it changes the
    /// limits seen by every other caller of GetDefault.
    /// </summary>
    public static LimitSettings GetDefault() => DefaultInstance;

    private static readonly LimitSettings DefaultInstance = new LimitSettings();

    /// <summary>
    /// A non-LimitSettings argument becomes null through the as cast, so the result is false.
    /// </summary>
    public override bool Equals(object other) => AreEqual(this, other as LimitSettings);

    public bool Equals(LimitSettings other) => AreEqual(this, other);

    public static bool AreEqual(LimitSettings left, LimitSettings right)
    {
        // Same reference, including both null, is equal without reading any limit.
        if ((object)left == (object)right)
        {
            return true;
        }
        // Exactly one side is null here, since both null was caught above.
        if (left == null || right == null)
        {
            return false;
        }
        return left.GetPrimaryLimit() == right.GetPrimaryLimit()
            && left.GetSecondaryLimit() == right.GetSecondaryLimit()
            && left.GetTertiaryLimit() == right.GetTertiaryLimit()
            && left.GetQuaternaryLimit() == right.GetQuaternaryLimit()
            && left.GetQuinaryLimit() == right.GetQuinaryLimit();
    }

    public override int GetHashCode()
    {
        // Unchecked lets the multiplications wrap on overflow instead of throwing in a checked
        // build.
        unchecked
        {
            int hash = -8832819;
            hash = (hash + this.GetPrimaryLimit().GetHashCode()) * -1521134295;
            hash = (hash + this.GetSecondaryLimit().GetHashCode()) * -1521134295;
            hash = (hash + this.GetTertiaryLimit().GetHashCode()) * -1521134295;
            hash = (hash + this.GetQuaternaryLimit().GetHashCode()) * -1521134295;
            // The last limit is added without a further multiply.
            hash = hash + this.GetQuinaryLimit().GetHashCode();
            return hash;
        }
    }
}
