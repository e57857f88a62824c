/*
 * Decision slot for an item instead of a character; it turns off destroy-on-missing-data, so the
 * slot survives without a character. Activate toggles the named item. Food and water are recorded
 * as planned ration consumption: selecting plans one unit and deselecting plans minus one. Only
 * one of food, water or another item stays recorded as the event manager's last used item. The
 * survival GUI's decision panel is refreshed after each toggle.
 */
using UnityEngine;
public class EventItem : DecisionCharacter
{
    private Item _item = null;
    public string ItemName { get { return _itemName; } set{_itemName = value;} }
    [SerializeField]
    private string _itemName = string.Empty;
  
    public Item DecisionItem { get { return _item; } set { _item = value; } }
    public bool DecisionItemDisabled
    {
        get
        {
            // Food or water is disabled only when the stock after planned consumption is under one
            // and that resource is neither the last picked item nor already planned. For example,
            // food 0.5 with nothing picked and no food planned makes the food slot disabled.
            bool food = _itemName == "food";
            bool water = _itemName == "water";
            bool medkit = _itemName == "firstaid";
            if(food || water)
            {
                if (food)
                {
                    var tooLittleFood = SurvivalControl.TheRationManager.FoodWithConsumption < 1;
                    var foodNotPicked = SurvivalControl.TheEventManager.LastItemUsed == null ||
                                (SurvivalControl.TheEventManager.LastItemUsed != null &&
                                 SurvivalControl.TheEventManager.LastItemUsed.SurvivalName != "food");
                    var foodNotUsed = !SurvivalControl.TheEventManager.LastItemUsedFood;
                    return tooLittleFood && foodNotPicked && foodNotUsed;
                }
                var tooLittleWater = SurvivalControl.TheRationManager.WaterWithConsumption < 1;
                var waterNotPicked = SurvivalControl.TheEventManager.LastItemUsed == null ||
                            (SurvivalControl.TheEventManager.LastItemUsed != null &&
                             SurvivalControl.TheEventManager.LastItemUsed.SurvivalName != "water");
                var waterNotUsed = !SurvivalControl.TheEventManager.LastItemUsedWater;
                return tooLittleWater && waterNotPicked && waterNotUsed;
            }
            if (medkit)
            {
				
				// First aid is also disabled while a medkit target is already set, even if a
				// medkit is available.
				return SurvivalControl.TheRationManager.MedkitTarget != null || 
					SurvivalControl.Data.GetAvailableItem(_itemName) == null;

            }
            return SurvivalControl.Data.GetAvailableItem(_itemName) == null;
            
        }
    }
    protected override bool Activate()
    {
        if (DecisionItemDisabled) { return false; }
        // The item is looked up once and then cached. Food and water may have no Item and still go
        // ahead.
        if(_item == null)
            _item = SurvivalControl.Data.GetAvailableItem(_itemName);
        bool food = _itemName == "food";
        bool water = _itemName == "water";
        if (_item != null || food || water)// if there is an item
        {
            // A click on an inactive slot selects it, and a click on an active slot deselects it.
            bool activeChange = !_active;
            if (activeChange)
            {
                // если до этого была выбрана еда или вода, а теперь выбран другой объект,
                // то отменяем запланированное для неё потребление
                if (SurvivalControl.TheEventManager.LastItemUsedFood)
                {
                    // Both flags are checked, so switching from food to water plans (-1, 0) and
                    // then (0, 1), which leaves exactly one unit of water planned.
                    if (water || _item != null)
                    {
                        SurvivalControl.TheEventManager.LastItemUsedFood = false;
                        SurvivalControl.TheRationManager.PlanConsumption(-1, 0);
                    }
                }
                if (SurvivalControl.TheEventManager.LastItemUsedWater)
                {
                    if(food || _item!=null)
                    {
                        SurvivalControl.TheEventManager.LastItemUsedWater = false;
                        SurvivalControl.TheRationManager.PlanConsumption(0, -1);
                    }
                }

                if (food)
                {
                    SurvivalControl.TheRationManager.PlanConsumption(1, 0); // show consumption
                    SurvivalControl.TheEventManager.LastItemUsedFood = true;
                }
                else if (water)
                {
                    SurvivalControl.TheRationManager.PlanConsumption(0, 1); // show consumption
                    SurvivalControl.TheEventManager.LastItemUsedWater = true;
                }
                SurvivalControl.TheEventManager.LastItemUsed = _item;
                TurnOn();
            }
            else
            {
                if (food)
                {
                    SurvivalControl.TheRationManager.PlanConsumption(-1, 0); // reset
                }
                else if (water)
                {
                    SurvivalControl.TheRationManager.PlanConsumption(0, -1); // reset
                }
                // Deselecting clears all three last-used markers, whichever resource this slot
                // held, and only deselection triggers the end-of-day check.
                SurvivalControl.TheEventManager.LastItemUsed = null;
                SurvivalControl.TheEventManager.LastItemUsedFood = false;
                SurvivalControl.TheEventManager.LastItemUsedWater = false;
                TurnOff();
                SurvivalControl.ValidateEndDay();
            }
            // The panel receives whether the slot became active, together with the item and the
            // food and water flags.
            SurvivalControl.TheSurvivalGUI.ShowEventItemDecisionPanel(true, activeChange, _item,food,water);
            return activeChange;
        }
        // With no item and neither food nor water, the click changes nothing and the current state
        // is returned.
        return _active;

    }

    override protected void Start()
    {
        // This must be set before base.Start, which reads it to decide whether to destroy the
        // component.
        _destroyOnWrongData = false;
        base.Start();
    }
    override protected void Update()
    {
    }
    override public void Reset()
    {
        base.Reset();
        
    }
    public void Clear()
    {
        // Dropping the cached item makes the next Activate look it up again by the current name.
        _item = null;
        _itemName = string.Empty;
    }
}
