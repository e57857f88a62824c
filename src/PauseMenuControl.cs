/*
 * Runs the in-game pause menu: Escape or the GUI toggle freezes or resumes the game, and the menu
 * can also apply settings or exit to the main menu. Initialize binds the pause GUI's tweens to
 * this component's Pause and Unpause events, so raising those events from HandlePause drives the
 * menu's show and hide animations. The _exit flag is shared by day-end events, ExitToMenu and
 * HandlePause; once set, it blocks both further pausing and a second exit. The survival controller
 * is looked up lazily and dropped from the cache when it is destroyed.
 */
using RG_GameCamera.Input.Mobile;
using System.Collections.Generic;
using UnityEngine;

public class PauseMenuControl : MonoBehaviour
{
    /// <summary>
    /// Signature for the Pause and Unpause events; the tween bindings set up in Initialize
    /// subscribe to these events by name.
    /// </summary>
    public delegate void PauseControl();

    public event PauseControl Pause;
    public event PauseControl Unpause;

    [SerializeField]
    private GameObject _pauseGUI;
    [SerializeField]
    private GameFlow gameFlow;
    [SerializeField]
    private SurvivalControl _survivalControl;
    [SerializeField]
    private dfInputManager _inputManager;

    private bool _paused;
    private bool _canPause;

    private bool _initialized;
    /// <summary>
    /// True from the start of day end, or after ExitToMenu, until the next day starts; while set,
    /// pause toggling and exit are ignored.
    /// </summary>
    private bool _exit;
    /// <summary>
    /// Starts true so the first Update copies the stored settings into the sliders exactly once.
    /// </summary>
    private bool _updateSliders = true;
    private List<dfTweenEventBinding> _eventsCache = new List<dfTweenEventBinding>();

    private MobileControls _mobileControls;

    #region PROPERTIES

    public bool Paused { get { return _paused; } }
    public bool CanPause { get { return _canPause; } set { _canPause = value; } }
    public float VolumeMusic { get { return Settings.Data.VolumeMusic; } set { Settings.Data.VolumeMusic = value; } }
    public float VolumeSfx { get { return Settings.Data.VolumeSfx; } set { Settings.Data.VolumeSfx = value; } }
    public float Sensitivty { get { return Settings.Data.ControlModeRotationSensitivity; } set { Settings.Data.ControlModeRotationSensitivity = value; } }

    private SurvivalControl SurvivalControl
    {
        get
        {
            // Looks the controller up only when the cache is empty, and registers a handler that
            // clears the cache when it is destroyed, so a later access searches again.
            if (!_survivalControl)
            {
                _survivalControl = GlobalTools.GetController<SurvivalControl>();
                if (_survivalControl)
                    _survivalControl.onDestroy += () => _survivalControl = null;
            }
            return _survivalControl;
        }
    }
    #endregion

    #region METHODS

    private void Awake()
    {
        _exit = false;
    }

    private void Start()
    {
        RegisterPauseControl();

        // The day events can then turn the flag back on at day end, and ExitToMenu also sets it.
        _exit = false;

        if (SurvivalControl)
        {
            SurvivalControl.OnDayEndBegin += Control_OnDayEnd;
            SurvivalControl.OnDayStart += Control_OnDayStart;
        }

        if (!gameFlow)
            gameFlow = FindObjectOfType<GameFlow>();

        if (!_inputManager)
            _inputManager = FindObjectOfType<dfInputManager>();
    }

    private void OnDestroy()
    {
        if (SurvivalControl)
        {
            SurvivalControl.OnDayEndBegin -= Control_OnDayEnd;
            SurvivalControl.OnDayStart -= Control_OnDayStart;
        }
    }

    private void Control_OnDayStart() { _exit = false; }
    private void Control_OnDayEnd() { _exit = true; }

    private void Update()
    {
        // Escape works only when pausing is allowed, no exit or day end is under way, and no
        // circle fade is on screen.
        if (_canPause && Input.GetButtonUp("Escape") && !_exit && !Assets.Scripts.GUI.CircleFader.IsActive)
            HandlePause();

        if (_updateSliders)
        {
            _updateSliders = false;

            // Runs on the first Update rather than in Start, presumably so the named slider
            // objects can be found by then.
            SetSliderValue("SliderSfx", Settings.Data.VolumeSfx);
            SetSliderValue("SliderMusic", Settings.Data.VolumeMusic);
            SetSliderValue("SliderSensitivity", Settings.Data.ControlModeRotationSensitivity);
        }
    }

