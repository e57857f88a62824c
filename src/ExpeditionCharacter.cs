/// <summary>
/// Lets the player pick a character for an expedition and drives the inventory slots that go with
/// that choice. Activate toggles on the opposite of _active. Choosing records _char as the event
/// manager's LastExpeditionChar, turns every inventory slot on and unlocks only slot 0. Deselecting
/// clears the inventory of the recorded LastExpeditionChar, then empties, turns off and locks every
/// slot, and clears the record. Both paths then show the expedition panel with the new state.
/// Refresh leaves the control turned off, and a tired character counts as disabled.
/// </summary>
public class ExpeditionCharacter : DecisionCharacter
{
	protected override void Start() {
		base.Start();
	}
	
	protected override void Update() {
	}
	
	public override void Reset() {
        base.Reset();
	}
	
	public override void Refresh() {
        base.Refresh();
        TurnOff(false);
	}
    
    protected override bool Activate() {
        if (_char == null)
            return false;
        if (DecisionCharDisabled)
            return false;
        bool act = !_active;
        if (act) {
            SurvivalControl.TheEventManager.LastExpeditionChar = _char;
            TurnOn();
            for (int i = 0; i < SurvivalControl.TheSurvivalGUI.InventoryItems.Length; ++i) {
                SurvivalControl.TheSurvivalGUI.InventoryItems[i].TurnOn(false);
                if (i == 0)
                    SurvivalControl.TheSurvivalGUI.InventoryItems[i].LockItem(false);
            }
        }
        else {
            SurvivalControl.TheEventManager.LastExpeditionChar.ClearInventory();
            SurvivalControl.TheEventManager.LastExpeditionChar = null;
            TurnOff();
            for (int i = 0; i < SurvivalControl.TheSurvivalGUI.InventoryItems.Length; ++i) {
                SurvivalControl.TheSurvivalGUI.InventoryItems[i].Clear();
                SurvivalControl.TheSurvivalGUI.InventoryItems[i].TurnOff(false);
                SurvivalControl.TheSurvivalGUI.InventoryItems[i].LockItem(true);
            }
        }
        SurvivalControl.TheSurvivalGUI.ShowEventExpeditionPanel(true, act, _char);
        return act;
    }
    
    public override bool DecisionCharDisabled {
        get {
            return base.DecisionCharDisabled || (_char != null && _char.Tired);
        }
    }
}
