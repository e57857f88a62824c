/*
 * Runs the day-by-day event flow of a survival game. It holds the event collections and picks each
 * day's event from the custom queue, from scheduled entries or from random rolls. SetEvent shows
 * the matching GUI panel, and ExecuteEvent resolves the player's choice and records it as a
 * PastEvent. Selection keeps running percentages (event, reported-item and end-countdown chance)
 * that rise after each miss and reset after a hit. The class also tracks the end countdown, the
 * fallout window, the goal outcome, protection points, typed flags and a recorded story, which it
 * turns into journal text through TextCollections. SaveGame and LoadGame write and read all
 * runtime state in one shared fixed order, and the SurvivalControl controller is looked up lazily.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// Unity serializes the [SerializeField] members set in the inspector. Runtime state such as
/// scheduled events, past events, flags and item changes is instead written by hand in SaveGame.
/// </summary>
[System.Serializable]
public class EventManager : ISaveable
{
		/// <summary>
		/// In this class, story events are reached only through name or tag lookups (FindEvent,
		/// ScheduleEvent). Random selection never draws from this list.
		/// </summary>
		[SerializeField]
		private List<SurvivalEvent> _storyEventDatabaseSerialize;

		/// <summary>
		/// Pool that SelectNextDecisionEvent draws from at random. Events flagged RemoveAfterUse
		/// are taken out of it once chosen.
		/// </summary>
		[SerializeField]
		private List<SurvivalEvent> _decisionEventDatabaseSerialize;

		/// <summary>
		/// Pool for events after an expedition. CanRunExpedition refuses while this list is empty.
		/// </summary>
		[SerializeField]
		private List<SurvivalEvent> _postExpeditionEventDatabaseSerialize;

		/// <summary>
		/// Fallback pool, used when the decision roll misses or no decision event qualifies.
		/// </summary>
		[SerializeField]
		private List<SurvivalEvent> _peaceEventDatabaseSerialize;

		/// <summary>
		/// Pool that TryToRunAbsenceEvent draws from when its trouble roll succeeds.
		/// </summary>
		[SerializeField]
		private List<SurvivalEvent> _absenceEventDatabaseSerialize;

		/// <summary>
		/// Initialize copies this list into CustomEvents when the session's custom events path is
		/// "Events/Custom".
		/// </summary>
		[SerializeField]
		private List<SurvivalEvent> _customEventsSerialize;

		/// <summary>
		/// Initialize copies this list into CustomEvents when the session's custom events path is
		/// "Events/Tutorial".
		/// </summary>
		[SerializeField]
		private List<SurvivalEvent> _tutorialEventsSerialize;

		/// <summary>
		/// SelectEvent offers an expedition only when DaysSurvived is strictly greater than this
		/// value. With the default of 1, the earliest such day is day 2.
		/// </summary>
		[SerializeField]
		private int _daysWithoutExpeditions = 1;

		/// <summary>
		/// A decision event can be rolled only when DaysSurvived is strictly greater than this
		/// value.
		/// </summary>
		[SerializeField]
		private int _daysWithoutDecisions = 1;

		/// <summary>
		/// Percent threshold that the 0..99 decision roll must stay under. The constructor starts
		/// it at _eventChanceLow, and SaveGame stores it.
		/// </summary>
		[SerializeField]
		private int _eventChance;

		/// <summary>
		/// Percent threshold for turning a decision event into one that needs a reported item. It
		/// is set to 0 when that happens and rises by _reportedEventChanceIncrease after each miss.
		/// </summary>
		[SerializeField]
		private int _reportedEventChance;

		/// <summary>
		/// Value _eventChance returns to whenever a decision event is chosen.
		/// </summary>
		[SerializeField]
		private int _eventChanceLow = 60;

		/// <summary>
		/// Amount added to _eventChance on each day without a decision event. From 60 the threshold
		/// goes 75, 90, then 105, and at 105 every 0..99 roll succeeds.
		/// </summary>
		[SerializeField]
		private int _eventChanceIncrease = 15;

		[SerializeField]
		private int _reportedEventChanceIncrease = 10;

		/// <summary>
		/// These bounds are only exposed through MinExpeditionTime and MaxExpeditionTime.
		/// </summary>
		[SerializeField]
		private int _minExpeditionTime = 2;

		[SerializeField]
		private int _maxExpeditionTime = 6;

		/// <summary>
		/// Both energy drop bounds are negative and are only exposed through their properties.
		/// </summary>
		[SerializeField]
		private int _expeditionEnergyDropMin = -60;

		[SerializeField]
		private int _expeditionEnergyDropMax = -30;

		/// <summary>
		/// Initialize uses Random.Range(5, 21), whose int maximum is exclusive, so the fallout ends
		/// on a day from 5 to 20.
		/// </summary>
		[SerializeField]
		private int _minFalloutTime = 5;

		[SerializeField]
		private int _maxFalloutTime = 21;

		/// <summary>
		/// The absence trouble threshold grows by this much per day of absence, starting from
		/// _absenceTroubleStartChance.
		/// </summary>
		[SerializeField]
		private int _absenceTroubleChanceIncrease = 15;

		[SerializeField]
		private int _absenceTroubleStartChance = 20;

		/// <summary>
		/// Initialize overwrites the sickness and inventory damage chances with the current
		/// difficulty's values.
		/// </summary>
		[SerializeField]
		private int _chanceToGetSickOnFallout = 100;

		[SerializeField]
		private int _chanceToGetSickAfterFallout = 30;

		[SerializeField]
		private int _chanceToBreakExpeditionInventory = 55;

		/// <summary>
		/// StartCountdown picks a length in the range 15..34, because the int maximum is exclusive.
		/// </summary>
		[SerializeField]
		private int _endCountdownTimeMin = 15;

		[SerializeField]
		private int _endCountdownTimeMax = 35;

		/// <summary>
		/// Subtracted on each TryToStartCountdown call while the countdown is active.
		/// </summary>
		[SerializeField]
		private int _endCountdownTimeDrop = 5;

		/// <summary>
		/// Has no initializer, so it starts at the serialized value (0 by default). It grows by
		/// _endCountdownChanceIncrease after each failed start roll.
		/// </summary>
		[SerializeField]
		private int _endCountdownChance;

		/// <summary>
		/// Initialize replaces this with the difficulty's raiders-follow chance.
		/// </summary>
		[SerializeField]
		private int _endCountdownChanceIncrease = 15;

		/// <summary>
		/// Both rescue storyline events are scheduled on a random day from 7 to 14 with these
		/// defaults.
		/// </summary>
		[SerializeField]
		private int _earlyStorylineStart = 7;

		[SerializeField]
		private int _lateStorylineStart = 15;

		/// <summary>
		/// Base percent for CanExpeditionDodgeBandits. It is saved and loaded, so it persists
		/// across sessions.
		/// </summary>
		[SerializeField]
		private int _expeditionBanditDodgeChance = 25;

		/// <summary>
		/// Events waiting for their NextOccurrenceDay. Each selection tests and prunes the list,
		/// and it is saved as name/day pairs.
		/// </summary>
		private List<SurvivalEvent> _scheduledEvents = new List<SurvivalEvent>();

		/// <summary>
		/// A non-empty string means a protector item is active (see IsProtectorItemActive).
		/// </summary>
		private string _currentProtectorItem = string.Empty;

		[SerializeField]
		private int _expeditionChanceIncrease = 15;

		[SerializeField]
		private int _recordedStoriesToReport = 13;

		/// <summary>
		/// Only exposed through ExpeditionChanceIncreasers. This class does not read it.
		/// </summary>
		[SerializeField]
		private string[] _expeditionChanceIncreasers;

		/// <summary>
		/// Each TextCollection is read only through GetParametrisedJournalEntry, which returns an
		/// empty string when the collection is null.
		/// </summary>
		[SerializeField]
		private TextCollection _introTexts;

		[SerializeField]
		private TextCollection _outroTexts;

		[SerializeField]
		private TextCollection _rationTexts;

		[SerializeField]
		private TextCollection _statusTexts;

		[SerializeField]
		private TextCollection _shortTexts;

		[SerializeField]
		private TextCollection _eventTexts;

		[SerializeField]
		private TextCollection _expeditionTexts;

		/// <summary>
		/// History of executed events, oldest first. SelectNextEvent uses it to avoid repeats, and
		/// WasEventRun and WasEventSuccessful query it.
		/// </summary>
		private List<PastEvent> _pastEvents = new List<PastEvent>();

		/// <summary>
		/// Story lines in insertion order. Each entry carries its insertion index, day and priority
		/// as strings.
		/// </summary>
		private List<TextEntry> _recordedStory = new List<TextEntry>();

		/// <summary>
		/// Set by AchieveGoal or the Resolution setter. SaveGame does not write it.
		/// </summary>
		private EGameResolution _resolution;

		private bool _goalAchieved;

		private bool _goalFailed;

		private bool _endCountdownActive;

		private bool _absenceFail;

		private int _endCountdownVal;

		/// <summary>
		/// Values are stored as object and written directly by BinaryFormatter, so each value must
		/// be a serializable type.
		/// </summary>
		private Dictionary<string, object> _eventFlags = new Dictionary<string, object>();

		private List<TextEntry> _approvedjournalEntries = new List<TextEntry>();

		/// <summary>
		/// Last day that counts as fallout (see IsFallout).
		/// </summary>
		private int _falloutEndDay;

		/// <summary>
		/// Protection points, kept in 0..99 by ChangeProtection and consumed by UseProtection.
		/// </summary>
		private int _eventProtection;

		/// <summary>
		/// Items gained since the last ResetAddedAndRemoved. This list and its partner hold
		/// templates from ItemManager.
		/// </summary>
		private List<Item> _addedItems = new List<Item>();

		private List<Item> _removedItems = new List<Item>();

		/// <summary>
		/// Event being shown. ExecuteEvent(int, ...) clears it after running it.
		/// </summary>
		private SurvivalEvent _currentEvent;

		/// <summary>
		/// Chooses which panel SetEvent opens. A PEACE_EVENT value set before SetEvent keeps an
		/// item event from opening the item panel.
		/// </summary>
		private ESurvivalEventType _survivalEventType;

		/// <summary>
		/// The player's answer to an item event: a specific item, food or water. ExecuteEvent and
		/// Reset clear all three fields.
		/// </summary>
		private Item _lastItemUsed;

		private bool _lastItemUsedFood;

		private bool _lastItemUsedWater;

		private bool _expeditionPlanned;

		/// <summary>
		/// Set through LastDecisionYes. ExecuteEvent counts only YES as success.
		/// </summary>
		private EYesAndNoDecision _lastDecisionYes;

		private Character _lastExpeditionChar;

		/// <summary>
		/// Non-null while a character is away. This blocks CanRunExpedition and makes
		/// ExpeditionRunning true.
		/// </summary>
		private Character _currentExpeditionChar;

		private int _nextExpeditionReturnChanceBonus;

		/// <summary>
		/// First-in queue that takes priority over scheduled and random events in both selection
		/// methods.
		/// </summary>
		private List<SurvivalEvent> _customEvents = new List<SurvivalEvent>();

		private int _yesDecisions;

		private int _noDecisions;

		/// <summary>
		/// Fixed parameter sets passed as constParams to the ration and expedition text lookups.
		/// </summary>
		private string[] _dadHungryParams = new string[]
		{
				"dad",
				"hungry"
		};

		private string[] _momHungryParams = new string[]
		{
				"mom",
				"hungry"
		};

		private string[] _sonHungryParams = new string[]
		{
				"son",
				"hungry"
		};

		private string[] _daughterHungryParams = new string[]
		{
				"daughter",
				"hungry"
		};

		private string[] _raidersExpeditionParams = new string[]
		{
				"raiders",
				"status"
		};

		private string[] _noDangerExpeditionParams = new string[]
		{
				"nodanger",
				"status"
		};

		private string[] _falloutExpeditionParams = new string[]
		{
				"fallout",
				"status"
		};

		/// <summary>
		/// Running food and water deltas. Callers add to them, ExecuteEvent subtracts one per food
		/// or water use, and ResetAddedAndRemoved zeroes them.
		/// </summary>
		private float _foodChange;

		private float _waterChange;

		private SurvivalControl _survivalControl;

		public EventManager()
		{
				// Field initializers run before this body, so _eventChance takes the initialized
				// _eventChanceLow of 60.
				_eventChance = _eventChanceLow;
		}

		private SurvivalControl SurvivalControl
		{
				get
				{
						// Unity's bool conversion treats a destroyed controller as false. The
						// lookup therefore runs again until a live controller is found, and the
						// property returns null if there is none.
						if (!_survivalControl)
						{
								_survivalControl = GlobalTools.GetController<SurvivalControl>();
								if (_survivalControl)
								{
										// The handler clears the cache when the controller is
										// destroyed, so a later call looks it up again instead of
										// keeping a dead reference.
										_survivalControl.onDestroy += delegate
										{
												_survivalControl = null;
										};
								}
						}
						return _survivalControl;
				}
		}

		/// <summary>
		/// One record of an executed event: the event, whether it succeeded, the day, and whether
		/// it was flagged RemoveAfterUse.
		/// </summary>
		private class PastEvent : ISaveable
		{
				private SurvivalEvent _event;

				private bool _success;

				private int _day;

				private bool _deleted;

				public PastEvent()
				{
				}

				public PastEvent(SurvivalEvent survivalEvent, bool success, int day, bool deleted)
				{
						this._event = survivalEvent;
						this._success = success;
						this._day = day;
						this._deleted = deleted;
				}

				/// <summary>
				/// Keeps its own static cache, shared by every PastEvent, because LoadGame needs
				/// the EventManager before any instance holds a reference to it.
				/// </summary>
				private static SurvivalControl SurvivalControl
				{
						get
						{
								if (!_survivalControl)
								{
										_survivalControl = GlobalTools.GetController<SurvivalControl>();
										if (_survivalControl)
										{
												_survivalControl.onDestroy += delegate
												{
														_survivalControl = null;
												};
										}
								}
								return _survivalControl;
						}
				}

				public SurvivalEvent Event
				{
						get
						{
								return this._event;
						}
						set
						{
								this._event = value;
						}
				}

				public bool Success
				{
						get
						{
								return this._success;
						}
						set
						{
								this._success = value;
						}
				}

				public int Day
				{
						get
						{
								return this._day;
						}
						set
						{
								this._day = value;
						}
				}

				public bool Deleted
				{
						get
						{
								return this._deleted;
						}
						set
						{
								this._deleted = value;
						}
				}

				//SAVING
				//save survival event name, if null use empty string
				//save success, day and deleted
				public void SaveGame(BinaryFormatter bf, FileStream file)
				{
						bf.Serialize(file, (this._event == null) ? string.Empty : this._event.Name);
						bf.Serialize(file, this._success);
						bf.Serialize(file, this._day);
						bf.Serialize(file, this._deleted);
				}

				//LOADING
				//load survival event name, find it
				//load success, day and deleted
                public void LoadGame(BinaryFormatter bf, FileStream file)
                {
                    string name = bf.Deserialize(file) as string;
                    this._success = (bool)bf.Deserialize(file);
                    this._day = (int)bf.Deserialize(file);
                    this._deleted = (bool)bf.Deserialize(file);
                    EventManager em = SurvivalControl.TheEventManager;
                    // If the name matches no collection, Event stays null. WasEventRun,
                    // WasEventSuccessful and TestPreviousEvents skip such records.
                    this._event = em.FindEvent(name, this._deleted);
                }

                private static SurvivalControl _survivalControl;
		}

        /// <summary>
        /// Every write here has a matching read at the same position in LoadGame. Adding, removing
        /// or reordering a value without mirroring it there makes every later read wrong or throw
        /// on a cast. Events, characters and items are written by name and resolved back to objects
        /// on load.
        /// </summary>
        public void SaveGame(BinaryFormatter bf, FileStream file)
        {
            // An empty string stands for no current event, and LoadGame maps it back to null.
            bf.Serialize(file, (this._currentEvent == null) ? string.Empty : this._currentEvent.Name);

            bf.Serialize( file, _daysWithoutExpeditions );
            bf.Serialize( file, _daysWithoutDecisions );
            bf.Serialize( file, _eventChance );
            bf.Serialize( file, _reportedEventChance);

            bf.Serialize( file, _endCountdownChance );
            bf.Serialize( file, _expeditionBanditDodgeChance);
            bf.Serialize(file,_expeditionPlanned);

            // scheduled events
            bf.Serialize(file, _scheduledEvents.Count);
            // Each scheduled entry is written as its name followed by its NextOccurrenceDay, after
            // the count.
            for (int i = 0; i < _scheduledEvents.Count; ++i)
            {
                bf.Serialize(file, _scheduledEvents[i].Name);
                bf.Serialize(file, _scheduledEvents[i].NextOccurrenceDay);
            }

            bf.Serialize( file, _goalAchieved );
            bf.Serialize( file, _goalFailed );
            bf.Serialize( file, _endCountdownActive );
            bf.Serialize( file, _endCountdownVal );
            bf.Serialize( file, _falloutEndDay );
            // An empty name marks that no expedition is running.
            bf.Serialize( file, _currentExpeditionChar==null ? string.Empty : _currentExpeditionChar.Name );
            bf.Serialize( file, _nextExpeditionReturnChanceBonus );
            bf.Serialize( file, _yesDecisions );
            bf.Serialize( file, _noDecisions );
            bf.Serialize( file, _eventProtection );
            bf.Serialize( file, _currentProtectorItem );

            // Each PastEvent writes four values (name, success, day, deleted) after the count.
            bf.Serialize(file, _pastEvents.Count);
            for (int i = 0; i < _pastEvents.Count; ++i)
            {
                _pastEvents[i].SaveGame(bf, file);
            }

            bf.Serialize(file, _recordedStory.Count);
            for (int i = 0; i < _recordedStory.Count; ++i)
            {
                _recordedStory[i].SaveGame(bf, file);
            }

            // flag dictionary
            bf.Serialize(file, _eventFlags.Count);
            // Writes key then value for each flag. Dictionary order is not fixed, but LoadGame
            // only needs the pairs to stay together.
            foreach (var kvp in _eventFlags)
            {
                bf.Serialize(file, kvp.Key);
                bf.Serialize(file, kvp.Value);
            }

            bf.Serialize( file, _addedItems.Count );
            for (int i = 0; i < _addedItems.Count; ++i)
            {
                // Items are saved by SurvivalName and restored as templates from ItemManager.
                bf.Serialize(file, _addedItems[i].SurvivalName);
            }

            bf.Serialize( file, _removedItems.Count );
            for (int i = 0; i < _removedItems.Count; ++i)
            {
                bf.Serialize(file, _removedItems[i].SurvivalName);
            }

            bf.Serialize( file, _foodChange );
            bf.Serialize( file, _waterChange );
        }

        /// <summary>
        /// Reads in exactly SaveGame's order. Lists and the flag dictionary are appended to, not
        /// cleared, so this expects a freshly built manager. A flag key that is already present
        /// makes Dictionary.Add throw.
        /// </summary>
        public void LoadGame(BinaryFormatter bf, FileStream file)
        {
            string currentEventName = bf.Deserialize(file) as string;
            if (string.IsNullOrEmpty(currentEventName))
            {
                _currentEvent = null;
            }
            else
            {
                _currentEvent = FindEvent(currentEventName, false);
            }

            // With no saved current event this passes null, which SetEvent treats as an expedition
            // day, so the expedition panel opens.
            SetEvent(_currentEvent);

            _daysWithoutExpeditions = (int)bf.Deserialize( file );
            _daysWithoutDecisions = (int)bf.Deserialize( file );
            _eventChance = (int)bf.Deserialize( file );
            _reportedEventChance = (int)bf.Deserialize( file );
            
            _endCountdownChance = (int)bf.Deserialize( file );
            _expeditionBanditDodgeChance = (int)bf.Deserialize( file );
            _expeditionPlanned = (bool)bf.Deserialize( file );

            int scheduledEventCount = (int)bf.Deserialize(file);
            for (int i = 0; i < scheduledEventCount; ++i)
            {
                string eventName = bf.Deserialize(file) as string;
                int nextOccurrenceDay = (int)bf.Deserialize(file);
                // FindEvent takes an event flagged RemoveAfterUse out of its collection, so the
                // current-event lookup above may already have removed it. A scheduled entry with
                // that same name then reuses _currentEvent. Names that resolve to nothing are
                // dropped.
                SurvivalEvent scheduledEvent = FindEvent(eventName, true);
                if (scheduledEvent == null && _currentEvent != null && _currentEvent.Name == eventName)
                {
                    scheduledEvent = _currentEvent;
                }
                if (scheduledEvent != null)
                {
                    scheduledEvent.NextOccurrenceDay = nextOccurrenceDay;
                    _scheduledEvents.Add(scheduledEvent);
                }
            }

            _goalAchieved = (bool)bf.Deserialize( file );
            _goalFailed = (bool)bf.Deserialize( file );
            _endCountdownActive = (bool)bf.Deserialize( file );
            _endCountdownVal = (int)bf.Deserialize( file );
            _falloutEndDay = (int)bf.Deserialize( file );
            string currentExpName = bf.Deserialize(file) as string;
            // The expedition character is restored only for a non-empty name. Otherwise the field
            // keeps its current value.
            if (!string.IsNullOrEmpty(currentExpName))
            {
                _currentExpeditionChar = SurvivalControl.TheCharacterManager.GetCharacter(currentExpName, false);
            }
            _nextExpeditionReturnChanceBonus = (int)bf.Deserialize( file );
            _yesDecisions = (int)bf.Deserialize( file );
            _noDecisions = (int)bf.Deserialize( file );
            _eventProtection = (int)bf.Deserialize( file );
            _currentProtectorItem = bf.Deserialize( file ) as string;

            // Each PastEvent reads its own four values and resolves its event by name.
            int pastEventsCount = (int)bf.Deserialize(file);
            for (int i = 0; i < pastEventsCount; ++i)
            {
                PastEvent pe = new PastEvent();
                pe.LoadGame(bf, file);
                _pastEvents.Add(pe);
            }
            int recordedStoriesCount = (int)bf.Deserialize(file);
            for (int i = 0; i < recordedStoriesCount; ++i)
            {
                TextEntry te = new TextEntry();
                te.LoadGame(bf, file);
                _recordedStory.Add(te);
            }

            // Flag values come back as whatever type was saved. GetFlag later unboxes them, so the
            // saved type must match the requested one.
            int eventFlagsCount = (int)bf.Deserialize(file);
            for (int i = 0; i < eventFlagsCount; ++i)
            {
                string key = bf.Deserialize(file) as string;
                object val = bf.Deserialize(file);
                _eventFlags.Add(key, val);
            }
            
            ItemManager im = SurvivalControl.TheItemManager;
            int addedItemsCount = (int)bf.Deserialize( file );
            for (int i = 0; i < addedItemsCount; ++i)
            {
                string itemName = bf.Deserialize( file ) as string;
                Item template = im.GetItemTemplate(itemName);
                // Item names without a template are skipped, so the restored list can be shorter
                // than the saved count.
                if (template!=null)
                {
                    _addedItems.Add(template);
                }
            }

            int removedItemsCount = (int)bf.Deserialize( file );
            for (int i = 0; i < removedItemsCount; ++i)
            {
                string itemName = bf.Deserialize( file ) as string;
                Item template = im.GetItemTemplate(itemName);
                if (template!=null)
                {
                    _removedItems.Add(template);
                }
            }

            // Both changes were written as float, so the float unboxing casts match.
            _foodChange = (float)bf.Deserialize( file );
            _waterChange = (float)bf.Deserialize( file );
        }

        /// <summary>
        /// Fills CustomEvents from the matching inspector list, rolls the fallout end on new games,
        /// and applies difficulty values. Any other custom events path, or an empty one, leaves
        /// CustomEvents unchanged.
        /// </summary>
        public void Initialize()
        {
            string customEventsPath = GameSessionData.Instance.CustomEventsPath;
            if (!string.IsNullOrEmpty(customEventsPath))
            {
                switch (customEventsPath)
                {
                    case "Events/Custom":
                        CustomEvents.AddRange(_customEventsSerialize);
                        break;
                    case "Events/Tutorial":
                        CustomEvents.AddRange(_tutorialEventsSerialize);
                        break;
                }
            }


			// On a loaded game this is skipped, because LoadGame supplies the fallout end day.
			if ( !GameSessionData.Instance.ToLoad )
			{
				_falloutEndDay = UnityEngine.Random.Range( _minFalloutTime, _maxFalloutTime );
			}
				// These difficulty values replace the inspector defaults on every call, new or
				// loaded game.
				_chanceToGetSickOnFallout = GameSessionData.Instance.GetCurrentDifficulty().ExpeditionSicknessFalloutChance.Value;
				_chanceToGetSickAfterFallout = GameSessionData.Instance.GetCurrentDifficulty().ExpeditionSicknessPostFalloutChance.Value;
				_endCountdownChanceIncrease = GameSessionData.Instance.GetCurrentDifficulty().ExpeditionRaidersFollowChance.Value;
				_chanceToBreakExpeditionInventory = GameSessionData.Instance.GetCurrentDifficulty().ExpeditionInventoryDmgChance.Value;
		}

        /// <summary>
        /// Clears the per-event answer state. Putting the type back to NONE keeps a previous
        /// PEACE_EVENT from making SetEvent treat the next item event as peace.
        /// </summary>
        public void Reset()
        {
            _survivalEventType = ESurvivalEventType.NONE;
            _lastDecisionYes = EYesAndNoDecision.NONE;
            _lastItemUsed = null;
            _lastItemUsedFood = false;
            _lastItemUsedWater = false;
            _lastExpeditionChar = null;
        }

		public void StartRescueStoryline()
		{
			// Each name is looked up with FindEvent(name, true) and scheduled on its own random
			// day from 7 to 14. A name that is not found makes that ScheduleEvent call return
			// false.
			this.ScheduleEvent( "RescueRadio", UnityEngine.Random.Range( _earlyStorylineStart, _lateStorylineStart ) );
			this.ScheduleEvent( "RebuildCall", UnityEngine.Random.Range( _earlyStorylineStart, _lateStorylineStart ) );
		}

		public void RecordStory( string txt, int day, int priority = 1 )
		{
			if ( !string.IsNullOrEmpty( txt ) )
			{
				// The stored index is the count at insert time, so chronological order can be
				// restored after sorting. All three values are stored as strings and parsed back
				// with int.Parse.
				_recordedStory.Add( new TextEntry( txt, _recordedStory.Count.ToString(), day.ToString(), priority.ToString() ) );
			}
		}

		/// <summary>
		/// Copies the story, optionally sorts it by ascending priority value, keeps only the first
		/// `entries` items when 0 &lt; entries &lt; count, and then optionally restores insertion
		/// order. Example: priorities 3,1,2,1,5 at indexes 0..4 with entries = 2 keep the two
		/// priority-1 entries, which are indexes 1 and 3. Pass -1 or 0 to keep everything.
		/// </summary>
		public TextEntry[] GetRecordedStory( int entries, bool prioritySort, bool chronologySort )
		{
			List<TextEntry> orderedEntries = new List<TextEntry>( _recordedStory );
			if ( prioritySort )
			{
				orderedEntries.Sort( delegate( TextEntry x, TextEntry y )
                    {
					// int.Parse throws on a non-numeric parameter. Entries made by RecordStory
					// always hold numbers.
					int xPriority = int.Parse( x.GetParam( 2 ) );
					int yPriority = int.Parse( y.GetParam( 2 ) );
					return xPriority.CompareTo( yPriority );
				} );
			}
			if ( entries > 0 && entries < orderedEntries.Count )
			{
				orderedEntries.RemoveRange( entries, ( orderedEntries.Count - entries ) );
			}
			if ( chronologySort )
			{
				orderedEntries.Sort( delegate( TextEntry x, TextEntry y )
                    {
					int xIndex = int.Parse( x.GetParam( 0 ) );
					int yIndex = int.Parse( y.GetParam( 0 ) );
					return xIndex.CompareTo( yIndex );
				} );
			}
			return orderedEntries.ToArray();
		}

		public static string GetStoryRecordText( TextEntry e, bool localized = true )
		{
			if ( e != null )
			{
				// The stored text is used as a localization key. The localized flag does not
				// change the result.
				return Settings.Data.LocalizationManager.GetValue( e.Text );
			}
			return null;
		}

		public static string GetStoryRecordDay( TextEntry e )
		{
			if ( e != null )
			{
				// Returns the day string that RecordStory stored.
				return e.GetParam( 1 );
			}
			return null;
		}

		/// <summary>
		/// While the countdown runs, each call shortens it by _endCountdownTimeDrop and returns
		/// true. Otherwise it rolls 0..99 against _endCountdownChance and starts the countdown on
		/// success. Each miss raises the chance: from 0 with an increase of 15 it goes 15, 30, 45.
		/// </summary>
		public bool TryToStartCountdown()
		{
			if ( this._endCountdownActive )
			{
				// Comparing before and after the drop schedules the assault only on the call that
				// crosses zero. From 3 the value goes to -2 and the assault is scheduled. The next
				// call goes to -7 and schedules nothing.
				bool wasUp = IsCountdownUp();
				this._endCountdownVal -= this._endCountdownTimeDrop;
				if ( !wasUp && IsCountdownUp() )
					this.ScheduleEvent( "InvasionAssault" );
				return true;
			}
			if ( UnityEngine.Random.Range( 0, 100 ) < this._endCountdownChance )
			{
				this.StartCountdown();
				return true;
			}
			this._endCountdownChance += this._endCountdownChanceIncrease;
			return false;
		}

		public void StartCountdown()
		{
			// Length is 15..34 with the defaults, since Unity's int Random.Range excludes the
			// maximum.
			this.StartCountdown( UnityEngine.Random.Range( this._endCountdownTimeMin, this._endCountdownTimeMax ) );
		}

		public void StartCountdown( int val )
		{
			this._endCountdownActive = true;
			this._endCountdownVal = val;
		}

		/// <summary>
		/// Counts down one step per call and stops once the value reaches zero. InvasionAssault is
		/// scheduled once, on the step that reaches zero.
		/// </summary>
		public void UpdateCountdown()
		{
			if ( this._endCountdownActive && !this.IsCountdownUp() )
			{
				this._endCountdownVal--;
				if ( IsCountdownUp() )
				{
					this.ScheduleEvent( "InvasionAssault" );
				}
			}
		}

		public bool IsCountdownUp()
		{
			// An inactive countdown is never up, whatever value is left in _endCountdownVal.
			return this._endCountdownActive && this._endCountdownVal <= 0;
		}

		public bool IsCountdownActive()
		{
			return this._endCountdownActive;
		}

		/// <summary>
		/// Example: a base of 25 and a bonus of 10 give 35, so rolls 0..34 dodge, a 35% chance. A
		/// negative bonus lowers the chance, and a total of 100 or more always dodges.
		/// </summary>
		public bool CanExpeditionDodgeBandits( int chanceBonus )
		{
			int banditDodgeChance = this._expeditionBanditDodgeChance + chanceBonus;
			return UnityEngine.Random.Range( 0, 100 ) < banditDodgeChance;
		}

		/// <summary>
		/// Refused once the goal has failed or an absence failure is set. The int is cast to
		/// EGameResolution without a range check.
		/// </summary>
		public bool AchieveGoal( int type )
		{
			if ( this._goalFailed || this._absenceFail )
			{
				return false;
			}

			this._goalAchieved = true;
			this._resolution = (EGameResolution)type;
			return true;
		}

		/// <summary>
		/// Refused once the goal is achieved or an absence failure is set, so achieving and failing
		/// exclude each other.
		/// </summary>
		public bool FailGoal()
		{
			if ( this._absenceFail || this._goalAchieved )
			{
				return false;
			}
			this._goalFailed = true;
			return true;
		}

		public bool IsEventScheduled( string name )
		{
			// Matches by name only, regardless of the scheduled day.
			for ( int i = 0; i < _scheduledEvents.Count; ++i )
			{
				if ( _scheduledEvents[i].Name == name )
				{
					return true;
				}
			}
			return false;
		}

		public SurvivalEvent SelectNextDecisionEvent( Item itemRequired = null )
		{
			// A non-null itemRequired limits the choice to events that list that item.
			return this.SelectNextEvent( this.DecisionEventDatabase, true, itemRequired );
		}

		public SurvivalEvent SelectNextExpeditionEvent()
		{
			return this.SelectNextEvent( this.PostExpeditionEventDatabase, true );
		}

		public SurvivalEvent SelectNextPeaceEvent()
		{
			return this.SelectNextEvent( this.PeaceEventDatabase, true );
		}

        /// <summary>
        /// Day selection used when expeditions are planned ahead. A planned expedition takes the
        /// day outright. Otherwise it tries custom events, then scheduled ones by priority, then
        /// the decision roll or a peace event. Unlike SelectEvent, it never turns a missed roll
        /// into an expedition.
        /// </summary>
        public void SelectEventWithExpeditionPlanning(bool skipDecisions = false, int day = 0, bool preRun = false)
        {
            if (_expeditionPlanned)
            {
                // SetEvent(null) shows the expedition panel. PreExecute is not run in this branch.
                this.SetEvent(null);
            } 
            else
            {
                if (CustomEvents.Count > 0)
                {
                    // Custom events always come first. An event not flagged RemoveAfterUse stays
                    // at the front and is chosen again on the next selection.
                    this.SetEvent(CustomEvents[0]);
                    if (CustomEvents[0].RemoveAfterUse)
                    {
                        CustomEvents.RemoveAt(0);
                    }
                }
                else
                {
                    bool noEventSelected = true;

                    // Sorts by descending RecordPriority, so the highest-priority due event wins.
                    // List.Sort is not stable, so the order among equal priorities is not fixed.
                    _scheduledEvents.Sort(delegate(SurvivalEvent l, SurvivalEvent r)
                    {
                        return -l.RecordPriority.CompareTo(r.RecordPriority);
                    });

                    // Only the first passing entry becomes the day's event. Later passing
                    // recurring entries are still rescheduled, so their recurrence keeps
                    // advancing.
                    for (int i = 0; i < _scheduledEvents.Count; ++i)
                    {
                        if (_scheduledEvents[i].Test(_scheduledEvents[i], null, day))
                        {
                            bool recurring = _scheduledEvents[i].IsRecurring();
                            if (noEventSelected)
                            {
                                this.SetEvent(_scheduledEvents[i]);
                                noEventSelected = false;
                                if (!recurring)
                                {
                                    _scheduledEvents.RemoveAt(i);
                                    // Stepping back keeps the loop on the entry that slid into the
                                    // removed slot. In that branch the event is not recurring, so
                                    // the index is not used again.
                                    --i;
                                }
                            }
                            if (recurring)
                            {
                                _scheduledEvents[i].ScheduleRecurrence(day);
                            }
                        }
                    }
                    // Walks backward so each removal does not shift entries that have not been
                    // checked yet.
                    for (int i = _scheduledEvents.Count - 1; i >= 0; --i)
                    {
                        if (_scheduledEvents[i].HasExpired(day))
                        {
                            _scheduledEvents.RemoveAt(i);
                        }
                    }

                    if (noEventSelected)
                    {
                        int eventSelection = UnityEngine.Random.Range(0, 100);
                        // The roll is 0..99. With _eventChance at 60, rolls 0..59 give a decision
                        // event and 60..99 give a peace event.
                        if (!skipDecisions && this.SurvivalControl.Data.DaysSurvived > _daysWithoutDecisions && eventSelection < _eventChance)
                        {
                            _eventChance = _eventChanceLow;
                            Item reportedItem = null;
                            List<string> reportedItems = this.SurvivalControl.Data.ReportedItems;
                            // The reported-item roll happens only when at least one item is
                            // reported. A hit consumes the first reported name and resets the
                            // chance to 0.
                            if (reportedItems != null && reportedItems.Count > 0)
                            {
                                int reportEvent = UnityEngine.Random.Range(0, 100);
                                if (reportEvent < _reportedEventChance)
                                {
                                    _reportedEventChance = 0;
                                    reportedItem = this.SurvivalControl.TheItemManager.GetItemTemplate(reportedItems[0]);
                                    reportedItems.RemoveAt(0);
                                }
                                else
                                {
                                    _reportedEventChance += _reportedEventChanceIncrease;
                                }
                            }

                            SurvivalEvent decisionEvent = this.SelectNextDecisionEvent(reportedItem);
                            // If no decision event qualifies, a peace event is used and the type
                            // is set before SetEvent so the item panel stays closed.
                            if (decisionEvent == null)
                            {
                                decisionEvent = this.SelectNextPeaceEvent();
                                this._survivalEventType = ESurvivalEventType.PEACE_EVENT;
                            }
                            this.SetEvent(decisionEvent);
                        }
                        else
                        {
                            SurvivalEvent peaceEvent = this.SelectNextPeaceEvent();
                            this._survivalEventType = ESurvivalEventType.PEACE_EVENT;
                            this.SetEvent(peaceEvent);
                            // Raised only on a missed roll. A hit resets it above.
                            this._eventChance += _eventChanceIncrease;
                        }
                    }
                }
                // PreExecute runs only for a non-null event and only when preRun is set.
                if (_currentEvent != null && preRun)
                {
                    _currentEvent.PreExecute();
                }
            }
        }

		/// <summary>
		/// Same order as SelectEventWithExpeditionPlanning (custom, scheduled, decision roll,
		/// peace), except that scheduled events are tested in list order and a missed decision roll
		/// can send someone on an expedition instead of a peace event.
		/// </summary>
		public void SelectEvent( bool skipDecisions = false, bool skipExpeditions = false, int day = 0, bool preRun = false )
		{
			if ( CustomEvents.Count > 0 )
			{
				this.SetEvent( CustomEvents[0] );
				if ( CustomEvents[0].RemoveAfterUse )
				{
					CustomEvents.RemoveAt( 0 );
				}
			} else
			{
				bool noEventSelected = true;
				for ( int i = 0; i < _scheduledEvents.Count; ++i )
				{
					if ( _scheduledEvents[i].Test( _scheduledEvents[i], null, day ) )
					{
						bool recurring = _scheduledEvents[i].IsRecurring();
						if ( noEventSelected )
						{
							this.SetEvent( _scheduledEvents[i] );
							noEventSelected = false;
							if (!recurring )
							{
								_scheduledEvents.RemoveAt( i );
								--i;
							}
						}
						if ( recurring )
						{
							_scheduledEvents[i].ScheduleRecurrence( day );
						}
					}
				}
				for ( int i = ( _scheduledEvents.Count - 1 ); i >= 0; --i )
				{
					if ( _scheduledEvents[i].HasExpired( day ) )
					{
						_scheduledEvents.RemoveAt( i );
					}
				}

				if ( noEventSelected )
				{
					int eventSelection = UnityEngine.Random.Range( 0, 100 );
					if ( !skipDecisions && this.SurvivalControl.Data.DaysSurvived > this._daysWithoutDecisions && eventSelection < this._eventChance )
					{
						_eventChance = _eventChanceLow;

                        Item reportedItem = null;
                        List<string> reportedItems = this.SurvivalControl.Data.ReportedItems;
                        if (reportedItems!=null && reportedItems.Count>0)
                        {
                            int reportEvent = UnityEngine.Random.Range(0, 100);
                            if (reportEvent < this._reportedEventChance)
                            {
                                this._reportedEventChance = 0;
                                reportedItem = this.SurvivalControl.TheItemManager.GetItemTemplate(reportedItems[0]);
                                reportedItems.RemoveAt(0);
                            }
                            else
                            {
                                _reportedEventChance += _reportedEventChanceIncrease;
                            }
                        }

                        SurvivalEvent decisionEvent = this.SelectNextDecisionEvent( reportedItem );
						if ( decisionEvent == null )
						{
							decisionEvent = this.SelectNextPeaceEvent();
							this._survivalEventType = ESurvivalEventType.PEACE_EVENT;
						}
						this.SetEvent( decisionEvent );
					} else
					{
						// An expedition needs DaysSurvived above _daysWithoutExpeditions and
						// CanRunExpedition. SetEvent(null) then opens the expedition panel.
						if ( !skipExpeditions && this.SurvivalControl.Data.DaysSurvived > this._daysWithoutExpeditions && this.CanRunExpedition() )
						{
							SetEvent( null );
						} else
						{
							SurvivalEvent peaceEvent = this.SelectNextPeaceEvent();
							this._survivalEventType = ESurvivalEventType.PEACE_EVENT;
							this.SetEvent( peaceEvent );
						}
						// The chance rises after every missed roll, whether the day became an
						// expedition or a peace event.
						this._eventChance += _eventChanceIncrease;	
					}
				}
			}
			// Runs after any branch that set an event, the custom one included.
			if ( _currentEvent != null && preRun )
			{
				_currentEvent.PreExecute();
			}
		}

		/// <summary>
		/// Trouble happens when a 0..99 roll is at most start + increase × days. With 2 days, 20 +
		/// 15 × 2 = 50, so 51 of 100 rolls hit. An available padlock absorbs the trouble: it
		/// becomes the protector item and the method returns false.
		/// </summary>
		public bool TryToRunAbsenceEvent( int daysOfAbsence, int daysSurvived )
		{
			int troubleRoll = UnityEngine.Random.Range( 0, 100 );
			if ( troubleRoll <= ( this._absenceTroubleStartChance + this._absenceTroubleChanceIncrease * daysOfAbsence ) )
			{
				if ( this.SurvivalControl.Data.IsAvailable( "padlock", false ) )
				{
					this.CurrentProtectorItem = "padlock";
				}
				else
				{
					SurvivalEvent absenceEvent = this.SelectNextEvent( this.AbsenceEventDatabase, true );
					if ( absenceEvent != null )
					{
						// The absence event is executed at once, with postRun set, instead of
						// going through SetEvent.
						this.ExecuteEvent( absenceEvent, daysSurvived, true );
						return true;
					}
				}
			}
			return false;
		}

		public void PlanExpedition( bool plan )
		{
			this._expeditionPlanned = plan;
		}

		public bool CanPlanExpedition()
		{
			// Tutorial games never allow planning.
			if ( GameSessionData.Instance.Setup.GameType == EGameType.TUTORIAL )
			{
				return false;
			}

			bool noForced = true;
			if ( _currentEvent != null )
			{
				noForced = !_currentEvent.ForceExpedition;
			}                

			// Planning needs a runnable expedition and no event that forces one. A second plan
			// while one is planned is allowed only when a current event exists.
			return this.CanRunExpedition() && ( !_expeditionPlanned || ( _expeditionPlanned && _currentEvent != null ) ) && noForced;
		}

		public bool CanRunExpedition()
		{
			// Blocks a second expedition while one is out, and blocks any expedition on days 0 and
			// 1.
			return this._currentExpeditionChar == null && this.SurvivalControl.Data.DaysSurvived > 1 && this.PostExpeditionEventDatabase.Count > 0;
		}

		private SurvivalEvent FindEventInCollection( List<SurvivalEvent> events, EEventDatabaseType eventType, string name, bool remove = false )
		{
			SurvivalEvent evt = this.FindEventInCollection( events, name, remove );
			if ( evt != null )
			{
				// Records which database the event came from on the event itself. FindEvent(name)
				// relies on this to tag events as it searches.
				evt.SetEventType( eventType );
			}
			return evt;
		}

		private SurvivalEvent FindEventInCollection( List<SurvivalEvent> events, string name, bool remove = false )
		{
			SurvivalEvent evt = null;
			if ( events != null )
			{
				// Takes the first event whose name matches exactly. A match flagged RemoveAfterUse
				// is removed from the list.
				evt = events.Find( (SurvivalEvent x) => x.Name == name );
				if ( evt != null )
				{
					if ( evt.RemoveAfterUse )
					{
						events.Remove( evt );
					}
				}
			}
			return evt;
		}

		private SurvivalEvent FindEventInCollection( List<SurvivalEvent> events, string tag1, string tag2, string tag3, bool remove = false )
		{
			SurvivalEvent evt = null;
			if ( events != null && !string.IsNullOrEmpty(tag1) )
			{
				// tag1 must match. tag2 and tag3 are tested only when they are non-empty, and the
				// first event that passes is returned.
				evt = events.Find((SurvivalEvent x) => x.TestTag(tag1) && ( string.IsNullOrEmpty(tag2) || x.TestTag(tag2) ) && ( string.IsNullOrEmpty(tag3) || x.TestTag(tag3) )  );
				if ( evt != null && remove )
				{
					events.Remove( evt );
				}
			}
			return evt;
		}

		/// <summary>
		/// Searches custom, story, decision, peace, post-expedition and absence events in that
		/// order and returns the first tag match.
		/// </summary>
		public SurvivalEvent FindEvent( string tag1, string tag2, string tag3, bool remove = false )
		{
			SurvivalEvent evt = null;

			evt = this.FindEventInCollection( this.CustomEvents, tag1, tag2, tag3, remove );
			if ( evt == null )
			{
				evt = this.FindEventInCollection( this.StoryEventDatabase, tag1, tag2, tag3, remove );
				if ( evt == null )
				{
					evt = this.FindEventInCollection( this.DecisionEventDatabase, tag1, tag2, tag3, remove );
					if ( evt == null )
					{
						evt = this.FindEventInCollection( this.PeaceEventDatabase, tag1, tag2, tag3, remove );
						if ( evt == null )
						{
							evt = this.FindEventInCollection( this.PostExpeditionEventDatabase, tag1, tag2, tag3, remove );
							if ( evt == null )
							{
								evt = this.FindEventInCollection( this.AbsenceEventDatabase, tag1, tag2, tag3, remove );
							}
						}
					}
				}
			}
			return evt;
		}

		public SurvivalEvent FindRandomEvent(string name, bool remove = false)
		{
			return null;
		}

		/// <summary>
		/// Uses the same collection order as the tag search. The first name match wins and is
		/// tagged with the EEventDatabaseType of its collection.
		/// </summary>
		public SurvivalEvent FindEvent( string name, bool remove = false )
		{
			SurvivalEvent evt = null;

			evt = this.FindEventInCollection( this.CustomEvents, EEventDatabaseType.CUSTOM, name, remove );
			if ( evt == null )
			{
				evt = this.FindEventInCollection( this.StoryEventDatabase, EEventDatabaseType.STORY, name, remove );
				if ( evt == null )
				{
					evt = this.FindEventInCollection( this.DecisionEventDatabase, EEventDatabaseType.REGULAR, name, remove );
					if ( evt == null )
					{
						evt = this.FindEventInCollection( this.PeaceEventDatabase, EEventDatabaseType.PEACE, name, remove );
						if ( evt == null )
						{
							evt = this.FindEventInCollection( this.PostExpeditionEventDatabase, EEventDatabaseType.POST_EXPEDITIONS, name, remove );
							if ( evt == null )
							{
								evt = this.FindEventInCollection( this.AbsenceEventDatabase, EEventDatabaseType.ABSENCE, name, remove );
							}
						}
					}
				}
			}
			return evt;
		}

		/// <summary>
		/// The same event can be added twice, which creates two entries. With no day given, a
		/// recurring event first occurs at today + Recurrence (day 10, recurrence 3 gives day 13),
		/// and any other event is due today.
		/// </summary>
		public bool ScheduleEvent( SurvivalEvent e, int day = -1 )
		{
			if ( e != null )
			{
				_scheduledEvents.Add( e );
				if ( day < 0 )
				{
					int currentDay = this.SurvivalControl.Data.DaysSurvived;
					if ( e.IsRecurring() )
					{
						e.NextOccurrenceDay = currentDay + e.Recurrence;
					}
					else
					{
						e.NextOccurrenceDay = currentDay;
					}					
				}
				else
				{
					e.NextOccurrenceDay = day;
				}

				return true;
			}
			return false;
		}

		public bool DescheduleEvent( string name )
		{
			// Removes only the first entry with the name. Any duplicates stay scheduled.
			for ( int i = 0; i < _scheduledEvents.Count; ++i )
			{
				if ( _scheduledEvents[i].Name == name )
				{
					_scheduledEvents.RemoveAt( i );
					return true;
				}
			}
			return false;
		}

		public bool ScheduleEvent( string name, int day = -1 )
		{
			if ( !string.IsNullOrEmpty( name ) )
			{
				// The lookup passes remove = true, so an event flagged RemoveAfterUse leaves its
				// collection when it is scheduled.
				return this.ScheduleEvent( this.FindEvent( name, true ), day );
			}
			return false;
		}

		/// <summary>
		/// Classifies the event and opens its panel. null or ForceExpedition gives an expedition
		/// panel, a YesAndNoDecision gives the yes/no panel, and an event with items gives the item
		/// panel. An event without items, or when the type is already PEACE_EVENT, stays a peace
		/// event with no panel opened here.
		/// </summary>
		public void SetEvent( SurvivalEvent e )
		{
			if ( e != null )
			{
				// Initialize runs on every SetEvent, including the re-selection of a recurring or
				// reused event.
				e.Initialize();
			}

			if ( e == null || ( ( e != null ) && ( e.ForceExpedition ) ) )
			{
				this._survivalEventType = ESurvivalEventType.EXPEDITION_EVENT;
				if ( e != null )
				{
					_currentEvent = e;
				}
				this.SurvivalControl.TheSurvivalGUI.ShowEventExpeditionPanel( true, false, null );
			} else
			{
				this._currentEvent = e;
				if ( e.YesAndNoDecision )
				{
					this._survivalEventType = ESurvivalEventType.YES_NO_EVENT;
					this.SurvivalControl.TheSurvivalGUI.ShowEventYesNoDecisionPanel( true );
				} else
				{
					List<string> items = e.GetItems();
					// An already-set PEACE_EVENT wins over a non-empty item list. This lets
					// callers show an item event as plain peace by setting the type first.
					if ( ( _survivalEventType == ESurvivalEventType.PEACE_EVENT ) || ( items.Count == 0 ) )
					{
						_survivalEventType = ESurvivalEventType.PEACE_EVENT;
					} else
					{
						this._survivalEventType = ESurvivalEventType.ITEM_EVENT;
						this.SurvivalControl.TheSurvivalGUI.PopulateEventItemPanel( items );
						this.SurvivalControl.TheSurvivalGUI.ShowEventItemDecisionPanel( true, false, null, false, false );
					}
				}
			}
		}

		/// <summary>
		/// Decides success and consumes items, then records a PastEvent, then runs the event's
		/// Execute and PostExecute. It returns the expedition time change that Execute reports, or
		/// 0 for a null event. postRun does not change the flow.
		/// </summary>
		public int ExecuteEvent( SurvivalEvent e, int currentDay, bool postRun = false, bool useDescriptionIfEffects = false, bool protection = false )
		{
			if ( e != null )
			{
				bool charsHadEquipmentChange = false;
				bool eventSuccess = false;

				int itemCount = e.GetItems().Count;
				if ( itemCount == 0 )
				{
					if ( e.YesAndNoDecision )
					{
						// Only an explicit YES succeeds. NONE counts as a NO in both this
						// manager's tally and the session conclusion.
						eventSuccess = ( _lastDecisionYes == EYesAndNoDecision.YES );

						if (eventSuccess)
						{
							GameSessionData.Instance.Conclusion.AddYesCount(1);
							this._yesDecisions++;
						}
						else
						{
							GameSessionData.Instance.Conclusion.AddNoCount(1);
							this._noDecisions++;
						}
					} else if ( e.ForceExpedition )
					{
						// A forced-expedition event succeeds only if someone is actually on an
						// expedition.
						eventSuccess = (_currentExpeditionChar != null);
					}
					else
					{
						eventSuccess = true;
					}
					// Clears any item answer, since events without items ignore it.
					this._lastItemUsedFood = false;
					this._lastItemUsedWater = false;
					this._lastItemUsed = null;
				}
				else
				{					
					// No item, food or water chosen means failure. If the event removes unused
					// items, each listed item that can be used is used up and logged as removed.
					if ( _lastItemUsed == null && !_lastItemUsedFood && !_lastItemUsedWater )
					{
						eventSuccess = false;

						if ( e.RemoveUnusedItems )
						{
							for ( int i = 0; i < itemCount; ++i )
							{
								if ( this.SurvivalControl.Data.UseAvailableItem( e.GetItems()[i], true ) )
								{
									this.AddRemovedItem( this.SurvivalControl.TheItemManager.GetItemTemplate( e.GetItems()[i] ) );
									charsHadEquipmentChange = true;
								}
							}
						}
					}
					else
					{
						if ( _lastItemUsed != null )
						{
							for ( int i = 0; i < itemCount; ++i )
							{
								// The chosen item counts only if the event lists it. Other listed
								// items are still used up when RemoveUnusedItems is set.
								if ( e.GetItems()[i] == _lastItemUsed.SurvivalName )
								{
									eventSuccess = true;
									if ( e.RemoveUsedItem )
									{
										this.AddRemovedItem( this.SurvivalControl.TheItemManager.GetItemTemplate( _lastItemUsed.SurvivalName ) );
										this.SurvivalControl.Data.UseAvailableItem( _lastItemUsed.SurvivalName, e.DamageUsedItem );

										charsHadEquipmentChange = true;
									}
								} else
								{
									if ( e.RemoveUnusedItems )
									{
										if ( this.SurvivalControl.Data.UseAvailableItem( e.GetItems()[i], true ) )
										{
											this.AddRemovedItem( this.SurvivalControl.TheItemManager.GetItemTemplate( e.GetItems()[i] ) );

											charsHadEquipmentChange = true;
										}
									}
								}
							}
						}
						// Food and water each count as success independently of the item check,
						// and each takes one from the running food or water change.
						if ( _lastItemUsedFood )
						{
							eventSuccess = true;
							this._foodChange--;
							charsHadEquipmentChange = true;
						}
						if ( _lastItemUsedWater )
						{
							eventSuccess = true;
							this._waterChange--;
							charsHadEquipmentChange = true;
						}
					}
				}

				// The record is added before Execute runs. Its deleted flag mirrors
				// RemoveAfterUse, and on load it becomes the remove argument to FindEvent.
				this._pastEvents.Add(new PastEvent( e, eventSuccess, currentDay, e.RemoveAfterUse ) );
				int expeditionTimeChange = e.Execute( eventSuccess, ( _lastItemUsed == null ? null : _lastItemUsed.SurvivalName ), _lastItemUsedFood, _lastItemUsedWater, charsHadEquipmentChange, useDescriptionIfEffects, protection );
				e.PostExecute( ( _lastItemUsed == null ? null : _lastItemUsed.SurvivalName ) );
				
				return expeditionTimeChange;
			}
			return 0;
		}

		public void ExecuteEvent( int currentDay, bool postRun = false, bool useDescriptionIfEffects = false )
		{
			// The current event is cleared even when it was null.
			ExecuteEvent( _currentEvent, currentDay, postRun, useDescriptionIfEffects );
			this._currentEvent = null;
		}

		public bool WasEventRun( string name )
		{
			// Records whose event could not be resolved are skipped.
			for ( int i = 0; i < _pastEvents.Count; ++i )
			{
				if (_pastEvents[i] != null && _pastEvents[i].Event != null && _pastEvents[i].Event.Name == name)
				{
					return true;
				}
			}
			return false;
		}

		public bool WasEventSuccessful( string name )
		{
			// Returns the success of the earliest run with this name. Later runs of the same event
			// are not consulted.
			for ( int i = 0; i < _pastEvents.Count; ++i )
			{
				if (_pastEvents[i] != null && _pastEvents[i].Event != null && _pastEvents[i].Event.Name == name)
				{
					return _pastEvents[i].Success;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false when the event appears among the most recent prevEventsTested + 1 records.
		/// With 10 records and prevEventsTested = 3, indexes 9 down to 6 are checked.
		/// </summary>
		private bool TestPreviousEvents( int prevEventsTested, SurvivalEvent e )
		{
			int lastEventId = _pastEvents.Count - 1;
			int prevEvent = lastEventId - prevEventsTested;
			for ( int i = lastEventId; i >= 0 && i >= prevEvent; --i )
			{
				if ( _pastEvents[i] != null && _pastEvents[i].Event != null )
				{
					if ( e.Name == _pastEvents[i].Event.Name )
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Starts at a random index and walks forward with wraparound, looking at each event at
		/// most once. It returns the first event that passes the item, recent-repeat, condition and
		/// CanBeRandomlyChosen checks, or null. Example: with 5 events starting at 3 it checks 3,
		/// 4, 0, 1, 2. A chosen event flagged RemoveAfterUse is taken out of the list.
		/// </summary>
		public SurvivalEvent SelectNextEvent( List<SurvivalEvent> events, bool conditionCheck, Item itemRequired = null, int prevEventsTested = 3 )
		{
			bool checkPastEvents = (_pastEvents.Count > 0);
			if ( events != null && events.Count > 0 )
			{
				int limit = 0;

				int day = this.SurvivalControl.Data.DaysSurvived;
				int counter = 0;
				bool finished = false;
				int eventIndex = UnityEngine.Random.Range( 0, events.Count );

				while ( !finished )
				{
					// Without itemRequired every event passes this check. Otherwise the event must
					// list an item with the same SurvivalName.
					bool passItem = itemRequired == null;
					if ( !passItem )
					{
						for ( int i = 0; i < events[eventIndex].GetItems().Count; ++i )
						{
							if ( events[eventIndex].GetItems()[i] == itemRequired.SurvivalName )
							{
								passItem = true;
								break;
							}
						}
					}
					// Repeat avoidance applies only once at least one event has run.
					if ( !checkPastEvents || ( checkPastEvents && TestPreviousEvents( prevEventsTested, events[eventIndex] ) ) )
					{
						if ( !conditionCheck || ( conditionCheck && events[eventIndex].Test( events[eventIndex], null, day ) ) )
						{
							if ( passItem && events[eventIndex].CanBeRandomlyChosen )
							{
								SurvivalEvent evt = events[eventIndex];
								if ( evt.RemoveAfterUse )
								{
									events.RemoveAt( eventIndex );
								}
								return evt;
							}
						}
					}
					++eventIndex;
					++counter;
					// Stops after every event has been looked at once.
					if ( counter == events.Count )
					{
						break;
					}
					if ( eventIndex >= events.Count )
					{
						eventIndex = 0;
						++limit;
						if ( limit > 1 )
						{
							break;
						}
					}
				}
			}
			return null;
		}

		private PastEvent GetLastEvent()
		{
			if ( _pastEvents.Count > 0 )
			{
				return _pastEvents[_pastEvents.Count-1];
			}
			return null;
		}


		public void ResetAddedAndRemoved()
		{
			// Clears the per-period item lists and zeroes both ration deltas together.
			this.ClearAddedItems();
			this.ClearRemovedItems();
            this._waterChange = 0f;
            this._foodChange = 0f;
		}

		public void AddAddedItem( Item item )
		{
			this._addedItems.Add( item );
		}

		public void ClearAddedItems()
		{
			this._addedItems.Clear();
		}

		/// <summary>
		/// delta can be negative. ExecuteEvent subtracts 1 per food use.
		/// </summary>
		public void AddFoodChange( float delta )
		{
			this._foodChange += delta;
		}

		public void AddWaterChange( float delta )
		{
			this._waterChange += delta;
		}

		public void AddRemovedItem( Item item )
		{
			this._removedItems.Add( item );
		}

		public void ClearRemovedItems()
		{
			this._removedItems.Clear();
		}

		public void GetIntroInfo( StringBuilder sb, List<string> parameters )
		{
			// Uses AppendLine, so the intro always ends with a line break.
			sb.AppendLine( GetParametrisedJournalEntry( parameters, _introTexts ) );
		}

		/// <summary>
		/// Builds the end screen. Unless the Absence flag is set, it writes an outro chosen by
		/// parameters (late/dead, goal with army or rebuild, nogoal with countdown, game type).
		/// After day 1 it records a closing story line at priority 100 and prints the whole story
		/// in recording order, into summarySb when appendedStory is set and into statusSb
		/// otherwise.
		/// </summary>
		public void GetOutroInfo( StringBuilder statusSb, StringBuilder summarySb, bool appendedStory = false )
		{
			List<string> outroParameters = new List<string>();

			// The Absence flag is read as a bool. If the flag was never set this returns false,
			// and a non-bool value makes the unboxing cast throw.
			if (!GetFlag<bool>("Absence") )
			{
				if ( !this.SurvivalControl.Data.GotToBunker )
				{
					outroParameters.Add( "late" );
				}
				else if ( this.SurvivalControl.TheCharacterManager.AreControlCharsDeadOrGone( true ) )
				{
					outroParameters.Add( "dead" );
				}
				if ( this._goalAchieved )
				{
					outroParameters.Add( "goal" );
					// The army ending takes precedence: rebuild is checked only when RescueTime
					// did not succeed.
					if (this.WasEventSuccessful("RescueTime"))
					{
						outroParameters.Add("army");
					}
					else
					{
						if (this.WasEventSuccessful("RebuildEnd"))
						{
							outroParameters.Add("rebuild");
						}
					}
				} else if ( this._goalFailed )
				{
					outroParameters.Add( "nogoal" );
					// Marks that the failure came from the finished countdown rather than another
					// cause.
					if ( _endCountdownActive && _endCountdownVal <= 0 )
					{
						outroParameters.Add( "countdown" );
					}
				}
				if ( GameSessionData.Instance.Setup.GameType == EGameType.TUTORIAL )
				{
					outroParameters.Add( "tutorial" );
				} else if ( GameSessionData.Instance.Setup.GameType == EGameType.SCAVENGE )
				{
					outroParameters.Add( "scavenge" );
				}

				statusSb.Append( GetParametrisedJournalEntry(outroParameters, _outroTexts ) );
			}

			if ( SurvivalControl.Data.DaysSurvived > 1 )
			{
				// Reuses the outro parameters to pick a short closing line. When the Absence flag
				// skipped the block above, the list is empty.
				string endStory = GetParametrisedShortStoryEntry(outroParameters);
				if ( string.IsNullOrEmpty( endStory ) )
				{
					endStory = Settings.Data.LocalizationManager.GetValue("srv_short_the_end");
				}

				// Recorded like any other story line, so it becomes the last entry in insertion
				// order.
				RecordStory(endStory, this.SurvivalControl.Data.DaysSurvived, 100);

				SurvivalGUI.AddLineBreak(statusSb, 2, true, true, 0);
				outroParameters.Clear();

				// -1 keeps every entry, and chronology sorting restores insertion order.
				TextEntry[] recordedStory = GetRecordedStory(-1, false, true);
				// The day-count entry is expected to hold a format placeholder that receives
				// DaysSurvivedStr.
				string statusSummary = string.Format(GetParametrisedJournalEntry(null, _outroTexts, "dayssurvived"), SurvivalControl.Data.DaysSurvivedStr);
				if (appendedStory)
				{
					summarySb.Append(statusSummary);
					SurvivalGUI.AddLineBreak(summarySb, 2, true, true, 0);
				}
				else
				{
					statusSb.Append(statusSummary);
					SurvivalGUI.AddLineBreak(statusSb, 2, true, true, 0);
				}

				var sb = ( appendedStory ? summarySb : statusSb );
				string sep = Settings.Data.LocalizationManager.GetValue("srv_story_sep");
				// Entries with empty text are skipped. A break is added after every entry except
				// the last.
				for ( int i = 0; i < recordedStory.Length; ++i )
				{
					if ( !string.IsNullOrEmpty(recordedStory[i].Text) )
					{
						sb.Append( "<b>" );
						sb.AppendFormat(Settings.Data.LocalizationManager.GetValue("srv_day"), GetStoryRecordDay( recordedStory[i] ) );
						sb.Append(sep);
						sb.Append( "</b>" );
						sb.Append( GetStoryRecordText( recordedStory[i] ) );
						if ( i + 1 < recordedStory.Length )
						{
							SurvivalGUI.AddLineBreak(sb, 1, true, true, 0);
						}
					}
				}
			}
		}

		public string GetExpeditionInfoCharacter( string characterName )
		{
			// Returns an empty string for an unknown character name.
			Character c = this.SurvivalControl.TheCharacterManager.GetCharacter( characterName, false );
			if ( c != null )
			{
				List<string> parameters = new List<string>();
				c.GenerateStatusConfigurationExpedition(parameters);
				return GetParametrisedJournalEntry(parameters, this._expeditionTexts);
			}
			return string.Empty;
		}
        
        public void GetExpeditionInfo(StringBuilder sb, int day) 
        {
            // Raiders take precedence over fallout, unless a protection point is available.
            // Checking does not consume the point.
            if (IsCountdownUp() && !CanUseProtection())
            {
                sb.Append(GetParametrisedJournalEntry(null, this._expeditionTexts, null, _raidersExpeditionParams));
            }
            else if ( IsFallout( day ) )
            {
                sb.Append(GetParametrisedJournalEntry(null, this._expeditionTexts, null, _falloutExpeditionParams));
            }
            else
            {
                sb.Append(GetParametrisedJournalEntry(null, this._expeditionTexts, null, _noDangerExpeditionParams));
            }
        }

        public void GetExpeditionInfo( StringBuilder sb, string[] parameters )
        {
            sb.Append(GetParametrisedJournalEntry(null, this._expeditionTexts, null, parameters));
        }

        private void GetCharacterExpeditionStatus(string charName, string icon, StringBuilder sb, List<string> parameters)
        {
            // The caller's parameters list is cleared and refilled for each character, so it acts
            // as a reused buffer.
            Character c = this.SurvivalControl.TheCharacterManager.GetCharacter(charName, false);
            if (c != null)
            {
                sb.AppendFormat("<p align=\"center\"><img color=\"white\" src=\"{0}\" height=\"40\">", icon);
                sb.Append("<br>");
                parameters.Clear();
                c.GenerateStatusConfigurationExpedition(parameters);
                sb.Append(GetParametrisedJournalEntry(parameters, this._expeditionTexts));
                sb.Append("</p>");
            }
        }

        /// <summary>
        /// Static parameter sets go in as constParams, with no modifiable list.
        /// </summary>
        public void GetStatusInfo( StringBuilder sb, string[] parameters )
        {
            sb.Append(GetParametrisedJournalEntry(null, this._statusTexts, null, parameters));
        }

		/// <summary>
		/// Reads from the event text collection, not the expedition texts.
		/// </summary>
		public void GetExpeditionEndInfo( StringBuilder sb, string[] parameters )
		{
			sb.Append(GetParametrisedJournalEntry(null, this._eventTexts, null, parameters));
		}

        public void GetStatusInfo( StringBuilder sb, string param )
        {
            sb.Append(GetParametrisedJournalEntry(null, this._statusTexts, param));
        }

		public void GetStatusInfo( StringBuilder sb, List<string> parameters, bool append = true )
        {
			if (append)
			{
            	sb.Append(GetParametrisedJournalEntry(parameters, this._statusTexts));
			}
			else
			{
                // When not appending, a break is added to the builder and the status entry is then
                // inserted at position 0, ahead of the existing text.
                SurvivalGUI.AddLineBreak(sb, 2, true, false, 0);
				sb.Insert(0, GetParametrisedJournalEntry(parameters, this._statusTexts));
			}
        }

        public void GetRationInfo( StringBuilder sb )
        {
            RationManager rationManager = this.SurvivalControl.TheRationManager;
            // Zero gives "nofood" and 1 or 2 give "lowfood"; at 3 or more nothing is written.
            // Water follows the same thresholds.
            if (rationManager.Food == 0f)
            {
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, "nofood"));
            }
            else if ( rationManager.Food < 3 )
            {
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, "lowfood"));
            }

            if (rationManager.Water == 0f)
            {
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, "nowater"));
            }
            else if ( rationManager.Water < 3 )
            {
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, "lowwater"));
            }

            CharacterManager chars = this.SurvivalControl.TheCharacterManager;
            bool charsOk = true;

            Character c = chars.GetCharacter( "dad", false );
            if (c != null && c.IsVeryHungry())
            {
                charsOk = false;
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, null, this._dadHungryParams));
            }
            c = chars.GetCharacter("mom", false);
            if (c != null && c.IsVeryHungry())
            {
                charsOk = false;
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, null, this._momHungryParams));
            }
            c = chars.GetCharacter("daughter", false);
            if (c != null && c.IsVeryHungry())
            {
                charsOk = false;
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, null, this._daughterHungryParams));
            }
            c = chars.GetCharacter("son", false);
            if (c != null && c.IsVeryHungry())
            {
                charsOk = false;
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, null, this._sonHungryParams));
            }

            // "full" is written only when none of the four family members found is very hungry.
            // Missing members count as fine.
            if (charsOk)
            {
                sb.AppendLine(GetParametrisedJournalEntry(null, this._rationTexts, "full"));
            }
		}

		public void GetEventInfo( StringBuilder sb )
		{
			if ( this._currentEvent == null )
			{
				// A null current event means an expedition day, so the expedition text is shown.
				sb.AppendLine(GetParametrisedJournalEntry(null, this._eventTexts, "expedition"));
			} else
			{
				sb.AppendLine( this._currentEvent.GetRandomDescription() );
			}
		}

        public string GetParametrisedShortStoryEntry(string[] parameters)
        {
            // Both short-story overloads look up without localization.
            return GetParametrisedJournalEntry(null, _shortTexts, null, parameters, false);
        }

        public string GetParametrisedShortStoryEntry(List<string> parameters)
        {
            return GetParametrisedJournalEntry(parameters, _shortTexts, null, null, false);
        }

		/// <summary>
		/// Passes every lookup form through to TextCollection: a modifiable list, a single key, or
		/// fixed constParams.
		/// </summary>
		private string GetParametrisedJournalEntry( List<string> modParameters, TextCollection entries, string singleParam = null, string[] constParams = null, bool localized = true )
		{
			if ( entries != null )
			{
				return entries.GetParametrisedEntry(modParameters, singleParam, constParams, localized);
			}
			return string.Empty;
		}

		public void ChangeProtection( int delta )
		{
			this._eventProtection += delta;
			// Kept in 0..99. With 97 and a delta of +5 the result is 99, and a large negative
			// delta stops at 0.
			this._eventProtection = Mathf.Clamp( this._eventProtection, 0, 99 );
		}

        public bool CanUseProtection()
        {
			if (_eventProtection > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With consume set, one point is used. Without it, the call only reports whether a point
        /// exists.
        /// </summary>
        public bool UseProtection(bool consume = true)
        {
            if (CanUseProtection())
            {
                if (consume)
                {
	                this._eventProtection--;
                }
                return true;
            }
			return false;
        }

        public void ResetCurrentProtectorItem()
        {
            _currentProtectorItem = string.Empty;
        }

        public bool IsProtectorItemActive()
        {
            return !string.IsNullOrEmpty( this._currentProtectorItem );
        }

        /// <summary>
        /// Overwrites any existing value, even one of a different type.
        /// </summary>
        public void SetFlag<T>( string name, T val )
        {
            if ( _eventFlags.ContainsKey(name) )
            {
                _eventFlags[name] = val;
            } else
            {
                _eventFlags.Add(name, val);
            }
        }

        /// <summary>
        /// Returns default(T) for a missing flag. A stored value of another type makes the unboxing
        /// cast throw.
        /// </summary>
        public T GetFlag<T>( string name )
        {
            if ( _eventFlags.ContainsKey(name) )
            {
                return (T)_eventFlags[name];
            }
            return default(T);
        }

        /// <summary>
        /// A missing flag is first created as 0, so the first increment gives 1. A flag holding a
        /// non-int is left unchanged.
        /// </summary>
        public void IncrementFlag( string name )
        {
            if ( !_eventFlags.ContainsKey(name) )
            {
                SetFlag(name, 0);
            }

            if ( !( _eventFlags[name] is int ) )
            {
                return;
            }
            int newValue = (int)_eventFlags[name];
            _eventFlags[name] = newValue + 1;
        }

        /// <summary>
        /// A missing flag becomes 0 and then -1.
        /// </summary>
        public void DecrementFlag( string name )
        {
            if (!_eventFlags.ContainsKey(name))
            {
                SetFlag(name, 0);
            }

            if ( !( _eventFlags[name] is int ) )
            {
                return;
            }
            int newValue = (int)_eventFlags[name];
            _eventFlags[name] = newValue - 1;
        }

        public bool IsFallout(int day)
        {
			// The end day itself is still fallout: with an end day of 12, day 12 is fallout and
			// day 13 is not.
			return day <= FalloutEndDay;
        }

        public int YesDecisions
        {
            get
            {
                return _yesDecisions;
            }
        }

        public int NoDecisions
        {
            get
            {
                return _noDecisions;
            }
        }

        public int NextExpeditionReturnChanceBonus
        {
            get
            {
                return _nextExpeditionReturnChanceBonus;
            }
            set
            {
                _nextExpeditionReturnChanceBonus = value;
            }
        }

        public int ExpeditionEnergyDropMin
        {
            get
            {
                return _expeditionEnergyDropMin;
            }
        }

        public int ExpeditionEnergyDropMax
        {
            get
            {
                return _expeditionEnergyDropMax;
            }
        }

        /// <summary>
        /// True exactly while a character is out on an expedition.
        /// </summary>
        public bool ExpeditionRunning
        {
            get
            {
                return _currentExpeditionChar!=null;
            }
        }

        public int ChanceToGetSickOnFallout
        {
            get
            {
                return _chanceToGetSickOnFallout;
            }
        }

        public int ChanceToGetSickAfterFallout
        {
            get
            {
                return _chanceToGetSickAfterFallout;
            }
        }

        public int FalloutEndDay
        {
            get
            {
                return _falloutEndDay;
            }
        }

        public int ChanceToBreakExpeditionInventory
        {
            get
            {
                return _chanceToBreakExpeditionInventory;
            }
        }

		public ESurvivalEventType SurvivalEventType
		{
			get
			{
				return this._survivalEventType;
			}
		}

		public EYesAndNoDecision LastDecisionYes
		{
            get
            {
                return _lastDecisionYes;
            }
            set
            {
                // The next button is shown only on the first change from NONE to an answer.
                // Changing the answer afterwards does not show it again.
                if ( _lastDecisionYes == EYesAndNoDecision.NONE && value!=EYesAndNoDecision.NONE )
                {
                    this.SurvivalControl.InvokeShowNextButton();
                }
                _lastDecisionYes = value;
            }
		}

		public Character LastExpeditionChar
		{
            get
            {
                return _lastExpeditionChar;
            }
            set
            {
                _lastExpeditionChar = value;
            }
		}

		public Character CurrentExpeditionChar
		{
            get
            {
                return _currentExpeditionChar;
            }
            set
            {
                _currentExpeditionChar = value;
            }
		}

		public Item LastItemUsed
		{
            get
            {
                return _lastItemUsed;
            }
            set
            {
                _lastItemUsed = value;
            }
		}

		public bool LastItemUsedFood
		{
            get
            {
                return _lastItemUsedFood;
            }
            set
            {
                _lastItemUsedFood = value;
            }
		}

		public bool LastItemUsedWater
		{
            get
            {
                return _lastItemUsedWater;
            }
            set
            {
                _lastItemUsedWater = value;
            }
		}

		public SurvivalEvent CurrentEvent
		{
            get
            {
                return _currentEvent;
            }
		}

		public int MinExpeditionTime
		{
			get
			{
				return this._minExpeditionTime;
			}
		}

		public int MaxExpeditionTime
		{
			get
			{
				return this._maxExpeditionTime;
			}
		}

		public bool GoalAchieved
		{
			get
			{
				return this._goalAchieved;
			}
			set
			{
				this._goalAchieved = value;
			}
		}

		public bool GoalFailed
		{
			get
			{
				return this._goalFailed;
			}
		}

		public bool EndCountdownActive
		{
			get
			{
				return this._endCountdownActive;
			}
		}

		public int EndCountdown
		{
			get
			{
				return this._endCountdownVal;
			}
		}

		public List<Item> AddedItems
		{
			get
			{
				return this._addedItems;
			}
		}

		public List<Item> RemovedItems
		{
			get
			{
				return this._removedItems;
			}
		}

        public float FoodChange
        {
            get
            {
                return this._foodChange;
            }
        }

        public float WaterChange
        {
            get
            {
                return this._waterChange;
            }
        }

		/// <summary>
		/// The database properties hand back the serialized lists themselves, so removals by
		/// selection or lookup change the pools for the rest of the session.
		/// </summary>
		public List<SurvivalEvent> StoryEventDatabase
		{
			get
			{
				return _storyEventDatabaseSerialize;
			}
		}

		public List<SurvivalEvent> DecisionEventDatabase
		{
			get
			{
				return _decisionEventDatabaseSerialize;
			}
		}

		public List<SurvivalEvent> PostExpeditionEventDatabase
		{
			get
			{
				return _postExpeditionEventDatabaseSerialize;
			}
		}

		public List<SurvivalEvent> PeaceEventDatabase
		{
			get
			{
				return _peaceEventDatabaseSerialize;
			}
		}

		public List<SurvivalEvent> AbsenceEventDatabase
		{
			get
			{
				return _absenceEventDatabaseSerialize;
			}
		}

		/// <summary>
		/// The queue consulted first by both selection methods and by FindEvent.
		/// </summary>
		public List<SurvivalEvent> CustomEvents
		{
			get
			{
				return _customEvents;
			}
		}

		public EGameResolution Resolution
		{
			get
			{
				return this._resolution;
			}
			set
			{
				this._resolution = value;
			}
		}

		public bool AbsenceFail
		{
			get
			{
				return this._absenceFail;
			}
			set
			{
				this._absenceFail = value;
			}
		}

		public int PastEventCount
		{
			get
			{
				return this._pastEvents.Count;
			}
		}

		/// <summary>
		/// Returns the configured count of story entries to report, not how many are recorded.
		/// </summary>
		public int RecordedStoryEvents
		{
			get
			{
				return this._recordedStoriesToReport;
			}
		}

        public string CurrentProtectorItem
        {
			get
			{
                return this._currentProtectorItem;
			}
			set
			{
                this._currentProtectorItem = value;
			}
        }

		public string[] ExpeditionChanceIncreasers
		{
			get
			{
				return this._expeditionChanceIncreasers;
			}
		}

		public int ExpeditionChanceIncrease
		{
			get
			{
				return this._expeditionChanceIncrease;
			}
		}
}
