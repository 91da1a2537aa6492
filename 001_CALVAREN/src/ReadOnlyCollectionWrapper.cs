/*
 * Exposes a set through the read members of UnmodifiableSet, forwarding each of them to the
 * wrapped set, so later changes to that set show through this view.
 */
using System;
using System.Collections;
using Org.BouncyCastle.Utilities.Collections;

/// <summary>
/// Read-only view on a set.
/// </summary>
public sealed class ReadOnlyCollectionWrapper : UnmodifiableSet
{
  private readonly ISet set;

  public ReadOnlyCollectionWrapper(ISet set)
  {
    // The set is kept by reference without a check, so a null set only fails once a member is
    // used.
    this.set = set;
  }

  public override bool Contains(object item)
  {
    return set.Contains(item);
  }

  public override void CopyTo(Array array, int index)
  {
    set.CopyTo(array, index);
  }

  public override int Count
  {
    get { return set.Count; }
  }

  public override IEnumerator GetEnumerator()
  {
    return set.GetEnumerator();
  }

  public override bool IsEmpty
  {
    get { return set.IsEmpty; }
  }

  public override bool IsFixedSize
  {
    get { return set.IsFixedSize; }
  }

  public override bool IsSynchronized
  {
    get { return set.IsSynchronized; }
  }

  public override object SyncRoot
  {
    get { return set.SyncRoot; }
  }
}
