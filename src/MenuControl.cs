/*
 * Runs the main menu scene. Awake mutes music and starts with no active view. Start loads the game
 * setups, random decor, achievements and credits, and starts the records loader and two background
 * loops, one for random animations and one for radio static. It then fades the menu in.
 * currentView records which panel is open, so Escape can step back one level. To start a game,
 * SelectGameType stores the chosen setup in the GameSessionData singleton, SetGameDifficulty fills
 * the matching info panel, StartGame prepares session data and picks a level, and EndMenu fades
 * out and hands over to the loader. Once _endAction leaves NONE, both background loops stop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.GUI;
using Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.GUI.MainMenu;
using Assets.Scripts.GUI;
using Assets.Scripts.Utils;

// ReSharper disable once CheckNamespace

/// <summary>
/// Class control main menu and displaying menu columns according to game type
/// </summary>
public class MenuControl : MonoBehaviour
{
    /// <summary>
    /// Delegate use to notify for end menu
    /// </summary>
    public delegate void End();
    /// <summary>
    /// Views stored in currentView and read by CheckBackButton. SetCurrentMenuView(int) casts plain
    /// integers into this enum (NONE = 0, MENU = 1, up to MENU_GAME_MODE = 6), so any caller
    /// passing integers depends on this order.
    /// </summary>
    private enum EMenuCurrentView
    {
        NONE,
        MENU,
        MENU_SETTINGS,
        MENU_ACHIEVEMENTS,
        MENU_CREDITS,
        MENU_NEW_GAME,
        MENU_GAME_MODE,
    }

    /// <summary>
    /// Stored in _endAction. While it is NONE, the animation and music loops keep running. EndMenu
    /// uses any other value to choose its final step: quit, load a new level or load a saved game.
    /// </summary>
    private enum EMenuEndAction
    {
        NONE,
        CONTINUE_GAME,
        START_GAME,
        EXIT_GAME,
    }

    /// <summary>
    /// Inspector-editable pairing of a game type with its setups. LoadGameListing copies each entry
    /// into _setups.
    /// </summary>
    [System.Serializable]
    public class GameSetupByType
    {
        public EGameType EGameType;
        public GameSetup[] GameSetups;
    }
    
    private const string MODE_BUTTON_STR = "ModeButton";
    private const string ACH_FORMAT = "<p style=\"align: center;\"><img src=\"{0}\" height=94 color=white><br><br><font size=\"100%\">{1}{2}{3}{4}{5}</font><br><font size=\"80%\">{6}</font></p>";

    /// <summary>
    /// End delegate use to notify for end menu
    /// </summary>
    public event End EndMenuHandler;

    /// <summary>
    /// End delegate use to notify for start game
    /// </summary>
    public event End StartGameHandler;

    /// <summary>
    /// End delegate use to hide menu buttons
    /// </summary>
    public event End HideButtons;

    /// <summary>
    /// End delegate use to show menu buttons
    /// </summary>
    public event End ShowButtons;

    /// <summary>
    /// Set by ExitGame, StartGame and ContinueGame. ExitGame and ContinueGame check it first, so
    /// repeated calls for the same action start EndMenu only once.
    /// </summary>
    private EMenuEndAction _endAction = EMenuEndAction.NONE;
    /// <summary>
    /// Scene name that DoStartGame and DoContinueGame pass to Loader. StartGame overwrites it for
    /// tutorial, survival and scavenge-style setups, and ContinueGame always overwrites it.
    /// Otherwise the serialized value is used.
    /// </summary>
    [SerializeField] private string _gameLevel = string.Empty;

    /// <summary>
    /// LoadGameListing adds each entry to a Dictionary with Add, so two entries with the same
    /// EGameType throw an exception during Start.
    /// </summary>
    [SerializeField] private GameSetupByType[] SetupsToLoad;

    /// <summary>
    /// Candidate background images. ShowDecor rolls once for each name, and images sharing a name
    /// are not rolled again after one of them is active.
    /// </summary>
    [SerializeField] private List<Image> _decors;
    /// <summary>
    /// Percent threshold compared against Random.Range(0, 100), which returns 0 to 99. A roll shows
    /// the decor when it is less than or equal to this value, so 15 allows 16 of the 100 results, a
    /// 16% chance.
    /// </summary>
    [SerializeField] private int _chanceToShowDecor = 15;

    /// <summary>
    /// ControlAnimations picks one entry at random on each interruption, so this array must hold at
    /// least one animation.
    /// </summary>
    [SerializeField] private SimpleAnimation[] _backAnimations;

    [SerializeField] private GameObject _errorMenu;

    [SerializeField] private GameObject _gamePanel;
    [SerializeField] private DifficultyPanel _difficultyPanel;
    [SerializeField] private ButtonPanel _buttonPanel;
    [SerializeField] private ScorePanel _scorePanel;
    [SerializeField] private OptionsPanel _optionsPanel;
    [SerializeField] private CreditsPanel _creditsPanel;

    [SerializeField] private TextCollection _difficultyTexts;
    private dfControl _currentControlModeDisplay;

    /// <summary>
    /// Game setups by type, filled by LoadGameListing.
    /// </summary>
    private Dictionary<EGameType, GameSetup[]> _setups = new Dictionary<EGameType, GameSetup[]>();

    /// <summary>
    /// Localization keys whose values InitializeCredits joins, in array order, into one credits
    /// text.
    /// </summary>
    [SerializeField] string[] _creditsTexts;

    /// <summary>
    /// If left unassigned in the inspector, Start finds one in the scene. CheckBackButton reads its
    /// enabled flag on every Escape press.
    /// </summary>
    [SerializeField] private EventSystem eventSystem;
    /// <summary>
    /// True until the first Update, which copies the stored volume and sensitivity values into the
    /// option sliders once and then clears it.
    /// </summary>
    private bool _updateSliders = true;

    /// <summary>
    /// Stays false until the first Update runs, so MajorButtonClick and MinorButtonClick play
    /// nothing during scene setup.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Set by ReloadMenu when settings change. Update consumes it and starts ReloadMenuDelayed from
    /// the frame loop instead of from inside the settings event.
    /// </summary>
    private bool _forceReload;

    private EMenuCurrentView currentView = EMenuCurrentView.NONE;

    /// <summary>
    /// Awake function of MenuControl
    /// </summary>
	void Awake () 
    {
        // Music stays muted until ControlMusic, started in Start, unmutes it.
        SoundManager.Instance.MuteMusic(true);
        _optionsPanel.VersionLabel.text = Settings.Version;
        _scorePanel.ChooseMemory();
        // Starts at NONE, so Escape does nothing until ShowMenu(true) in Start switches to MENU.
        SetCurrentMenuView(EMenuCurrentView.NONE);
	}

    private void Start()
    {
        // ReloadMenu is added here and removed in ReloadMenuDelayed or OnDestroy, so every settings
        // update while the menu stands triggers a full scene reload.
        Settings.Data.OnSettingsUpdated += ReloadMenu;
        // Binds the current language before CustomInitialize, InitializeCredits and the records
        // loader read localized strings. InitializeCredits reads them without waiting, while
        // LoadRecords polls until the manager is available.
        Settings.Data.LocalizationManager.Bind(Settings.Data.CurrentLanguageCode);
        GameSessionData.Instance.Reset();

        ShowDecor();
        LoadGameListing();
        LoadAchievements();

        InitializeCredits();

        // Both loops poll every 0.5 s and exit once _endAction leaves NONE, so they end as soon as
        // any exit, start or continue action is chosen.
        StartCoroutine(ControlAnimations());
        StartCoroutine(ControlMusic());
        StartCoroutine(LoadRecords());

        CustomInitialize();
        
        // Uses Unity's object truth test, so an unassigned or destroyed reference both count as
        // missing.
        if(!eventSystem)
        {
            eventSystem = FindObjectOfType<EventSystem>();
        }

        _difficultyPanel.Set(this);
        _buttonPanel.Set(this);

        // Sets currentView to MENU and starts the fade-in, so Escape handling begins here.
        ShowMenu(true);

        GameSessionData.Instance.Conclusion.ClearConclusionData();
    }

    /// <summary>
    /// Load localization text and set defaults in scene
    /// </summary>
    private void CustomInitialize()
    {
        _buttonPanel.LanguageCustomize(Settings.Data.CurrentLanguageCode);
        _difficultyPanel.LanguageCustomize(Settings.Data.CurrentLanguageCode);
    }

    private void OnDestroy()
    {
        // Matches the subscription in Start. ReloadMenuDelayed may already have removed it, and
        // removing a handler that is not subscribed has no effect.
        Settings.Data.OnSettingsUpdated -= ReloadMenu;
    }

    /// <summary>
    /// Update function of MenuControl
    /// </summary>
    private void Update()
    {
        // The first frame marks the menu ready, which enables button click sounds.
        _initialized = true;
        if(_updateSliders)
        {
            _updateSliders = false;
	        _optionsPanel.SfxVolume.value = Settings.Data.VolumeSfx;
            _optionsPanel.MusicVolume.value = Settings.Data.VolumeMusic;
            _optionsPanel.RotationSensitive.value = Settings.Data.ControlModeRotationSensitivity;
        }

        // A settings update only sets this flag. The reload coroutine starts here at most once per
        // flag set, and ReloadMenuDelayed unsubscribes so the flag is not set again.
        if(_forceReload)
        {
            _forceReload = false;
            StartCoroutine(ReloadMenuDelayed());
        }

        // Escape is ignored while CircleFader reports it is active, that is, while a fade is
        // running.
        CheckBackButton(Input.GetKeyDown(KeyCode.Escape) && CircleFader.IsActive == false);
    }

    /// <summary>
    /// manage Esc functionality 
    /// </summary>
    /// <param name="isKeyDown">Esc is pressed now</param>
    void CheckBackButton(bool isKeyDown)
    {
        // Does nothing unless Escape went down this frame.
        if(isKeyDown == false)
            return;

        // With the event system disabled, only the credits view still reacts to Escape. Every
        // other view ignores the key.
        if(eventSystem.enabled == false && currentView != EMenuCurrentView.MENU_CREDITS)
        {
            return;
        }

        // Each case steps back one level: it records the parent view and swaps the panels with
        // ChangeView. In the top-level MENU view, Escape starts the exit sequence.
        switch (currentView)
        {
            case EMenuCurrentView.MENU:
                ExitGame();
                break;

            case EMenuCurrentView.MENU_SETTINGS:
                // Leaving settings with Escape discards unsaved changes instead of applying them.
                Settings.Data.RejectSettings();
                SetCurrentMenuView(EMenuCurrentView.MENU);
                ChangeView(_optionsPanel.gameObject, _buttonPanel.gameObject);
                break;

            case EMenuCurrentView.MENU_ACHIEVEMENTS:
                SetCurrentMenuView(EMenuCurrentView.MENU);
                ChangeView(_scorePanel.gameObject, _buttonPanel.gameObject);
                break;

            case EMenuCurrentView.MENU_CREDITS:
                var creditsAnimation = _creditsPanel.GetComponent<SimpleAnimation>();
                // Resets the credits animation before the panel is hidden.
                if(creditsAnimation)
                    creditsAnimation._Reset();
                SetCurrentMenuView(EMenuCurrentView.MENU);
                ChangeView(_creditsPanel.gameObject, _buttonPanel.gameObject);
                break;

            case EMenuCurrentView.MENU_NEW_GAME:
                SetCurrentMenuView(EMenuCurrentView.MENU);
                ChangeView(_gamePanel, _buttonPanel.gameObject);
                break;

            case EMenuCurrentView.MENU_GAME_MODE:
                // Game mode steps back to the new-game panel, not to the main buttons.
                SetCurrentMenuView(EMenuCurrentView.MENU_NEW_GAME);
                ChangeView(_difficultyPanel.gameObject, _gamePanel);
                break;
        }
    }

    /// <summary>
    /// Hides oldView and shows newView through their SimpleAnimation components. Either side that
    /// has no such component is left as it is.
    /// </summary>
    void ChangeView(GameObject oldView, GameObject newView)
    {
        var oldViewAnimation = oldView.GetComponent<SimpleAnimation>();
        if(oldViewAnimation)
        {
            oldViewAnimation.Hide();
        }

        var newViewAnimation = newView.GetComponent<SimpleAnimation>();
        if(newViewAnimation)
        {
            newViewAnimation.Show();
        }
    }


    /// <summary>
    /// Integer entry point for callers outside this class. The cast is not range-checked. For
    /// example, 3 becomes MENU_ACHIEVEMENTS, while 9 is stored as is, matches no case in
    /// CheckBackButton, and makes Escape do nothing.
    /// </summary>
    public void SetCurrentMenuView(int newViewIndex)
    {
        EMenuCurrentView newView = (EMenuCurrentView)newViewIndex;
        SetCurrentMenuView(newView);
    }

    private void SetCurrentMenuView(EMenuCurrentView newView)
    {
        currentView = newView;
    }

    /// <summary>
    /// Load records saved in memory and place them in score panel
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadRecords()
    {
        if(_scorePanel != null)
        {
            while (Settings.Data.LocalizationManager.IsAvailable == false)
            {
                yield return new WaitForSeconds(0.5f);
            }

            _scorePanel.RecordText.text = string.Empty;

            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_survived_scavenge"), Settings.Data.PlayerProfile.GetRecord<int>("SurvivedScavenge").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_perished_scavenge"), Settings.Data.PlayerProfile.GetRecord<int>("PerishedScavenge").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_total_items_collected"), Settings.Data.PlayerProfile.GetRecord<int>("TotalItemsCollected").ToString());            
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_most_items_collected"), Settings.Data.PlayerProfile.GetRecord<int>("MostItemsCollected").ToString()); 
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_total_survival"), Settings.Data.PlayerProfile.GetRecord<int>("TotalSurvival").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_longest_survival"), Settings.Data.PlayerProfile.GetRecord<int>("LongestSurvival").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_survived_survival"), Settings.Data.PlayerProfile.GetRecord<int>("SurvivedSurvival").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_perished_survival"), Settings.Data.PlayerProfile.GetRecord<int>("PerishedSurvival").ToString());
            // The win/loss line uses the survival survived and perished counts, formatted by
            // GetRatio.
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_win_loss_ratio"), GetRatio(Settings.Data.PlayerProfile.GetRecord<int>("SurvivedSurvival"), Settings.Data.PlayerProfile.GetRecord<int>("PerishedSurvival")));            
            // Counts undertaken minus perished expeditions. For example, 10 undertaken and 3
            // perished gives 7, and the title is formatted with "7" as {0} and "10" as {1}.
            int successfulExpeditions 
                = (Settings.Data.PlayerProfile.GetRecord<int>("ExpeditionsUndertaken") -
                    Settings.Data.PlayerProfile.GetRecord<int>("ExpeditionsPerished"));
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_expeditions_undertaken"), successfulExpeditions.ToString(), Settings.Data.PlayerProfile.GetRecord<int>("ExpeditionsUndertaken").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_expedition_perished"), Settings.Data.PlayerProfile.GetRecord<int>("ExpeditionsPerished").ToString());           
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_hunger_perished"), Settings.Data.PlayerProfile.GetRecord<int>("HungerPerished").ToString());            
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_thirst_perished"), Settings.Data.PlayerProfile.GetRecord<int>("ThirstPerished").ToString());            
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_sickness_perished"), Settings.Data.PlayerProfile.GetRecord<int>("SicknessPerished").ToString());            
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_injury_perished"), Settings.Data.PlayerProfile.GetRecord<int>("InjuryPerished").ToString());            
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_nuke_perished"), Settings.Data.PlayerProfile.GetRecord<int>("NukePerished").ToString());            
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_water_count"), Settings.Data.PlayerProfile.GetRecord<int>("WaterCount").ToString());
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_soup_count"), Settings.Data.PlayerProfile.GetRecord<int>("SoupCount").ToString());
            int survivalTotal = Settings.Data.PlayerProfile.GetRecord<int>("TotalSurvival");
            int survivalCount = Settings.Data.PlayerProfile.GetRecord<int>("SurvivalCount");
            // Integer average that falls to 0 when either total or count is zero, which avoids
            // dividing by zero. For example, 250 / 3 gives 83.
            int avgSurvivalTime = ((survivalCount > 0 && survivalTotal > 0) ? (survivalTotal / survivalCount) : 0);
            AddRecord(Settings.Data.LocalizationManager.GetValue("menu_score_avg_survival"), avgSurvivalTime.ToString());
        }
    }

    /// <summary>
    /// Returns the survival share as a whole percentage, or the localized no-data text when both
    /// counts are zero. For example, 2 survived and 1 perished gives 2 / 3 = 0.667, times 100 is
    /// 66.7, and the "0." format shows it with no decimals as 67.
    /// </summary>
    private string GetRatio(int survived, int perished)
    {
        float total = survived+perished;
        if(Mathf.Approximately(total, 0))
            return Settings.Data.LocalizationManager.GetValue("menu_score_ratio_no_data");

        float ratio = (survived/total);

        return (ratio * 100).ToString("0.");        
    }

    /// <summary>
    /// Add record in score panel
    /// </summary>
    /// <param name="title">title from localization dictionary</param>
    /// <param name="survived">first value</param>
    /// <param name="perished">second value</param>
    private void AddRecord(string title, string val1, string val2)
    {
        if (_scorePanel != null)
        {
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(val1) && !string.IsNullOrEmpty(val2))
            {
                _scorePanel.RecordText.text += string.Format(title, val1, val2);
                _scorePanel.RecordText.text += '\n';
            }
        }
    }

    /// <summary>
    /// Add record in score panel
    /// </summary>
    /// <param name="title">title from localization dictionary</param>
    /// <param name="val">value</param>
    private void AddRecord(string title, string val)
    {
        if (_scorePanel != null)
        {
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(val))
            {
                _scorePanel.RecordText.text += string.Format(title, val);
                _scorePanel.RecordText.text += '\n';
            }
        }
    }


    /// <summary>
    /// Load achievements
    /// </summary>
    private void LoadAchievements()
    {
        var achievements = Settings.Data.PlayerProfile.Achievements;
        if (achievements != null)
        {
            for (int i = 0; i < achievements.Length; i++)
            {
                _scorePanel.LoadAchievement(i);
            }

            _scorePanel.SetAchievementPosition(new Vector3(-300, 400));
        }
    }

    /// <summary>
    /// Preview sfx valume after set it on slider
    /// </summary>
    public void SetPreviewSfx()
    {
        StartCoroutine(DoPreviewSfxChange());
    }

    /// <summary>
    /// Preview music valume after set it on slider
    /// </summary>
    public void SetPreviewMusic()
    {
        StartCoroutine(DoPreviewMusicChange());
    }

    private IEnumerator DoPreviewSfxChange()
    {
        yield return new WaitForSeconds(0.1f);
        Settings.Data.SetSfxVolume();
    }

    private IEnumerator DoPreviewMusicChange()
    {
        yield return new WaitForSeconds(0.1f);
        Settings.Data.SetMusicVolume();
    }

    /// <summary>
    /// Handler for OnSettingsUpdated. It only sets a flag, and the reload starts on the next
    /// Update.
    /// </summary>
    public void ReloadMenu()
    {
        _forceReload = true;
    }

    /// <summary>
    /// Unsubscribes first, so settings updates during the wait and fade cannot queue a second
    /// reload. After 0.5 s it fades the menu out, then stops all sound and reloads the active scene
    /// by name. The new scene's MenuControl subscribes again in its own Start.
    /// </summary>
    private IEnumerator ReloadMenuDelayed()
    {
        Settings.Data.OnSettingsUpdated -= ReloadMenu;

        yield return new WaitForSeconds(0.5f);

        ShowMenu(false, delay: 0.0f, onEnd: () =>
        {
            SoundManager.Instance.Stop();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        });
    }

    /// <summary>
    /// Returns an absolute time from a random float offset between min and max. For example, at
    /// Time.time 100 with the defaults, the result lies between 112 and 130.
    /// </summary>
    private float GetNextInterruptionTime( float min = 12.0f, float max = 30.0f )
    {
        return Time.time + Random.Range(min, max);
    }

    /// <summary>
    /// Every 0.5 s, checks whether the next interruption time has passed. If so, it schedules the
    /// next one and plays one random background animation. Because of the polling, an interruption
    /// can fire up to half a second late.
    /// </summary>
    private IEnumerator ControlAnimations()
    {
        uint count = 0;
        float nextInterruption = GetNextInterruptionTime();
        while(_endAction == EMenuEndAction.NONE)
        {
            yield return new WaitForSeconds(0.5f);
            if(Time.time > nextInterruption)
            {
                count++;
                nextInterruption = GetNextInterruptionTime();
                // The integer Random.Range excludes its maximum, so this yields 0 or 1. On 1, the
                // animation keeps zero rotation and plays Hide. On 0, it is flipped 180 degrees on
                // X and Z and plays Show.
                int animDirection = Random.Range(0, 2);
                bool animDirectionSwitch = (animDirection == 1);
                SimpleAnimation anim = _backAnimations[Random.Range(0, _backAnimations.Length)];
                anim.transform.eulerAngles = animDirectionSwitch ? Vector3.zero : new Vector3(180.0f, 0.0f, 180.0f);
                switch (animDirection)
                {
                    case 0:
                        anim.Show();
                        break;

                    case 1:
                        anim.Hide();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Unmutes the music muted in Awake, then plays the RadioStatic sound every 12 to 30 s until an
    /// end action is chosen.
    /// </summary>
    private IEnumerator ControlMusic()
    {
        SoundManager.Instance.MuteMusic(false);

        float nextInterruption = GetNextInterruptionTime();
        while(_endAction == EMenuEndAction.NONE)
        {
            yield return new WaitForSeconds(0.5f);
            if(Time.time > nextInterruption)
            {
                nextInterruption = GetNextInterruptionTime();
                GlobalTools.PlaySound("RadioStatic", false);
            }
        }
    }

    /// <summary>
    /// Load credits from localized array
    /// </summary>
    private void InitializeCredits()
    {
        if(_creditsTexts != null && _creditsTexts.Length > 0)
        {
            var builder = new StringBuilder();
            for(int index=0; index < _creditsTexts.Length; index++)
            {
                builder.Append(Settings.Data.LocalizationManager.GetValue(_creditsTexts[index]));
            }

            var creditsTxt = builder.ToString();
            creditsTxt = creditsTxt.Replace("<br>", "\n");

            _creditsPanel.CreditsText.text = string.Format(creditsTxt, "white", "red", "yellow");
            _creditsPanel.CreditsTextShadow.text = string.Format(creditsTxt, "black", "black", "black");
        }
    }

    /// <summary>
    /// Enum decorations in list and enable  or disable them by random fators
    /// </summary>
    private void ShowDecor()
    {
        if(_decors != null && _decors.Count > 0)
        {
            List<string> spawned = new List<string>();
            for(int i=0; i<_decors.Count; i++)
            {
                // A name already in spawned is not rolled again. That decor keeps whatever active
                // state it had in the scene.
                if(spawned.FindIndex(x => x == _decors[i].name) < 0)
                {
                    // For example, a roll of 7 with a chance of 15 activates the decor, and a roll
                    // of 40 deactivates it.
                    _decors[i].gameObject.SetActive(Random.Range (0, 100) <= _chanceToShowDecor);
                }

                // isActiveAndEnabled also needs active parents, so a decor under an inactive
                // parent is not recorded and later decors with its name are still rolled.
                if(_decors[i].isActiveAndEnabled == true)
                {
                    spawned.Add(_decors[i].name);
                }
            }
        }
    }

    /// <summary>
    /// Stores the setup in the button's Tag when both are present.
    /// </summary>
    private void ShowGameSetup(GameSetup setup, dfButton control, dfPanel difficultyInfo)
    {
        if(control != null && setup != null)
        {
            control.Tag = setup;
        }
    }

    /// <summary>
    /// Looks up a text by difficulty and parameter key, for example ("hard", "expsick"). Returns an
    /// empty string when no text collection is assigned.
    /// </summary>
    private string GetDifficultyText(string difficulty, string parameter)
    {
        if(_difficultyTexts != null)
        {
            return _difficultyTexts.GetParametrisedEntry(null, null, new string[] { difficulty, parameter }, true);
        }

        return string.Empty;
    }

    /// <summary>
    /// Stores the difficulty in session data and marks its button red, with the other two black. It
    /// then fills the info panel for the current setup's game type. GameSessionData.Instance.Setup
    /// must already be set, as SelectGameType does before calling this. With NONE, no button
    /// changes and diffStr stays empty.
    /// </summary>
    public void SetGameDifficulty(EGameDifficulty difficulty)
    {
        GameSessionData.Instance.Difficulty = difficulty;
        string diffStr = string.Empty;
        switch (difficulty)
        {
            case EGameDifficulty.EASY:
                _difficultyPanel.DifficultyButtons.EasyButtonText.color  = Color.red;
                _difficultyPanel.DifficultyButtons.NormalButtonText.color = Color.black;
                _difficultyPanel.DifficultyButtons.HardButtonText.color = Color.black;
                diffStr = "easy";
                break;

            case EGameDifficulty.NORMAL:
                _difficultyPanel.DifficultyButtons.NormalButtonText.color  = Color.red;
                _difficultyPanel.DifficultyButtons.EasyButtonText.color = Color.black;
                _difficultyPanel.DifficultyButtons.HardButtonText.color = Color.black;
                diffStr = "normal";
                break;

            case EGameDifficulty.HARD:
                _difficultyPanel.DifficultyButtons.HardButtonText.color  = Color.red;
                _difficultyPanel.DifficultyButtons.NormalButtonText.color = Color.black;
                _difficultyPanel.DifficultyButtons.EasyButtonText.color = Color.black;
                diffStr = "hard";
                break;
        }

        switch(GameSessionData.Instance.Setup.GameType)
        {
            case EGameType.FULL:
                // Both times use the localized seconds format. Every other row is a text looked up
                // by difficulty name and parameter.
                _difficultyPanel.DifficultyDataPanelFull.SetValue("PrepTime", string.Format(Settings.Data.LocalizationManager.GetValue("menu_game_diff_seconds"), GameSessionData.Instance.GetCurrentDifficulty().PrepareTime));
                _difficultyPanel.DifficultyDataPanelFull.SetValue("RunTime", string.Format(Settings.Data.LocalizationManager.GetValue("menu_game_diff_seconds"), GameSessionData.Instance.GetCurrentDifficulty().ScavengeTime.ToString()));
                _difficultyPanel.DifficultyDataPanelFull.SetValue("ShelterStock", GetDifficultyText(diffStr, "shelterstock"));
                _difficultyPanel.DifficultyDataPanelFull.SetValue("SuitcaseStock", GetDifficultyText(diffStr, "suitcasestock"));
                _difficultyPanel.DifficultyDataPanelFull.SetValue("ExpSicknessChance", GetDifficultyText(diffStr, "expsick"));
                _difficultyPanel.DifficultyDataPanelFull.SetValue("ExpInvDmgChance", GetDifficultyText(diffStr, "dmg"));
                _difficultyPanel.DifficultyDataPanelFull.SetValue("ExpRaidersFollowChance", GetDifficultyText(diffStr, "raiders"));
                _difficultyPanel.DifficultyDataPanelFull.SetValue("TroubleChance", GetDifficultyText(diffStr, "trouble"));
                break;

            // Scavenge only shows the preparation and run times.
            case EGameType.SCAVENGE:
                _difficultyPanel.DifficultyDataPanelScavenge.SetValue("PrepTime", string.Format(Settings.Data.LocalizationManager.GetValue("menu_game_diff_seconds"), GameSessionData.Instance.GetCurrentDifficulty().PrepareTime.ToString()));
                _difficultyPanel.DifficultyDataPanelScavenge.SetValue("RunTime", string.Format(Settings.Data.LocalizationManager.GetValue("menu_game_diff_seconds"), GameSessionData.Instance.GetCurrentDifficulty().ScavengeTime.ToString()));
                break;

            case EGameType.SURVIVAL:
                string familyDescr = string.Empty;
                // With a fixed range, shows Value plus one. Otherwise it shows both bounds plus
                // one. For example, bounds 2 and 4 display as "3 - 5".
                if (GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value1 == GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value2)
                {
                    familyDescr = (GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value + 1).ToString();
                }
                else
                {
                    familyDescr = string.Format("{0} - {1}", GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value1 + 1, GameSessionData.Instance.GetCurrentDifficulty().FamilyMembersCollected.Value2 + 1);
                }
                _difficultyPanel.DifficultyDataPanelSurvival.SetValue("FamilyMembers", familyDescr);

                _difficultyPanel.DifficultyDataPanelSurvival.SetValue("ItemsCollected", GetDifficultyText(diffStr, "shelterstock"));

                string foodCollectedDescr = string.Empty;
                // Unlike family members, food and water are shown without the added one. For
                // example, bounds 2 and 5 display as "2 - 5".
                if (GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value1 == GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value2)
                {
                    foodCollectedDescr = GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value.ToString();
                }
                else
                {
                    foodCollectedDescr = string.Format("{0} - {1}", GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value1, GameSessionData.Instance.GetCurrentDifficulty().FoodCollected.Value2);
                }
                _difficultyPanel.DifficultyDataPanelSurvival.SetValue("FoodCollected", foodCollectedDescr);

                string waterCollectedDescr = string.Empty;
                if (GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value1 == GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value2)
                {
                    waterCollectedDescr = GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value.ToString();
                }
                else
                {
                    waterCollectedDescr = string.Format("{0} - {1}", GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value1, GameSessionData.Instance.GetCurrentDifficulty().WaterCollected.Value2);
                }
                _difficultyPanel.DifficultyDataPanelSurvival.SetValue("WaterCollected",waterCollectedDescr);

                _difficultyPanel.DifficultyDataPanelSurvival.SetValue("ExpSicknessChance", GetDifficultyText(diffStr, "expsick"));                
                _difficultyPanel.DifficultyDataPanelSurvival.SetValue("ExpInvDmgChance", GetDifficultyText(diffStr, "dmg"));                
                _difficultyPanel.DifficultyDataPanelSurvival.SetValue("ExpRaidersFollowChance", GetDifficultyText(diffStr, "raiders"));
                _difficultyPanel.DifficultyDataPanelSurvival.SetValue("TroubleChance", GetDifficultyText(diffStr, "trouble"));
                break;
        }
    }

    private void SetDifficultyParamText(dfControl parent, string paramName, string value)
    {
        var val = parent.Find(paramName).Find("Value") as dfLabel;
        val.Text = value;
    }

    /// <summary>
    /// Copies the inspector list into _setups. A duplicate game type makes Dictionary.Add throw.
    /// </summary>
    private void LoadGameListing()
    {
        for(int index=0; index < SetupsToLoad.Length; index++)
        {
            var type = SetupsToLoad[index].EGameType;
            _setups.Add(type, SetupsToLoad[index].GameSetups);
        }
    }

    private void AddGameSetups(EGameType gameType)
    {
        _setups.Add(gameType, GameSetup.LoadGameSetup(gameType));
    }

    /// <summary>
    /// Show or hide main menu
    /// </summary>
    /// <param name="show">true or false</param>
    /// <param name="delay">delay time</param>
    /// <param name="onEnd">callback to excute at menu end</param>
    public void ShowMenu(bool show, float delay = 0.0f, System.Action onEnd = null)
    {
        SetCurrentMenuView(show ? EMenuCurrentView.MENU : EMenuCurrentView.NONE);
        StartCoroutine(GUIHelper.DoCircleFade(show, 1.0f, delay, onFadeEnd: show, onEnd: onEnd));
    }

    /// <summary>
    /// Hide menu, fire event of begin game and turn on loading screen
    /// </summary>
    public IEnumerator EndMenu()
    {
        if(EndMenuHandler != null)
        {
            EndMenuHandler();
        }

        if(_endAction == EMenuEndAction.CONTINUE_GAME)
        {
            DoHideButtons();
        }
        else if (_endAction != EMenuEndAction.EXIT_GAME)
        {
            if(StartGameHandler != null)
            {
                StartGameHandler();
            }
        }

        yield return new WaitForSeconds(1.0f);
        ShowMenu(false);
        yield return new WaitForSeconds(2.0f);
        // NONE has no case here, so with no action chosen the sequence ends after the fade.
        switch(_endAction)
        {
            case EMenuEndAction.EXIT_GAME:
                DoExitGame();
                break;
            case EMenuEndAction.START_GAME:
                DoStartGame();
                break;
            case EMenuEndAction.CONTINUE_GAME:
                DoContinueGame();
                break;
        }
    }

    /// <summary>
    /// Invoke event of hide button on main menu
    /// </summary>
    void DoHideButtons()
    {
        if(HideButtons != null)
        {
            HideButtons();
        }
    }

    /// <summary>
    /// Invoke event of show button on main menu
    /// </summary>
    void DoShowButtons()
    {
        if(ShowButtons != null)
        {
            ShowButtons();
        }
    }

    /// <summary>
    /// Set exit game and hide this menu
    /// </summary>
    public void ExitGame()
    {
        // The guard keeps repeated Escape presses or clicks from starting a second exit sequence.
        if (_endAction != EMenuEndAction.EXIT_GAME)
        {
            _endAction = EMenuEndAction.EXIT_GAME;
            StartCoroutine(EndMenu());
        }
    }

    /// <summary>
    /// Application.Quit returns to its caller, so the total time since startup is still written to
    /// the profile as Playtime on the next line.
    /// </summary>
    private void DoExitGame()
    {
        Application.Quit();
        Settings.Data.PlayerProfile.AddRecord("Playtime", Time.time);
    }

    /// <summary>
    /// Clears the chosen difficulty and setup, then finds the "DifficultyTab" object by name,
    /// selects its first tab, and clicks "EasyButton". GameObject.Find only returns active objects,
    /// so each step is skipped when its object is inactive or absent.
    /// </summary>
    public void ResetGame()
    {
        GameSessionData.Instance.Difficulty = EGameDifficulty.NONE;
        GameSessionData.Instance.Setup = null;

        var root = GameObject.Find("DifficultyTab");
        if (root != null)
        {
            var tabContainer = root.GetComponent<dfTabContainer>();
            tabContainer.SelectedIndex = 0;

            var easyButton = GameObject.Find("EasyButton");
            if (easyButton != null)
            {
                var easyButtonControl = easyButton.GetComponent<dfButton>();
                easyButtonControl.DoClick();
            }
        }
    }

    /// <summary>
    /// Mark game type and set difficutly of game column
    /// </summary>
    /// <param name="button">game type button</param>
    public void SelectGameType(GamePanelButton button)
    {
        if(button)
        {
            var setup = button.GameSetup;

            if(setup != null)
            {
                GameSessionData.Instance.Setup = setup;
                MinorButtonClick();
                _difficultyPanel.DifficultyDataPanelFull.gameObject.SetActive(setup.GameType == EGameType.FULL);
                _difficultyPanel.DifficultyDataPanelScavenge.gameObject.SetActive(setup.GameType == EGameType.SCAVENGE);
                _difficultyPanel.DifficultyDataPanelSurvival.gameObject.SetActive(setup.GameType == EGameType.SURVIVAL);
                SetGameDifficulty(EGameDifficulty.NORMAL);

                _difficultyPanel.GameModeTitleLabel.text = button.GameModeTitle;
                _difficultyPanel.GameModeImg.sprite = button.GameModeSprite;


                _difficultyPanel.GameModeDescriptionLabel.text = Settings.Data.LocalizationManager.GetValue(setup.SetupDescription).Replace("<br>", "\n");
                _difficultyPanel.DifficultyButtons.gameObject.SetActive(!(setup.GameType == EGameType.TUTORIAL));
            }
        }
    }

    /// <summary>
    /// Set game type and difficulity and hide menu
    /// </summary>
    public void StartGame()
    {
        switch(GameSessionData.Instance.Setup.GameType)
        {            
            case EGameType.TUTORIAL:
                InitializeSurvivalGame();
                GameSessionData.Instance.CustomEventsPath = "Events/Tutorial";
                _gameLevel = "level_tutorial";
                break;
            case EGameType.FULL:
                InitializeFullGame();
                break;
            case EGameType.SCAVENGE:
                InitializeScavengeGame();
                break;
            case EGameType.SURVIVAL:
                InitializeSurvivalGame();
                GameSessionData.Instance.CustomEventsPath = "Events/Custom";
                _gameLevel = "level_survival";
                break;
        }

        // For scavenge-style setups, a random level replaces any level chosen above.
        if(GameSessionData.Instance.Setup.IsScavengeGame())
        {
            _gameLevel = GameSessionData.Instance.Setup.GetRandomScavengeLevelName();
        }

        MajorButtonClick();
        // Unlike ExitGame and ContinueGame, this path sets the action without first checking its
        // previous value.
        _endAction = EMenuEndAction.START_GAME;
        StartCoroutine(EndMenu());
    }

    /// <summary>
    /// Get game difficulty and calculate parameter off game
    /// </summary>
    private void InitializeFullGame()
    {
        var sessionData = GameSessionData.Instance;
        if(sessionData.Setup.GameType == EGameType.FULL)
        {
            switch (sessionData.Difficulty)
            {
                case EGameDifficulty.EASY:
                    sessionData.SetScavengeData(sessionData.Setup.Difficulties.Easy.PrepareTime, sessionData.Setup.Difficulties.Easy.ScavengeTime);
                    break;

                case EGameDifficulty.NORMAL:
                    sessionData.SetScavengeData(sessionData.Setup.Difficulties.Normal.PrepareTime, sessionData.Setup.Difficulties.Normal.ScavengeTime);
                    break;

                case EGameDifficulty.HARD:
                    sessionData.SetScavengeData(sessionData.Setup.Difficulties.Hard.PrepareTime, sessionData.Setup.Difficulties.Hard.ScavengeTime);
                    break;
            }
        }
    }

    /// <summary>
    /// Get game difficulty and calculate parameter off game
    /// </summary>
    private void InitializeScavengeGame()
    {
        var sessionData = GameSessionData.Instance;
        if (sessionData.Setup.GameType == EGameType.SCAVENGE)
        {
            switch (sessionData.Difficulty)
            {
                case EGameDifficulty.EASY:
                    sessionData.SetScavengeData(sessionData.Setup.Difficulties.Easy.PrepareTime, sessionData.Setup.Difficulties.Easy.ScavengeTime);
                    break;

                case EGameDifficulty.NORMAL:
                    sessionData.SetScavengeData(sessionData.Setup.Difficulties.Normal.PrepareTime, sessionData.Setup.Difficulties.Normal.ScavengeTime);
                    break;

                case EGameDifficulty.HARD:
                    sessionData.SetScavengeData(sessionData.Setup.Difficulties.Hard.PrepareTime, sessionData.Setup.Difficulties.Hard.ScavengeTime);
                    break;
            }
        }
    }

    /// <summary>
    /// Get game difficulty and calculate parameter off game
    /// </summary>
    private void InitializeSurvivalGame()
    {
        var sessionData = GameSessionData.Instance;
        if(sessionData.Setup.GameType == EGameType.SURVIVAL || sessionData.Setup.GameType == EGameType.TUTORIAL)
        {
            bool enableShelter = true;
            bool enableSuitcase = true;

            int itemsCollected = Mathf.Clamp(sessionData.GetCurrentDifficulty().ItemsCollected.Value,  sessionData.GetCurrentDifficulty().ItemsCollected.Value1,  sessionData.GetCurrentDifficulty().ItemsCollected.Value2);
            int familyMembers = Mathf.Clamp(sessionData.GetCurrentDifficulty().FamilyMembersCollected.Value,  sessionData.GetCurrentDifficulty().FamilyMembersCollected.Value1,  sessionData.GetCurrentDifficulty().FamilyMembersCollected.Value2);
            int waterCount = Mathf.Clamp(sessionData.GetCurrentDifficulty().WaterCollected.Value,  sessionData.GetCurrentDifficulty().WaterCollected.Value1,  sessionData.GetCurrentDifficulty().WaterCollected.Value2);
            int foodCount = Mathf.Clamp(sessionData.GetCurrentDifficulty().FoodCollected.Value,  sessionData.GetCurrentDifficulty().FoodCollected.Value1,  sessionData.GetCurrentDifficulty().FoodCollected.Value2);

            GameSessionData.Instance.SetSurvivalData(enableShelter, enableSuitcase, itemsCollected, familyMembers, waterCount, foodCount);
        }
    }

    /// <summary>
    /// Hands the chosen level to Loader and opens the loading screen.
    /// </summary>
    void DoStartGame()
    {
        Loader.NextLevelName = _gameLevel;
        Loader.GoToLoading(false);
    }
    
    /// <summary>
    /// Continue saved game
    /// </summary>
    public void ContinueGame()
    {
        if(_endAction != EMenuEndAction.CONTINUE_GAME)
        {
            _endAction = EMenuEndAction.CONTINUE_GAME;
            _gameLevel = "level_survival";
            StartCoroutine(EndMenu());
        }
    }

    void DoContinueGame()
    {
        // Marks the session for loading saved data before the loader opens the level.
        GameSessionData.Instance.ToLoad = true;
        Loader.NextLevelName = _gameLevel;
        Loader.GoToLoading(false);
    }

    /// <summary>
    /// Call to show credits and hide referring buttons
    /// </summary>
    public void ShowCredits()
    {
        HideButtons();
    }

    /// <summary>
    /// Adapter with the tween callback signature. The sender is ignored.
    /// </summary>
    public void ShowCreditsGUIInvoke(dfTweenPlayableBase sender)
    {
        ShowCredits();
    }

    /// <summary>
    /// Call to hide credits and show referring buttons
    /// </summary>
    private void HideCredits()
    {
        ShowButtons();
    }

    #region Settings

    /// <summary>
    /// Apply settings set by user
    /// </summary>
    public void ApplySettings()
    {
        // The settings methods below forward straight to Settings.Data, so UI bindings can target
        // the menu object.
        Settings.Data.ApplySettings();
    }
    
    /// <summary>
    /// ignores settings set by user
    /// </summary>
    public void RejectSettings()
    {
        Settings.Data.RejectSettings();
    }
    
    /// <summary>
    /// reset setting to default
    /// </summary>
    public void ResetSettings()
    {
        Settings.Data.ResetSettings();
    }
    
    /// <summary>
    /// set next language
    /// </summary>
    public void NextLanguage()
    {
        Settings.Data.NextLanguage();
    }
    
    /// <summary>
    /// set previous language
    /// </summary>
    public void PrevLanguage()
    {
        Settings.Data.PrevLanguage();
    }

    /// <summary>
    /// Pass-through to Settings.Data. No value is cached here.
    /// </summary>
    public float ControlModeRotationSensitvity
    {
        get { return Settings.Data.ControlModeRotationSensitivity; }
        set { Settings.Data.ControlModeRotationSensitivity = value; }
    }

    public string CurrentLanguage
    {
        get
        {
            // The stored language value is used as a localization key, and the localized name is
            // uppercased.
            return Settings.Data.LocalizationManager.GetValue(Settings.Data.CurrentLanguage).ToUpper();
        }
    }

    public float VolumeMusic
    {
        get { return Settings.Data.VolumeMusic; }
        set { Settings.Data.VolumeMusic = value; }
    }

    public float VolumeSfx
    {
        get { return Settings.Data.VolumeSfx; }
        set { Settings.Data.VolumeSfx = value; }
    }

    public bool PinnedStick
    {
        get { return Settings.Data.PinnedStick; }
        set { Settings.Data.PinnedStick = value; }
    }

    public bool RightPanelRotate
    {
        get { return Settings.Data.RightPanelRotate; }
        set { Settings.Data.RightPanelRotate = value; }
    }

    public bool SkipIntro
    {
        get { return Settings.Data.SkipIntro; }
        set { Settings.Data.SkipIntro = value; }
    }

    public bool VSync
    {
        get { return Settings.Data.VSync; }
        set { Settings.Data.VSync = value; }
    }

    public bool DisableFlashes
    {
        get { return Settings.Data.DisableFlashes; }
        set { Settings.Data.DisableFlashes = value; }
    }

    public bool GameplayDataLogging
    {
        get { return Settings.Data.DataLogging; }
        set { Settings.Data.DataLogging = value; }
    }


    #endregion

    public bool ContinueEnabled
    {
        // Read live from session data each time. Listeners added with AddOnCanBeLoaded receive
        // changes.
        get { return GameSessionData.Instance.CanBeLoaded; }
    }

    /// <summary>
    /// Subscribes to the session's can-be-loaded notification. Callers remove the same delegate
    /// with RemoveOnCanBeLoaded.
    /// </summary>
    public void AddOnCanBeLoaded(System.Action<bool> onCanBeLoaded)
    {
        GameSessionData.Instance.on_can_be_loaded += onCanBeLoaded;
    }

    public void RemoveOnCanBeLoaded(System.Action<bool> onCanBeLoaded)
    {
        GameSessionData.Instance.on_can_be_loaded -= onCanBeLoaded;
    }

    #region Audio Feedback

    /// <summary>
    /// Silent until the first Update has marked the menu ready.
    /// </summary>
    public void MajorButtonClick()
    {
        if(_initialized == true)
        {
            GlobalTools.PlaySound("MenuSelectMajor", false);
        }
    }

    /// <summary>
    /// Opens Unity's Social achievements UI only when SocialFacade reports an authenticated user.
    /// Any exception is reported with its message and stack trace instead of being thrown further.
    /// </summary>
    public void ShowAchievementsIfIOSorAndroid()
    {
        try
        {
            if (SocialFacade.IsAuthenticated())
            {
                Social.ShowAchievementsUI();
            }
        }
        catch (System.Exception e)
        {
            ErrorReporter.I.SendReport(e.Message, e.StackTrace);
        }
    }

    /// <summary>
    /// Silent until the first Update, like MajorButtonClick.
    /// </summary>
    public void MinorButtonClick()
    {
        if(_initialized == true)
        {
            GlobalTools.PlaySound("MenuSelectMinor", false);
        }
    }

    #endregion

}
