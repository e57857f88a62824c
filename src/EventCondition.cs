/*
 * Evaluates one configurable condition of an event against the current game state. Test first
 * applies an optional percentage roll. It then dispatches on _type to a helper that compares
 * global state with _target (a name) or _value (a threshold), and finally inverts the result when
 * _negate is set. Helpers reach the event, ration and character managers and the session data
 * through a SurvivalControl reference cached in a static field that all instances share. Character
 * conditions look in the regular character list only. CopyFrom duplicates every serialized setting
 * from another instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventCondition
{
    /// <summary>
    /// Shared by every EventCondition. The first access looks up the controller and subscribes to
    /// its onDestroy so that the cache is cleared. After that, the next access looks the controller
    /// up again instead of keeping a destroyed one.
    /// </summary>
    static SurvivalControl _survivalControl = null;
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

    /// <summary>
    /// Selects the branch in Test. A type with no case leaves result false, which _negate turns
    /// into true.
    /// </summary>
    [SerializeField]
    EEventCondition _type;
    /// <summary>
    /// Defaults to true. In this class it is only read back through ExclusiveCondition and copied
    /// by CopyFrom.
    /// </summary>
    [SerializeField]
    bool _exclusionCondition = true;
    [SerializeField]
    bool _negate;
    /// <summary>
    /// Threshold for the comparison types, which compare strictly. Example: WATER_ABOVE with 3
    /// passes at 4 but not at 3.
    /// </summary>
    [SerializeField]
    int _value;
    /// <summary>
    /// Depending on the type, the name of a character, event, item, flag or shown object.
    /// </summary>
    [SerializeField]
    string _target = string.Empty;
    /// <summary>
    /// Percentage from 0 to 100. At 100 no roll is made.
    /// </summary>
    [SerializeField, Range(0, 100)]
    int _chance = 100;

    public EEventCondition ConditionType
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    /// <summary>
    /// Copies all six serialized settings. A null argument leaves this instance unchanged.
    /// </summary>
    public void CopyFrom(EventCondition condition)
    {
        if (condition != null)
        {
            _exclusionCondition = condition.ExclusiveCondition;
            _target = condition.Target;
            _type = condition.ConditionType;
            _negate = condition.Negate;
            _value = condition.Value;
            _chance = condition.Chance;
        }
    }

    /// <summary>
    /// parentEvent is used only by HAS_EVENT_REQUIRED_ITEMS, itemUsed only by WAS_ITEM_USED, and
    /// itemsRemoved only by WERE_ITEMS_REMOVED_BY_DECISION.
    /// </summary>
    public bool Test(SurvivalEvent parentEvent, string itemUsed, bool itemsRemoved)
    {
        // Random.Range(0, 100) gives 0 to 99, so with _chance 30 the rolls 0 to 29 continue and 30
        // to 99 fail. A failed roll returns false before negation, so _negate never turns it into
        // true. With _chance 0, the roll always fails.
        if (_chance < 100 && UnityEngine.Random.Range(0, 100) >= _chance)
        {
            return false;
        }

        bool result = false;
        switch (_type)
        {
            // Always true, so the outcome rests entirely on the roll above.
            case EEventCondition.CHANCE:
                result = true;
                break;
            case EEventCondition.YES_DECISIONS_ABOVE:
                result = SurvivalControl.TheEventManager.YesDecisions > _value;
                break;
            case EEventCondition.NO_DECISIONS_ABOVE:
                result = SurvivalControl.TheEventManager.NoDecisions > _value;
                break;
            case EEventCondition.IS_CHAR_STARVING:
                result = IsCharStarving();
                break;
            case EEventCondition.IS_CHAR_DEHYDRATED:
                result = IsCharDehydrated();
                break;
            case EEventCondition.CAN_USE_PROTECTION:
                result = SurvivalControl.TheEventManager.CanUseProtection();
                break;
            case EEventCondition.IS_COUNTDOWN_OVER:
                result = IsCountdownOver();
                break;
            case EEventCondition.IS_CHAR_GONE:
                result = IsCharGone();
                break;
            case EEventCondition.IS_ITEM_ON_EXPEDITION:
                result = IsItemOnExpedition();
                break;
            case EEventCondition.IS_DIFFICULTY_EASY:
                result = IsDifficulty(EGameDifficulty.EASY);
                break;
            case EEventCondition.IS_DIFFICULTY_NORMAL:
                result = IsDifficulty(EGameDifficulty.NORMAL);
                break;
            case EEventCondition.IS_DIFFICULTY_HARD:
                result = IsDifficulty(EGameDifficulty.HARD);
                break;
            case EEventCondition.IS_EVENT_SCHEDULED:
                result = IsEventScheduled();
                break;
            case EEventCondition.WERE_ITEMS_REMOVED_BY_DECISION:
                result = itemsRemoved;
                break;
            case EEventCondition.ARE_CONTROL_CHARS_AVAILABLE:
                result = AreControlCharsAvailable();
                break;
            case EEventCondition.ITEM_COUNT_BELOW:
                result = ItemCountBelow();
                break;
            case EEventCondition.ITEM_COUNT_ABOVE:
                result = ItemCountAbove();
                break;
            case EEventCondition.IS_COUNTDOWN_ACTIVE:
                result = IsCountdownActive();
                break;
            case EEventCondition.WAS_ITEM_USED:
                result = WasItemUsed(itemUsed);
                break;
            case EEventCondition.WAS_EVENT_SUCCESFUL:
                result = WasEventSuccessful();
                break;
            case EEventCondition.WAS_EVENT_FAILED:
                result = WasEventFailed();
                break;
            case EEventCondition.WAS_EVENT:
                result = WasEvent();
                break;
            case EEventCondition.WATER_EQUALS:
                result = WaterEquals();
                break;
            case EEventCondition.FOOD_EQUALS:
                result = FoodEquals();
                break;
            case EEventCondition.WATER_ABOVE:
                result = IsWaterAbove();
                break;
            case EEventCondition.WATER_BELOW:
                result = IsWaterBelow();
                break;
            case EEventCondition.FOOD_ABOVE:
                result = IsFoodAbove();
                break;
            case EEventCondition.FOOD_BELOW:
                result = IsFoodBelow();
                break;
            case EEventCondition.IS_CHAR_DEAD:
                result = IsCharDead();
                break;
            case EEventCondition.IS_CHAR_SICK:
                result = IsCharSick();
                break;
            case EEventCondition.IS_CHAR_TIRED:
                result = IsCharTired();
                break;
            case EEventCondition.IS_CHAR_FATIGUED:
                result = IsCharFatigued();
                break;
            case EEventCondition.IS_CHAR_CRAZY:
                result = IsCharCrazy();
                break;
            case EEventCondition.IS_CHAR_HURT:
                result = IsCharHurt();
                break;
            case EEventCondition.WAS_CHAR_RESCUED:
                result = WasCharRescued();
                break;
            case EEventCondition.HAS_ITEM_INCLUDING_EXPLORER:
                result = HasItemIncludingExplorers();
                break;
            case EEventCondition.HAS_ITEM_EXCLUDING_EXPLORER:
                result = HasItemExcludingExplorers();
                break;
            case EEventCondition.HAS_EVENT_REQUIRED_ITEMS:
                result = HasEventRequiredItems(parentEvent);
                break;
            case EEventCondition.IS_ITEM_DAMAGED:
                result = IsItemDamaged();
                break;
            case EEventCondition.IS_SHOWN:
                result = IsShown();
                break;
            case EEventCondition.IS_HIDDEN:
                result = IsHidden();
                break;
            case EEventCondition.IS_CHAR_HUNGRY:
                result = IsCharHungry();
                break;
            case EEventCondition.IS_CHAR_THIRSTY:
                result = IsCharThirsty();
                break;
            case EEventCondition.IS_CHAR_ON_EXPEDITION:
                result = IsCharOnExpedition();
                break;
            case EEventCondition.WAS_CHAR_ON_EXPEDITION:
                result = WasCharOnExpedition();
                break;
            case EEventCondition.WAS_GOAL_ACHIEVED:
                result = WasGoalAchieved();
                break;
            case EEventCondition.WAS_GOAL_FAILED:
                result = WasGoalFailed();
                break;
            case EEventCondition.IS_THERE_ANY_EXPEDITION:
                result = IsThereAnyExpedition();
                break;
            case EEventCondition.IS_CHAR_SPECIAL:
                result = IsCharSpecial();
                break;
            case EEventCondition.CHAR_PROGRESS_ABOVE:
                result = CharProgressAbove();
                break;
            case EEventCondition.CHAR_PROGRESS_BELOW:
                result = CharProgressBelow();
                break;
            case EEventCondition.HEADCOUNT_ABOVE:
                result = HeadcountAbove();
                break;
            case EEventCondition.HEADCOUNT_BELOW:
                result = HeadcountBelow();
                break;
            case EEventCondition.IS_CHAR_AVAILABLE:
                result = IsCharAvailable();
                break;
            case EEventCondition.IS_SPECIAL_CHAR_AVAILABLE:
                result = IsSpecialCharAvailable();
                break;
            case EEventCondition.DAYS_PASSED_ABOVE:
                result = DaysPassedAbove();
                break;
            case EEventCondition.DAYS_PASSED_BELOW:
                result = DaysPassedBelow();
                break;
            case EEventCondition.TEST_FLAG:
                result = TestFlag();
                break;
        }

        // Negation applies to the helper's result only, after dispatch.
        return _negate ? !result : result;
    }

    /// <summary>
    /// Strict comparison. Example: a count of 5 with _value 5 is neither above nor below.
    /// </summary>
    bool ItemCountAbove()
    {
        return SurvivalControl.Data.GetAvailableItemCount(true) > _value;
    }

    bool ItemCountBelow()
    {
        return SurvivalControl.Data.GetAvailableItemCount(true) < _value;
    }

    bool IsCountdownActive()
    {
        return SurvivalControl.TheEventManager.EndCountdownActive;
    }

    bool IsCountdownOver()
    {
        return SurvivalControl.TheEventManager.IsCountdownUp();
    }

    /// <summary>
    /// False when no expedition is running.
    /// </summary>
    bool IsItemOnExpedition()
    {
        Character ch = SurvivalControl.TheEventManager.CurrentExpeditionChar;
        if (ch != null)
        {
            return ch.HasInInventory(_target);
        }
        return false;
    }

    /// <summary>
    /// An empty or null target never matches, even when itemUsed is empty too.
    /// </summary>
    bool WasItemUsed(string itemUsed)
    {
        return !string.IsNullOrEmpty(_target) && itemUsed == _target;
    }

    bool WasEventSuccessful()
    {
        return SurvivalControl.TheEventManager.WasEventSuccessful(_target);
    }

    /// <summary>
    /// The exact opposite of WasEventSuccessful for the same target name.
    /// </summary>
    bool WasEventFailed()
    {
        return !SurvivalControl.TheEventManager.WasEventSuccessful(_target);
    }

    bool WasEvent()
    {
        return SurvivalControl.TheEventManager.WasEventRun(_target);
    }

    bool WaterEquals()
    {
        return SurvivalControl.TheRationManager.Water == _value;
    }

    bool FoodEquals()
    {
        return SurvivalControl.TheRationManager.Food == _value;
    }

    bool IsWaterAbove()
    {
        return SurvivalControl.TheRationManager.Water > _value;
    }

    bool IsWaterBelow()
    {
        return SurvivalControl.TheRationManager.Water < _value;
    }

    bool IsFoodAbove()
    {
        return SurvivalControl.TheRationManager.Food > _value;
    }

    bool IsFoodBelow()
    {
        return SurvivalControl.TheRationManager.Food < _value;
    }

    /// <summary>
    /// This and the other character helpers return false when no regular character has the target
    /// name, so a negated condition on a missing name tests true.
    /// </summary>
    bool IsCharDead()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.Dead;
        }
        return false;
    }

    bool IsCharGone()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.Gone;
        }
        return false;
    }

    /// <summary>
    /// True whenever the event manager holds an expedition character.
    /// </summary>
    bool IsThereAnyExpedition()
    {
        return !(SurvivalControl.TheEventManager.CurrentExpeditionChar == null);
    }

    bool IsCharSick()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.Sick;
        }
        return false;
    }

    bool IsCharTired()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.Tired;
        }
        return false;
    }

    bool IsCharFatigued()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.Fatigued;
        }
        return false;
    }

    bool IsCharSpecial()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.Special;
        }
        return false;
    }

    /// <summary>
    /// Strict comparison on ProgressIndex. Example: progress 2 with _value 2 fails both Above and
    /// Below.
    /// </summary>
    bool CharProgressAbove()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.ProgressIndex > _value;
        }
        return false;
    }

    bool CharProgressBelow()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.ProgressIndex < _value;
        }
        return false;
    }

    /// <summary>
    /// Compares the controller's Headcount strictly against _value.
    /// </summary>
    bool HeadcountBelow()
    {
        return SurvivalControl.Headcount < _value;
    }

    bool HeadcountAbove()
    {
        return SurvivalControl.Headcount > _value;
    }

    bool IsCharCrazy()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.Crazy;
        }
        return false;
    }

    bool IsCharHurt()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.Hurt;
        }
        return false;
    }

    /// <summary>
    /// Combines the null check and the flag, so an unknown name gives false.
    /// </summary>
    bool WasCharRescued()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        return cc != null && cc.GotToBunker;
    }

    /// <summary>
    /// Delegates to the character manager, which requires the character to be not dead, not away
    /// and not gone.
    /// </summary>
    bool IsCharAvailable()
    {
        return SurvivalControl.TheCharacterManager.IsCharAvailable(_target);
    }

    /// <summary>
    /// A special character only needs to exist and be alive.
    /// </summary>
    bool IsSpecialCharAvailable()
    {
        return SurvivalControl.TheCharacterManager.IsSpecialCharAvailable(_target);
    }

    bool IsEventScheduled()
    {
        return SurvivalControl.TheEventManager.IsEventScheduled(_target);
    }

    bool AreControlCharsAvailable()
    {
        return SurvivalControl.TheCharacterManager.AreControlCharsAvailable();
    }

    /// <summary>
    /// Strict comparison. Example: with 10 days survived and _value 10, neither DAYS_PASSED
    /// condition holds.
    /// </summary>
    bool DaysPassedAbove()
    {
        return SurvivalControl.Data.DaysSurvived > _value;
    }

    bool DaysPassedBelow()
    {
        return SurvivalControl.Data.DaysSurvived < _value;
    }

    bool TestFlag()
    {
        return SurvivalControl.TheEventManager.GetFlag<bool>(_target);
    }

    bool HasItemIncludingExplorers()
    {
        return SurvivalControl.Data.IsAvailable(_target, true);
    }

    bool HasItemExcludingExplorers()
    {
        return SurvivalControl.Data.IsAvailable(_target, false);
    }

    /// <summary>
    /// _value is the number of the event's items that must be available. The method counts down and
    /// stops at the first point where enough are found. Example: with _value 2 and items a, b, c
    /// where a and c are available, minCount goes 2, 1, 0 and the result is true at c. Availability
    /// is checked on GameSessionData.Instance with false, as in HasItemExcludingExplorers.
    /// parentEvent must not be null. An empty item list gives false even when _value is 0 or less.
    /// </summary>
    bool HasEventRequiredItems(SurvivalEvent parentEvent)
    {
        int minCount = _value;
        List<string> itemList = parentEvent.GetItems();
        int itemCount = itemList.Count;
        for (int i = 0; i < itemCount; ++i)
        {
            if (GameSessionData.Instance.IsAvailable(itemList[i], false))
            {
                --minCount;
                if (minCount <= 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    bool IsItemDamaged()
    {
        return SurvivalControl.Data.IsDamaged(_target);
    }

    bool IsShown()
    {
        return SurvivalControl.IsShown(_target, null);
    }

    /// <summary>
    /// The exact opposite of IsShown for the same target.
    /// </summary>
    bool IsHidden()
    {
        return !SurvivalControl.IsShown(_target, null);
    }
    bool IsCharThirsty()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.IsThirsty();
        }
        return false;
    }

    bool IsCharDehydrated()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.IsDehydrated();
        }
        return false;
    }

    bool IsCharStarving()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.IsStarving();
        }
        return false;
    }

    /// <summary>
    /// IS_CHAR_HUNGRY is answered by IsVeryHungry, not by a plain hunger test.
    /// </summary>
    bool IsCharHungry()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.IsVeryHungry();
        }
        return false;
    }
    bool IsCharOnExpedition()
    {
        Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
        if (cc != null)
        {
            return cc.AwayOnExpedition;
        }
        return false;
    }

    /// <summary>
    /// The sentinel target checks every regular character, including dead, gone and away ones, and
    /// passes if any has an ExpeditionCount above 0. Any other target checks one named regular
    /// character.
    /// </summary>
    bool WasCharOnExpedition()
    {
        if (_target == "ANY_CHAR_IN_SHELTER")
        {
            for (int i = 0; i < SurvivalControl.TheCharacterManager.GetCharacters().Count; ++i)
            {
                Character character = SurvivalControl.TheCharacterManager.GetCharacters()[i];
                if (character.ExpeditionCount > 0)
                {
                    return true;
                }
            }
        }
        else
        {
            Character cc = SurvivalControl.TheCharacterManager.GetCharacter(_target);
            if (cc != null)
            {
                return cc.ExpeditionCount > 0;
            }
        }
        return false;
    }

    bool WasGoalAchieved()
    {
        return SurvivalControl.TheEventManager.GoalAchieved;
    }

    bool WasGoalFailed()
    {
        return SurvivalControl.TheEventManager.GoalFailed;
    }

    /// <summary>
    /// Compares the requested difficulty with the one stored on GameSessionData.Instance, not on
    /// SurvivalControl.
    /// </summary>
    bool IsDifficulty(EGameDifficulty difficulty)
    {
        return difficulty == GameSessionData.Instance.Difficulty;
    }

    /// <summary>
    /// Read-only outside this class; only CopyFrom and the serialized data set it.
    /// </summary>
    public bool ExclusiveCondition
    {
        get
        {
            return _exclusionCondition;
        }
    }

    /// <summary>
    /// The only setting here, besides ConditionType, that can be changed after creation without
    /// CopyFrom.
    /// </summary>
    public string Target
    {
        get
        {
            return _target;
        }
        set
        {
            _target = value;
        }
    }

    public bool Negate
    {
        get
        {
            return _negate;
        }
    }

    public int Value
    {
        get
        {
            return _value;
        }
    }

    public int Chance
    {
        get
        {
            return _chance;
        }
    }
}
