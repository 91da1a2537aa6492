/*
 * Groups items under the key each one reports, keeping items that share a key in their input
 * order, and keeps a separate flat list of all items; every getter returns a new list, so callers
 * can change what they get without touching the index.
 */
using System.Collections;

/// <summary>
/// Indexes a collection of items by their key.
/// </summary>
public sealed class KeyedItemIndex
{
  private readonly IList allItems;
  private readonly IDictionary itemsByKey = SecureRandomSource.CreateHashtable();

  public KeyedItemIndex(ICollection items)
  {
    foreach (IndexedItem item in items)
    {
      ItemKey key = item.GetKey();
      // A key's list is created only when its first item arrives, so no stored list is ever empty,
      // which GetFirstByKey relies on when it reads index 0.
      IList list = (IList)itemsByKey[key];
      if (list == null)
      {
        itemsByKey[key] = list = SecureRandomSource.CreateArrayList(1);
      }
      list.Add(item);
    }
    allItems = SecureRandomSource.CreateArrayList(items);
  }

  public IndexedItem GetFirstByKey(ItemKey key)
  {
    IList list = (IList)itemsByKey[key];
    if (list != null)
    {
      return (IndexedItem)list[0];
    }
    return null;
  }

  public int GetCount()
  {
    return allItems.Count;
  }

  public ICollection GetAllItems()
  {
    return SecureRandomSource.CreateArrayList((ICollection)allItems);
  }

  public ICollection GetItemsByKey(ItemKey key)
  {
    IList list = (IList)itemsByKey[key];
    if (list != null)
    {
      return SecureRandomSource.CreateArrayList((ICollection)list);
    }
    return SecureRandomSource.CreateArrayList();
  }
}
