/*
 * Toggles whether an expedition is planned: each activation flips _active, turns the control on or
 * off, and passes the new state to the event manager's PlanExpedition.
 */
using UnityEngine;

public class ExpeditionConfirm : DecisionCharacter
{
    protected override void Start() {
        _destroyOnWrongData = false;
        base.Start();
    }
    
    public override void Reset() {
        base.Reset();
    }
    
    protected override bool Activate() {
        _active = !_active;
        if(_active) {
            TurnOn();
            SurvivalControl.TheEventManager.PlanExpedition(true);
        }
        else {
            TurnOff();
            SurvivalControl.TheEventManager.PlanExpedition(false);
        }
        return _active;
    }
}
