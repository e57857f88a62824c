/*
 * Base for clickable character portraits in a decision screen. On start it fetches a character by
 * name through the survival controller. If the character is missing, it shows a disabled overlay
 * and removes itself; otherwise it hooks the day-end and day-start events. A click, throttled to
 * one per 0.25 seconds, calls the subclass's Activate, and its result becomes the active flag.
 * TurnOn and TurnOff show that state through opacity and a sound.
 */
using UnityEngine;
using Assets.Scripts.GUI.Scavenge;

public abstract class DecisionCharacter : MonoBehaviour
{
    private static SurvivalControl _survivalControl = null;
    protected static SurvivalControl SurvivalControl
    {
        get
        {
            // The cache is shared by all instances. The controller's onDestroy clears it, so a
            // later access looks the controller up again instead of returning a destroyed one.
            if (!_survivalControl)
            {
                _survivalControl = GlobalTools.GetController<SurvivalControl>();
                if (_survivalControl)
                {
                    _survivalControl.onDestroy += () => { _survivalControl = null; };
                }
            }
            return _survivalControl;
        }
    }
	

	[SerializeField] protected string _characterName = string.Empty;
    public Character DecisionChar
    {
        get { return _char; }
    }

    [SerializeField] protected float _activeOpacity = 1f;
    [SerializeField] protected float _inactiveOpacity = 0.6f;

   [SerializeField] private bool _activatable = true;
    [SerializeField] private bool _highlightable = true;

	
	[SerializeField] protected Character _char = null;
	protected bool _active = false;
	protected bool _destroyOnWrongData = true;

	protected dfSprite _img = null;
	protected float _nextInputTest = 0.0f;

    virtual protected void Start()
	{
        _char = SurvivalControl.TheCharacterManager.GetCharacter(_characterName, false);
        _img = GetComponent<dfSprite>();
        var disabledImage = _img.Find("Disabled");
        // This branch runs only when the data is missing and destruction is allowed. If an overlay
        // exists, its property binding is removed, it is made visible, and the portrait is set to
        // active opacity without a sound. Then only this script is destroyed, never the game
        // object.
        if (_destroyOnWrongData && _char == null)
        {
            if (disabledImage != null)
            {
                var boundComp = disabledImage.GetComponent<dfProxyPropertyBinding>();
                if (boundComp != null)
                {
                    Destroy(boundComp);
                }
                disabledImage.IsVisible = true;
                TurnOn(false);
            }
            Refresh();
            Destroy(this);
        }
        else
        {
            SurvivalControl.OnDayEnd += Reset;
            SurvivalControl.OnDayStart += Refresh;

            if (disabledImage != null)
            {
                var dataHider = disabledImage.GetComponent<dfDataObjectProxy>();
                // Points the overlay's data proxy at this component, so the overlay can bind to
                // this component's properties.
                dataHider.Data = this;
                dataHider.Bind();
            }
        }
	}

    virtual protected void Update()
    {
       
    }
    
    public virtual void Refresh()
    {

    }

    public virtual void Reset()
    {
        _active = false;
        TurnOff(false);
    }

    public virtual bool DecisionCharDisabled
    {
        get
        {
            // A missing character counts as disabled, as does one that is gone, dead or away on an
            // expedition.
            return _char == null || _char.Gone || _char.Dead || _char.AwayOnExpedition;
        }
    }


    protected abstract bool Activate();

    /// <summary>
    /// Ставит персонажу в соответсвие активный набут
    /// </summary>
    /// <param name="playSound">использовать ли звуковой эффект</param>
    public virtual void TurnOn(bool playSound = true)
    {
        // With _highlightable off, the opacity is never changed and only the sound can play.
        if (_highlightable)
            _img.Opacity = _activeOpacity;
        if (playSound)
           GlobalTools.PlaySound("DiaryConfirm");

    }
    /// <summary>
    /// Ставит персонажу в соответсвие не активный набут
    /// </summary>
    /// <param name="playSound">использовать ли звуковой эффект</param>
    public virtual void TurnOff(bool playSound = true)
    {
        if (_highlightable)
            _img.Opacity = _inactiveOpacity;
        if (playSound)
            GlobalTools.PlaySound("DiaryConfirm");
    }
	protected void OnMouseDown()
    {
		if (_nextInputTest < Time.time)
		{
            // to prevent multiple inputs.
			_nextInputTest = Time.time + 0.25f;
			// A non-activatable portrait still consumes the throttle window, but its active flag
			// never changes.
			if (_activatable)
				_active = Activate();
		}
	}

}
