/*
 * Registers this object's body part data with the character manager, under its parent's name, at
 * Start, then removes the component. The controller is looked up once and cached statically, and
 * the cache is cleared when that controller is destroyed, so the next access looks it up again.
 */
using UnityEngine;

public class SurvivalCharBodyPart : MonoBehaviour 
{
    [SerializeField]
    private CharBodyPartData _data;
    private static SurvivalControl _survivalControl = null;
    
    static SurvivalControl SurvivalControl
    {
        get {
            if(!_survivalControl)
            {
                _survivalControl = GlobalTools.GetController<SurvivalControl>();
                if(_survivalControl)
                {
                    _survivalControl.onDestroy += () => { _survivalControl = null; };
                }
            }
            return _survivalControl;
        }
    }
    
    void Start() {
        _data.Handle = gameObject;
        _data.BodyPartName = gameObject.name;
		SurvivalControl.TheCharacterManager.AddBodyPart(gameObject.transform.parent.name, _data);
        Destroy(this);
    }
}
