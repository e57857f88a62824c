/*
 * Models one survivor: health, energy, hunger and sanity on a 0–100 scale, status flags that
 * follow them against randomized per-character thresholds, expedition state, a carried inventory,
 * and the body-part sprites that show the current condition. Update is meant to run once per
 * simulated day; it advances visual progress, applies the food, water, sickness, injury and
 * insanity rules, may call SetDead, and raises the matching *Changed flags.
 * GenerateStatusConfiguration later consumes those flags one per call and turns each into words
 * for status text. GoOnExpedition and ComeBackFromExpedition bracket a trip, with UpdateExpedition
 * counting down the days between them. SaveGame and LoadGame must write and read the fields in the
 * same fixed order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class Character : ISaveable
{
	/// <summary>
	/// Vital stats are clamped to the range PARAM_MIN_VALUE..PARAM_MAX_VALUE, and PARAM_MAX_VALUE
	/// is also the exclusive upper bound of every percentage roll in this class.
	/// </summary>
	public const int PARAM_MAX_VALUE = 100;
	public const int PARAM_MIN_VALUE = 0;
	/// <summary>
	/// Lower bound of the randomized thresholds; it is also the health a character is left with
	/// when sickness from an expedition would have dropped health to zero.
	/// </summary>
	public const int PARAM_MIN_RAND_VALUE = 15;
	public const int PARAM_LEVEL_DEFAULT = 50;

	/// <summary>
	/// Scene object found by the character's name; it is passed as the parent when body parts are
	/// shown or hidden.
	/// </summary>
	GameObject _object;
	[SerializeField]
	string _name = string.Empty;
	int _health = 100;
	int _energy = 100;
	int _hunger = 100;
	int _sanity = 100;

	/// <summary>
	/// Days without food set the size of the daily hunger loss; days without water are compared
	/// against the manager's ThirstDeathTimeout.
	/// </summary>
	int _daysSinceFood;
	int _daysSinceWater;

	[SerializeField]
	int _progressIndex;

	/// <summary>
	/// Flags set through the Sick, Hurt, Tired, Fatigued and Crazy properties raise a matching
	/// *Changed flag; writing these fields directly raises nothing.
	/// </summary>
	[SerializeField]
	bool _sick;
	[SerializeField]
	bool _hurt;
	[SerializeField]
	bool _tired;
	[SerializeField]
	bool _fatigued;
	[SerializeField]
	bool _crazy;
	[SerializeField]
	bool _dead;
	[SerializeField]
	bool _gone;
	/// <summary>
	/// While true, the Sick, Tired, Fatigued and Crazy setters ignore changes, thirst checks return
	/// false, capture is skipped and the expedition return roll always succeeds.
	/// </summary>
	[SerializeField]
	bool _special;

	EDeathReason _deathReason;

	[SerializeField]
	bool _updateAllowed = true;

	bool _awayOnExpedition;
	bool _ignoreExpeditionEvent;
	bool _ignoreExpeditionRisks;
	
	/// <summary>
	/// _returnInDays counts down in UpdateExpedition, while _expeditionTime keeps the trip's
	/// original length for status text and for the days-without-food count after the return.
	/// </summary>
	int _expeditionCount;
	int _returnInDays;
	int _expeditionTime;

	/// <summary>
	/// The return day and the day after it postpone an insanity death.
	/// </summary>
	int _lastExpeditionReturnDay;

	/// <summary>
	/// Set in GoOnExpedition when something was carried; elsewhere these are only exposed through
	/// properties.
	/// </summary>
	bool _reportInventory;
	bool _reportReturnInventory;

	bool _ignoreNextStatusUpdate;


	/// <summary>
	/// A dead character is still drawn only if this is true.
	/// </summary>
	bool _gotToBunker = true;
	/// <summary>
	/// Day count after which the character becomes fatigued; rolled between the barrier min and
	/// max, both included.
	/// </summary>
	int _fatigueBarrier;

	[SerializeField]
	int _progressMin = 5;
	[SerializeField]
	int _progressMax = 8;

	[SerializeField]
	int _fatigueBarrierMin = 20;
	[SerializeField]
	int  _fatigueBarrierMax = 30;

	/// <summary>
	/// Day on or after which Update takes the next progress step.
	/// </summary>
	int _nextProgressDay;
	[SerializeField]
	int _hungerLevel = 50;
	[SerializeField]
	int _energyLevel = 50;
	[SerializeField]
	int _sickLevel = 50;
	[SerializeField]
	int _sanityLevel = 50;

	/// <summary>
	/// Day countdowns that run while a character is in a bad state; reaching zero triggers sabotage
	/// or death in Update.
	/// </summary>
	int _sicknessTimeout;
	int _hurtTimeout;
	int _crazySabotageTimeout;
	int _crazyDeathTimeout;

	[SerializeField]
	int _sanityDeathPenaltyMin = 20;
	[SerializeField]
	int _sanityDeathPenaltyMax = 50;

	/// <summary>
	/// Parts currently shown; Hide and Show hide them and then empty the list.
	/// </summary>
	List<CharBodyPartData> _activeParts = new List<CharBodyPartData>();

	/// <summary>
	/// Part catalogues by body part type, filled by AddBodyPart.
	/// </summary>
	List<CharBodyPartData> _heads = new List<CharBodyPartData>();
	List<CharBodyPartData> _bodies = new List<CharBodyPartData>();
	List<CharBodyPartData> _layers = new List<CharBodyPartData>();
	List<CharBodyPartData> _specials = new List<CharBodyPartData>();
	List<CharBodyPartData> _eyelids = new List<CharBodyPartData>();

	/// <summary>
	/// Holds item SurvivalName strings; the same name can appear more than once.
	/// </summary>
	List<string> _inventory = new List<string>();

	/// <summary>
	/// Fixed word sets passed to the event manager to look up status and story text.
	/// </summary>
	readonly string[] _expeditionNoticedParams = new string[] { "countdown", "expedition" };
	readonly string[] _expeditionEndParams = new string[] { "expedition", "end" };

	/// <summary>
	/// Scratch list reused by ShowAllThatMatch; its contents only hold until the next call.
	/// </summary>
	List<CharBodyPartData> _matchList = new List<CharBodyPartData>();

	/// <summary>
	/// Pending-report flags: Update, the setters and SetDead raise them,
	/// GenerateStatusConfiguration and GenerateStatusConfigurationDead clear them as they report,
	/// and they are saved with the game.
	/// </summary>
	bool _hungerChanged;
	bool _thirstChanged;
	bool _sicknessChanged;
	bool _sanityChanged;
	bool _fatigueChanged;
	bool _injuryChanged;
	bool _tirednessChanged;
	bool _deathChanged;

	/// <summary>
	/// Includes the name, so it is built in Initialize when full is set and stays null until then.
	/// </summary>
	string[] _expeditionReturnParams;

	/// <summary>
	/// Leaves the thresholds at their field defaults and the scene object and return parameters
	/// unset until Initialize is called.
	/// </summary>
	public Character()
	{

	}

	/// <summary>
	/// Rolls the thresholds and timeouts, then Initialize with default arguments repeats the
	/// timeout and progress setup and rerolls the thresholds through InitializeLevels, so the
	/// values kept are those from that second roll.
	/// </summary>
	public Character(string name, bool dead, bool gotToBunker, bool updateAllowed = true)
	{
		_updateAllowed = updateAllowed;

		_gotToBunker = gotToBunker;
		_dead = dead;

		_name = name;

		// The bound is the field's current value, 50 by default, so the roll is 15 to 49.
		_hungerLevel = Random.Range(PARAM_MIN_RAND_VALUE, _hungerLevel);
		_sanityLevel = Random.Range(PARAM_MIN_RAND_VALUE, _sanityLevel);
		_energyLevel = Random.Range(PARAM_MIN_RAND_VALUE, _energyLevel);
		_sickLevel = Random.Range(PARAM_MIN_RAND_VALUE, _sickLevel);

		// The +1 includes the maximum, giving 20 to 30 with the defaults.
		_fatigueBarrier = Random.Range(_fatigueBarrierMin, _fatigueBarrierMax + 1);

		// Reads SurvivalControl.TheCharacterManager, so a SurvivalControl must already be present
		// when a character is constructed.
		ResetSicknessTimeout();
		UpdateNextProgress(0);

		Initialize(true);
	}

	SurvivalControl _survivalControl;
	/// <summary>
	/// Lazily looks up and caches the controller. The onDestroy handler clears the cache so that
	/// the next access searches again, and Unity's bool check on an Object treats a destroyed
	/// controller as false.
	/// </summary>
	SurvivalControl SurvivalControl
	{
		get
		{
			if (!_survivalControl)
			{
				_survivalControl = GlobalTools.GetController<SurvivalControl>();
				if (_survivalControl)
				{
					_survivalControl.onDestroy += () => {
						_survivalControl = null;
					};
				}
			}
			return _survivalControl;
		}
	}

	/// <summary>
	/// Uses the constant PARAM_LEVEL_DEFAULT as the exclusive bound, so each threshold ends up
	/// between 15 and 49.
	/// </summary>
	void InitializeLevels()
	{
		_hungerLevel = Random.Range(PARAM_MIN_RAND_VALUE, PARAM_LEVEL_DEFAULT);
		_sanityLevel = Random.Range(PARAM_MIN_RAND_VALUE, PARAM_LEVEL_DEFAULT);
		_energyLevel = Random.Range(PARAM_MIN_RAND_VALUE, PARAM_LEVEL_DEFAULT);
		_sickLevel = Random.Range(PARAM_MIN_RAND_VALUE, PARAM_LEVEL_DEFAULT);
		_fatigueBarrier = Random.Range(_fatigueBarrierMin, _fatigueBarrierMax + 1);
	}

	/// <summary>
	/// standard resets the sickness timeout and schedules progress from day 0, full finds the scene
	/// object and builds the return words, and levels rerolls the thresholds.
	/// </summary>
	public void Initialize(bool standard = true, bool full = true, bool levels = true)
	{
		if (standard)
		{
			ResetSicknessTimeout();
			UpdateNextProgress(0);
		}
		if (full)
		{
			_object = GameObject.Find(_name);
			_expeditionReturnParams = new string[] { "expedition", "return", _name };
		}
		if (levels)
		{
			InitializeLevels();
		}
	}

	/// <summary>
	/// The write order here must match LoadGame's read order field for field, so any field added
	/// must be added at the same point in both methods.
	/// </summary>
	public void SaveGame(BinaryFormatter bf, FileStream file) 
	{
		bf.Serialize(file, _name);
		bf.Serialize(file, _health);
		bf.Serialize(file, _energy);
		bf.Serialize(file, _hunger);
		bf.Serialize(file, _sanity);

		bf.Serialize(file, _daysSinceFood);
		bf.Serialize(file, _daysSinceWater);

		bf.Serialize(file, _progressIndex);

		bf.Serialize(file, _sick);
		bf.Serialize(file, _hurt);
		bf.Serialize(file, _tired);
		bf.Serialize(file, _fatigued);
		bf.Serialize(file, _crazy);
		bf.Serialize(file, _dead);
		bf.Serialize(file, _gone);
		bf.Serialize(file, _gotToBunker);
		// Stored as an int so that LoadGame can cast it back to the enum.
		bf.Serialize(file, (int) _deathReason);
		bf.Serialize(file, _special);
		bf.Serialize(file, _hungerLevel);
		bf.Serialize(file, _energyLevel);
		bf.Serialize(file, _sickLevel);
		bf.Serialize(file, _sanityLevel);
		// The inventory is written as a count followed by each entry.
		bf.Serialize(file, _inventory.Count);
		for (int i = 0; i < _inventory.Count; i++)
		{
			bf.Serialize(file, _inventory[i]);
		}

		bf.Serialize(file, _awayOnExpedition);
		bf.Serialize(file, _ignoreExpeditionEvent);
		bf.Serialize(file, _ignoreExpeditionRisks);
		
		
		bf.Serialize(file, _expeditionCount);
		bf.Serialize(file, _returnInDays);
		bf.Serialize(file, _expeditionTime);
		
		bf.Serialize(file, _lastExpeditionReturnDay);

		bf.Serialize(file, _fatigueBarrier);
		bf.Serialize(file, _nextProgressDay);

		bf.Serialize(file, _sicknessTimeout);
		bf.Serialize(file, _hurtTimeout);
		bf.Serialize(file, _crazyDeathTimeout);
		bf.Serialize(file, _crazySabotageTimeout);

		bf.Serialize(file, _hungerChanged);
		bf.Serialize(file, _thirstChanged);
		bf.Serialize(file, _sicknessChanged);
		bf.Serialize(file, _sanityChanged);
		bf.Serialize(file, _fatigueChanged);
		bf.Serialize(file, _injuryChanged);
		bf.Serialize(file, _tirednessChanged);
		bf.Serialize(file, _deathChanged);
	}

	/// <summary>
	/// Each cast expects the type SaveGame wrote at the same position, so any mismatch in order
	/// makes a cast throw.
	/// </summary>
	public void LoadGame(BinaryFormatter bf, FileStream file)
	{
		_name = bf.Deserialize(file) as string;
		_health = (int)bf.Deserialize(file);
		_energy = (int)bf.Deserialize(file);
		_hunger = (int) bf.Deserialize(file);
		_sanity = (int)bf.Deserialize(file);

		_daysSinceFood = (int)bf.Deserialize(file);
		_daysSinceWater = (int)bf.Deserialize(file);

		_progressIndex = (int)bf.Deserialize(file);

		_sick = (bool)bf.Deserialize(file);
		_hurt = (bool)bf.Deserialize(file);
		_tired = (bool)bf.Deserialize(file);
		_fatigued = (bool)bf.Deserialize(file);
		_crazy = (bool)bf.Deserialize(file);
		_dead = (bool)bf.Deserialize(file);
		_gone = (bool)bf.Deserialize(file);
		_gotToBunker = (bool)bf.Deserialize(file);
		_deathReason = (EDeathReason) bf.Deserialize(file);
		_special = (bool)bf.Deserialize(file);
		_hungerLevel = (int)bf.Deserialize(file);
		_energyLevel = (int)bf.Deserialize(file);
		_sickLevel = (int)bf.Deserialize(file);
		_sanityLevel = (int)bf.Deserialize(file);

		// Entries are appended to the existing list, which is not cleared first.
		int count = (int)bf.Deserialize(file);
		for (int i = 0; i < count; i++)
		{
			_inventory.Add(bf.Deserialize(file) as string);
		}

		_awayOnExpedition = (bool)bf.Deserialize(file);
		_ignoreExpeditionEvent = (bool)bf.Deserialize(file);
		_ignoreExpeditionRisks = (bool)bf.Deserialize(file);
		

		_expeditionCount = (int)bf.Deserialize(file);
		_returnInDays = (int)bf.Deserialize(file);
		_expeditionTime = (int)bf.Deserialize(file);

		_lastExpeditionReturnDay = (int)bf.Deserialize(file);

		_fatigueBarrier = (int)bf.Deserialize(file);
		_nextProgressDay = (int)bf.Deserialize(file);

		_sicknessTimeout = (int)bf.Deserialize(file);
		_hurtTimeout = (int)bf.Deserialize(file);
		_crazyDeathTimeout = (int)bf.Deserialize(file);
		_crazySabotageTimeout = (int)bf.Deserialize(file);

		_hungerChanged = (bool)bf.Deserialize(file);
		_thirstChanged = (bool)bf.Deserialize(file);
		_sicknessChanged = (bool)bf.Deserialize(file);
		_sanityChanged = (bool)bf.Deserialize(file);
		_fatigueChanged = (bool)bf.Deserialize(file);
		_injuryChanged = (bool)bf.Deserialize(file);
		_tirednessChanged = (bool)bf.Deserialize(file);
		_deathChanged = (bool)bf.Deserialize(file);

		// Refinds the scene object and rebuilds the return words for the loaded name without
		// rerolling the thresholds or timeouts that were just read.
		Initialize(false, true, false);
	}

	/// <summary>
	/// Revives the character with cleared timers, flags, counters and inventory. Each chance is a
	/// percentage compared with a roll of 0 to 99, so a chance of 30 succeeds on rolls 0 to 29.
	/// </summary>
	public void SetAlive(int chanceToBeSick, int chanceToBeHurt, int chanceToBeCrazy, int chanceToBeHungry)
	{
		_dead = false;
		_gotToBunker = true;

		_awayOnExpedition = false;

		_inventory.Clear();

		_sicknessTimeout = 0;
		_hurtTimeout = 0;
		_crazyDeathTimeout = 0;
		_crazySabotageTimeout = 0;

		_hungerChanged = false;
		_thirstChanged = false;
		_sicknessChanged = false;
		_sanityChanged = false;
		_fatigueChanged = false;
		_injuryChanged = false;
		_tirednessChanged = false;
		_deathChanged = false;

		_daysSinceFood = 0;
		_daysSinceWater = 0;

		SetTired(true, true, true);
		if (Random.Range(0, PARAM_MAX_VALUE) < chanceToBeSick)
		{
			SetSick(true, true, true);
		}
		if (Random.Range(0, PARAM_MAX_VALUE) < chanceToBeHungry)
		{
			// Hunger and injury are written directly, so no hunger or injury report flag is raised
			// here.
			_hunger = 20;
		}
		if (Random.Range(0, PARAM_MAX_VALUE) < chanceToBeHurt)
		{
			_hurt = true;
		}
		if (Random.Range(0, PARAM_MAX_VALUE) < chanceToBeCrazy)
		{
			SetCrazy(true, true, true);
		}
	}

	/// <summary>
	/// Example: on day 10 the next step falls on day 15, 16 or 17, and for "dad" on day 25, 26 or
	/// 27.
	/// </summary>
	void UpdateNextProgress(int daysElapsed)
	{
		int min = _progressMin;
		int max = _progressMax;

		if (Name == "dad")
		{
			min += 10;
			max += 10;
		}

		_nextProgressDay = daysElapsed + Random.Range(min, max);
	}

	/// <summary>
	/// Daily tick. The order matters: progress and fatigue first, then either the expedition
	/// countdown or the survival rules at home, where the death checks run before any stat changes.
	/// runExpeditionEvent is written only while the character is away.
	/// </summary>
	public void Update(int daysElapsed, CharacterManager manager, ref bool runExpeditionEvent)
	{
		if (!_dead && _updateAllowed)
		{
			// At most one step is taken per call, even when several are due.
			if (_nextProgressDay <= daysElapsed)
			{
				_progressIndex++;
				UpdateNextProgress(daysElapsed);
				if (!_awayOnExpedition && !_gone)
				{
					SurvivalControl.ShowItem(manager.GetRandomCharDecor(_name), true);
				}
			}

			// The barrier is compared with the elapsed day count, and nothing here clears fatigue
			// once it is set.
			if (_fatigueBarrier < daysElapsed && !_fatigued)
			{
				Fatigued = true;
			}
			
			if (_awayOnExpedition)
			{
				runExpeditionEvent = UpdateExpedition();
			}
			else if (!_gone)
			{
				// Health regenerates only if the character is not hurt and either is above the
				// sickness threshold or is already sick; the sick case is cancelled further down,
				// so in effect only healthy, unhurt characters regain health.
				bool regainEnergy = !_hurt;
				bool regainHealth = (!CanGetSick() || _sick) && !_hurt;
				// A meal within the last day raises hunger; otherwise it drops by days times the
				// modifier, for example 3 days with a modifier of 5 gives -15.
				if (_daysSinceFood <= 1)
				{
					ChangeHunger(manager.HungerIncreasePerMeal);
				}
				else
				{
					ChangeHunger(-(_daysSinceFood * manager.HungerFoodModifier));
				}
				if (IsVeryHungry() || IsStarving())
				{
					// Health moves by the hunger shortfall, for example hunger 20 against a level
					// of 40 gives -20 health.
					ChangeHealth(_hunger - _hungerLevel);
					// Hunger kills only when hunger and health are both zero, and never in the
					// tutorial; otherwise the hunger state is reported.
					if (_hunger == 0 && _health == 0 && !_dead)
					{
						if (GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
						{
							SetDead(EDeathReason.HUNGER);
						}
					}
					else
					{
						_hungerChanged = true;
					}
				}
				else if (IsHungry())
				{
					_hungerChanged = true;
				}
				
				if (IsThirsty() || IsDehydrated())
				{
					_thirstChanged = true;
					// Thirst kills once the days without water exceed the timeout.
					if (_daysSinceWater > SurvivalControl.TheCharacterManager.ThirstDeathTimeout)
					{
						if (GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
						{
							SetDead(EDeathReason.THIRST);
						}
					}
				}

				// The sickness countdown runs only while the character is sick at zero health; any
				// other day resets it to the full timeout.
				if (_sick && _health == 0)
				{
					_sicknessTimeout--;
					if (_sicknessTimeout <= 0 && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						SetDead(EDeathReason.SICKNESS);
					}
				}
				else
				{
					ResetSicknessTimeout();
				}

				// While the character is insane and not special, the sabotage and death countdowns
				// both tick daily; once sanity recovers, both are re-rolled.
				if (!_special && _crazy)
				{
					_crazySabotageTimeout--;
					// The sabotage event fires only when the countdown hits exactly zero. Names
					// other than the four listed leave eventName empty, and the null check on the
					// lookup covers that case.
					if (_crazySabotageTimeout == 0 && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						string eventName = string.Empty;
						switch (Name)
						{
							case "dad":
								eventName = "CrazySabotageDad";
								break;
							case "mom":
								eventName = "CrazySabotageMom";
								break;
							case "son":
								eventName = "CrazySabotageSon";
								break;
							case "daughter":
								eventName = "CrazySabotageDaughter";
								break;
						}

						SurvivalEvent evt = SurvivalControl.TheEventManager.FindEvent(eventName, false);
						if (evt != null)
						{
							SurvivalGUI.RemoveLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, 3);
							SurvivalControl.TheEventManager.ExecuteEvent(evt, SurvivalControl.Data.DaysSurvived, false, true);
						}
					}
					_crazyDeathTimeout--;
					if (_crazyDeathTimeout <= 0 && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						// Death is postponed by undoing the decrement while the character is away,
						// or on the day of the return or the day after it.
						if (_awayOnExpedition || 
							(!_awayOnExpedition && 
								(_lastExpeditionReturnDay == SurvivalControl.Data.DaysSurvived ||
								_lastExpeditionReturnDay + 1 == SurvivalControl.Data.DaysSurvived)))
						{
							_crazyDeathTimeout++;
						}
						else if (SetDead(EDeathReason.INSANITY))
						{
							// hide him away
							SurvivalControl.ShowItem(Name, false);
						} 
					}
				}
				else
				{
					ResetCrazySabotageTimeout();
					ResetCrazyDeathTimeout();
				}

				if (_hurt && _health == 0)
				{
					_hurtTimeout--;
					if (_hurtTimeout <= 0 && GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
					{
						SetDead(EDeathReason.INJURIES);
					}
				}
				else
				{
					ResetHurtTimeout();
				}

				// Stat changes are skipped if the character died earlier in this tick.
				if (!_dead)
				{
					if (_sick)
					{
						// The manager's drop range is added as is, so its sign decides the
						// direction; a sick or hurt day also cancels health regeneration.
						ChangeHealth(Random.Range(manager.SickHealthDropMin, manager.SickHealthDropMax));
						regainHealth = false;
					}
					if (_hurt)
					{
						ChangeHealth(Random.Range(manager.HurtHealthDropMin, manager.HurtHealthDropMax));
						regainHealth = false;
					}

					if (regainHealth)
					{
						ChangeHealth(Random.Range(manager.HealthIncreaseMin, manager.HealthIncreaseMax));
					}
					if (regainEnergy)
					{
						ChangeEnergy(Random.Range(manager.EnergyIncreaseMin, manager.EnergyIncreaseMax));
					}

					// Each flag follows its threshold through the property setter, so a report
					// flag is raised only on a real change and special characters keep their
					// flags.
					if (CanGetCrazy())
					{
						if (!_crazy)
						{
							Crazy = true;
						}
					}
					else if (_crazy)
					{
						Crazy = false;
					}
					if (CanGetTired())
					{
						if (!_tired)
						{
							Tired = true;
						}
					}
					else if (_tired)
					{
						Tired = false;
					}

					if (CanGetSick())
					{
						if (!_sick)
						{
							Sick = true;
						}
					}
					else if (_sick)
					{
						Sick = false;
					}

				}
			}
			else if (SurvivalControl.Headcount == 0 && SurvivalControl.AnyoneAlive)
			{	// everyone is gone, but died anyway somehow
				SetDead(EDeathReason.KILLED_BY_PEOPLE);
			}
		}
	}

	/// <summary>
	/// Random.Range excludes the int maximum, so the result is min to max-1; the same holds for the
	/// sabotage countdown.
	/// </summary>
	void ResetCrazyDeathTimeout()
	{
		CharacterManager characterManager = SurvivalControl.TheCharacterManager;
		_crazyDeathTimeout = Random.Range(characterManager.MinInsanityDeathTimeout, characterManager.MaxInsanityDeathTimeout);
	}

	void ResetCrazySabotageTimeout()
	{
		CharacterManager characterManager = SurvivalControl.TheCharacterManager;
		_crazySabotageTimeout = Random.Range(characterManager.MinInsanitySabotageTimeout, characterManager.MaxInsanitySabotageTimeout);
	}
	
	/// <summary>
	/// The hurt and sickness countdowns reset to a fixed value from the manager, not to a random
	/// one.
	/// </summary>
	void ResetHurtTimeout()
	{
		_hurtTimeout = SurvivalControl.TheCharacterManager.HurtTimeout;
	}

	void ResetSicknessTimeout()
	{
		_sicknessTimeout = SurvivalControl.TheCharacterManager.SicknessTimeout;
	}

	/// <summary>
	/// All three checks are strictly below the threshold, so a stat equal to its threshold does not
	/// trigger the state.
	/// </summary>
	bool CanGetCrazy()
	{
		return _sanity < _sanityLevel;
	}

	bool CanGetTired()
	{
		return _energy < _energyLevel;
	}

	bool CanGetSick()
	{
		return _health < _sickLevel;
	}

	/// <summary>
	/// The penalty does not depend on who died: a roll of 20 to 49 is subtracted and then clamped
	/// at zero.
	/// </summary>
	public void ReactToDeath(Character character)
	{
		ChangeSanity(-Random.Range(_sanityDeathPenaltyMin, _sanityDeathPenaltyMax));
	}

	/// <summary>
	/// Adds the name and one answer per character: "null" when the character is unavailable, "no"
	/// when tired, otherwise "yes" or "maybe" from a fresh return roll, so repeated calls can give
	/// different answers.
	/// </summary>
	public void GenerateStatusConfigurationExpedition(List<string> parameters)
	{
		if (Dead || AwayOnExpedition || Gone)
		{
			parameters.Add("null");
		}
		else
		{
			parameters.Add(Name);
			if (Tired)
			{
				parameters.Add("no");
			}
			else
			{
				bool comingBack = IsComingBackFromExpedition(SurvivalControl.TheEventManager.NextExpeditionReturnChanceBonus);

				if (comingBack)
				{
					parameters.Add("yes");
				}
				else
				{
					parameters.Add("maybe");
				}
			}
		}
	}

	/// <summary>
	/// Returns false when a pending death change was consumed, even if the character is no longer
	/// dead, and true when nothing was pending. Only a dead character adds words and a story entry.
	/// </summary>
	public bool GenerateStatusConfigurationDead(List<string> parameters)
	{
		if (_deathChanged)
		{
			_deathChanged = false;
			if (_dead)
			{
				parameters.Add("dead");
				// Reasons not listed here add only "dead"; the two KILLED_BY reasons and capture
				// add a second word.
				switch (_deathReason)
				{
					case EDeathReason.THIRST:
						parameters.Add("thirsty");
						break;
					case EDeathReason.HUNGER:
						parameters.Add("hungry");
						break;
					case EDeathReason.SICKNESS:
						parameters.Add("sick");
						break;
					case EDeathReason.INJURIES:
						parameters.Add("hurt");
						break;
					case EDeathReason.INSANITY:
						parameters.Add("crazy");
						break;
					case EDeathReason.KILLED:
						parameters.Add("killed");
						break;
					case EDeathReason.KILLED_BY_PEOPLE:
						parameters.Add("killed");
						parameters.Add("people");
						break;
					case EDeathReason.KILLED_BY_CREATURES:
						parameters.Add("killed");
						parameters.Add("creatures");
						break;
					case EDeathReason.LOST_ON_EXPEDITION:
						parameters.Add("expedition");
						break;
					case EDeathReason.CAPTURED_ON_EXPEDITION:
						parameters.Add("expedition");
						parameters.Add("captured");
						break;
				}
				SurvivalControl.TheEventManager.RecordStory(SurvivalControl.TheEventManager.GetParametrisedShortStoryEntry(parameters), SurvivalControl.Data.DaysSurvived, PARAM_MAX_VALUE);
			}

			return false;
		}
		return true;
	}

	/// <summary>
	/// Reports at most one pending change per call, in priority order: death, expedition, hunger,
	/// thirst, sickness, sanity, fatigue, injury, tiredness. Each reported flag is cleared, so
	/// repeated calls walk through them one by one. Returns true only when a status word was added.
	/// </summary>
	public bool GenerateStatusConfiguration(List<string> parameters, bool checkDead = true)
	{
		if (checkDead && !GenerateStatusConfigurationDead(parameters))
		{
			return false;
		}
		else if (_awayOnExpedition)
		{
			// While away, nothing else is reported, and "expedition" is added only on the first
			// day away, when one day has passed off the countdown.
			if (_expeditionTime - _returnInDays == 1)
			{
				parameters.Add("expedition");
			}
			return false;
		}
		else if (_hungerChanged)
		{
			_hungerChanged = false;

			// Starvation is checked first because IsHungry is also true for a starving character.
			if (IsStarving())
			{
				parameters.Add("starvation");
			}
			else if (IsHungry())
			{
				parameters.Add("hungry");
			}
			else
			{
				parameters.Add("nothungry");
			}

			return true;
		}
		else if (_thirstChanged)
		{
			_thirstChanged = false;
			if (IsDehydrated())
			{
				parameters.Add("dehydration");
			}
			else if (IsThirsty())
			{
				parameters.Add("thirsty");
			}
			else
			{
				parameters.Add("notthirsty");
			}
			return true;
		}
		else if (_sicknessChanged)
		{
			_sicknessChanged = false;
			if (_sick)
			{
				parameters.Add("sick");
			}
			else
			{
				parameters.Add("notsick");
			}
			return true;
		}
		else if (_sanityChanged)
		{
			_sanityChanged = false;
			if (_crazy)
			{
				parameters.Add("crazy");
				// Passes 5 to RecordStory here, where death entries pass PARAM_MAX_VALUE.
				SurvivalControl.TheEventManager.RecordStory(SurvivalControl.TheEventManager.GetParametrisedShortStoryEntry(parameters), SurvivalControl.Data.DaysSurvived, 5);
			}
			else
			{
				parameters.Add("notcrazy");
			}
			return true;
		}
		else if (_fatigueChanged)
		{
			_fatigueChanged = false;
			if (_fatigued)
			{
				parameters.Add("fatigued");
			}
			else
			{
				parameters.Add("notfatigued");
			}
			return true;
		}
		else if (_injuryChanged)
		{
			_injuryChanged = false;
			if (_hurt)
			{
				parameters.Add("hurt");
			}
			else
			{
				parameters.Add("nothurt");
			}
			return true;
		}
		else if (_tirednessChanged)
		{
			_tirednessChanged = false;
			if (_tired)
			{
				parameters.Add("tired");
			}
			else
			{
				parameters.Add("nottired");
			}
			return true;
		}
		return false;
	}

	public void ClearInventory()
	{
		_inventory.Clear();
	}

	public void AddToInventory(Item item)
	{
		_inventory.Add(item.SurvivalName);
	}

	/// <summary>
	/// Removes only the first matching entry; List.Remove in the Item overload does the same.
	/// </summary>
	public void RemoveFromInventory(string name)
	{
		for (int i = 0; i < _inventory.Count; i++)
		{
			if (_inventory[i] == name)
			{
				_inventory.RemoveAt(i);
				break;
			}
		}
	}

	public void RemoveFromInventory(Item item)
	{
		_inventory.Remove(item.SurvivalName);
	}

	public bool HasInInventory(string name)
	{
		for (int i = 0; i < _inventory.Count; i++)
		{
			if (_inventory[i] == name)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool HasInInventory(Item item)
	{
		return HasInInventory(item.SurvivalName);
	}

	/// <summary>
	/// Hides each shown part under the character's object, then forgets them.
	/// </summary>
	public void Hide()
	{
		for (int i = 0; i < _activeParts.Count; i++)
		{
			SurvivalControl.ShowItem(_activeParts[i].BodyPartName, false, _object);
		}
		_activeParts.Clear();
	}

	/// <summary>
	/// Redraws the character from scratch. A character is drawn only when at home and alive, or
	/// when dead in the bunker for a reason other than absence. A matching special part takes
	/// precedence over everything; failing that, a living character gets a body, then head and
	/// eyelids forced to the body's variant, and then every matching layer.
	/// </summary>
	public void Show()
	{
		if (_object == null)
		{
			_object = GameObject.Find(_name);
		}
		if (_activeParts == null)
		{
			_activeParts = new List<CharBodyPartData>();
		}

		for (int i = 0; i < _activeParts.Count; i++)
		{
			SurvivalControl.ShowItem(_activeParts[i].BodyPartName, false, _object);
		}
		_activeParts.Clear();
		if (!_gone && !_awayOnExpedition && (!_dead || _gotToBunker) && !(_dead && IsDeathReasonAbsence()))
		{
			if (!ShowBestSpecialMatch(_specials) && !_dead)
			{
				ShowBestMatch(_bodies);
				// Show emptied the list beforehand, so its last entry is the body just chosen;
				// with no body, variant 0 is forced.
				CharBodyPartData body = _activeParts.Count > 0 ? _activeParts[_activeParts.Count - 1] : null;
				ShowBestMatch(_heads, body == null ? 0 : body.Variant);
				ShowBestMatch(_eyelids, body == null ? 0 : body.Variant);
				OpenEyelids(true);
				// then all matching layers
				ShowAllThatMatch(_layers, body == null ? 0 : body.Variant);
			}
		}
	}

	/// <summary>
	/// Shows or hides only the first eyelids part; the sprite is shown when the eyes are closed.
	/// </summary>
	public void OpenEyelids(bool open)
	{
		for (int i = 0; i < _activeParts.Count; i++)
		{
			if (_activeParts[i].BodyPartType == CharBodyPartData.EBodyPartType.EYELIDS)
			{
				SurvivalControl.ShowItem(_activeParts[i].Handle, !open);
				break;
			}
		}
	}

	/// <summary>
	/// Scores each part on five flags: a shared state adds 1, a state the character has but the
	/// part lacks subtracts 1, and a part that shows a state the character lacks is skipped.
	/// Example: a character who is only sick scores a plain part 3 and a sick-only part 5. The
	/// weight is stored on the shared part object.
	/// </summary>
	bool ShowAllThatMatch(List<CharBodyPartData> parts, int forceVariant = -1)
	{
		if (parts == null)
		{
			return false;
		}
		List<CharBodyPartData> sortList = _matchList;
		sortList.Clear();

		for (int i = 0; i < parts.Count; i++)
		{
			int weight = 0;
			if (forceVariant >= 0 && forceVariant != parts[i].Variant)
			{
				continue;
			}

			if ((_sick && parts[i].Sick) || 
				(!_sick && !parts[i].Sick))
			{
				weight++;
			}
			else
			{
				if (_sick && !parts[i].Sick)
				{
					weight--;
				}
				else if (!_sick && parts[i].Sick)
				{
					continue;
				}
			}

			if ((_hurt && parts[i].Hurt) || 
				(!_hurt && !parts[i].Hurt))
			{
				weight++;
			}
			else
			{
				if (_hurt && !parts[i].Hurt)
				{
					weight--;
				}
				else if (!_hurt && parts[i].Hurt)
				{
					continue;
				}
			}

			if ((_tired && parts[i].Tired) || 
				(!_tired && !parts[i].Tired))
			{
				weight++;
			}
			else
			{
				if (_tired && !parts[i].Tired)
				{
					weight--;
				}
				else if (!_tired && parts[i].Tired)
				{
					continue;
				}
			}

			if ((_fatigued && parts[i].Fatigued) || 
				(!_fatigued && !parts[i].Fatigued))
			{
				weight++;
			}
			else
			{
				if (_fatigued && !parts[i].Fatigued)
				{
					weight--;
				}
				else if (!_fatigued && parts[i].Fatigued)
				{
					continue;
				}
			}

			if ((_crazy && parts[i].Crazy) || 
				(!_crazy && !parts[i].Crazy))
			{
				weight++;
			}
			else
			{
				if (_crazy && !parts[i].Crazy)
				{
					weight--;
				}
				else if (!_crazy && parts[i].Crazy)
				{
					continue;
				}
			}

			parts[i].Weight = weight;
			sortList.Add(parts[i]);
		}

		if (sortList.Count > 0)
		{
			// Sorts in descending order of weight; List.Sort is not stable, so parts of equal
			// weight can come out in any order.
			sortList.Sort((x, y) => {
				if (x.Weight < y.Weight)
				{
					return 1;
				}
				if (x.Weight > y.Weight)
				{
					return -1;
				}
				return 0;
			});
			// Shows at most 99 of the matching parts.
			for (int i = 0; i < 99 && i < sortList.Count; i++)
			{
				SurvivalControl.ShowItem(sortList[i].BodyPartName, true, _object);
				_activeParts.Add(sortList[i]);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks the first Dead part for a dead character, or the first non-dead part for a special
	/// living one, so list order decides the choice.
	/// </summary>
	bool ShowBestSpecialMatch(List<CharBodyPartData> parts)
	{
		if (parts == null)
		{
			return false;
		}
		int selected = -1;

		for (int i = 0; i < parts.Count; i++)
		{
			if (parts[i].Dead)
			{
				if (_dead)
				{
					selected = i;
					break;
				}
			}
			else if (_special && !_dead)
			{
				selected = i;
				break;
			}
		}

		if (selected >= 0)
		{
			SurvivalControl.ShowItem(parts[selected].BodyPartName, true, _object);
			_activeParts.Add(parts[selected]);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A dead character takes the first Dead part, or nothing. Otherwise each part scores ±1 per
	/// flag, plus a progress score, plus PARAM_MAX_VALUE for the forced variant, which outweighs
	/// all the other terms; the first part with the top score wins, unless a later part ties and
	/// both it and the character are sick.
	/// </summary>
	CharBodyPartData ShowBestMatch(List<CharBodyPartData> parts, int forceVariant = -1)
	{
		if (parts == null)
		{
			return null;
		}
		int selected = -1;
		// Starts below any reachable score, so the first part scored is always selected.
		int bestMatch = -999;

		for (int i = 0; i < parts.Count; i++)
		{
			int matches = 0;
			if (_dead)
			{
				if (parts[i].Dead)
				{
					selected = i;
					break;
				}
			}
			else
			{
				if ((_sick && parts[i].Sick) || 
					(!_sick && !parts[i].Sick))
				{
					matches++;
				}
				else
				{
					matches--;
				}

				if ((_hurt && parts[i].Hurt) ||
					(!_hurt && !parts[i].Hurt))
				{
					matches++;
				}
				else
				{
					matches--;
				}

				if ((_tired && parts[i].Tired) || 
					(!_tired && !parts[i].Tired))
				{
					matches++;
				}
				else
				{
					matches--;
				}

				if ((_fatigued && parts[i].Fatigued) || 
					(!_fatigued && !parts[i].Fatigued))
				{
					matches++;
				}
				else
				{
					matches--;
				}

				if ((_crazy && parts[i].Crazy) || 
					(!_crazy && !parts[i].Crazy))
				{
					matches++;
				}
				else
				{
					matches--;
				}

				// Equal progress scores +5 and a part ahead scores -5; for a part behind, the
				// expression reduces to the part's own ProgressIndex, for example progress 3
				// against a part at 1 adds 1.
				if (_progressIndex == parts[i].ProgressIndex)
				{
					matches += 5;
				}
				else if (_progressIndex > parts[i].ProgressIndex)
				{
					matches += _progressIndex - (_progressIndex - parts[i].ProgressIndex);
				}
				else 
				{
					matches -= 5;
				}

				if (forceVariant >= 0 && forceVariant == parts[i].Variant)
				{
					matches += PARAM_MAX_VALUE;
				}

				bool replace = false;
				if (matches > bestMatch)
				{
					replace = true;
				}
				else if (matches == bestMatch && parts[i].Sick && _sick)
				{
					replace = true;
				}

				if (replace)
				{
					selected = i;
					bestMatch = matches;
				}
			}
		}

		if (selected >= 0)
		{
			SurvivalControl.ShowItem(parts[selected].BodyPartName, true, _object);
			_activeParts.Add(parts[selected]);
			return parts[selected];
		}

		return null;
	}

	/// <summary>
	/// Computes the part's flags and then files it by type; parts of any other type are not stored.
	/// </summary>
	public void AddBodyPart(CharBodyPartData data) 
	{
		data.Flags = CharacterManager.CalculateCharFlags(data.Crazy, data.Dead, data.Fatigued, data.Hurt, data.Sick, data.Tired, data.ProgressIndex);
		switch (data.BodyPartType)
		{
			case CharBodyPartData.EBodyPartType.BODY:
			if (_bodies == null)
			{
				_bodies = new List<CharBodyPartData>();
			}
			_bodies.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.EYELIDS:
			if (_eyelids == null)
			{
				_eyelids = new List<CharBodyPartData>();
			}
			_eyelids.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.HEAD:
			if (_heads == null)
			{
				_heads = new List<CharBodyPartData>();
			}
			_heads.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.LAYER:
			if (_layers == null)
			{
				_layers = new List<CharBodyPartData>();
			}
			_layers.Add(data);
			break;
			case CharBodyPartData.EBodyPartType.SPECIAL:
			if (_specials == null)
			{
				_specials = new List<CharBodyPartData>();
			}
			_specials.Add(data);
			break;
		}
	}

	/// <summary>
	/// Clears the away state and the days, and releases the event manager's current expedition
	/// character if it is this one.
	/// </summary>
	public void TerminateExpedition()
	{
		if (_awayOnExpedition)
		{
			if (SurvivalControl.TheEventManager.CurrentExpeditionChar == this)
			{
				SurvivalControl.TheEventManager.CurrentExpeditionChar = null;
			}
			_awayOnExpedition = false;
			_returnInDays = 0;
			_expeditionTime = _returnInDays;
		}
	}

	/// <summary>
	/// Records the trip, marks the character away, and moves every item in the GUI slots into the
	/// character's inventory while using it up from the bunker stock.
	/// </summary>
	public void GoOnExpedition(int minDays, int maxDays, bool ignoreExpeditionEvent, bool ignoreExpeditionRisks)
	{
		GameSessionData.Instance.Conclusion.AddExpeditionCount(1);

		Settings.Data.PlayerProfile.AddRecord("ExpeditionsUndertaken", 1);
		SurvivalControl.SetEndDaySound("BunkerDoorClose");

		SurvivalControl.TheEventManager.CurrentExpeditionChar = this;
		_awayOnExpedition = true;
		_ignoreExpeditionEvent = ignoreExpeditionEvent;
		_ignoreExpeditionRisks = ignoreExpeditionRisks;

		_expeditionCount++;
		// The +1 includes the maximum, so with min 2 and max 4 the trip lasts 2 to 4 days.
		_returnInDays = Random.Range(minDays, maxDays + 1);
		_expeditionTime = _returnInDays;

		for (int i = 0; i < SurvivalControl.TheSurvivalGUI.InventoryItems.Length; i++)
		{
			Item item = SurvivalControl.TheSurvivalGUI.InventoryItems[i].ItemObject;
			if (item != null)
			{
				AddToInventory(item);
				SurvivalControl.Data.UseAvailableItem(item.SurvivalName);
				SurvivalControl.TheSurvivalGUI.InventoryItems[i].Clear();
			}
		}
		if (_inventory.Count > 0)
		{
			_reportInventory = true;
			_reportReturnInventory = false;
		}

		// Each per-name counter is incremented by reading the record first; names other than these
		// four are not counted.
		switch (Name)
		{
			case "dad":
				Settings.Data.PlayerProfile.AddRecord("DadExpeditions", Settings.Data.PlayerProfile.GetRecord<int>("DadExpeditions") + 1);
				break;
			case "mom":
				Settings.Data.PlayerProfile.AddRecord("MomExpeditions", Settings.Data.PlayerProfile.GetRecord<int>("MomExpeditions") + 1);
				break;
			case "son":
				Settings.Data.PlayerProfile.AddRecord("SonExpeditions", Settings.Data.PlayerProfile.GetRecord<int>("SonExpeditions") + 1);
				break;
			case "daughter":
				Settings.Data.PlayerProfile.AddRecord("DaughterExpeditions", Settings.Data.PlayerProfile.GetRecord<int>("DaughterExpeditions") + 1);
				break;
		}
}

	/// <summary>
	/// The steps run in this order: capture check, return roll, protector, countdown, events, stat
	/// changes, item breakage, restocking, and then one catch-up Update. The bonus is read and
	/// reset to zero here, so it applies to one return only.
	/// </summary>
	public void ComeBackFromExpedition(bool autoFail = false)
	{
		if (_awayOnExpedition)
		{
			_returnInDays = 0;
			_lastExpeditionReturnDay = SurvivalControl.Data.DaysSurvived;

			CharacterManager characterManager = SurvivalControl.TheCharacterManager;
			EventManager eventManager = SurvivalControl.TheEventManager;
			bool notCaptured = true;

			int chanceBonus = SurvivalControl.TheEventManager.NextExpeditionReturnChanceBonus;
			SurvivalControl.TheEventManager.NextExpeditionReturnChanceBonus = 0;

			bool canUseProtection = SurvivalControl.TheEventManager.CanUseProtection();

			// Each entry in the increaser array that the character carries adds the increase once.
			if (SurvivalControl.TheEventManager.ExpeditionChanceIncreasers != null)
			{
				for (int i = 0; i < SurvivalControl.TheEventManager.ExpeditionChanceIncreasers.Length; i++)
				{
					if (HasInInventory(SurvivalControl.TheEventManager.ExpeditionChanceIncreasers[i]))
					{
						chanceBonus += SurvivalControl.TheEventManager.ExpeditionChanceIncrease;
					}
				}
			}
			// Capture needs all of these: not special, countdown up, risks not ignored, bandits
			// not dodged and no protection; it also needs SetDead to succeed.
			if (!_special && eventManager.IsCountdownUp() && !_ignoreExpeditionRisks && !eventManager.CanExpeditionDodgeBandits(chanceBonus) && !canUseProtection)
			{
				if (SetDead(EDeathReason.CAPTURED_ON_EXPEDITION))
				{
					notCaptured = false;
				}
			}

			if (notCaptured)
			{
				// autoFail always makes the trip fail; otherwise ignoring risks guarantees a
				// return.
				bool success = !autoFail && (IsComingBackFromExpedition(chanceBonus) || _ignoreExpeditionRisks);
				if (success)
				{
					SurvivalControl.TheEventManager.GetStatusInfo(SurvivalControl.TheSurvivalGUI.StatusText, _expeditionReturnParams);
					SurvivalGUI.AddLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, _inventory.Count > 0 ? 1 : 2, true, true);
					// Marks where the returned item icons go, right after the return message and
					// ahead of any text added later.
					int returnInventoryPos = SurvivalControl.TheSurvivalGUI.StatusText.Length;

					if (SurvivalControl.TheEventManager.IsProtectorItemActive())
					{
						Item protector = SurvivalControl.TheItemManager.GetItemTemplate(SurvivalControl.TheEventManager.CurrentProtectorItem);
						if (protector != null)
						{
							SurvivalControl.TheEventManager.GetExpeditionInfo(SurvivalControl.TheSurvivalGUI.StatusText, new string[] { "absence", "padlock" });
							SurvivalGUI.AddLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, 1, true, true);
							SurvivalControl.Data.UseAvailableItem(protector.SurvivalName);
							SurvivalControl.TheSurvivalGUI.StatusText.AppendFormat("{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">", "<img color=\"white\" src=\"minus\" height=\"40\">", 1, protector.IconName);
							SurvivalGUI.AddLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, 2, true, true);
							SurvivalControl.TheEventManager.ResetCurrentProtectorItem();
						}
					}

					if (!_ignoreExpeditionRisks && SurvivalControl.TheEventManager.TryToStartCountdown())
					{
						SurvivalControl.TheEventManager.GetStatusInfo(SurvivalControl.TheSurvivalGUI.StatusText, _expeditionNoticedParams);
						SurvivalGUI.AddLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, 2, true, true);

						SurvivalControl.TheEventManager.RecordStory(SurvivalControl.TheEventManager.GetParametrisedShortStoryEntry(_expeditionNoticedParams), SurvivalControl.Data.DaysSurvived, PARAM_MAX_VALUE);
					}

					// Cleared before the events run, so they see the character at home.
					_awayOnExpedition = false;

					if (!_ignoreExpeditionEvent)
					{
						int eventres = eventManager.ExecuteEvent(eventManager.SelectNextExpeditionEvent(), SurvivalControl.Data.DaysSurvived, false, true, canUseProtection);
						eventManager.ExecuteEvent(eventManager.FindEvent("PostExpedition"), SurvivalControl.Data.DaysSurvived, false, true, canUseProtection);
						// A result of 0 from the expedition event adds the generic end text.
						if (eventres == 0)
						{
							eventManager.GetExpeditionEndInfo(SurvivalControl.TheSurvivalGUI.StatusText, _expeditionEndParams);
							SurvivalGUI.AddLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, 2, true, true);
						}
					}
					_ignoreExpeditionEvent = false;

					if (!_dead)
					{
						SurvivalControl.SetStartDaySound("BunkerDoorOpen");

						if (!_ignoreExpeditionRisks)
						{
							ChangeEnergy(Random.Range(SurvivalControl.TheEventManager.ExpeditionEnergyDropMin, SurvivalControl.TheEventManager.ExpeditionEnergyDropMax));

							bool hasGasmask = HasInInventory("gasmask");

							// The fallout check uses the departure day, the current day minus the
							// trip length; carrying a gasmask removes the chance.
							int chance = SurvivalControl.TheEventManager.IsFallout(SurvivalControl.Data.DaysSurvived - _expeditionTime) ? SurvivalControl.TheEventManager.ChanceToGetSickOnFallout : SurvivalControl.TheEventManager.ChanceToGetSickAfterFallout;

							if (hasGasmask)
							{
								chance = 0;
							}
							bool gotSick = Random.Range(0, PARAM_MAX_VALUE) < chance;

							if (gotSick)
							{
								ChangeHealth(-Random.Range(SurvivalControl.TheCharacterManager.ExpeditionSickHealthDecreaseMin, SurvivalControl.TheCharacterManager.ExpeditionSickHealthDecreaseMax));
								// This sickness never kills: health at zero is raised to 15.
								if (_health == 0)
								{
									_health = PARAM_MIN_RAND_VALUE;
								}
							}

							// Days without food become the trip length and hunger is reset to the
							// threshold, so the catch-up Update applies hunger loss for the whole
							// trip.
							_daysSinceFood = _expeditionTime;
							_hunger = _hungerLevel;
						}

						DaysSinceWater = 0;

						string[] brokenParams = new string[] { "broken", null };
						// Iterates from the end so that removals don't shift entries not yet
						// visited. Only items the bunker doesn't already have can break, and a
						// damageable one is kept as damaged.
						for (int i = _inventory.Count - 1; i >= 0; i--)
						{
							if (Random.Range(0, PARAM_MAX_VALUE) < SurvivalControl.TheEventManager.ChanceToBreakExpeditionInventory)
							{
								Item item = SurvivalControl.TheItemManager.GetItemTemplate(_inventory[i]);
								if (item != null)
								{
									if (!SurvivalControl.Data.IsAvailable(item.SurvivalName))
									{
										eventManager.CurrentExpeditionChar.RemoveFromInventory(item);
										if (SurvivalControl.Data.CanBeDamaged(item.SurvivalName))
										{
											SurvivalControl.Data.AddDamagedItem(item.SurvivalName, 1);
										}
										brokenParams[1] = item.SurvivalName;

										SurvivalControl.TheEventManager.GetStatusInfo(SurvivalControl.TheSurvivalGUI.StatusText, brokenParams);
										SurvivalGUI.AddLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, 1, true, true);
										SurvivalControl.TheSurvivalGUI.StatusText.AppendFormat("{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">", "<img color=\"white\" src=\"minus\" height=\"40\">", 1, item.IconName);
										SurvivalGUI.AddLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, 2, true, true);
									}
								}
							}
						}
						// Items the bunker lacks are restocked, and their icons are inserted in
						// order at the marked position. Items it already has are not added and are
						// discarded by ClearInventory.
						for (int i = 0; i < _inventory.Count; i++)
						{
							if (!SurvivalControl.Data.IsAvailable(_inventory[i]))
							{
								SurvivalControl.Data.AddAvailableItem(_inventory[i]);

								string source = string.Format("{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">", "<img color=\"white\" src=\"plus\" height=\"40\">", 1, SurvivalControl.TheItemManager.GetItemTemplate(_inventory[i]).IconName);
								SurvivalControl.TheSurvivalGUI.StatusText.Insert(returnInventoryPos, source);
								returnInventoryPos += source.Length;
								SurvivalControl.TheSurvivalGUI.StatusText.Insert(returnInventoryPos, "  ");
								returnInventoryPos += "  ".Length;
							}
						}

						if (_inventory.Count > 0)
						{
							SurvivalGUI.AddLineBreak(SurvivalControl.TheSurvivalGUI.StatusText, 2, false, false, returnInventoryPos);
							ClearInventory();
						}
						GameSessionData.Instance.Conclusion.AddSuccessfulExpeditions(1);
					}
				}
				else
				{
					SetDead(EDeathReason.LOST_ON_EXPEDITION);
					_awayOnExpedition = false;
				}
			}

			// Runs the day's rules once for a returning survivor; the expedition flag result is
			// discarded.
			if (!Dead)
			{
				bool end = false;
				Update(SurvivalControl.Data.DaysSurvived, characterManager, ref end);
			}

			_ignoreExpeditionRisks = false;

			eventManager.CurrentExpeditionChar = null;
		}
	}

	/// <summary>
	/// Example: energy 60, health 40, sanity 50 average 50; a manager roll of 15 and a bonus of 10
	/// make 75, so a roll of 0 to 74 succeeds. The tutorial uses 100, which always succeeds, and
	/// special characters or available protection also always succeed.
	/// </summary>
	public bool IsComingBackFromExpedition(int chanceBonus)
	{
		CharacterManager characterManager = SurvivalControl.TheCharacterManager;

		int averageCondition = (_energy + _health + _sanity) / 3;
		int returnChance = GameSessionData.Instance.Setup.GameType == EGameType.TUTORIAL ? PARAM_MAX_VALUE : averageCondition + Random.Range(characterManager.ExpeditionChanceMin, characterManager.ExpeditionChanceMax);
		returnChance += chanceBonus;
		bool success = _special ? true : Random.Range(0, PARAM_MAX_VALUE) < returnChance || SurvivalControl.TheEventManager.CanUseProtection();
		return success;
	}

	/// <summary>
	/// Returns true on the day the countdown reaches zero; later calls keep counting below zero and
	/// keep returning true.
	/// </summary>
	public bool UpdateExpedition()
	{
		_returnInDays--;
		if (_returnInDays <= 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Characters who died for these reasons are not drawn by Show.
	/// </summary>
	bool IsDeathReasonAbsence()
	{
		return _deathReason == EDeathReason.LOST_ON_EXPEDITION ||
			_deathReason == EDeathReason.CAPTURED_ON_EXPEDITION ||
			_deathReason == EDeathReason.INSANITY ||
			_deathReason == EDeathReason.KILLED_BY_CREATURES ||
			_deathReason == EDeathReason.KILLED_BY_PEOPLE;
	}

	public bool CanDie()
	{
		EventManager eventManager = SurvivalControl.TheEventManager;
		if (eventManager.GoalAchieved)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns false and changes nothing once the goal is achieved. Otherwise the expedition is
	/// ended first, the death is marked for reporting, and the profile counter for the reason is
	/// bumped; KILLED and the two KILLED_BY reasons have no counter.
	/// </summary>
	public bool SetDead(EDeathReason reason)
	{
		if (!CanDie())
		{
			return false;
		}

		TerminateExpedition();

		_dead = true;
		_deathChanged = true;
		_deathReason = reason;

		_awayOnExpedition = false;
		_gone = false;

		switch (reason)
		{
			case EDeathReason.HUNGER:
				Settings.Data.PlayerProfile.AddRecord("HungerPerished", 1);
				break;
			case EDeathReason.THIRST:
				Settings.Data.PlayerProfile.AddRecord("ThirstPerished", 1);
				break;
			case EDeathReason.SICKNESS:
				Settings.Data.PlayerProfile.AddRecord("SicknessPerished", 1);
				break;
			case EDeathReason.INJURIES:
				Settings.Data.PlayerProfile.AddRecord("InjuryPerished", 1);
				break;
			case EDeathReason.INSANITY:
				Settings.Data.PlayerProfile.AddRecord("InsanityPerished", 1);
				break;
			case EDeathReason.CAPTURED_ON_EXPEDITION:
			case EDeathReason.LOST_ON_EXPEDITION:
				Settings.Data.PlayerProfile.AddRecord("ExpeditionsPerished", 1);
				break;
		}

		return true;
	}

	public bool IsVeryHungry()
	{
		return _hunger < _hungerLevel;
	}

	/// <summary>
	/// Halfway between the threshold and 100, using integer division: a level of 30 gives 30 + 35 =
	/// 65, so hunger below 65 counts as hungry.
	/// </summary>
	public bool IsHungry()
	{
		int halfLevel = _hungerLevel + (PARAM_MAX_VALUE - _hungerLevel) / 2;
		return _hunger < halfLevel;
	}

	public bool IsStarving()
	{
		return _hunger <= SurvivalControl.TheCharacterManager.StarvationLevel;
	}

	/// <summary>
	/// True from one day before the thirst death limit: with a timeout of 5, from 4 days without
	/// water, while death comes after 5.
	/// </summary>
	public bool IsDehydrated()
	{
		return !_special && !(_daysSinceWater + 1 < SurvivalControl.TheCharacterManager.ThirstDeathTimeout);
	}

	/// <summary>
	/// True from half the timeout with integer division: a timeout of 5 gives 2 days.
	/// </summary>
	public bool IsThirsty()
	{
		return !_special && !(_daysSinceWater < SurvivalControl.TheCharacterManager.ThirstDeathTimeout / 2);
	}

	public void ChangeEnergy(int delta)
	{
		_energy += delta;
		_energy = Mathf.Clamp(_energy, PARAM_MIN_VALUE, PARAM_MAX_VALUE);
	}

	public void ChangeEnergy(bool max)
	{
		_energy = max ? PARAM_MAX_VALUE : PARAM_MIN_VALUE;
	}

	public void ChangeHealth(int delta)
	{
		_health += delta;
		_health = Mathf.Clamp(_health, PARAM_MIN_VALUE, PARAM_MAX_VALUE);
	}

	public void ChangeHealth(bool max)
	{
		_health = max ? PARAM_MAX_VALUE : PARAM_MIN_VALUE;
	}

	public void ChangeHunger(int delta)
	{
		_hunger += delta;
		_hunger = Mathf.Clamp(_hunger, PARAM_MIN_VALUE, PARAM_MAX_VALUE);
	}

	public void ChangeHunger(bool max)
	{
		_hunger = max ? PARAM_MAX_VALUE : PARAM_MIN_VALUE;
	}

	public void ChangeSanity(int delta)
	{
		_sanity += delta;
		_sanity = Mathf.Clamp(_sanity, PARAM_MIN_VALUE, PARAM_MAX_VALUE);
	}

	public void ChangeSanity(bool max)
	{
		_sanity = max ? PARAM_MAX_VALUE : PARAM_MIN_VALUE;
	}

	/// <summary>
	/// Without forceLevel, the Crazy setter changes the flag and raises a report. With forceLevel,
	/// only sanity is moved, and the flag follows on the next Update through CanGetCrazy; SetTired
	/// and SetSick work the same way with energy and health.
	/// </summary>
	public void SetCrazy(bool crazy, bool forceLevel, bool maxedLevel = false)
	{
		if (_crazy != crazy)
		{
			if (forceLevel)
			{
				if (forceLevel)
				{
					if (maxedLevel)
					{
						ChangeSanity(_crazy);
					}
					else
					{
						_sanity = _sanityLevel + (_crazy ? 1 : -1);
					}
				}
			}
			else
			{
				Crazy = crazy;
			}
		}
	}

	public void SetTired(bool tired, bool forceLevel, bool maxedLevel = false)
	{
		if (_tired != tired)
		{
			if (forceLevel)
			{
				if (forceLevel)
				{
					if (maxedLevel)
					{
						ChangeEnergy(_tired);
					}
					else
					{
						_energy = _energyLevel + (_tired ? 1 : -1);
					}
				}
			}
			else
			{
				Tired = tired;
			}
		}
	}

	/// <summary>
	/// Acts only when the very-hungry state differs from the request, moving hunger to 100 or 0.
	/// </summary>
	public void SetHungry(bool hungry)
	{
		if (IsVeryHungry() != hungry)
		{
			if (IsVeryHungry())
			{
				_hunger = PARAM_MAX_VALUE;
			}
			else
			{
				_hunger = PARAM_MIN_VALUE;
			}
		}
	}

	public void SetSick(bool sick, bool forceLevel, bool maxedLevel = false)
	{
		if (_sick != sick)
		{
			if (forceLevel)
			{
				if (maxedLevel)
				{
					ChangeHealth(_sick);
				}
				else
				{
					_health = _sickLevel + (_sick ? 1 : -1);
				}
			}
			else
			{
				Sick = sick;
			}
		}
	}

	public void SetGone(bool val)
	{
		Gone = val;
	}

	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	public bool AwayOnExpedition
	{
		get { return _awayOnExpedition; }
	}

	public int ExpeditionCount
	{
		get { return _expeditionCount; }
	}

	public bool Dead
	{
		get { return _dead; }
	}

	public EDeathReason DeathReason
	{
		get { return _deathReason; }
	}

	/// <summary>
	/// Turning special on clears four flags directly without raising reports and unlocks the
	/// achievement; turning it off restores nothing.
	/// </summary>
	public bool Special
	{
		get { return _special; }
		set
		{
			_special = value;
			if (_special)
			{
				_crazy = false;
				_sick = false;
				_tired = false;
				_fatigued = false;
				Settings.Data.PlayerProfile.UnlockAchievement("ACH_MUTANT");
			}
		}
	}

	public int ProgressIndex
	{
		get { return _progressIndex; }
		set { _progressIndex = value; }
	}
	public bool Sick
	{
		get { return _sick; }
		set
		{
			if (_sick != value && !_special)
			{
				_sick = value;
				_sicknessChanged = true;
			}
		}
	}
	/// <summary>
	/// Unlike the other status setters, this one has no special check, so special characters can
	/// still be hurt.
	/// </summary>
	public bool Hurt
	{
		get { return _hurt; }
		set
		{
			if (_hurt != value)
			{
				_hurt = value;
				_injuryChanged = true;
			}
		}
	}
	public bool Tired
	{
		get { return _tired; }
		set
		{
			if (_tired != value && !_special)
			{
				_tired = value;
				_tirednessChanged = true;
			}
		}
	}

	public bool Fatigued
	{
		get { return _fatigued; }
		set
		{
			if (_fatigued != value && !_special)
			{
				_fatigued = value;
				_fatigueChanged = true;
			}
		}
	}

	public bool Crazy
	{
		get { return _crazy; }
		set
		{
			if (_crazy != value && !_special)
			{
				_crazy = value;
				_sanityChanged = true;
			}
		}
	}

	public bool Gone
	{
		get { return _gone; }
		set { _gone = value; }
	}

	public int DaysSinceFood
	{
		get { return _daysSinceFood; }
		set { _daysSinceFood = value; }
	}

	public int DaysSinceWater
	{
		get { return _daysSinceWater; }
		set { _daysSinceWater = value; }
	}

	/// <summary>
	/// Stays true until GenerateStatusConfigurationDead reports the death.
	/// </summary>
	public bool DeadChanged
	{
		get { return _deathChanged; }
	}

	public bool GotToBunker
	{
		get { return _gotToBunker; }
	}

	public bool ReportInventory { get { return _reportInventory; } set { _reportInventory = value; } }
	public bool ReportReturnInventory { get { return _reportReturnInventory; } set { _reportReturnInventory = value; } }
	public List<string> Inventory { get { return _inventory; } }

	public bool IgnoreNextStatusUpdate { get { return _ignoreNextStatusUpdate; } set { _ignoreNextStatusUpdate = value; } }
}
