/*
 * Read-only holder for an inventory panel's show and hide tweens and its item list, so other code
 * can play the tweens and reach each InventoryItem.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.GUI.Scavenge
{
    public class Inventory : MonoBehaviour
    {
        [SerializeField]
        dfTweenPlayableBase _show;
        [SerializeField]
        dfTweenPlayableBase _hide;
        [SerializeField]
        List<InventoryItem> _items;

        public List<InventoryItem> Items { get { return _items; } }
        public dfTweenPlayableBase Show { get { return _show; } }
        public dfTweenPlayableBase Hide { get { return _hide; } } 
    }
}
