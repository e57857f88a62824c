/*
 * Runs the shelter as a loop of days. Start either loads the saved day and resumes it or builds a
 * new game from the scavenge results and begins day one. BeginDay fills the journal's status,
 * ration and event texts, saves and fades in; the player pages through STATUS, RATIONS and EVENT
 * with PushState and PullState, and Next on the event page starts EndDay. EndDay settles the
 * expedition, the event and the rations, advances the day, and begins the next one or, when
 * IsGameOver holds, shows the outro. _dayEnding blocks journal input while a transition runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Loading;
using UnityEngine;

/// <summary>
/// Runs the survival phase in the shelter: it owns the parts of the game (journal GUI, events,
/// characters, rations, items) and runs the days through the journal's pages.
/// </summary>
public class SurvivalControl : MonoBehaviour
{
    /// <summary>
    /// Callback handed on to SurvivalGUI.TransitionJournalTemp by the temporary show and hide
    /// methods.
    /// </summary>
    public delegate void CustomAction();

    /// <summary>
    /// The journal's pages for a day: the status, the rations, the day's event.
    /// </summary>
    private enum EJournalState
    {
        /// <summary>
        /// Can span several status pages; PushState turns through them before leaving this state.
        /// </summary>
        STATUS,
        RATIONS,
        EVENT,
        /// <summary>
        /// The page after the game ends; it reuses the status panel and Next on it leads to the
        /// conclusion scene.
        /// </summary>
        OUTRO,
    }

    /// <summary>
    /// Raised from OnDestroy when this component goes, such as on leaving the scene.
    /// </summary>
    public event Action onDestroy;
    public event Action OnDayStart;
    /// <summary>
    /// Raised in EndDay after the event and the rations are settled, before the event manager
    /// resets and the day counter advances.
    /// </summary>
    public event Action OnDayEnd;
    /// <summary>
    /// Raised first in EndDay, before the journal hides and the scene fades out.
    /// </summary>
    public event Action OnDayEndBegin;
    public event Action ShowTheJournal;
    public event Action HideTheJournal;
    public event Action ShowTheJournalTemp;
    public event Action HideTheJournalTemp;
    /// <summary>
    /// Raised on every page change, both between states and between status pages.
    /// </summary>
    public event Action PageTurned;
    public event Action SceneFadeIn;
    public event Action SceneFadeOut;

    /// <summary>
    /// The managers are created with new and serialized with this component, so their settings are
    /// edited on it; the public properties below hand them out.
    /// </summary>
    [SerializeField]
    private SurvivalGUI _survivalGUI = new SurvivalGUI();
    [SerializeField]
    private EventManager _eventManager = new EventManager();
    [SerializeField]
    private CharacterManager _characterManager = new CharacterManager();
    [SerializeField]
    private RationManager _rationManager = new RationManager();
    [SerializeField]
    private ItemManager _itemManager = new ItemManager();

    /// <summary>
    /// The family, in the order that the journal lists them.
    /// </summary>
    [SerializeField]
    private string[] _family = { "dad", "mom", "son", "daughter" };
    /// <summary>
    /// PushState does nothing while this button is hidden, which is how an open yes or no decision
    /// holds the day.
    /// </summary>
    [SerializeField]
    private dfControl _nextButton;
    [SerializeField]
    private dfControl _prevButton;
    /// <summary>
    /// Optional; ShowPlanExpedition checks it for null.
    /// </summary>
    [SerializeField]
    private dfControl _planExpedition;
    /// <summary>
    /// Seconds of each fade: OpenDay waits this long with the timer shown, and EndDay waits this
    /// long before settling the day.
    /// </summary>
    [SerializeField]
    private float _dayTransitionTime = 1f;
    /// <summary>
    /// Default day sounds; SetEndDaySound and SetStartDaySound replace them for one transition
    /// only.
    /// </summary>
    [SerializeField]
    private string _endDaySound = "DayEnd";
    [SerializeField]
    private string _startDaySound = "DayStart";

    private EJournalState _state = EJournalState.STATUS;
    /// <summary>
    /// Set from the start of EndDay until OpenDay or EndGame finishes, and again on leaving from
    /// the outro; while set, paging and decisions are ignored.
    /// </summary>
    private bool _dayEnding;
    /// <summary>
    /// Consecutive days ended with someone alive but nobody in the shelter; passed to the absence
    /// event.
    /// </summary>
    private int _daysOfAbsence;
    /// <summary>
    /// One-transition overrides, cleared as soon as they play so later days use the defaults again.
    /// </summary>
    private string _nextEndDaySound;
    private string _nextEndDayGroupSound;
    private string _nextStartDaySound;

    public SurvivalGUI TheSurvivalGUI { get { return _survivalGUI; } }
    public EventManager TheEventManager { get { return _eventManager; } }
    public CharacterManager TheCharacterManager { get { return _characterManager; } }
    public RationManager TheRationManager { get { return _rationManager; } }
    public ItemManager TheItemManager { get { return _itemManager; } }
    /// <summary>
    /// Read from the singleton on each access rather than cached.
    /// </summary>
    public GameSessionData Data { get { return GameSessionData.Instance; } }

    /// <summary>
    /// Set when the player leaves to the main menu.
    /// </summary>
    public bool ExitToMenu { get; set; }

    /// <summary>
    /// The family members in the shelter: alive, not gone and not away.
    /// </summary>
    public int Headcount
    {
        // Counted by scanning every character on each read; a member away on an expedition does
        // not count, so the headcount can reach zero while someone is still alive.
        get
        {
            int count = 0;
            foreach (Character c in _characterManager.GetCharacters())
            {
                if (!c.Dead && !c.Gone && !c.AwayOnExpedition)
                    count++;
            }
            return count;
        }
    }

    public bool AnyoneAlive
    {
        // True while at least one character is not dead, even if gone or away.
        get
        {
            foreach (Character c in _characterManager.GetCharacters())
            {
                if (!c.Dead)
                    return true;
            }
            return false;
        }
    }

    public bool DayEnding { get { return _dayEnding; } }

    #region Life cycle

    /// <summary>
    /// Runs as a coroutine so loading and the first day's fade can span frames; the GUI is
    /// initialized first because both branches fill its texts.
    /// </summary>
    private IEnumerator Start()
    {
        _survivalGUI.Initialize();
        _survivalGUI.InitializeInfoControls();
        // Loads only when a load was asked for and a save exists; otherwise a fresh game starts
        // even if ToLoad is set.
        if (Data.ToLoad && Data.CanBeLoaded)
        {
            yield return LoadGame();
            yield return ResumeDay();
        }
        else
        {
            // The event manager is initialized before StartNewGame uses it; the loading path
            // initializes it inside LoadGame instead.
            _eventManager.Initialize();
            StartNewGame();
            yield return BeginDay(true);
        }
    }

    private void OnDestroy()
    {
        if (onDestroy != null)
            onDestroy();
    }

    #endregion

    #region The game

    /// <summary>
    /// Puts the family, the supplies and the items of the session in the shelter.
    /// </summary>
    private void StartNewGame()
    {
        GameSessionData data = Data;
        List<string> family = new List<string>(_family);
        // The first entry of _family always starts in the shelter; the rest are chosen below.
        List<string> collected = new List<string> { family[0] };
        List<string> others = family.GetRange(1, family.Count - 1);
        // After a scavenge level, exactly who reached the shelter.
        if (data.FamilyInShelter != null)
        {
            // The listed names join, and others is cleared so no random picks follow; every name
            // not listed is added with the flag false.
            collected.AddRange(data.FamilyInShelter);
            others.Clear();
        }
        // Otherwise FamilyMembersCollected random members join, each removed from the pool so none
        // is picked twice; e.g. 2 collected from mom, son and daughter leaves one out. The loop
        // stops once the pool is empty, so a count above three adds no more.
        for (int i = 0; i < data.FamilyMembersCollected && others.Count > 0; i++)
        {
            int pick = UnityEngine.Random.Range(0, others.Count);
            collected.Add(others[pick]);
            others.RemoveAt(pick);
        }
        foreach (string name in family)
            _characterManager.AddCharacter(name, collected.Contains(name));
        // With anyone missing and this option on, every living character loses
        // StartDeadFamilyMemberPenalty sanity.
        if (collected.Count < family.Count && _characterManager.DayOneFamilyDeathInsanity)
        {
            foreach (Character c in _characterManager.GetCharacters())
            {
                if (!c.Dead)
                    c.ChangeSanity(-_characterManager.StartDeadFamilyMemberPenalty);
            }
        }

        if (data.EnableSuitcase)
            data.AddAvailableItem("suitcase");
        // ItemsCollected random items are added, only when the shelter is enabled.
        if (data.EnableShelter)
        {
            for (int i = 0; i < data.ItemsCollected; i++)
                _itemManager.AddRandomItem();
        }
        _rationManager.AddSupplies(data.FoodCollected, data.WaterCollected);

        // Tutorials run without the rescue storyline.
        if (data.Setup.GameType != EGameType.TUTORIAL)
            _eventManager.StartRescueStoryline();
        // The day counter starts at 1; EndDay raises it.
        data.DaysSurvived = 1;

        // The intro is written into the status builder; BeginDay(true) then shows it without
        // appending any character status.
        StringBuilder intro = _survivalGUI.StatusText;
        intro.Remove(0, intro.Length);
        // The intro keys are "intro", the game type in lower case, and "family" only when the
        // whole family was collected, else "alone".
        _eventManager.GetIntroInfo(intro, new List<string> { "intro", data.Setup.GameType.ToString().ToLower(), collected.Count == family.Count ? "family" : "alone" });
    }

    /// <summary>
    /// The day opens: the journal shows the status, the rations and the day's event.
    /// </summary>
    private IEnumerator BeginDay(bool firstDay)
    {
        GameSessionData data = Data;
        StringBuilder status = _survivalGUI.StatusText;
        // On day one the status already holds the intro, so the coroutine only waits a frame;
        // later days append each character's status.
        if (firstDay)
            yield return null;
        else
            AppendCharactersStatus(status);
        _characterManager.ShowCharacters();
        ShowItems();

        _survivalGUI.ResetStatus();
        _survivalGUI.SetStatusText(status.ToString());
        _survivalGUI.ProcessStatusText();
        _survivalGUI.ShowStatusDoodle(30);

        ShowRationText();

        // Day one selects its event with fixed flags; later days use the variant that also plans
        // expeditions.
        if (firstDay)
            _eventManager.SelectEvent(true, true, data.DaysSurvived, true);
        else
            _eventManager.SelectEventWithExpeditionPlanning(false, data.DaysSurvived, true);
        _eventManager.PlanExpedition(false);
        // The expedition panel is filled only on an expedition event day.
        if (_eventManager.SurvivalEventType == ESurvivalEventType.EXPEDITION_EVENT)
            ShowExpeditionText();
        ShowPlanExpedition();
        // The builder is cleared before GetEventInfo appends to it, as with the ration and day
        // texts.
        _survivalGUI.EventText.Remove(0, _survivalGUI.EventText.Length);
        _eventManager.GetEventInfo(_survivalGUI.EventText);
        _survivalGUI.SetEventText(_survivalGUI.EventText.ToString());
        SurvivalEvent current = _eventManager.CurrentEvent;
        _survivalGUI.ShowEventDoodle(current != null ? current.GetRandomDoodle() : null);

        ShowDayTitle();

        // OnDayStart fires before the journal state is set and before the save.
        if (OnDayStart != null)
            OnDayStart();
        SetState(EJournalState.STATUS);

        // The save is written after the day's event is chosen, so it holds the day as it opens;
        // tutorial days are never saved.
        if (data.Setup.GameType != EGameType.TUTORIAL)
            SaveGame();
        yield return OpenDay();
    }

    /// <summary>
    /// A saved day opens again as it was saved.
    /// </summary>
    private IEnumerator ResumeDay()
    {
        // Rebuilds the view from the loaded state; it selects no new event, appends no status and
        // does not save again.
        _characterManager.ShowCharacters();
        ShowItems();
        ShowDayTitle();
        _survivalGUI.ProcessStatusText();
        ShowRationText();
        ShowPlanExpedition();
        if (OnDayStart != null)
            OnDayStart();
        SetState(EJournalState.STATUS);
        yield return OpenDay();
    }

    /// <summary>
    /// The expedition panel: the danger outside and how fit each member is to go.
    /// </summary>
    private void ShowExpeditionText()
    {
        _survivalGUI.ClearExpeditionText();
        _eventManager.GetExpeditionInfo(_survivalGUI.ExpeditionText, Data.DaysSurvived);
        // The characters are passed in the order dad, mom, daughter, son, which differs from
        // _family's order.
        _survivalGUI.SetExpeditionText(_survivalGUI.ExpeditionText.ToString(), _eventManager.GetExpeditionInfoCharacter("dad"),
            _eventManager.GetExpeditionInfoCharacter("mom"), _eventManager.GetExpeditionInfoCharacter("daughter"), _eventManager.GetExpeditionInfoCharacter("son"));
    }

    private void ShowRationText()
    {
        _survivalGUI.RationText.Remove(0, _survivalGUI.RationText.Length);
        _eventManager.GetRationInfo(_survivalGUI.RationText);
        _survivalGUI.SetRationText(_survivalGUI.RationText.ToString());
    }

    private void ShowDayTitle()
    {
        _survivalGUI.DayText.Remove(0, _survivalGUI.DayText.Length);
        // srv_day is a format string whose {0} takes DaysSurvivedStr.
        _survivalGUI.DayText.AppendFormat(Settings.Data.LocalizationManager.GetValue("srv_day"), Data.DaysSurvivedStr);
        _survivalGUI.SetTitleText(_survivalGUI.DayText.ToString());
    }

    private IEnumerator OpenDay()
    {
        // The timer shows during the fade in and hides after _dayTransitionTime; only then does
        // the journal open and input unblock.
        _survivalGUI.ShowTimer(true);
        _survivalGUI.FadeScene(true);
        // A start sound set by SetStartDaySound plays once in place of the default.
        PlayDaySound(_nextStartDaySound ?? _startDaySound);
        _nextStartDaySound = null;
        yield return new WaitForSeconds(_dayTransitionTime);
        _survivalGUI.ShowTimer(false);
        _survivalGUI.ShowJournal(true);
        _dayEnding = false;
    }

    /// <summary>
    /// Writes the day as it opens: the session, then each part, in this order.
    /// </summary>
    private void SaveGame()
    {
        // Every part writes to the one stream in turn, so LoadGame must read them in the same
        // order; a new part has to be added to both at the same place.
        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream file = File.Create(GameSessionData.SaveFilePath))
        {
            Data.SaveGame(bf, file);
            _characterManager.SaveGame(bf, file);
            _rationManager.SaveGame(bf, file);
            _eventManager.SaveGame(bf, file);
            _survivalGUI.SaveGame(bf, file);
        }
        Data.RaiseCanBeLoaded();
    }

    /// <summary>
    /// Reads the saved day back in the same order. The journal's entries start, with the family
    /// there, before the events and the journal are read.
    /// </summary>
    private IEnumerator LoadGame()
    {
        // Reads back in the order SaveGame wrote: session, characters, rations, events, GUI.
        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream file = File.OpenRead(GameSessionData.SaveFilePath))
        {
            Data.LoadGame(bf, file);
            _eventManager.Initialize();
            _characterManager.LoadGame(bf, file);
            _rationManager.LoadGame(bf, file);
            // Waits a frame with the file still open; the stream keeps its position across the
            // yield, so the events and the GUI are read from where the rations ended.
            yield return null;
            _eventManager.LoadGame(bf, file);
            _survivalGUI.LoadGame(bf, file);
        }
        // Cleared so the next Start begins a new game unless a load is asked for again.
        Data.ToLoad = false;
    }

    private void DeleteSave()
    {
        // Called from EndGame, so a finished game cannot be continued.
        File.Delete(GameSessionData.SaveFilePath);
        Data.RaiseCanBeLoaded();
    }

    /// <summary>
    /// The day closes: the day's decisions, the expedition, the rations and the family's needs are
    /// settled, and the next day begins, or the game ends.
    /// </summary>
    private IEnumerator EndDay()
    {
        // Set at once so paging and decisions are ignored during the transition.
        _dayEnding = true;
        if (OnDayEndBegin != null)
            OnDayEndBegin();
        _survivalGUI.ShowJournal(false);
        _survivalGUI.FadeScene(false);
        yield return new WaitForSeconds(_dayTransitionTime);

        // The settling order is: clear the status, hide the decision panels, send the chosen
        // character out, execute the day's event, consume rations, then notify.
        _survivalGUI.ClearStatusText();
        _eventManager.ResetAddedAndRemoved();
        // The day's decision panel goes with its event; the next event shows its own.
        _survivalGUI.ShowEventYesNoDecisionPanel(false);
        _survivalGUI.ShowEventItemDecisionPanel(false, false, null, false, false);
        _survivalGUI.ShowEventExpeditionPanel(false, false, null);
        // Runs before ExecuteEvent and Reset, while the day's event type and chosen character are
        // still set.
        SendExpedition();
        _eventManager.ExecuteEvent(Data.DaysSurvived, false, true);
        _rationManager.Consume();
        if (OnDayEnd != null)
            OnDayEnd();
        // Reset comes after OnDayEnd, so listeners still see the day's event state.
        _eventManager.Reset();

        // The counter advances before the characters update, so their update gets the new day.
        Data.DaysSurvived++;
        bool expeditionReturns = false;
        // Update reports through expeditionReturns whether an expedition ends today; the explorer
        // then comes back.
        _characterManager.Update(Data.DaysSurvived, ref expeditionReturns);
        Character explorer = _eventManager.CurrentExpeditionChar;
        if (expeditionReturns && explorer != null)
            explorer.ComeBackFromExpedition();
        _eventManager.UpdateCountdown();
        // Runs after the explorer's return, so Headcount already reflects it.
        RunAbsence();

        // One-shot end sounds play once and are cleared with the group sound.
        PlayDaySound(_nextEndDaySound ?? _endDaySound);
        if (!string.IsNullOrEmpty(_nextEndDayGroupSound))
            GlobalTools.PlaySound(SoundManager.Instance.LoadFromGroup(_nextEndDayGroupSound));
        _nextEndDaySound = _nextEndDayGroupSound = null;

        // When the game is over, EndGame shows the outro and the coroutine stops; no new day
        // begins.
        if (IsGameOver())
        {
            EndGame();
            yield break;
        }
        yield return BeginDay(false);
    }

    /// <summary>
    /// An expedition can be planned for the next day, but not on the day one is chosen.
    /// </summary>
    private void ShowPlanExpedition()
    {
        if (_planExpedition != null)
            _planExpedition.IsVisible = _eventManager.SurvivalEventType != ESurvivalEventType.EXPEDITION_EVENT && _eventManager.CanPlanExpedition();
    }

    /// <summary>
    /// The character chosen on the expedition page goes out with what was picked for them.
    /// </summary>
    private void SendExpedition()
    {
        Character chosen = _eventManager.LastExpeditionChar;
        // The character goes only on an expedition event day, when home, alive and with no
        // expedition already running; the choice is cleared either way so it does not carry over
        // to another day.
        if (_eventManager.SurvivalEventType == ESurvivalEventType.EXPEDITION_EVENT && chosen != null && !chosen.AwayOnExpedition && !chosen.Dead
            && !_eventManager.ExpeditionRunning)
        {
            SurvivalEvent current = _eventManager.CurrentEvent;
            // The event's ignore flags count as false when there is no current event.
            chosen.GoOnExpedition(_eventManager.MinExpeditionTime, _eventManager.MaxExpeditionTime,
                current != null && current.IgnoreExpeditionEvent, current != null && current.IgnoreExpeditionRisks);
        }
        _eventManager.LastExpeditionChar = null;
    }

    /// <summary>
    /// While nobody is in the shelter, trouble may come to it.
    /// </summary>
    private void RunAbsence()
    {
        // Counts up only while someone is alive but nobody is in the shelter; e.g. the only
        // survivor out for three days gives 1, 2, 3, and the first day back home resets it to 0.
        if (Headcount == 0 && AnyoneAlive)
        {
            _daysOfAbsence++;
            _eventManager.TryToRunAbsenceEvent(_daysOfAbsence, Data.DaysSurvived);
        }
        else
        {
            _daysOfAbsence = 0;
        }
    }

    private void AppendCharactersStatus(StringBuilder status)
    {
        List<string> parameters = new List<string>();
        foreach (Character c in _characterManager.GetCharacters())
        {
            // Dead characters are skipped unless DeadChanged is set.
            if (c.Dead && !c.DeadChanged)
                continue;
            bool more = true;
            bool checkDead = true;
            // GenerateStatusConfiguration adds parameters after the name and returns whether more
            // lines follow; checkDead is true only on a character's first call.
            while (more)
            {
                parameters.Clear();
                parameters.Add(c.Name);
                more = c.GenerateStatusConfiguration(parameters, checkDead);
                checkDead = false;
                // Only parameters beyond the name produce text, and the two line breaks follow
                // only when GetStatusInfo appended something.
                if (parameters.Count > 1)
                {
                    int length = status.Length;
                    _eventManager.GetStatusInfo(status, parameters);
                    if (status.Length > length)
                        SurvivalGUI.AddLineBreak(status, 2);
                }
            }
        }
    }

    private bool IsGameOver()
    {
        // && binds tighter than ||, so an empty shelter ends the game only while no expedition
        // runs; each other condition ends it on its own.
        return _characterManager.AreControlCharsDeadOrGone() || Headcount == 0 && !_eventManager.ExpeditionRunning
            || _eventManager.GoalAchieved || _eventManager.GoalFailed || _eventManager.AbsenceFail;
    }

    /// <summary>
    /// The outro shows in the journal, the conclusion and the records are written; Next goes on to
    /// the conclusion scene.
    /// </summary>
    private void EndGame()
    {
        // The save goes first, so the ended game cannot be resumed.
        DeleteSave();
        GameSessionData data = Data;
        StringBuilder outro = _survivalGUI.StatusText;
        // The outro is the status builder: character status first, then the outro text appended to
        // it.
        AppendCharactersStatus(outro);
        _eventManager.GetOutroInfo(outro, outro);
        ShowDayTitle();
        _survivalGUI.ResetStatus();
        _survivalGUI.SetStatusText(outro.ToString());
        _survivalGUI.ProcessStatusText();
        _survivalGUI.ShowEnd();

        ConclusionData conclusion = data.Conclusion;
        conclusion.DaysSurvived = data.DaysSurvived;
        conclusion.GoalAchieved = _eventManager.GoalAchieved;
        conclusion.GoalFailed = _eventManager.GoalFailed;
        conclusion.AbsenceFail = _eventManager.AbsenceFail;
        conclusion.Resolution = _eventManager.Resolution;
        conclusion.ControlCharsAlive = !_characterManager.AreControlCharsDeadOrGone();
        conclusion.TimesDefendedBunker = _eventManager.GetFlag<int>("TimesDefendedBunker");
        foreach (Character c in _characterManager.GetCharacters())
            conclusion.SetSurvived(c.Name, !c.Dead && !c.Gone);

        PlayerProfile profile = Settings.Data.PlayerProfile;
        profile.AddRecord("TotalSurvival", data.DaysSurvived);
        profile.AddRecord("SurvivalCount", 1);
        // LongestSurvival is only ever added to, so a new best is added as the difference: a best
        // of 7 and a run of 10 days adds 3, giving 10.
        if (data.DaysSurvived > profile.GetRecord<int>("LongestSurvival"))
            profile.AddRecord("LongestSurvival", data.DaysSurvived - profile.GetRecord<int>("LongestSurvival"));
        profile.AddRecord(conclusion.ControlCharsAlive ? "SurvivedSurvival" : "PerishedSurvival", 1);

        // OUTRO keeps the status panel; clearing _dayEnding lets Next lead to the conclusion.
        SetState(EJournalState.OUTRO);
        _survivalGUI.FadeScene(true);
        _survivalGUI.ShowJournal(true);
        _dayEnding = false;
    }

    private void GoToConclusion()
    {
        Loader.NextLevelName = "conclusion";
        Loader.GoToLoading();
    }

    /// <summary>
    /// Leaves the shelter: the day stops here; with ExitToMenu set, the game goes back to the main
    /// menu. The day can be continued from its save.
    /// </summary>
    public void Exit()
    {
        // Stops any running transition, EndDay included, part-way; the file on disk stays the save
        // made as the day opened.
        StopAllCoroutines();
        if (ExitToMenu)
        {
            Loader.NextLevelName = "main_menu";
            Loader.GoToLoading();
        }
    }

    #endregion

    #region The journal

    private void SetState(EJournalState state)
    {
        _state = state;
        // Every state change starts again at the first status page.
        _survivalGUI.CurrentStatusPage = 0;
        // The outro reuses the status panel.
        bool status = state == EJournalState.STATUS || state == EJournalState.OUTRO;
        _survivalGUI.ShowControl("StatusPanel", status, 1f, 0f, true);
        if (status)
            _survivalGUI.ScrollStatusPage(0, false, true);
        // The ration panel gets the food and water amounts with consumption counted.
        _survivalGUI.ShowRationPanel(state == EJournalState.RATIONS, _rationManager.FoodWithConsumption, _rationManager.WaterWithConsumption);
        _survivalGUI.ShowEventPanel(state == EJournalState.EVENT);
        if (_prevButton != null)
            _prevButton.IsVisible = state == EJournalState.RATIONS || state == EJournalState.EVENT;
        // Checked again on each change, since entering the event page may have to hide Next.
        ValidateEndDay();
        if (PageTurned != null)
            PageTurned();
    }

    /// <summary>
    /// The next page of the journal; after the event page the day ends.
    /// </summary>
    public void PushState()
    {
        // Ignored during a transition or while Next is hidden, so an open decision holds the end
        // of the day.
        if (_dayEnding || !_nextButton.IsVisible)
            return;
        // In STATUS or OUTRO the remaining status pages are turned first; e.g. with 3 pages Next
        // goes 0, 1, 2 before the state changes.
        if ((_state == EJournalState.STATUS || _state == EJournalState.OUTRO) && _survivalGUI.CurrentStatusPage + 1 < _survivalGUI.StatusPages)
        {
            _survivalGUI.CurrentStatusPage++;
            _survivalGUI.ScrollStatusPage(0, true);
            if (PageTurned != null)
                PageTurned();
            return;
        }
        switch (_state)
        {
            case EJournalState.STATUS:
                SetState(EJournalState.RATIONS);
                break;
            case EJournalState.RATIONS:
                SetState(EJournalState.EVENT);
                break;
            case EJournalState.EVENT:
                StartCoroutine(EndDay());
                break;
            case EJournalState.OUTRO:
                // Stays set, so no further input acts while the conclusion loads.
                _dayEnding = true;
                GoToConclusion();
                break;
        }
    }

    /// <summary>
    /// The previous page of the journal.
    /// </summary>
    public void PullState()
    {
        if (_dayEnding)
            return;
        // Status pages are turned back before the state changes; SetState resets the page to 0, so
        // this follows turning pages forward.
        if (_survivalGUI.CurrentStatusPage > 0)
        {
            _survivalGUI.CurrentStatusPage--;
            _survivalGUI.ScrollStatusPage(0, false);
            if (PageTurned != null)
                PageTurned();
            return;
        }
        // STATUS and OUTRO have no earlier page.
        if (_state == EJournalState.EVENT)
            SetState(EJournalState.RATIONS);
        else if (_state == EJournalState.RATIONS)
            SetState(EJournalState.STATUS);
    }

    /// <summary>
    /// The day can end unless a yes or no decision is still open on the event page.
    /// </summary>
    public void ValidateEndDay()
    {
        // Open only on the event page of a yes or no event with no decision made yet.
        bool open = _state == EJournalState.EVENT && _eventManager.SurvivalEventType == ESurvivalEventType.YES_NO_EVENT
            && _eventManager.LastDecisionYes == EYesAndNoDecision.NONE;
        if (_nextButton != null)
            _nextButton.IsVisible = !open;
    }

    public void InvokeShowNextButton()
    {
        if (_nextButton != null)
            _nextButton.IsVisible = true;
    }

    /// <summary>
    /// The yes and no buttons of a decision event.
    /// </summary>
    public void DecideYes()
    {
        Decide(EYesAndNoDecision.YES);
    }

    public void DecideNo()
    {
        Decide(EYesAndNoDecision.NO);
    }

    private void Decide(EYesAndNoDecision decision)
    {
        if (_dayEnding)
            return;
        // A decision can be changed until the day ends; EndDay's ExecuteEvent reads the last one.
        _eventManager.LastDecisionYes = decision;
        _survivalGUI.ShowControl("ButtonYes", decision == EYesAndNoDecision.YES, 1f, 0.3f);
        _survivalGUI.ShowControl("ButtonNo", decision == EYesAndNoDecision.NO, 1f, 0.3f);
        GlobalTools.PlaySound("DiaryConfirm");
    }

    public void InvokeShowJournal()
    {
        _survivalGUI.JournalHidden = false;
        if (ShowTheJournal != null)
            ShowTheJournal();
    }

    public void InvokeHideJournal()
    {
        _survivalGUI.JournalHidden = true;
        if (HideTheJournal != null)
            HideTheJournal();
    }

    /// <summary>
    /// Show and hide both start the same GUI transition; they differ only in the event raised
    /// first.
    /// </summary>
    public void InvokeShowJournalTemp(CustomAction onFinished)
    {
        if (ShowTheJournalTemp != null)
            ShowTheJournalTemp();
        StartCoroutine(_survivalGUI.TransitionJournalTemp(onFinished));
    }

    public void InvokeHideJournalTemp(CustomAction onFinished)
    {
        if (HideTheJournalTemp != null)
            HideTheJournalTemp();
        StartCoroutine(_survivalGUI.TransitionJournalTemp(onFinished));
    }

    public void ShowJournalTemp()
    {
        _survivalGUI.ShowJournalTemp(true);
    }

    /// <summary>
    /// SurvivalGUI.ShowTimer calls these as the day's timer shows and hides; nothing else listens for them.
    /// </summary>
    public void InvokeTimerFadeIn()
    {
    }

    public void InvokeTimerFadeOut()
    {
    }

    public void InvokeSceneFadeIn()
    {
        // The scene is shown before listeners hear of the fade.
        _survivalGUI.ShowScene(true);
        if (SceneFadeIn != null)
            SceneFadeIn();
    }

    public void InvokeSceneFadeOut()
    {
        if (SceneFadeOut != null)
            SceneFadeOut();
    }

    #endregion

    #region The shelter

    /// <summary>
    /// The shelter shows the items that it holds, and only those.
    /// </summary>
    public void ShowItems()
    {
        // Each template is shown or hidden by whether the session lists its SurvivalName as
        // available.
        foreach (Item item in _itemManager.Templates)
            _survivalGUI.ShowItem(item.SurvivalName, Data.IsAvailable(item.SurvivalName));
    }

    public void ShowItem(GameObject item, bool show)
    {
        _survivalGUI.ShowItem(item, show);
    }

    public void ShowItem(string name, bool show, GameObject parent = null)
    {
        _survivalGUI.ShowItem(name, show, parent);
    }

    public bool IsItemVisible(GameObject item)
    {
        return _survivalGUI.IsItemVisible(item);
    }

    public bool IsShown(string name, GameObject parent = null)
    {
        return _survivalGUI.IsShown(name, parent);
    }

    public void ShowTooltip(bool show, string text1, string text2)
    {
        _survivalGUI.ShowTooltip(show, text1, text2);
    }

    public void ToggleFan()
    {
        _survivalGUI.FanOn = !_survivalGUI.FanOn;
    }

    public void FlickerLightsGo()
    {
        StartCoroutine(FlickerLights());
    }

    private IEnumerator FlickerLights()
    {
        // Four toggles 0.1 s apart, an even count, so the lights end as they started.
        for (int i = 0; i < 4; i++)
        {
            _survivalGUI.ToggleLights();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Each of these overrides applies to the next transition only.
    /// </summary>
    public void SetEndDaySound(string sound)
    {
        _nextEndDaySound = sound;
    }

    /// <summary>
    /// The group sound plays as well as the end sound, a random one from the group.
    /// </summary>
    public void SetEndDayGroupSound(string group)
    {
        _nextEndDayGroupSound = group;
    }

    public void SetStartDaySound(string sound)
    {
        _nextStartDaySound = sound;
    }

    private void PlayDaySound(string sound)
    {
        if (!string.IsNullOrEmpty(sound))
            GlobalTools.PlaySound(sound);
    }

    /// <summary>
    /// Progress towards an achievement, in percent; at 100 it unlocks.
    /// </summary>
    public void ProgressAchievement(string id, int value)
    {
        // The statistic is the id with "_Progress" added and the target is 100, so value adds
        // percentage points; e.g. 30 three times and then 10 reaches 100 and unlocks.
        Settings.Data.PlayerProfile.ProgressAchievement(id, id + "_Progress", value, 100, true, true);
    }

    #endregion
}
