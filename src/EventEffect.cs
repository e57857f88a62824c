/*
 * Holds one serialized, designer-configured outcome of a survival event and applies it to the
 * game. Test folds the effect's conditions into a single pass/fail answer. Execute resolves the
 * target as a scene object, a named character or a special token, and rejects dead or absent
 * characters. It then applies exclusivity and a percent chance before dispatching on the action to
 * a private handler that works through the shared SurvivalControl's managers and data. Only when
 * that handler reports success is the optional follow-up flag set. Show and Hide read the object
 * Execute found, so handlers are meant to run only through Execute.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class EventEffect
{
		/// <summary>
		/// Depending on the action, this holds a scene object name, a character name, or a flag,
		/// event, item, sound or achievement name. It can also hold one of the tokens Execute
		/// resolves: CURRENT_EXPEDITION_CHAR, ANY_CHAR_IN_SHELTER or ALL_CHARS_IN_SHELTER.
		/// </summary>
		[SerializeField]
		private string		_target = string.Empty;
		[SerializeField]
		private EEventEffectAction
							_action;
		/// <summary>
		/// The action's numeric argument: an amount or delta, a day offset, an item count, or a
		/// boolean where any nonzero value means true.
		/// </summary>
		[SerializeField]
		private int			_value;
		/// <summary>
		/// Text form of the value for the SET_FLAG family; it is parsed as bool, int or float, or
		/// stored as is, depending on the action.
		/// </summary>
		[SerializeField]
		private string		_flagValue = string.Empty;
		/// <summary>
		/// Success percentage: 100 skips the roll; a lower value passes only when the roll in
		/// Execute comes under it.
		/// </summary>
		[Range(0f, 100f)]
		[SerializeField]
		private int			_chance = 100;
		[SerializeField]
		private string		_description = string.Empty;
		[SerializeField]
		private string		_shortDescription = string.Empty;
		/// <summary>
		/// When not empty, this flag is set to true after a successful Execute, whatever the action
		/// was.
		/// </summary>
		[SerializeField]
		private string		_setFlagName = string.Empty;
		[SerializeField]
		private float		_test;
		[SerializeField]
		private List<EventCondition> 
							_conditions = new List<EventCondition>();
		/// <summary>
		/// An exclusive effect refuses to run once another effect has already executed, as reported
		/// by the caller through otherEffectsAlreadyExecuted.
		/// </summary>
		[SerializeField]
		private bool		_exclusive;
		/// <summary>
		/// Lets character actions reach characters who are away on an expedition; Execute also
		/// turns this on for the CURRENT_EXPEDITION_CHAR token.
		/// </summary>
		[SerializeField]
		private bool		_canBeRunOnExpeditionChars;

		/// <summary>
		/// Result of GameObject.Find on _target, refreshed on each Execute; Show and Hide act on
		/// it.
		/// </summary>
		private GameObject	_targetObject;
		/// <summary>
		/// Rewritten at the start of each Execute: true for actions that never need a scene object
		/// or character to be resolved from _target.
		/// </summary>
		[SerializeField]
		private bool		_skipTarget;

        /// <summary>
        /// Static, so a single cached controller is shared by every EventEffect instance.
        /// </summary>
        static SurvivalControl _survivalControl = null;
        private static SurvivalControl SurvivalControl
        {
            get
            {
                // The truth test also fails for a controller that has been destroyed, which forces
                // a fresh lookup.
                if (!_survivalControl)
                {
                    _survivalControl = GlobalTools.GetController<SurvivalControl>();
                    if (_survivalControl)
                    {
                        // Clears the cache when the controller is destroyed, so a later access
                        // looks it up again instead of holding a dead reference.
                        _survivalControl.onDestroy += () =>
                        {
                            _survivalControl = null;
                        };
                    }
                }
                return _survivalControl;
            }
        }

		public bool Exclusive
		{
			get { return _exclusive; }
		}

		public int Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public int Chance
		{
			get { return _chance; }
			set { _chance = value; }
		}
	
		public EEventEffectAction Action
		{
			get { return _action; }
			set { _action = value; }
		}

		public string Target
		{
			get { return _target; }
			set { _target = value; }
		}

		public string Description
		{
			get { return _description; }
		}

		public string ShortDescription
		{
			get { return _shortDescription; }
		}

		public string SetFlagName
		{
			get { return _setFlagName; }
		}

		public List<EventCondition> Conditions
		{
			get { return _conditions; }
		}

		public bool CanBeRunOnExpeditionChars
		{
			get { return _canBeRunOnExpeditionChars; }
		}

		/// <summary>
		/// Copies the authored settings from another effect; a null source leaves this one
		/// unchanged.
		/// </summary>
		public void CopyFrom(EventEffect effect)
		{
			if (effect != null)
			{
				_target = effect.Target;
				_action = effect.Action;
				_value = effect.Value;
				_flagValue = effect._flagValue;
				_chance = effect.Chance;
				_exclusive = effect.Exclusive;
				_description = effect.Description;
				_shortDescription = effect.ShortDescription;
				_setFlagName = effect.SetFlagName;
				_canBeRunOnExpeditionChars = effect.CanBeRunOnExpeditionChars;

				// Each source condition is cloned into a new EventCondition created through
				// AddCondition, so this effect gets its own condition objects.
				for (int i = 0; i < effect.Conditions.Count; ++i)
				{
					EventCondition	cond = AddCondition();
					cond.CopyFrom(effect.Conditions[i]);
				}
			}
		}

		/// <summary>
		/// With no conditions the effect passes. A failing exclusive condition fails it at once.
		/// Otherwise it passes when at least one condition passed, exclusive or not. Example:
		/// [non-exclusive false, non-exclusive true] passes, [non-exclusive false, exclusive true]
		/// passes, [exclusive true, exclusive false] fails.
		/// </summary>
		public bool Test(SurvivalEvent parentEvent, string itemUsed, bool itemsRemoved)
		{
			const bool	defaultValue = true;
			bool?		testResult = null;

			for (int i = 0; i < _conditions.Count; ++i)
			{				
				bool	conditionResult = _conditions[i].Test(parentEvent, itemUsed, itemsRemoved);

				// The first condition seeds the running result, so a lone non-exclusive condition
				// decides the outcome by itself.
				if (testResult == null)
				{
					testResult = conditionResult;
				}

				if (_conditions[i].ExclusiveCondition)
				{
					// Once the result is true it stays true: exclusive passes set it to true and
					// non-exclusive results are combined with OR.
					if (conditionResult == true)
					{
						testResult = conditionResult;
					}
					else
					{
						return false;
					}
				}
				else
				{
					// Non-exclusive conditions combine by OR with everything seen so far.
					testResult = conditionResult == true || testResult == true;
				}
			}

			// The null case covers an empty condition list.
			return testResult == null || (testResult == defaultValue && testResult != null);
		}

		/// <summary>
		/// Returns true only when the effect actually applied. The checks run in order: target
		/// resolution, character state, exclusivity, chance, then the handler's own result.
		/// Protection is passed to SetDead and SetGone so they can refuse.
		/// </summary>
		public bool Execute(bool otherEffectsAlreadyExecuted, bool protection = false)
		{
			if (_action == EEventEffectAction.NONE)
			{
				return false;
			}

			_skipTarget = true;

			// These actions act on global state such as rations, flags, events, sounds or
			// achievements, so a missing target object is not an error for them.
			switch (_action)
			{
				case EEventEffectAction.CHANGE_PROTECTION:
				case EEventEffectAction.CONSUME_PROTECTION:
				case EEventEffectAction.EXECUTE_EVENT:
				case EEventEffectAction.SET_NEXT_EXPEDITION_RETURN_CHANCE_BONUS:
				case EEventEffectAction.UNLOCK_ACHIEVEMENT:
				case EEventEffectAction.START_COUNTDOWN:
				case EEventEffectAction.ADD_FOOD:
				case EEventEffectAction.REMOVE_FOOD:
				case EEventEffectAction.ADD_WATER:
				case EEventEffectAction.REMOVE_WATER:
				case EEventEffectAction.ACHIEVE_GOAL:
				case EEventEffectAction.FAIL_GOAL:
				case EEventEffectAction.MESSAGE:
				case EEventEffectAction.SCHEDULE_EVENT:
				case EEventEffectAction.DESCHEDULE_EVENT:
				case EEventEffectAction.SET_FLAG:
				case EEventEffectAction.SET_FLAG_INT:
				case EEventEffectAction.SET_FLAG_FLOAT:
				case EEventEffectAction.SET_FLAG_STRING:
				case EEventEffectAction.INCREMENT_FLAG:
				case EEventEffectAction.DECREMENT_FLAG:
				case EEventEffectAction.REMOVE_ALL_ITEMS:
				case EEventEffectAction.REMOVE_RANDOM_ITEM:
				case EEventEffectAction.PLAY_SOUND:
				case EEventEffectAction.PLAY_GROUP_SOUND:
				case EEventEffectAction.ADD_RANDOM_ITEM:
				case EEventEffectAction.PROGRESS_ACHIEVEMENT:
					break;
				default:
					_skipTarget = false;
					break;
			}

			bool	useCharactersOnExpeditionAsWell = _canBeRunOnExpeditionChars;

			// Show and Hide need this lookup; for character actions a failed lookup falls through
			// to the token handling below.
			_targetObject = GameObject.Find(_target);
			if (_targetObject == null && _skipTarget == false)
			{
				// Overwrites _target with the resolved name, and the field keeps that name after
				// this call. It also allows the character to be away, since expedition characters
				// are away by definition.
				if (_target == "CURRENT_EXPEDITION_CHAR")
				{
					_target = SurvivalControl.TheEventManager.CurrentExpeditionChar.Name;
					useCharactersOnExpeditionAsWell = true;
				}
				else if (_target == "ANY_CHAR_IN_SHELTER")
				{
					// Picks one character through GetAnyCharacter; when none is returned the
					// effect fails.
					Character	character = SurvivalControl.TheCharacterManager.GetAnyCharacter(true);
					if (character != null)
					{
						_target = character.Name;
					}
					else
					{
						return false;
					}
				}
				else if (_target == "ALL_CHARS_IN_SHELTER")
				{
					// The token is only meaningful for per-character state changes whose handlers
					// loop over every character; any other action with this token fails.
					bool	exec = false;
					switch (_action)
					{
						case EEventEffectAction.SET_TIRED:
						case EEventEffectAction.SET_CRAZY:
						case EEventEffectAction.SET_DEAD:
						case EEventEffectAction.SET_SICK:
						case EEventEffectAction.SET_HURT:
						case EEventEffectAction.SET_FATIGUED:
						case EEventEffectAction.SET_GONE:
						case EEventEffectAction.SET_PROGRESS:
						case EEventEffectAction.SET_SPECIAL:
						case EEventEffectAction.CHANGE_ENERGY:
						case EEventEffectAction.CHANGE_HEALTH:
						case EEventEffectAction.CHANGE_HUNGER:
						case EEventEffectAction.CHANGE_SANITY:
						case EEventEffectAction.REMOVE_THIRST:
							exec = true;
							break;
					}
					if (exec == false)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			CharacterManager	characterManager = SurvivalControl.TheCharacterManager;
			// Only applies when _target names a character. Tokens that were left unresolved, such
			// as ALL_CHARS_IN_SHELTER, find no character and skip these state checks.
			Character			targetCharacter = characterManager.GetCharacter(_target);
			if (targetCharacter != null)
			{
				// Reviving is the one action that requires a dead target; every other action
				// refuses dead characters.
				if (_action == EEventEffectAction.SET_ALIVE)
				{
					if (!targetCharacter.Dead)
					{
						return false;
					}
				}
				else if ((targetCharacter.AwayOnExpedition && useCharactersOnExpeditionAsWell == false) 
					|| targetCharacter.Dead)
				{
					return false;
				}
			}

			if (otherEffectsAlreadyExecuted && _exclusive)
			{
				return false;
			}

			// Random.Range with int bounds excludes the upper bound, so the roll is 0 to 99. With
			// _chance 30, rolls 0 to 29 pass, which is 30 percent; with _chance 0, every roll
			// fails.
			if (_chance < 100 && UnityEngine.Random.Range(0, 100) >= _chance)
			{
				return false;
			}

			// Handlers that return nothing, and the default case, count as executed.
			bool	executed = true;

			switch (_action)
			{
			case EEventEffectAction.PROGRESS_ACHIEVEMENT:
				// Here _target names the achievement and _value is the progress amount.
				SurvivalControl.ProgressAchievement(_target, _value);
				break;
			case EEventEffectAction.REMOVE_THIRST:
				executed = RemoveThirst();
				break;
			case EEventEffectAction.CHANGE_PROTECTION:
				ChangeProtection();
				break;
			case EEventEffectAction.CONSUME_PROTECTION:
				// Consumes protection through the event manager; this ignores the protection
				// argument given to Execute.
				executed = SurvivalControl.TheEventManager.UseProtection(true);
				break;
			case EEventEffectAction.EXECUTE_EVENT:
				executed = ExecuteEvent();
				break;
			case EEventEffectAction.SET_GONE:
				executed = SetGone(protection);
				break;
			case EEventEffectAction.SET_NEXT_EXPEDITION_RETURN_CHANCE_BONUS:
				// Stores _value for the next expedition; the effect always counts as executed.
				SurvivalControl.TheEventManager.NextExpeditionReturnChanceBonus = _value;
				break;
			case EEventEffectAction.UNLOCK_ACHIEVEMENT:
				// _target is the achievement name here.
				Settings.Data.PlayerProfile.UnlockAchievement(_target);
				break;
			case EEventEffectAction.ADD_RANDOM_ITEM:
				executed = AddRandomItem();
				break;
			case EEventEffectAction.REMOVE_RANDOM_ITEM:
				executed = RemoveRandomItem();
				break;
			case EEventEffectAction.SET_ALIVE:
				executed = SetAlive();
				break;
			case EEventEffectAction.REMOVE_DAMAGED_ITEM:
				executed = RemoveDamagedItem();
				break;
			case EEventEffectAction.ADD_DAMAGED_ITEM:
				executed = AddDamagedItem();
				break;
			case EEventEffectAction.SCHEDULE_EVENT:
				executed = ScheduleEvent();
				break;
			case EEventEffectAction.SEND_EXPEDITION:
				SendExpedition();
				break;
			// Does nothing beyond reporting success, so the effect's descriptions and any
			// _setFlagName still apply.
			case EEventEffectAction.MESSAGE:
				break;
			case EEventEffectAction.ADD_ITEM:
				executed = AddItem();
				break;
			case EEventEffectAction.START_COUNTDOWN:
				executed = StartCountdown();
				break;
			case EEventEffectAction.SHOW:
				executed = Show();
				break;
			case EEventEffectAction.HIDE:
				executed = Hide();
				break;
			case EEventEffectAction.ADD_FOOD:
				// Adding supplies always succeeds, while removing them reports whether
				// ConsumeSupplies could take the amount.
				AddRation(_value, 0);
				break;
			case EEventEffectAction.REMOVE_FOOD:
				executed = RemoveRation(_value, 0);
				break;
			case EEventEffectAction.ADD_WATER:
				AddRation(0, _value);
				break;
			case EEventEffectAction.REMOVE_WATER:
				executed = RemoveRation(0, _value);
				break;
			case EEventEffectAction.DAMAGE_ITEM:
				executed = DamageItem();
				break;
			case EEventEffectAction.USE_ITEM:
				executed = UseItem();
				break;
			case EEventEffectAction.SET_TIRED:
				executed = SetTired();
				break;
			case EEventEffectAction.SET_CRAZY:
				executed = SetCrazy();
				break;
			case EEventEffectAction.SET_DEAD:
				executed = SetDead(protection);
				break;
			case EEventEffectAction.SET_SICK:
				executed = SetSick();
				break;
			case EEventEffectAction.SET_HURT:
				executed = SetHurt();
				break;
			case EEventEffectAction.SET_FATIGUED:
				executed = SetFatigued();
				break;
			case EEventEffectAction.SET_PROGRESS:
				SetProgress();
				break;
			case EEventEffectAction.SET_SPECIAL:
				executed = SetSpecial();
				break;
			case EEventEffectAction.CHANGE_ENERGY:
				ChangeEnergy();
				break;
			case EEventEffectAction.CHANGE_HEALTH:
				ChangeHealth();
				break;
			case EEventEffectAction.CHANGE_HUNGER:
				ChangeHunger();
				break;
			case EEventEffectAction.CHANGE_SANITY:
				ChangeSanity();
				break;
			case EEventEffectAction.PLAY_SOUND:
				// The sound is recorded for the end of the day rather than played at once.
				PlayEndDaySound(false);
				break;
			case EEventEffectAction.PLAY_GROUP_SOUND:
				PlayEndDaySound(true);
				break;
			case EEventEffectAction.ACHIEVE_GOAL:
				executed = AchieveGoal();
				break;
			case EEventEffectAction.FAIL_GOAL:
				executed = FailGoal();
				break;
			case EEventEffectAction.DESCHEDULE_EVENT:
				DescheduleEvent();
				break;
			case EEventEffectAction.SET_FLAG:
				SetFlag();
				break;
			case EEventEffectAction.SET_FLAG_INT:
				SetFlagInt();
				break;
			case EEventEffectAction.SET_FLAG_FLOAT:
				SetFlagFloat();
				break;
			case EEventEffectAction.SET_FLAG_STRING:
				SetFlagString();
				break;
			case EEventEffectAction.INCREMENT_FLAG:
				IncrementFlag();
				break;
			case EEventEffectAction.DECREMENT_FLAG:
				DecrementFlag();
				break;
			case EEventEffectAction.REMOVE_ALL_ITEMS:
				this.RemoveAllItems();
				break;
			case EEventEffectAction.SET_ALIVE_SPECIAL:
				executed = SetAliveSpecial();
				break;
			case EEventEffectAction.SET_DEAD_SPECIAL:
				executed = SetDeadSpecial();
				break;
			default:
				break;
			}

			if (!executed)
			{
				return false;
			}

			// The follow-up flag is tied to success, so a failed roll or a handler that returned
			// false leaves it unset.
			if (!string.IsNullOrEmpty(_setFlagName))
			{
				SurvivalControl.TheEventManager.SetFlag(_setFlagName, true);
			}

			return true;
		}

		/// <summary>
		/// Appends a fresh condition and returns it so the caller can fill it in.
		/// </summary>
		public EventCondition AddCondition()
		{
			EventCondition	cond = new EventCondition();
			_conditions.Add(cond);
			return cond;
		}

		/// <summary>
		/// Removes the most recently added condition. On an empty list the index is -1 and
		/// List.RemoveAt throws.
		/// </summary>
		public void RemoveCondition()
		{
			_conditions.RemoveAt(_conditions.Count - 1);
		}

		/// <summary>
		/// The item, food and water changes are recorded before the data is cleared, because
		/// afterwards there is nothing left to report. For example, with 3 items, 5 food and 2
		/// water, this records 3 removed items, a food change of 5 and a water change of 2, then
		/// empties everything.
		/// </summary>
		private void RemoveAllItems()
		{
			for (int j = 0; j < SurvivalControl.Data.GetAvailableItems().Count; j++)
			{
				Item item = SurvivalControl.TheItemManager.GetItemTemplate(SurvivalControl.Data.GetAvailableItems()[j]);
				SurvivalControl.TheEventManager.AddRemovedItem(item);
			}
			SurvivalControl.TheEventManager.AddFoodChange(SurvivalControl.TheRationManager.Food);
			SurvivalControl.TheEventManager.AddWaterChange(SurvivalControl.TheRationManager.Water);
			SurvivalControl.Data.RemoveAllItems();
			SurvivalControl.TheRationManager.ResetRations(true, true);
		}

		private void ChangeProtection()
		{
			SurvivalControl.TheEventManager.ChangeProtection(_value);
		}

		/// <summary>
		/// With no _flagValue, the bool comes from _value, where 0 is false and any other number is
		/// true. Otherwise bool.Parse accepts "true" or "false" in any case and throws on other
		/// text.
		/// </summary>
		private void SetFlag()
		{
			if (string.IsNullOrEmpty(_target))
			{
				return;
			}
			bool requestedValue;
			if (string.IsNullOrEmpty(_flagValue))
			{
				requestedValue = Convert.ToBoolean(_value);
			}
			else
			{
				requestedValue = bool.Parse(_flagValue);
			}
			SurvivalControl.TheEventManager.SetFlag(_target, requestedValue);
		}

		/// <summary>
		/// A parse failure only logs an error. Execute still reports success and still sets
		/// _setFlagName, because this handler returns nothing.
		/// </summary>
		private void SetFlagInt()
		{
			if (!(string.IsNullOrEmpty(_target)))
			{
				int intValue;
				if (int.TryParse(_flagValue, out intValue))
				{
					SurvivalControl.TheEventManager.SetFlag(_target, intValue);
				}
				else
				{
					Debug.LogError("Can't parse string value to int.");
				}
			}
		}

		/// <summary>
		/// An empty _flagValue sets nothing, so a flag cannot be set to empty text this way.
		/// </summary>
		private void SetFlagString()
		{
			if (!(string.IsNullOrEmpty(_target) || string.IsNullOrEmpty(_flagValue)))
			{
				SurvivalControl.TheEventManager.SetFlag(_target, _flagValue);
			}
		}

		/// <summary>
		/// float.TryParse uses the current culture, so the decimal separator expected in _flagValue
		/// follows it.
		/// </summary>
		private void SetFlagFloat()
		{
			if (!(string.IsNullOrEmpty(_target)))
			{
				float floatValue;
				if (float.TryParse(_flagValue, out floatValue))
				{
					SurvivalControl.TheEventManager.SetFlag(_target, floatValue);
				}
				else
				{
					Debug.LogError("Can't parse string value to float.");
				}
			}
		}

		private void IncrementFlag()
		{
			if (string.IsNullOrEmpty(_target))
			{
				return;
			}
			SurvivalControl.TheEventManager.IncrementFlag(_target);
		}

		private void DecrementFlag()
		{
			if (string.IsNullOrEmpty(_target))
			{
				return;
			}
			SurvivalControl.TheEventManager.DecrementFlag(_target);
		}

		private bool AchieveGoal()
		{
			// _value is passed through as the goal argument, and the event manager's answer
			// becomes the effect's result.
			return SurvivalControl.TheEventManager.AchieveGoal(_value);
		}

		private bool FailGoal()
		{
			return SurvivalControl.TheEventManager.FailGoal();
		}

		/// <summary>
		/// Needs a current event, because the expedition time and its ignore options come from it.
		/// The custom time is passed as both time arguments. Without a current event nothing
		/// happens, yet Execute still reports success.
		/// </summary>
		private void SendExpedition()
		{
			EventManager	eventManager = SurvivalControl.TheEventManager;
			Character character = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (character != null && eventManager.CurrentEvent != null)
			{
				int expTime = eventManager.CurrentEvent.CustomExpeditionTime;
				character.GoOnExpedition(expTime, expTime, eventManager.CurrentEvent.IgnoreExpeditionEvent, eventManager.CurrentEvent.IgnoreExpeditionRisks);
			}
		}

		/// <summary>
		/// Runs the named event right away, on the current survived-day count. The effect succeeds
		/// only when the event manager returns a positive count.
		/// </summary>
		private bool ExecuteEvent()
		{
			if (!string.IsNullOrEmpty(_target))
			{
				SurvivalEvent   evt = SurvivalControl.TheEventManager.FindEvent(_target, false);
				if (evt != null)
				{
					return SurvivalControl.TheEventManager.ExecuteEvent(evt, SurvivalControl.Data.DaysSurvived, false, false, false) > 0;
				}
			}
			return false;
		}

		private bool ScheduleEvent()
		{
			// An event that is already scheduled is not scheduled twice. The day is DaysSurvived
			// plus _value: on day 5 with _value 3, the event lands on day 8.
			if (!string.IsNullOrEmpty(_target) && SurvivalControl.TheEventManager.IsEventScheduled(_target) == false)
			{
				return SurvivalControl.TheEventManager.ScheduleEvent(_target, SurvivalControl.Data.DaysSurvived + _value);
			}
			return false;
		}

		private bool DescheduleEvent()
		{
			if (!string.IsNullOrEmpty(_target))
			{
				return SurvivalControl.TheEventManager.DescheduleEvent(_target);
			}
			return false;
		}

		/// <summary>
		/// Fails instead of restarting when a countdown is already running.
		/// </summary>
		private bool StartCountdown()
		{
			EventManager	eventManager = SurvivalControl.TheEventManager;
			if (eventManager.IsCountdownActive() == false)
			{
				eventManager.StartCountdown();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Succeeds only when this call changes visibility, so showing an item that is already
		/// visible reports failure.
		/// </summary>
		private bool Show()
		{
			if (SurvivalControl.IsItemVisible(_targetObject) == false)
			{
				SurvivalControl.ShowItem(_targetObject, true);
				return true;
			}
			return false;
		}

		private bool Hide()
		{
			SurvivalControl survivalControl = SurvivalControl;
			if (survivalControl.IsItemVisible(_targetObject) == true)
			{
				survivalControl.ShowItem(_targetObject, false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// With no current event the rations are counted as brought back. The count adds food and
		/// water together: food 2 and water 3 count as 5 items.
		/// </summary>
		private void AddRation(int food, int water)
		{
			SurvivalControl.TheRationManager.AddSupplies(food, water);

			if (SurvivalControl.TheEventManager.CurrentEvent == null)  // Only on ending events we need this
				GameSessionData.Instance.Conclusion.AddItemsBroughtBack(food + water);
		}

		private bool RemoveRation(int food, int water)
		{
			return SurvivalControl.TheRationManager.ConsumeSupplies(food, water);
		}

		/// <summary>
		/// The same call as UseItem, with the extra true argument that marks this path as damaging
		/// the item.
		/// </summary>
		private bool DamageItem()
		{
			return SurvivalControl.Data.UseAvailableItem(_target, true);
		}

		private bool UseItem()
		{
			return SurvivalControl.Data.UseAvailableItem(_target);
		}

		/// <summary>
		/// Adding an item the player already has fails, so it is neither counted nor added again.
		/// </summary>
		private bool AddItem()
		{
			if (!SurvivalControl.Data.IsAvailable(_target))
			{
				if (SurvivalControl.TheEventManager.CurrentEvent == null)  // Only on ending events we need this
					GameSessionData.Instance.Conclusion.AddItemsBroughtBack(1);

				SurvivalControl.Data.AddAvailableItem(_target);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The item is added first so that there is an available item for the damaging call to act
		/// on. This leaves the item damaged. It is skipped when the item is already held, whole or
		/// damaged.
		/// </summary>
		private bool AddDamagedItem()
		{
			if (!SurvivalControl.Data.IsAvailable(_target) && !SurvivalControl.Data.IsDamaged(_target))
			{
				SurvivalControl.Data.AddAvailableItem(_target);
				SurvivalControl.Data.UseAvailableItem(_target, true);
				return true;
			}
			return false;
		}

		private bool AddRandomItem()
		{
			ItemManager	itemManager = SurvivalControl.TheItemManager;
			return itemManager.AddRandomItem() != null;
		}

		/// <summary>
		/// Removes up to _value random items and stops early when none remain. With _value 3 and
		/// two items held, two are removed and i ends at 2, so this reports success. A _value of 0
		/// or less removes nothing and fails.
		/// </summary>
		private bool RemoveRandomItem()
		{
			var			data = SurvivalControl.Data;
			EventManager	eventManager = SurvivalControl.TheEventManager;
			ItemManager	itemManager = SurvivalControl.TheItemManager;
			int	i;
			for (i = 0; i < _value; ++i)
			{
				string	itemName = data.RemoveRandomItem();
				if (string.IsNullOrEmpty(itemName))
				{
					break;
				}
				eventManager.AddRemovedItem(itemManager.GetItemTemplate(itemName));
			}
			return i > 0;
		}

		/// <summary>
		/// Only an item that is damaged and not also held whole can be removed this way.
		/// </summary>
		private bool RemoveDamagedItem()
		{
			if (!SurvivalControl.Data.IsAvailable(_target) && SurvivalControl.Data.IsDamaged(_target))
			{
				return SurvivalControl.Data.RemoveDamagedItem(_target);
			}
			return false;
		}

		/// <summary>
		/// Same as SetAlive, but the lookup passes true as an extra argument to GetCharacter.
		/// Execute's own character checks use the plain lookup.
		/// </summary>
		private bool SetAliveSpecial()
		{
			Character character = SurvivalControl.TheCharacterManager.GetCharacter(_target, true);
			if (character != null && character.Dead)
			{
				// Revives with these fixed arguments whatever _value holds.
				character.SetAlive(50, 50, 50, 0);
				return true;
			}
			return false;
		}

		private bool SetAlive()
		{
			Character character = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (character != null && character.Dead)
			{
				character.SetAlive(50, 50, 50, 0);
				return true;
			}
			return false;
		}

		/// <summary>
		/// For the ALL_CHARS_IN_SHELTER token, this updates each character whose state differs and
		/// reports success even if none changed. For a single character it succeeds only when the
		/// state actually changes. _value is read as a bool, with nonzero meaning true.
		/// </summary>
		private bool SetTired()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				bool	value = Convert.ToBoolean(_value);
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					Character	character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
					if (value != character.Tired)
					{
						character.SetTired(value, true, true);
					}
				}
				return true;
			}

			Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (c != null)
			{
				bool	value = Convert.ToBoolean(_value);
				if (value != c.Tired)
				{
					c.SetTired(value, true, true);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Follows the same pattern as SetTired, applied to the crazy state.
		/// </summary>
		private bool SetCrazy()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				bool	value = Convert.ToBoolean(_value);
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					Character	character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
					if (value != character.Crazy)
					{
						character.SetCrazy(value, true, true);
					}
				}
				return true;
			}

			Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (c != null)
			{
				bool	value = Convert.ToBoolean(_value);
				if (value != c.Crazy)
				{
					c.SetCrazy(value, true, true);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike SetDead, this ignores protection and uses a NONE death reason. The lookup passes
		/// the extra true argument.
		/// </summary>
		private bool SetDeadSpecial()
		{
			Character character = SurvivalControl.TheCharacterManager.GetCharacter(_target, true);
			if (character != null && !character.Dead && character.SetDead(EDeathReason.NONE))
			{
				// Set only after SetDead has succeeded, so the next status update does not act on
				// a character who has just died.
				character.IgnoreNextStatusUpdate = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Protection blocks the kill outright. Otherwise it succeeds only for a living character
		/// whose SetDead call returns true.
		/// </summary>
		private bool SetDead(bool protection)
		{
			if (protection)
			{
				return false;
			}
			Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (c != null && !c.Dead && c.SetDead(EDeathReason.KILLED))
			{
				c.IgnoreNextStatusUpdate = true;
				return true;
			}
			return false;
		}

		private bool SetGone(bool protection)
		{
			bool	gone = Convert.ToBoolean(_value);
			// Protection blocks only the setting of Gone; bringing a survivor back still goes through.
			if (protection && gone)
			{
				return false;
			}

			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					Character	character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
					if (!character.Dead && !character.Gone && !character.AwayOnExpedition)
					{
						character.SetGone(gone);
						return true;
					}
				}
			}
			else
			{
				Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
				// The character must be alive and at home, and the requested value must differ
				// from the current one, so repeating the same change fails.
				if (c != null && !c.Dead && !c.AwayOnExpedition && gone != c.Gone)
				{
					c.SetGone(gone);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Follows the same pattern as SetTired, applied to the sick state.
		/// </summary>
		private bool SetSick()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				bool	value = Convert.ToBoolean(_value);
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					Character	character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
					if (value != character.Sick)
					{
						character.SetSick(value, true, true);
					}
				}
				return true;
			}

			Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (c != null)
			{
				bool	value = Convert.ToBoolean(_value);
				if (value != c.Sick)
				{
					c.SetSick(value, true, true);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The ALL_CHARS_IN_SHELTER branch resets the days-without-water counter of each character
		/// returned by GetCharacters.
		/// </summary>
		private bool RemoveThirst()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				bool	value = Convert.ToBoolean(_value);
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					Character	character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
					character.DaysSinceWater = 0;
				}
				return true;
			}

			Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (c != null)
			{
				c.DaysSinceWater = 0;
			}
			return false;
		}

		/// <summary>
		/// Follows the same pattern as SetTired, but assigns the Hurt property directly instead of
		/// calling a setter method.
		/// </summary>
		private bool SetHurt()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				bool	value = Convert.ToBoolean(_value);
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					Character	character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
					if (value != character.Hurt)
					{
						character.Hurt = value;
					}
				}
				return true;
			}

			Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (c != null)
			{
				bool	value = Convert.ToBoolean(_value);
				if (value != c.Hurt)
				{
					c.Hurt = value;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Follows the same pattern as SetHurt, applied to Fatigued.
		/// </summary>
		private bool SetFatigued()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				bool	value = Convert.ToBoolean(_value);
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					Character	character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
					if (value != character.Fatigued)
					{
						character.Fatigued = value;
					}
				}
				return true;
			}

			Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
			if (c != null)
			{
				bool	value = Convert.ToBoolean(_value);
				if (value != c.Fatigued)
				{
					c.Fatigued = value;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// _value is stored as the progress index; it is not added to the current one. The effect
		/// always reports success.
		/// </summary>
		private void SetProgress()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					SurvivalControl.TheCharacterManager.GetCharacters()[i].ProgressIndex = _value;
				}
			}
			else
			{
				Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
				if (c != null)
				{
					c.ProgressIndex = _value;
				}
			}
		}

		/// <summary>
		/// Follows the same all-or-one pattern as SetTired, applied to the Special property.
		/// </summary>
		private bool SetSpecial()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				bool	value = Convert.ToBoolean(_value);
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					Character	character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
					if (value != character.Special)
					{
						character.Special = value;
					}
				}
				return true;
			}
			else
			{
				Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
				if (c != null)
				{
					bool	value = Convert.ToBoolean(_value);
					if (value != c.Special)
					{
						c.Special = value;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// _value is a signed change passed to ChangeEnergy for each character returned, or for the
		/// named one. A missing character is skipped silently, and Execute still reports success.
		/// </summary>
		private void ChangeEnergy()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					SurvivalControl.TheCharacterManager.GetCharacters()[i].ChangeEnergy(_value);
				}
			}
			else
			{
				Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
				if (c != null)
				{
					c.ChangeEnergy(_value);
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as ChangeEnergy, with _value used as the health change.
		/// </summary>
		private void ChangeHealth()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					SurvivalControl.TheCharacterManager.GetCharacters()[i].ChangeHealth(_value);
				}
			}
			else
			{
				Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
				if (c != null)
				{
					c.ChangeHealth(_value);
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as ChangeEnergy, with _value used as the hunger change.
		/// </summary>
		private void ChangeHunger()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					SurvivalControl.TheCharacterManager.GetCharacters()[i].ChangeHunger(_value);
				}
			}
			else
			{
				Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
				if (c != null)
				{
					c.ChangeHunger(_value);
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as ChangeEnergy, with _value used as the sanity change.
		/// </summary>
		private void ChangeSanity()
		{
			if (_target == "ALL_CHARS_IN_SHELTER")
			{
				for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
				{
					SurvivalControl.TheCharacterManager.GetCharacters()[i].ChangeSanity(_value);
				}
			}
			else
			{
				Character c = SurvivalControl.TheCharacterManager.GetCharacter(_target);
				if (c != null)
				{
					c.ChangeSanity(_value);
				}
			}
		}

		/// <summary>
		/// _target names the sound. The group flag selects which end-of-day slot on the controller
		/// receives it.
		/// </summary>
		private void PlayEndDaySound(bool group)
		{
			if (group)
			{
				SurvivalControl.SetEndDayGroupSound(_target);
			}
			else
			{
				SurvivalControl.SetEndDaySound(_target);
			}
		}
}