    private void SetSliderValue(string name, float value)
    {
        // Sliders are found by global object name; if the object or its dfSlider component is
        // missing, the value is silently skipped.
        var sliderObject = GameObject.Find(name);

        if (sliderObject != null)
        {
            var slider = sliderObject.GetComponent<dfSlider>();
            if (slider != null)
            {
                slider.Value = value;
                // Calls the change handler explicitly so that listeners on the slider react to the
                // value set from code.
                slider.OnValueChanged();
            }
        }
    }

    private void Initialize()
    {
        if (_pauseGUI != null)
        {
            _eventsCache.Clear();

            _pauseGUI.GetComponents<dfTweenEventBinding>(_eventsCache);

            for(int i=0; i<_eventsCache.Count;i++)
            {
                // Makes this component the event source; tweens named Show start on Pause and
                // tweens named Hide start on Unpause, while other tweens keep their start event.
                _eventsCache[i].EventSource = this;

                switch (_eventsCache[i].Tween.name)
                {
                    case "Show":
                            _eventsCache[i].StartEvent = "Pause";
                            break;
                    case "Hide":
                            _eventsCache[i].StartEvent = "Unpause";
                            break;
                }

                _eventsCache[i].Bind();
            }

            // Stays false when there is no pause GUI, which also keeps ButtonClick silent.
            _initialized = true;
        }
    }

    public void ExitToMenu()
    {
        if (!_exit)
        {
            // Resumes first so the time scale is restored to 1 before the fade coroutine runs.
            if (_paused) HandlePause();

            if (_inputManager)
                _inputManager.enabled = false;

            if (gameFlow != null)
                StartCoroutine(GUIHelper.DoCircleFade(false, 1f, 0f, false, true, gameFlow.ExitGame, false, null));
                    
            if (SurvivalControl != null)
            {
                SurvivalControl.ExitToMenu = true;
                SurvivalControl.Exit();
            }
            
            if (_mobileControls != null)
            {
                _mobileControls.HideGUI();
            }

            // Set last; HandlePause above would do nothing if the flag were already true.
            _exit = true;
        }
    }

    public void ButtonClick()
    {
        if (_initialized)
            GlobalTools.PlaySound("MenuSelectMinor");
    }

    private void RegisterPauseControl()
    {
        Initialize();
    }

    public void ApplySettings()
    {
        Settings.Data.SetSfxVolume();
        Settings.Data.SetMusicVolume();
        Settings.Data.ApplySettings();

        var playerMovement = FindObjectOfType<PlayerMovement>();
        if (playerMovement != null)
            playerMovement.UpdateRotationSensitivity();
    }

    public void TogglePause()
    {
        HandlePause();
    }

    public void TogglePauseOnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        HandlePause();
    }

    /// <summary>
    /// Flips between two states; each branch raises its event, toggles mobile controls, sets the
    /// time scale, updates the flag and calls PauseToggle on the sound manager.
    /// </summary>
    private void HandlePause()
    {
        if (!_exit)
        {
            if (_inputManager)
                _inputManager.enabled = _paused;

            if (_paused)
            {
                if (Unpause != null)
                    Unpause();

                if (_mobileControls != null)
                {
                    _mobileControls.ShowGUI();
                }

                Time.timeScale = 1;

                _paused = false;

                SoundManager.Instance.PauseToggle();
            }
            else
            {
                if (Pause != null)
                    Pause();

                if (_mobileControls != null)
                {
                    _mobileControls.HideGUI();
                }

                // Zero freezes scaled time, so time-based gameplay stops while the menu is shown.
                Time.timeScale = 0;

                _paused = true;

                SoundManager.Instance.PauseToggle();
            }
        }
    }

    public void SetMobileControls(MobileControls mobileControls)
    {
        _mobileControls = mobileControls;
    }
    #endregion
}
