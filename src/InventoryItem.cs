/*
 * Makes one inventory slot cycle through the item templates on each activation. Activate moves to
 * the next template after the one held that the data reports as available and that no other slot
 * holds, and falls back to an empty hand after the last template. Slot 0 also gates the others,
 * unlocking them only while it holds "suitcase" and clearing them otherwise. Icon falls back to
 * "icon_hand" while the slot is empty.
 */
using UnityEngine;

public class InventoryItem : DecisionCharacter
{
	private Item _item;
	[SerializeField]
	private string _itemName = string.Empty;
	/// <summary>
	/// Starts true, so a slot ignores activation until LockItem(false) is called.
	/// </summary>
	private bool _locked = true;
	
	protected override void Start() {
        _destroyOnWrongData = false;
		base.Start();
	}
	
	protected override void Update() {
	}
	
	public void Clear() {
        ItemObject = null;
		_itemName = string.Empty;
	}
	
    public override void Reset() {
        LockItem(true);
        Clear();
        base.Reset();
    }
    
    public void LockItem(bool lockItem) {
        _locked = lockItem;
    }
    
    protected override bool Activate() {
        Item oldItem = ItemObject;
        if(InventoryItemDisabled)
            return false;
        Item[] templates = SurvivalControl.TheItemManager.Templates;
        // With no item held, the scan considers templates from the first; otherwise it skips up to
        // and including the template named _itemName and considers only the ones after it.
        bool select = _item == null;
        for(int i = 0; i < templates.Length; ++i) {
            if(select) {
                bool available = true;
                if(SurvivalControl.Data.IsAvailable(templates[i].SurvivalName)) {
                    for(int j = 0; j < SurvivalControl.TheSurvivalGUI.InventoryItems.Length; ++j) {
                        if(SurvivalControl.TheSurvivalGUI.InventoryItems[j] != this) {
                            if(SurvivalControl.TheSurvivalGUI.InventoryItems[j].ItemName == templates[i].SurvivalName) {
                                available = false;
                                break;
                            }
                        }
                    }
                    if(available) {
    			        _itemName = templates[i].SurvivalName;
                        ItemObject = SurvivalControl.Data.GetAvailableItem(_itemName);
    			        break;
                    }
                }
            }
            else if(templates[i].SurvivalName == _itemName)
                select = true;
            // Reached only when the last template was not chosen, so the slot empties. For
            // example, with templates A, B, C, holding B and C unavailable, the slot ends with no
            // item and the next activation starts again from A. An empty template array changes
            // nothing.
            if(i + 1 >= templates.Length) {
                _itemName = string.Empty;
                ItemObject = null;
            }
        }
        if(SurvivalControl.TheSurvivalGUI.InventoryItems[0] == this) {
            bool showKeys = _itemName == "suitcase";
            
            for(int j = 1; j < SurvivalControl.TheSurvivalGUI.InventoryItems.Length; ++j) {
                if(SurvivalControl.TheSurvivalGUI.InventoryItems[j] != this) {
                    SurvivalControl.TheSurvivalGUI.InventoryItems[j].LockItem(!showKeys);
                    if(!showKeys)
                        SurvivalControl.TheSurvivalGUI.InventoryItems[j].Clear();
                }
            }
        }
        // Compares references, so the sound plays only when the held item actually changed.
        if(oldItem != ItemObject)
            GlobalTools.PlaySound ("DiaryConfirm", false);
        return _active;
    }
	
	public string Icon {
		get {
			if(_item != null) {
				return _item.IconName;
			}
			return "icon_hand";
		}
	}
    
    public string ItemName {
        get { return _itemName; }
        set { _itemName = value; }
    }
    
    public Item ItemObject {
        get { return _item; }
        set { _item = value; }
    }
    
    public bool InventoryItemDisabled {
        get { return _locked; }
    }
}
