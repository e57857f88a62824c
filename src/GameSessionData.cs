using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game in play: its setup and difficulty, what each phase hands to the next, and the
/// conclusion figures. One instance, kept across scenes.
/// </summary>
public class GameSessionData : MonoBehaviour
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
    public ConclusionData Conclusion { get; private set; }

    private int _prepareTime;
    private int _gameTime = GLOBAL_GAME_TIME;

    public bool EnableShelter { get; private set; }
    public bool EnableSuitcase { get; private set; }
    public int ItemsCollected { get; private set; }
    public int FamilyMembersCollected { get; private set; }
    public int WaterCollected { get; private set; }
    public int FoodCollected { get; private set; }

    public static string SaveFilePath { get { return Path.Combine(Application.persistentDataPath, "survival.sav"); } }

    /// <summary>
    /// True when a saved survival game exists.
    /// </summary>
    public bool CanBeLoaded { get { return File.Exists(SaveFilePath); } }

    private void Awake()
    {
        Conclusion = new ConclusionData();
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

}
