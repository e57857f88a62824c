/*
 * Represents one character row on the rations screen, with food, water and medkit slot buttons.
 * Toggling a slot asks RationManager to plan or release consumption, stores the amount per slot
 * and refreshes the ration panel totals. A nonzero stored amount is what FoodRationed and
 * WaterRationed report. Reset turns those amounts into days-since-food and days-since-water
 * counters. The medkit goes to a single target held in RationManager.
 */
using UnityEngine;

public class RationsCharacter : DecisionCharacter
{
    [SerializeField]
    private dfButton _waterSlot;
    [SerializeField]
    private dfButton _foodSlot;
    [SerializeField]
    private dfButton _medkitSlot;
    
    /// <summary>
    /// A nonzero value means this character is rationed for that resource; the stored amount is
    /// given back when the slot is toggled off.
    /// </summary>
    private float _currentFoodConsumption;
    private float _currentWaterConsumption;
	
	protected override void Start() {
		base.Start();
	}
	
	protected override void Update() {
	}
	
	public override void Refresh() {
        base.Refresh();
		TurnOn(false);
		// Passing plan false only dims the buttons and keeps the stored amounts, without touching
		// RationManager.
		ActivateRation(false, true, false);
		ActivateRation(false, false, false);
        DeactivateMedkit();
        _foodSlot.IsVisible = !DecisionCharDisabled;
        _waterSlot.IsVisible = !DecisionCharDisabled;
        // The medkit slot shows only for a hurt or sick character who is present.
        _medkitSlot.IsVisible = !DecisionCharDisabled && (_char.Hurt || _char.Sick) && !_char.AwayOnExpedition && !_char.Gone;
	}
	
    public override void Reset() {
        _active = false;
        
        // Each counter returns to 0 if that ration was given and otherwise grows by one;
        // DaysSinceFood 2 with no food becomes 3. Away, dead or gone characters keep their
        // counters.
        if(!_char.AwayOnExpedition && !_char.Dead && !_char.Gone) {
            if(!FoodRationed)
                _char.DaysSinceFood++;
            else
                _char.DaysSinceFood = 0;

            if(!WaterRationed)
                _char.DaysSinceWater++;
            else
                _char.DaysSinceWater = 0;
        }
        // Cleared only after the counters above have read FoodRationed and WaterRationed.
        _currentFoodConsumption = 0;
        _currentWaterConsumption = 0;
    }
    
    /// <summary>
    /// These overrides change only the opacity of _img and may play a sound.
    /// </summary>
    public override void TurnOn(bool playSound = true) {
        _img.Opacity = _activeOpacity;
        if(playSound)
            GlobalTools.PlaySound ("DiaryConfirm", false);
    }
    
    public override void TurnOff(bool playSound = true) {
        _img.Opacity = _inactiveOpacity;
        if(playSound)
            GlobalTools.PlaySound ("DiaryConfirm", false);
    }
    
    public void ActivateMedkit() {
        if(_medkitSlot.IsVisible)
            _medkitSlot.Opacity = _activeOpacity;
    }
    
    public void DeactivateMedkit() {
        if(_medkitSlot.IsVisible)
            _medkitSlot.Opacity = _inactiveOpacity;
    }
	
