using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// The game in play: its setup and difficulty, what each phase hands to the next, and the
/// conclusion figures. One instance, kept across scenes.
/// </summary>
public class GameSessionData : MonoBehaviour, ISaveable
{
    public const int GLOBAL_GAME_TIME = 60;

    private static GameSessionData _instance;

    public static GameSessionData Instance
    {
        get
        {
            if (!_instance)
            {
                GameObject go = new GameObject("GameSessionData");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<GameSessionData>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Raised with CanBeLoaded when a saved game is written or removed.
    /// </summary>
    public event Action<bool> on_can_be_loaded;

    public GameSetup Setup { get; set; }
    public EGameDifficulty Difficulty { get; set; }
    public string CustomEventsPath { get; set; }
    public bool ToLoad { get; set; }
    public ECurrentGameStage CurrentGameStage { get; set; }
    public ConclusionData Conclusion { get; private set; }

    private int _prepareTime;
    private int _gameTime = GLOBAL_GAME_TIME;

    public bool EnableShelter { get; private set; }
    public bool EnableSuitcase { get; private set; }
    public int ItemsCollected { get; private set; }
    public int FamilyMembersCollected { get; private set; }
    public int WaterCollected { get; private set; }
    public int FoodCollected { get; private set; }

    /// <summary>
    /// The shelter's items by name, with how many there are, and the damaged ones.
    /// </summary>
    private readonly Dictionary<string, int> _items = new Dictionary<string, int>();
    private readonly List<string> _damagedItems = new List<string>();

    public int DaysSurvived { get; set; }
    public string DaysSurvivedStr { get { return DaysSurvived.ToString(); } }
    public List<string> ReportedItems { get; private set; }

    /// <summary>
    /// Whether the player got into the shelter in time.
    /// </summary>
    public bool GotToBunker { get; set; }

    /// <summary>
    /// The family members brought into the shelter in the scavenge level; null when the game did
    /// not start with one.
    /// </summary>
    public List<string> FamilyInShelter { get; set; }

    public static string SaveFilePath { get { return Path.Combine(Application.persistentDataPath, "survival.sav"); } }

    /// <summary>
    /// True when a saved survival game exists.
    /// </summary>
    public bool CanBeLoaded { get { return File.Exists(SaveFilePath); } }

    private void Awake()
    {
        Conclusion = new ConclusionData();
        ReportedItems = new List<string>();
        Reset();
    }

    public void Reset()
    {
        Difficulty = EGameDifficulty.NORMAL;
        CustomEventsPath = null;
        ToLoad = false;
        _prepareTime = 0;
        _gameTime = GLOBAL_GAME_TIME;
        EnableShelter = EnableSuitcase = false;
        ItemsCollected = FamilyMembersCollected = WaterCollected = FoodCollected = 0;
        DaysSurvived = 0;
        GotToBunker = true;
        FamilyInShelter = null;
        ReportedItems.Clear();
        RemoveAllItems();
    }

    public GameSetup.Difficulty GetCurrentDifficulty()
    {
        switch (Difficulty)
        {
            case EGameDifficulty.EASY:
                return Setup.Difficulties.Easy;
            case EGameDifficulty.HARD:
                return Setup.Difficulties.Hard;
            default:
                return Setup.Difficulties.Normal;
        }
    }

    public void SetScavengeData(int prepareTime, int gameTime)
    {
        _prepareTime = prepareTime;
        _gameTime = gameTime;
    }

    public int GetPrepareTime()
    {
        return _prepareTime;
    }

    public int GetGameTime()
    {
        return _gameTime;
    }

    /// <summary>
    /// Seconds of the game time until the watch pulses: a third of it, 20 of the usual 60.
    /// </summary>
    public int GetComfortZoneTimeout()
    {
        return _gameTime / 3;
    }

    /// <summary>
    /// Seconds of the game time until the watch flares: two thirds of it, 40 of the usual 60.
    /// </summary>
    public int GetCautionZoneTimeout()
    {
        return _gameTime * 2 / 3;
    }

    /// <summary>
    /// What a survival game starts with.
    /// </summary>
    public void SetSurvivalData(bool enableShelter, bool enableSuitcase, int items, int familyMembers, int water, int food)
    {
        EnableShelter = enableShelter;
        EnableSuitcase = enableSuitcase;
        ItemsCollected = items;
        FamilyMembersCollected = familyMembers;
        WaterCollected = water;
        FoodCollected = food;
    }


    /// <summary>
    /// Who is out on an expedition in the shelter's survival game, if anyone.
    /// </summary>
    private Character Explorer
    {
        get
        {
            SurvivalControl control = GlobalTools.GetController<SurvivalControl>();
            return control ? control.TheEventManager.CurrentExpeditionChar : null;
        }
    }

    private Item Template(string name)
    {
        SurvivalControl control = GlobalTools.GetController<SurvivalControl>();
        return control ? control.TheItemManager.GetItemTemplate(name) : null;
    }

    /// <summary>
    /// In the shelter; with includeExplorers, also in the bag of who is out on an expedition.
    /// </summary>
    public bool IsAvailable(string name, bool includeExplorers = false)
    {
        int count;
        if (_items.TryGetValue(name, out count) && count > 0)
            return true;
        Character explorer = includeExplorers ? Explorer : null;
        return explorer != null && explorer.HasInInventory(name);
    }

    /// <summary>
    /// The item's template when the shelter has it.
    /// </summary>
    public Item GetAvailableItem(string name)
    {
        return IsAvailable(name, false) ? Template(name) : null;
    }

    /// <summary>
    /// One name for each item the shelter has.
    /// </summary>
    public List<string> GetAvailableItems()
    {
        return _items.Where(x => x.Value > 0).SelectMany(x => Enumerable.Repeat(x.Key, x.Value)).ToList();
    }

    public int GetAvailableItemCount(bool includeExplorers)
    {
        int count = _items.Values.Sum();
        Character explorer = includeExplorers ? Explorer : null;
        if (explorer != null)
            count += explorer.Inventory.Count;
        return count;
    }

    public void AddAvailableItem(string name, int count = 1)
    {
        int old;
        _items.TryGetValue(name, out old);
        _items[name] = old + count;
        ShowInShelter();
    }

    /// <summary>
    /// Takes one item from the shelter; with damage, one that can be damaged stays as a damaged item.
    /// </summary>
    public bool UseAvailableItem(string name, bool damage = false)
    {
        if (!IsAvailable(name, false))
            return false;
        _items[name]--;
        if (damage && CanBeDamaged(name) && !_damagedItems.Contains(name))
            _damagedItems.Add(name);
        ShowInShelter();
        return true;
    }

    public bool IsDamaged(string name)
    {
        return _damagedItems.Contains(name);
    }

    public bool CanBeDamaged(string name)
    {
        Item template = Template(name);
        return template != null && template.CanBeDamaged;
    }

    public void AddDamagedItem(string name, int count)
    {
        if (!_damagedItems.Contains(name))
            _damagedItems.Add(name);
    }

    public bool RemoveDamagedItem(string name)
    {
        return _damagedItems.Remove(name);
    }

    /// <summary>
    /// Takes one random item, not the supplies; null when there is none.
    /// </summary>
    public string RemoveRandomItem()
    {
        List<string> items = _items.Where(x => x.Value > 0 && x.Key != "food" && x.Key != "water").Select(x => x.Key).ToList();
        if (items.Count == 0)
            return null;
        string name = items[UnityEngine.Random.Range(0, items.Count)];
        _items[name]--;
        ShowInShelter();
        return name;
    }

    public void RemoveAllItems()
    {
        _items.Clear();
        _damagedItems.Clear();
        ShowInShelter();
    }

    /// <summary>
    /// The shelter in play shows what it holds now.
    /// </summary>
    private void ShowInShelter()
    {
        SurvivalControl control = GlobalTools.GetController<SurvivalControl>();
        if (control)
            control.ShowItems();
    }

    /// <summary>
    /// Tells the listeners whether a saved game can be loaded now.
    /// </summary>
    public void RaiseCanBeLoaded()
    {
        if (on_can_be_loaded != null)
            on_can_be_loaded(CanBeLoaded);
    }

    /// <summary>
    /// The session's part of a saved survival game: the setup, the day, the shelter's items and the
    /// conclusion figures.
    /// </summary>
    public void SaveGame(BinaryFormatter bf, FileStream file)
    {
        bf.Serialize(file, (int)Setup.GameType);
        bf.Serialize(file, (int)Difficulty);
        bf.Serialize(file, CustomEventsPath ?? string.Empty);
        bf.Serialize(file, DaysSurvived);
        bf.Serialize(file, GotToBunker);
        bf.Serialize(file, new Dictionary<string, int>(_items));
        bf.Serialize(file, _damagedItems.ToArray());
        bf.Serialize(file, ReportedItems.ToArray());
        Conclusion.SaveGame(bf, file);
    }

    public void LoadGame(BinaryFormatter bf, FileStream file)
    {
        Setup = GameSetup.LoadGameSetup((EGameType)(int)bf.Deserialize(file))[0];
        Difficulty = (EGameDifficulty)(int)bf.Deserialize(file);
        CustomEventsPath = (string)bf.Deserialize(file);
        DaysSurvived = (int)bf.Deserialize(file);
        GotToBunker = (bool)bf.Deserialize(file);
        RemoveAllItems();
        foreach (KeyValuePair<string, int> item in (Dictionary<string, int>)bf.Deserialize(file))
            _items[item.Key] = item.Value;
        _damagedItems.AddRange((string[])bf.Deserialize(file));
        ReportedItems.Clear();
        ReportedItems.AddRange((string[])bf.Deserialize(file));
        Conclusion.ClearConclusionData();
        Conclusion.LoadGame(bf, file);
    }
}
