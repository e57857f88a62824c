/*
 * Tracks what the player carries as a weight budget, where each unit of weight fills one of four
 * preview slots. AddItem checks for duplicates and capacity, then starts one delayed preview
 * coroutine per slot. Each coroutine fires that slot's swap event, updates the slot's icon and
 * opacity fields, and raises the full notice once. ConnectToGUI binds the GUI's tweens and slot
 * bindings to this object's events by name, so it must run through Initialize before any slot is
 * previewed. Dropping into the shelter hands over the item list and clears the slots.
 */
using Assets.Scripts.GUI.Scavenge;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{
	public delegate void PlayerInventoryAction();

	private const float FULL_OPACITY = 1f;

	private const float PARTIAL_OPACITY = 0.6f;

	public bool _inventoryShown;

	public int _maxWeight;

	public string _item1;

	public string _item2;

	public string _item3;

	public string _item4;

	public float _item1Opacity;

	public float _item2Opacity;

	public float _item3Opacity;

	public float _item4Opacity;

	public string _freeSlotIcon;

	public string _blockedSlotIcon;

	private int _weight;

	/// <summary>
	/// Set once the full notice has fired, so later previews don't repeat it. Only
	/// DropEverythingToBunker clears it.
	/// </summary>
	private bool _fullReported;

	private ShelterInventory shelterInventory;

	private PlayerInteraction playerInteraction;

	private Item _lastItemAdded;

	private List<Item> _items = new List<Item>();

	private ShelterInventory ShelterInventory
	{
		get
		{
			// The Unity null check also catches a destroyed component, and in that case the
			// reference is looked up again.
			if (!shelterInventory || !shelterInventory.gameObject)
			{
				shelterInventory = GlobalTools.GetShelterInventory();
			}
			return shelterInventory;
		}
	}

	private PlayerInteraction PlayerInteraction
	{
		get
		{
			if (!playerInteraction || !playerInteraction.gameObject)
			{
				playerInteraction = GlobalTools.GetPlayerInteraction();
			}
			return playerInteraction;
		}
	}

	public event PlayerInventoryAction Item1Swap;

	public event PlayerInventoryAction Item2Swap;

	public event PlayerInventoryAction Item3Swap;

	public event PlayerInventoryAction Item4Swap;

	public event PlayerInventoryAction InvokeNoRoom;

	public event PlayerInventoryAction InvokeFull;

	public void Initialize()
	{
		ConnectToGUI();
	}

	public bool AddItem(Item item)
	{
		if (CanAddItem(item))
		{
			// ShowItem uses the current _weight as the first slot, so it must run before _weight
			// grows.
			ShowItem(item.IconName, item.Weight);
			_items.Add(item);
			_weight += item.Weight;
			_lastItemAdded = item;
			return true;
		}
		return false;
	}

	public void DropEverythingToBunker(bool reset = true)
	{
		if (ShelterInventory != null)
		{
			ShelterInventory.DropItems(_items);
			if (reset)
			{
				ResetInventory();
			}
			_fullReported = false;
		}
	}

	public bool IsInventoryEmpty()
	{
		return _weight == 0;
	}

	public bool IsInventoryFull()
	{
		// Uses >= so that an inventory already over the limit still counts as full.
		return _weight >= _maxWeight;
	}

	public void ShowGrabFull()
	{
		if (this.InvokeFull != null)
		{
			this.InvokeFull();
		}
	}

	public void ShowGrabLimit()
	{
		if (this.InvokeNoRoom != null)
		{
			this.InvokeNoRoom();
		}
	}

	private void ConnectToGUI()
	{
		_item1 = _freeSlotIcon;
		_item2 = _freeSlotIcon;
		_item3 = _freeSlotIcon;
		_item4 = _freeSlotIcon;
		_item1Opacity = FULL_OPACITY;
		_item2Opacity = FULL_OPACITY;
		_item3Opacity = FULL_OPACITY;
		_item4Opacity = FULL_OPACITY;
		Main main = Object.FindObjectOfType<Main>();
		main.NoRoomTween.EventSource = this;
		// The bindings look up events by these strings, so the strings must match the event names
		// exactly.
		main.NoRoomTween.StartEvent = "InvokeNoRoom";
		main.NoRoomTween.Bind();
		main.FullLabelTween.EventSource = this;
		main.FullLabelTween.StartEvent = "InvokeFull";
		main.FullLabelTween.Bind();
		Inventory inventory = Object.FindObjectOfType<Inventory>();
		for (int i = 0; i < inventory.Items.Count; i++)
		{
			inventory.Items[i]._dataObjectProxy.Data = this;
			inventory.Items[i]._swapEventsBinding.EventSource = this;
			// Maps GUI slot i to event Item{i+1}Swap. For example, i = 0 gives "Item1Swap".
			inventory.Items[i]._swapEventsBinding.StartEvent = $"Item{i + 1}Swap";
			inventory.Items[i]._swapEventsBinding.Bind();
		}
	}

	public void ResetInventory()
	{
		// Clears one slot per unit of weight, so this loop must run before _weight is zeroed.
		for (int i = 0; i < _weight; i++)
		{
			PlayerInventoryAction swapReport = GetSwapReport(i);
			StartCoroutine(SetItemPreview(i, _freeSlotIcon, swapReport, FULL_OPACITY));
		}
		_items.Clear();
		_weight = 0;
	}

	private bool CanAddItem(Item item)
	{
		// An item that is already held is rejected even if it would fit.
		return !_items.Contains(item) && WillItemFit(item);
	}

	public bool WillItemFit(Item item)
	{
		// With _weight 2 and _maxWeight 4, an item of weight 2 fits and one of weight 3 does not.
		return _weight + item.Weight <= _maxWeight;
	}

	private PlayerInventoryAction GetSwapReport(int index)
	{
		switch (index)
		{
		case 0:
			return this.Item1Swap;
		case 1:
			return this.Item2Swap;
		case 2:
			return this.Item3Swap;
		case 3:
			return this.Item4Swap;
		default:
			return null;
		}
	}

	private IEnumerator SetItemPreview(int index, string icon, PlayerInventoryAction swapReport, float opacity)
	{
		// The swap animation starts at once, and the slot fields change 0.75 seconds later. The
		// full check follows after another 0.75 seconds.
		swapReport();
		yield return new WaitForSeconds(0.75f);
		switch (index)
		{
		case 0:
			_item1 = icon;
			_item1Opacity = opacity;
			break;
		case 1:
			_item2 = icon;
			_item2Opacity = opacity;
			break;
		case 2:
			_item3 = icon;
			_item3Opacity = opacity;
			break;
		case 3:
			_item4 = icon;
			_item4Opacity = opacity;
			break;
		}
		yield return new WaitForSeconds(0.75f);
		if (!_fullReported && IsInventoryFull())
		{
			PlayerInteraction.DelayShowGrabLimit();
			_fullReported = true;
			ShowGrabFull();
		}
	}

	private void ShowItem(string iconName, int weight)
	{
		// A weight-3 item added at _weight 1 takes slot 1 for its icon and slots 2 and 3 as extra
		// slots.
		int slot = _weight;
		int extraSlots = weight - 1;
		StartCoroutine(SetItemPreview(slot, iconName, GetSwapReport(slot), FULL_OPACITY));
		if (extraSlots > 0)
		{
			bool noBlockedIcon = string.IsNullOrEmpty(_blockedSlotIcon);
			// Without a blocked icon, extra slots repeat the item icon at partial opacity.
			string extraIcon = ((!noBlockedIcon) ? _blockedSlotIcon : iconName);
			float opacity = ((!noBlockedIcon) ? FULL_OPACITY : PARTIAL_OPACITY);
			slot++;
			for (int i = slot; i < slot + extraSlots; i++)
			{
				StartCoroutine(SetItemPreview(i, extraIcon, GetSwapReport(i), opacity));
			}
		}
	}

	public Item LastItemAdded => _lastItemAdded;

	public bool InventoryShown
	{
		get
		{
			return _inventoryShown;
		}
		set
		{
			_inventoryShown = value;
		}
	}
}
