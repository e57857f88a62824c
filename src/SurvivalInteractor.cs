/*
 * A clickable trigger that gathers text from its SurvivalInteraction list and shows it as a
 * tooltip. On a click, Interact checks availability through the bound controls and clears both
 * builders. It then builds the header from the visible control's tooltip and the custom text, and
 * runs each interaction that can run or repeats its last result. If this interactor is
 * unavailable, the alternative interactors are tried in order until one accepts.
 */
using UnityEngine;
using System.Text;

public class SurvivalInteractor : MonoBehaviour
{
	[SerializeField]
	private dfControl[] _bindedItems = null;
	[SerializeField]
	private bool _bindedItemsChildrenTest = false;
	[SerializeField]
	private bool _alwaysAvailable = false;
	[SerializeField]
	private bool _active = true;
	[SerializeField]
	private string _customText = string.Empty;
	[SerializeField]
	private SurvivalInteraction[] _interactions = null;
	[SerializeField]
	private SurvivalInteractor[] _alternativeInteractors = null;
	[SerializeField]
	private bool _followBindedItem = false;

	/// <summary>
	/// Reused across calls: Interact empties both builders before each use, and the interactions
	/// append into them.
	/// </summary>
	private StringBuilder _headerBuilder = new StringBuilder();
	private StringBuilder _bodyBuilder = new StringBuilder();

	private dfControl _selfControl = null;

	private static SurvivalControl _survivalControl = null;
	private static SurvivalControl SurvivalControl
	{
		get
		{
			if(!_survivalControl)
			{
				_survivalControl = GlobalTools.GetController<SurvivalControl>();
				if(_survivalControl)
				{
					_survivalControl.onDestroy += ()=>
					{
						_survivalControl = null;
					};
				}
			}

			return _survivalControl;
		}
	}

	// Use this for initialization
	private void Start ()
	{
		_selfControl = GetComponent<dfControl>();
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if(_followBindedItem)
		{
			// Each frame, moves this control onto the first bound item. An empty array leaves it
			// in place.
			if(_bindedItems.Length > 0)
			{
				_selfControl.transform.position = _bindedItems[0].transform.position;
			}
		}
	}

	private void OnMouseDown()
	{
		if(!Interact())
		{
			if(_alternativeInteractors != null)
			{
				for(int i = 0; i < _alternativeInteractors.Length; i++)
				{
					if(_alternativeInteractors[i].Interact())
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// _alwaysAvailable is checked first, so it wins even when the interactor is inactive, and item
	/// then stays null. With no bound items the interactor is available. Otherwise the first
	/// visible bound item is written to item. With the children test, that item also needs a
	/// visible dfControl child, or the search moves on to the next item.
	/// </summary>
	public bool IsAvailable(ref dfControl item)
	{
		if(_alwaysAvailable)
		{
			return true;
		}

		if(!_active)
		{
			return false;
		}

		if(_bindedItems != null && _bindedItems.Length > 0)
		{
			for(int i = 0; i < _bindedItems.Length; i++)
			{
				if(_bindedItems[i].IsVisible)
				{
					item = _bindedItems[i];
					if(_bindedItemsChildrenTest)
					{
						for(int j = 0; j < _bindedItems[i].transform.childCount; j++)
						{
							Transform childTransform = _bindedItems[i].transform.GetChild(j);
							dfControl childControl = childTransform.GetComponent<dfControl>();
							if(childControl != null && childControl.IsVisible)
							{
								return true;
							}
						}
					}
					else
					{
						return true;
					}
				}
			}
		}
		else
		{
			return true;
		}

		return false;
	}

	public bool Interact()
	{
		dfControl item = null;
		if(IsAvailable(ref item))
		{
			if(_headerBuilder.Length > 0)
			{
				_headerBuilder.Remove(0, _headerBuilder.Length);
			}
			if(_bodyBuilder.Length > 0)
			{
				_bodyBuilder.Remove(0, _bodyBuilder.Length);
			}

			if(item != null && !string.IsNullOrEmpty(item.Tooltip))
			{
				// The tooltip text comes first and the custom text is appended right after it,
				// with no separator.
				_headerBuilder.Append(Settings.Data.LocalizationManager.GetValue(item.Tooltip));
			}

			if(!string.IsNullOrEmpty(_customText))
			{
				_headerBuilder.Append(Settings.Data.LocalizationManager.GetValue(_customText));
			}

			if(_interactions != null)
			{
				for(int i = 0; i < _interactions.Length; i++)
				{
					if(_interactions[i].CanRun())
					{
						_interactions[i].Run(_headerBuilder, _bodyBuilder);
					}
					else
					{
						// An interaction that cannot run repeats its stored LastResult, so the
						// tooltip keeps its text during the cooldown.
						if(!string.IsNullOrEmpty(_interactions[i].LastResult))
						{
							_bodyBuilder.Append(_interactions[i].LastResult);
						}
					}
				}
			}

			SurvivalControl.ShowTooltip(true, _headerBuilder.ToString(), _bodyBuilder.ToString());
			return true;
		}
		return false;
	}
}