	public bool ActivateRation(bool activate, bool isFood, bool plan = true) {
        bool res = false;
        if(_char != null && !_char.AwayOnExpedition && !_char.Dead) {
    	    RationManager ration = SurvivalControl.TheRationManager;
            dfButton button = isFood ? _foodSlot : _waterSlot;
    		if(activate) {
    			// When planning, the amount comes from RationManager; otherwise the stored amount
    			// is reused to restore the display. A zero amount leaves the slot off and the
    			// result false.
    			float consumption = plan ? ration.PlanConsumption(1, isFood, true) : (isFood ? _currentFoodConsumption : _currentWaterConsumption);
    			if(!Mathf.Approximately(consumption, 0)) {
                    res = true;
    				button.Opacity = _activeOpacity;
                    if(isFood)
                        _currentFoodConsumption = consumption;
                    else
                        _currentWaterConsumption = consumption;
    			}
    		}
    		else {
    			if(plan)
                    res = ration.PlanConsumption(isFood ? -_currentFoodConsumption : 0, isFood ? 0 : -_currentWaterConsumption);
    			button.Opacity = _inactiveOpacity;
                if(isFood)
                    _currentFoodConsumption = plan ? 0f : _currentFoodConsumption;
                else
                    _currentWaterConsumption = plan ? 0f : _currentWaterConsumption;
    		}
            SurvivalControl.TheSurvivalGUI.ShowRationPanel(true, ration.FoodWithConsumption, ration.WaterWithConsumption);
        }
        return res;
	}
    
    public void DoActivateFull()
    {
        var foodRationed = FoodRationed;
        var waterRationed = WaterRationed;
        // toggleFood is false only when food is rationed and water is not, and toggleWater the
        // reverse. So both slots fill unless both are already filled, in which case both are
        // cleared.
        var toggleFood = foodRationed && waterRationed || (!foodRationed && !waterRationed) || !foodRationed;
        var toggleWater = foodRationed && waterRationed || (!foodRationed && !waterRationed) || !waterRationed;
        if (toggleFood)
            toggleFood = ActivateRation(!foodRationed, true);
        if (toggleWater)
            toggleWater = ActivateRation(!waterRationed, false);
        // One sound plays for the pair instead of one per slot.
        if (toggleFood || toggleWater) {
            GlobalTools.PlaySound ("DiaryConfirm", false);
        }
    }

    /// <summary>
    /// These variants toggle a slot the same way as DoActivateFood and DoActivateWater, but play no
    /// sound.
    /// </summary>
    public void DoActivateFoodSilent()
    {
        var isActive = FoodRationed;
        ActivateRation(!isActive, true);
    }
    
    public void DoActivateWaterSilent()
    {
        var isActive = WaterRationed;
        ActivateRation(!isActive, false);
    }
    
    public void DoActivateFood()
    {
        var isActive = FoodRationed;
        if(ActivateRation(!isActive, true))
            GlobalTools.PlaySound ("DiaryConfirm", false);
    }
    
    public void DoActivateWater()
    {
        var isActive = WaterRationed;
        if(ActivateRation(!isActive, false))
            GlobalTools.PlaySound ("DiaryConfirm", false);
    }
    
    public void DoActivateMedkit() {
        if(SurvivalControl.Data.GetAvailableItem("firstaid") != null) {
            // Nothing changes while no first-aid item is available or once a first-aid item is
            // recorded as the last item used.
            bool used = SurvivalControl.TheEventManager.LastItemUsed != null && SurvivalControl.TheEventManager.LastItemUsed.SurvivalName == "firstaid";
            if(!used) {
            	bool activate = true;
                RationManager ration = SurvivalControl.TheRationManager;
            	// Clicking the current target clears it. Otherwise the single target moves to this
            	// character, and every ration row is refreshed afterwards.
            	if(ration.MedkitTarget != null && ration.MedkitTarget == _char) {
                    ration.MedkitTarget = null;
            	    DeactivateMedkit();
            	    activate = false;
            	}
            	if(activate) {
                    ration.MedkitTarget = _char;
            	    ActivateMedkit();
            	}
                GlobalTools.PlaySound ("DiaryConfirm", false);
                SurvivalControl.TheSurvivalGUI.RefreshRationCharacters();
            }
        }
    }
    
    public bool FoodRationed {
        get { return !Mathf.Approximately(_currentFoodConsumption, 0f); }
    }
    
    public bool WaterRationed {
        get { return !Mathf.Approximately(_currentWaterConsumption, 0f); }
    }
    
    /// <summary>
    /// Clicks on the row itself change nothing; the slot buttons act through the DoActivate
    /// methods.
    /// </summary>
    protected override bool Activate() {
        return false;
    }
}
