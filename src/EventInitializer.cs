using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[Serializable()]
public class EventInitializer
{	
	public EventInitializer(){}

	[SerializeField()]
	private EEventInitializer _initializerType;

	[SerializeField()]
	private string[] _parameters;

	static SurvivalControl _survivalControl = null;
	static SurvivalControl SurvivalControl {
		get {
			// Cache the SurvivalControl reference.
			if (!_survivalControl) {
				_survivalControl = GlobalTools.GetController<SurvivalControl>();
				if (_survivalControl) {
					_survivalControl.onDestroy += () => {
						_survivalControl = null;
					};
				}
			}
			return _survivalControl;
		}
	}

	public void Run(SurvivalEvent e)
	{
		switch(_initializerType)
		{
		case EEventInitializer.TRADE_BARTER:
			this.RunTradeBarter(e);
			break;
		}
	}
	
	private EventEffect AddEffect(SurvivalEvent e, bool success)
	{
		return e.AddEffect(success ? e.SuccessEffects : e.FailEffects);
	}

	/// <summary>
	/// Adds input to event descriptions.
	/// </summary>
	/// <param name="e">E.</param>
	/// <param name="input">Input.</param>
	/// <param name="append">If set to <c>true</c>, the input will be placed into a new description, otherwise it will be appended to an existing description.</param>
	private void GenerateDescription(SurvivalEvent e, string input, bool affectAll = true, bool append = false)
	{
		// When descriptions exist and append is false, the text is added to each existing
		// description, or only the first when affectAll is false.
		if(e.Descriptions.Count == 0 || append)
		{
			e.Descriptions.Add(input);
		}
		else
		{
			for(int s=0; s < e.Descriptions.Count; s++)
			{
				string newDescription = Settings.Data.LocalizationManager.GetValue(e.Descriptions[s]) + input;
				e.Descriptions[s] = newDescription;
				if(!affectAll)
					break;
			}
		}
	}

	public EEventInitializer InitializerType { get { return _initializerType; } }

	#region INITIALIZER FUNCTIONS
	private bool RunTradeBarter(SurvivalEvent e)
	{

		// Needs a count, a format key, and at least one candidate item name; otherwise nothing is
		// added to the event.
		if(_parameters.Length < 3)
			return false;
		
		int quantity = int.Parse(_parameters[0]);
		string localizedFormat = Settings.Data.LocalizationManager.GetValue(_parameters[1]);
		ItemManager itemManager = SurvivalControl.TheItemManager;
		GameSessionData sessionData = SurvivalControl.Data;
		
		//Check for the rest of the _parameters.
		List<Item> items = new List<Item>(_parameters.Length-1);
		// Candidates start at index 2; names with no item template are dropped, so the pool can be
		// smaller than the parameter list.
		for(int i=2; i < _parameters.Length; i++)
		{
			Item template = itemManager.GetItemTemplate(_parameters[i]);
			if(template != null)
				items.Add(template);
		}
		//Do all calculations.

		StringBuilder descriptionBuilder = new StringBuilder();
		bool forceWater=false;
		for(int i=0; i < quantity && items.Count > 0; i++)
		{
			//First item must be available to player.
			int lootIndex = UnityEngine.Random.Range(0,items.Count);
			int firstIndex = lootIndex;
			// Starts at a random slot and walks forward, wrapping at the end, to find an item the
			// session does not already have available.
			while(sessionData.IsAvailable(items[lootIndex].SurvivalName))
			{
				lootIndex++;
				if(lootIndex >= items.Count) // End of the list, jump to beginning.
					lootIndex = 0;
				// Back at the starting slot means every remaining candidate is already available,
				// so this trade becomes water and no later trade is made.
				if(lootIndex == firstIndex) // Out of items
				{
					// Stop the loop, and force a water trade.
					quantity = i;
					forceWater = true;
					lootIndex = -1;
					break;
				}
			}
			Item playerItem = null;
			if(forceWater)
			{
				playerItem = itemManager.GetItemTemplate("water");
				lootIndex = -1;
			}
			else
				playerItem = items[lootIndex];
			// Removing the chosen reward keeps it from also being picked as the item to give up.
			if(lootIndex >= 0)
				items.RemoveAt(lootIndex);
			// With no item left to give up, no trade is made.
			if(items.Count == 0)
				break;
			
			//Second Item can be anything.
			int offerIndex = UnityEngine.Random.Range(0,items.Count);
			Item offerItem = items[offerIndex];
			items.RemoveAt(offerIndex);
			
			
			e.AddItem(offerItem); //DO NOT remove item from event - we don't want this item to be usable.
			
			EventEffect effect = e.AddEffect(e.SuccessEffects);
			if(playerItem.SurvivalName == "water")
			{
				effect.Action = EEventEffectAction.ADD_WATER;
				effect.Value = 1;
			}
			else
			{
				effect.Action = EEventEffectAction.ADD_ITEM;
				effect.Target = playerItem.SurvivalName;
			}
			
			// The grant only fires if the offered item was used in the event.
			EventCondition condition = effect.AddCondition();
			condition.ConditionType = EEventCondition.WAS_ITEM_USED;
			condition.Target = offerItem.SurvivalName;

			// The format string gets the reward icon as {0} and the offered item's icon as {1};
			// each trade's text is appended in order.
			descriptionBuilder.AppendFormat(localizedFormat, playerItem.IconName, offerItem.IconName);
		}
		
		if(descriptionBuilder.Length > 0)
			GenerateDescription(e, descriptionBuilder.ToString());
		
		return true;
		
	}
	#endregion
}
