/*
 * Keeps the shelter's regular and special characters, the names of the control characters,
 * per-character decor and the tuning numbers that characters read through the getters. Characters
 * come in through AddCharacter or LoadGame. Each one goes into either the regular list or the
 * special list, and also into _allCharacters. RemoveCharacter takes a character out of both, so
 * the combined list stays in step. Name lookups search one list at a time, chosen by the special
 * flag. Update advances every regular character, makes the others react to a new death and can
 * force the last survivor crazy. SaveGame and LoadGame use one fixed order of values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

[System.Serializable]
public class CharacterManager : ISaveable
{
    /// <summary>
    /// Used as the starting capacity of _characters and as the number of control slots that the
    /// control-character methods scan. AddCharacter does not check it.
    /// </summary>
    public const int MAX_CHARACTER_COUNT = 4;

    /// <summary>
    /// Names that GetControlChar resolves against the regular list only. When this is null, every
    /// control-character query finds nothing.
    /// </summary>
    [SerializeField]
    string[] _controlChars = null;
    [SerializeField]
    List<Character> _characters = new List<Character>(MAX_CHARACTER_COUNT);
    [SerializeField]
    List<Character> _specialCharacters = new List<Character>();
    /// <summary>
    /// Not serialized. LoadGame fills it with regular characters first, then special ones, and the
    /// Add and Remove methods keep it matched to the two source lists.
    /// </summary>
    List<Character> _allCharacters = new List<Character>();
    [SerializeField]
    SDecorInfo[] _characterRandomDecor = null;

    [SerializeField]
    int _hungerIncreasePerMeal = 10;
    [SerializeField]
    int _hungerFoodModifier = 4;

    /// <summary>
    /// Health drops are stored as negative numbers, so Min (-5) is the larger drop and Max (-1) the
    /// smaller.
    /// </summary>
    [SerializeField]
    int _sickHealthDropMin = -5;
    [SerializeField]
    int _sickHealthDropMax = -1;
    [SerializeField]
    int _hurtHealthDropMin = -10;
    [SerializeField]
    int _hurtHealthDropMax = -1;
    [SerializeField]
    int _healthIncreaseMin = 1;
    [SerializeField]
    int _healthIncreaseMax = 5;

    [SerializeField]
    int _energyIncreaseMin = 1;
    [SerializeField]
    int _energyIncreaseMax = 5;

    [SerializeField]
    int _expeditionChanceMin = 5;
    [SerializeField]
    int _expeditionChanceMax = 10;
    [SerializeField]
    int _expeditionSickHealthDecreaseMin = 20;
    [SerializeField]
    int _expeditionSickHealthDecreaseMax = 40;

    [SerializeField]
    int _sicknessTimeout = 14;
    [SerializeField]
    int _hurtTimeout = 7;

    [SerializeField]
    int _verySickLevel = 4;
    [SerializeField]
    int _veryHurtLevel = 4;
    [SerializeField]
    int _veryCrazyLevel = 4;
    [SerializeField]
    float _eyelidCloseTime = 0.75f;
    [SerializeField]
    float _minEyelidTimeout = 2.0f;
    [SerializeField]
    float _maxEyelidTimeout = 10f;

    [SerializeField]
    int _thirstDeathTimeout = 4;
    [SerializeField]
    int _starvationLevel = 10;
    [SerializeField]
    int _minInsanityDeathTimeout = 21;
    [SerializeField]
    int _maxInsanityDeathTimeout = 37;

    [SerializeField]
    int _minInsanitySabotageTimeout = 7;
    [SerializeField]
    int _maxInsanitySabotageTimeout = 14;

    [SerializeField]
    int _startDeadFamilyMemberPenalty = 25;

    /// <summary>
    /// Both flags are also written by SaveGame and read back by LoadGame, so a loaded game replaces
    /// whatever values the inspector set.
    /// </summary>
    [SerializeField]
    bool _dayOneFamilyDeathInsanity = true;
    [SerializeField]
    bool _forceInsanityOnLastSurvivor = true;

    /// <summary>
    /// Pairs a character name with a set of decor objects, from which GetRandomCharDecor picks one.
    /// </summary>
    [System.Serializable]
    public struct SDecorInfo
    {
        [SerializeField]
        string _charName;
        [SerializeField]
        GameObject[] _decor;

        public string CharName { get { return _charName; } }
        public GameObject[] Decor { get { return _decor; } }
    }

    #region Saving

    /// <summary>
    /// Writes the regular count and each regular character, then the special count and each special
    /// character, then the last-survivor flag and the day-one flag. LoadGame reads the values back
    /// in exactly this order, so a change to one method must be made in the other as well.
    /// </summary>
    public void SaveGame(BinaryFormatter bf, FileStream file)
    {
        bf.Serialize(file, _characters.Count);
        for (int i = 0; i < _characters.Count; ++i)
        {
            _characters[i].SaveGame(bf, file);
        }
        bf.Serialize(file, _specialCharacters.Count);
        for (int i = 0; i < _specialCharacters.Count; ++i)
        {
            _specialCharacters[i].SaveGame(bf, file);
        }

        bf.Serialize(file, _forceInsanityOnLastSurvivor);
        bf.Serialize(file, _dayOneFamilyDeathInsanity);
    }
    /// <summary>
    /// Appends to the lists instead of replacing them. _characters[i] and _specialCharacters[i]
    /// point at the new entry only when the list was empty at the start, so this expects a fresh
    /// manager.
    /// </summary>
    public void LoadGame(BinaryFormatter bf, FileStream file)
    {
        // Unboxes the int count that SaveGame wrote. The stream must be positioned at this
        // manager's data.
        int count = (int)bf.Deserialize(file);
        for (int i = 0; i < count; i++)
        {
            // An empty Character is added first, and its own LoadGame then fills it from the
            // stream.
            _characters.Add(new Character());
            _characters[i].LoadGame(bf, file);
            _allCharacters.Add(_characters[i]);
        }
        count = (int)bf.Deserialize(file);
        for (int i = 0; i < count; i++)
        {
            _specialCharacters.Add(new Character());
            _specialCharacters[i].LoadGame(bf, file);
            _allCharacters.Add(_specialCharacters[i]);
        }

        _forceInsanityOnLastSurvivor = (bool)bf.Deserialize(file);
        _dayOneFamilyDeathInsanity = (bool)bf.Deserialize(file);
    }

    #endregion

    /// <summary>
    /// Removes only the first character with a matching name, from the given list and from
    /// _allCharacters. Returns false when the name is absent.
    /// </summary>
    bool RemoveCharacter(string name, List<Character> charList)
    {
        for (int i = 0; i < charList.Count; ++i)
        {
            if (charList[i].Name == name)
            {
                var ch = charList[i];
                charList.RemoveAt(i);
                _allCharacters.Remove(ch);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A name already present in the chosen list is refused with false. The same name may still
    /// exist in the other list. Initialize runs only after the character is in both lists.
    /// </summary>
    bool AddCharacter(string name, bool alive, List<Character> charList, bool updateAllowed)
    {
        for (int i = 0; i < charList.Count; ++i)
        {
            if (charList[i].Name == name)
            {
                return false;
            }
        }

        var ch = new Character(name, !alive, alive, updateAllowed);
        charList.Add(ch);
        _allCharacters.Add(ch);
        ch.Initialize(true, true, true);

        return true;
    }

    /// <summary>
    /// Special characters are created with updateAllowed false and regular characters with true.
    /// </summary>
    public bool AddCharacter(string name, bool alive, bool special = false)
    {
        return AddCharacter(name, alive, special ? _specialCharacters : _characters, !special);
    }

    public bool RemoveCharacter(string name, bool special = false)
    {
        return RemoveCharacter(name, special ? _specialCharacters : _characters);
    }

    /// <summary>
    /// Returns the stored list itself. Adding or removing through it bypasses _allCharacters, so
    /// use AddCharacter and RemoveCharacter instead.
    /// </summary>
    public List<Character> GetCharacters(bool special = false)
    {
        return special ? _specialCharacters : _characters;
    }

    public List<Character> GetAllCharacters()
    {
        return _allCharacters;
    }

    /// <summary>
    /// Linear search that returns the first name match in the chosen list, or null.
    /// </summary>
    public Character GetCharacter(string name, bool special = false)
    {
        var charList = GetCharacters(special);
        for (int i = 0; i < charList.Count; ++i)
        {
            if (charList[i].Name == name)
            {
                return charList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Available means not dead, not away on an expedition and not gone. A null character counts as
    /// unavailable.
    /// </summary>
    public bool IsCharAvailable(Character character)
    {
        if (character != null)
        {
            return !character.Dead && !character.AwayOnExpedition && !character.Gone;
        }
        return false;
    }

    public bool IsCharAvailable(string charName)
    {
        Character ch = GetCharacter(charName);
        return IsCharAvailable(ch);
    }

    /// <summary>
    /// Special characters only need to be alive. Being away or gone is not checked here.
    /// </summary>
    public bool IsSpecialCharAvailable(string charName)
    {
        Character ch = GetCharacter(charName, true);
        return ch != null && !ch.Dead;
    }

    /// <summary>
    /// Compares by name. Slots past the end of _controlChars, and names with no regular character,
    /// resolve to null and are skipped. c must not be null.
    /// </summary>
    public bool IsControlChar(Character c)
    {
        for (int i = 0; i < MAX_CHARACTER_COUNT; ++i)
        {
            var controlChar = GetControlChar(i);
            if (controlChar == null)
            {
                continue;
            }

            if (controlChar.Name == c.Name)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns null for a null array or an out-of-range index, as well as for names not found in
    /// the regular list.
    /// </summary>
    public Character GetControlChar(int index = 0)
    {
        if (_controlChars != null && index >= 0 && index < _controlChars.Length)
        {
            return GetCharacter(_controlChars[index]);
        }
        return null;
    }

    /// <summary>
    /// Returns the character in the first slot that resolves, or null if no slot does.
    /// </summary>
    public Character GetFirstControlChar()
    {
        Character ch = null;
        for (int i = 0; i < MAX_CHARACTER_COUNT; ++i)
        {
            ch = GetControlChar(i);
            if (ch != null)
            {
                break;
            }
        }
        return ch;
    }

    /// <summary>
    /// Returns true when no resolved control character is still present. With ignoreGone, only
    /// death counts. Example: one control character alive but Gone gives true by default and false
    /// with ignoreGone. With no resolved control characters, it also returns true.
    /// </summary>
    public bool AreControlCharsDeadOrGone(bool ignoreGone = false)
    {
        for (int i = 0; i < MAX_CHARACTER_COUNT; ++i)
        {
            var ch = GetControlChar(i);
            if (ch != null)
            {
                if (!ch.Dead && (ignoreGone || (!ignoreGone && !ch.Gone)))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// True as soon as any control character passes IsCharAvailable.
    /// </summary>
    public bool AreControlCharsAvailable()
    {
        for (int i = 0; i < MAX_CHARACTER_COUNT; ++i)
        {
            var ch = GetControlChar(i);
            if (ch != null && IsCharAvailable(ch))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
    /// picked. _characterRandomDecor must be non-null.
    /// </summary>
    public GameObject GetRandomCharDecor(string name)
    {
        for (int i = 0; i < _characterRandomDecor.Length; ++i)
        {
            if (_characterRandomDecor[i].CharName == name && _characterRandomDecor[i].Decor != null)
            {
                return _characterRandomDecor[i].Decor[Random.Range(0, _characterRandomDecor[i].Decor.Length)];
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the flags as a bitwise OR. Example: crazy and hurt with progressIndex 2 give
    /// CRAZY|HURT|PROGRESS, while a progressIndex of 0 or below adds nothing.
    /// </summary>
    public static ECharFeatureFlags CalculateCharFlags(bool crazy, bool dead, bool fatigued, bool hurt, bool sick, bool tired, int progressIndex)
    {
        ECharFeatureFlags flags = ECharFeatureFlags.NONE;

        if (crazy)
        {
            flags |= ECharFeatureFlags.CRAZY;
        }
        if (dead)
        {
            flags |= ECharFeatureFlags.DEAD;
        }
        if (fatigued)
        {
            flags |= ECharFeatureFlags.FATIGUED;
        }
        if (hurt)
        {
            flags |= ECharFeatureFlags.HURT;
        }
        if (progressIndex > 0)
        {
            flags |= ECharFeatureFlags.PROGRESS;
        }
        if (sick)
        {
            flags |= ECharFeatureFlags.SICK;
        }
        if (tired)
        {
            flags |= ECharFeatureFlags.TIRED;
        }

        return flags;
    }

    /// <summary>
    /// Tries the regular list before the special list, so a name present in both goes to the
    /// regular character. An unknown name is ignored.
    /// </summary>
    public void AddBodyPart(string character, CharBodyPartData data)
    {
        var ch = GetCharacter(character);
        if(ch == null)
        {
            ch = GetCharacter(character, true);
        }
        if(ch != null)
        {
            ch.AddBodyPart(data);
        }
    }    

    public void ShowCharacters(bool special = false)
    {
        List<Character> charList = special ? _specialCharacters : _characters;
        for (int j = 0; j < charList.Count; j++)
        {
            charList[j].Show();
        }
    }

    /// <summary>
    /// Shows only the first character with that name and reports whether one was found.
    /// </summary>
    public bool ShowCharacter(string character, bool special = false)
    {
        List<Character> charList = special ? _specialCharacters : _characters;
        for (int j = 0; j < charList.Count; j++)
        {
            if (charList[j].Name == character)
            {
                charList[j].Show();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Special characters are not advanced here. Each regular character gets this manager and the
    /// shared runExpeditionEvent reference, in list order.
    /// </summary>
    public void Update(int daysElapsed, ref bool runExpeditionEvent)
    {
        int deadCount = 0;
        Character aliveCharacter = null;
        for (int i = 0; i < _characters.Count; ++i)
        {
            _characters[i].Update(daysElapsed, this, ref runExpeditionEvent);

            // Characters who are already dead are counted on every call. The other characters
            // react only when DeadChanged is set, and that includes dead and gone characters,
            // since the inner loop skips only the one who died.
            if (_characters[i].Dead)
            {
                ++deadCount;

                if(_characters[i].DeadChanged)
                {                    
                    for (int j = 0; j < _characters.Count; ++j)
                    {
                        if (_characters[j] != _characters[i])
                        {
                            _characters[j].ReactToDeath(_characters[i]);
                        }
                    }
                }

                continue;
            }

            // Ends as the last character in list order who is neither dead nor gone.
            if(!_characters[i].Gone)
            {
                aliveCharacter = _characters[i];
            }
        }

        // Example: four characters with three dead gives 4-1 == 3, so the remaining one is made
        // crazy, unless that one is gone and aliveCharacter stays null. The check repeats on every
        // Update while these conditions hold.
        if (_forceInsanityOnLastSurvivor && (_characters.Count - 1) == deadCount && aliveCharacter != null)
        {
            aliveCharacter.SetCrazy(true, true, true);
        }
    }

    /// <summary>
    /// Starts at a random index and wraps around, for at most Count attempts, so each character is
    /// examined once. Example: with Count 4 and start 2, it checks 2, 3, 0, 1. Characters away on
    /// an expedition are accepted only when inShelter is false. Returns null when no one fits or
    /// the list is empty.
    /// </summary>
    public Character GetAnyCharacter(bool inShelter = true)
    {
        int charIndex = Random.Range(0, _characters.Count);
        Character chData = null;
        int attempts = 0;
        while (chData == null && attempts < _characters.Count)
        {
            chData = _characters[charIndex];
            if (!chData.Dead && !chData.Gone)
            {
                if (chData.AwayOnExpedition)
                {
                    if (!inShelter)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            // Clearing chData keeps the while loop going after a rejected character.
            chData = null;
            ++attempts;
            ++charIndex;
            if (charIndex >= _characters.Count)
            {
                charIndex = 0;
            }
        }
        return chData;
    }

    /// <summary>
    /// Counts a sick character only if that character is also available.
    /// </summary>
    public bool IsAnyoneSick()
    {
        for (int i = 0; i < _characters.Count; ++i)
        {
            if (_characters[i].Sick && IsCharAvailable(_characters[i]))
            {
                return true;
            }
        }
        return false;
    }

    public int ExpeditionSickHealthDecreaseMin
    {
        get
        {
            return _expeditionSickHealthDecreaseMin;
        }
    }

    public int ExpeditionSickHealthDecreaseMax
    {
        get
        {
            return _expeditionSickHealthDecreaseMax;
        }
    }

    public int HungerIncreasePerMeal
    {
        get
        {
            return _hungerIncreasePerMeal;
        }
    }

    public int ExpeditionChanceMin
    {
        get
        {
            return _expeditionChanceMin;
        }
    }

    public int ExpeditionChanceMax
    {
        get
        {
            return _expeditionChanceMax;
        }
    }

    public int HungerFoodModifier
    {
        get
        {
            return _hungerFoodModifier;
        }
    }

    public int SickHealthDropMin
    {
        get
        {
            return _sickHealthDropMin;
        }
    }

    public int SickHealthDropMax
    {
        get
        {
            return _sickHealthDropMax;
        }
    }

    public int HurtHealthDropMin
    {
        get
        {
            return _hurtHealthDropMin;
        }
    }

    public int HurtHealthDropMax
    {
        get
        {
            return _hurtHealthDropMax;
        }
    }

    public int HealthIncreaseMin
    {
        get
        {
            return _healthIncreaseMin;
        }
    }

    public int HealthIncreaseMax
    {
        get
        {
            return _healthIncreaseMax;
        }
    }

    public int EnergyIncreaseMin
    {
        get
        {
            return _energyIncreaseMin;
        }
    }

    public int EnergyIncreaseMax
    {
        get
        {
            return _energyIncreaseMax;
        }
    }

    public int SicknessTimeout
    {
        get
        {
            return _sicknessTimeout;
        }
    }

    public int HurtTimeout
    {
        get
        {
            return _hurtTimeout;
        }
    }

    public int VeryHurtLevel
    {
        get
        {
            return _veryHurtLevel;
        }
    }

    public int VeryCrazyLevel
    {
        get
        {
            return _veryCrazyLevel;
        }
    }

    public int VerySickLevel
    {
        get
        {
            return _verySickLevel;
        }
    }

    public float EyelidCloseTime
    {
        get
        {
            return _eyelidCloseTime;
        }
    }

    public float MaxEyelidTimeout
    {
        get
        {
            return _maxEyelidTimeout;
        }
    }

    public float MinEyelidTimeout
    {
        get
        {
            return _minEyelidTimeout;
        }
    }

    public int ThirstDeathTimeout
    {
        get
        {
            return _thirstDeathTimeout;
        }
    }

    public int StarvationLevel
    {
        get
        {
            return _starvationLevel;
        }
    }

    public int MinInsanityDeathTimeout
    {
        get
        {
            return _minInsanityDeathTimeout;
        }
    }

    public int MaxInsanityDeathTimeout
    {
        get
        {
            return _maxInsanityDeathTimeout;
        }
    }

    public int MinInsanitySabotageTimeout
    {
        get
        {
            return _minInsanitySabotageTimeout;
        }
    }

    public int MaxInsanitySabotageTimeout
    {
        get
        {
            return _maxInsanitySabotageTimeout;
        }
    }

    public int StartDeadFamilyMemberPenalty
    {
        get
        {
            return _startDeadFamilyMemberPenalty;
        }
    }

    /// <summary>
    /// Can be changed at runtime, but LoadGame overwrites it with the saved value.
    /// </summary>
    public bool DayOneFamilyDeathInsanity 
    { 
        get 
        { 
            return _dayOneFamilyDeathInsanity; 
        } 
        set 
        { 
            _dayOneFamilyDeathInsanity = value; 
        } 
    }

    /// <summary>
    /// When false, Update never forces insanity on the last survivor. The value is also saved and
    /// loaded.
    /// </summary>
    public bool ForceInsanityOnLastSurvivor
    {
        get
        {
            return _forceInsanityOnLastSurvivor;
        }
        set
        {
            _forceInsanityOnLastSurvivor = value;
        }
    }
}
