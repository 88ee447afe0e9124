/*
 * Keeps up to capacity objects keyed by Guid in a list ordered from the most recently put entry to
 * the least, and evicts from the end. Put, Get and Remove share one lock. Only Put reorders
 * entries, so Get does not refresh an entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MostRecentlyUsedCache
{
    int capacity;
    List<CacheEntry> entries;
	object syncRoot = new object();

    public MostRecentlyUsedCache(int capacity)
    {
        entries = new List<CacheEntry>();
        this.capacity = capacity;
    }

    public void Put(Object item, Guid itemId)
    {
		lock (syncRoot) {
			int index = -1;
			for (int i = 0; i < entries.Count(); i++)
			{
				if (entries[i].ItemID == itemId)
				{
					index = i;
					break;
				}
			}

			CacheEntry entry;
			// A new id is inserted at the front, while an existing id is moved to the front and
			// its item is replaced, so ids never repeat.
			if (index == -1)
			{
				entry = new CacheEntry();
				entry.ItemID = itemId;
				entries.Insert(0, entry);
			}
			else
			{
				entry = entries[index];
                if (index > 0)
                {
                    entries.RemoveAt(index);
                    entries.Insert(0, entry);
                }
			}
			entry.Item = item;

			// With capacity 2 and entries A, B, putting C gives C, A, B, and then B is dropped; a
			// capacity of 0 empties the list.
			if (entries.Count > capacity)
			{
				entries.RemoveRange(capacity, entries.Count - capacity);
			}
		}
    }

    public Object Get(Guid itemId)
    {
		lock (syncRoot) {
			for (int i = 0; i < entries.Count(); i++)
			{
				if (entries[i].ItemID == itemId)
				{
					return entries[i].Item;
				}
			}
			return null;
		}
    }

    public void Remove(Guid itemId)
    {
        lock (syncRoot)
        {
            entries.RemoveAll(entry => entry.ItemID == itemId);
        }
    }

    class CacheEntry
    {
        Guid itemId;
        Object item;

        public Guid ItemID
        {
            get { return itemId; }
            set { itemId = value; }
        }

        public Object Item
        {
            get { return item; }
            set { item = value; }
        }
    }
}
