/*
 * Keeps a list of Item components stored in the shelter and answers queries about them by
 * SurvivalName. Items come either from a dropped list or from a search of the scene by name.
 * Duplicates are allowed, and Clear trims the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShelterInventory : MonoBehaviour
{
    List<Item> _items = new List<Item>();

    public void DropItems(List<Item> items)
    {
        for(int i=0; i<items.Count; i++)
        {
            _items.Add(items[i]);
        }
    }

    public void AddItem(string item)
    {
        // Searches all active Items in the scene and adds only the first one whose SurvivalName
        // matches; if none match, the list is unchanged.
        var items = FindObjectsOfType<Item>();

        if (items != null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].SurvivalName == item)
                {
                    _items.Add(items[i]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Zero empties the list; otherwise only the first count items are kept. For example, 5 items
    /// with count 3 removes the items at indices 3 and 4, and a count at or above the size changes
    /// nothing.
    /// </summary>
    public void Clear(int count)
    {
        if (count == 0)
            _items.Clear();
        else
        {
            var excess = _items.Count - count;

            if (excess > 0)
            {
                _items.RemoveRange(count, _items.Count - count);
            }
        }
    }

    public Item[] GetItems()
    {
        return _items.ToArray();
    }

    public int ItemCount { get { return _items.Count; } }

    public bool Contains(string itemName)
    {
        for(int i=0; i<_items.Count; i++)
        {
            if (_items[i].SurvivalName == itemName)
                return true;
        }
        return false;
    }
}
