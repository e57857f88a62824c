/*
 * Describes one game mode loaded from Resources/GameSetups: its type, three difficulty blocks of
 * times and rolled ranges, and the scavenge level names. LoadGameSetup finds setups by type;
 * GameSessionData takes the first match when loading a save and picks a Difficulty block from its
 * own difficulty setting.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// One game mode: its type, description and the figures of its three difficulties. The setups
/// ship as data under Resources/GameSetups.
/// </summary>
public class GameSetup : ScriptableObject
{
    /// <summary>
    /// A range of whole numbers; Value rolls one from Value1 to Value2.
    /// </summary>
    [System.Serializable]
    public class Range
    {
        public int Value1;
        public int Value2;

        /// <summary>
        /// Random.Range with ints excludes its upper bound, so the +1 makes Value2 reachable:
        /// Value1 3 and Value2 5 roll 3, 4 or 5.
        /// </summary>
        public int Value { get { return Random.Range(Value1, Value2 + 1); } }
    }

    [System.Serializable]
    public class Difficulty
    {
        public int PrepareTime;
        public int ScavengeTime;
        public Range FamilyMembersCollected;
        public Range FoodCollected;
        public Range WaterCollected;
        public Range ItemsCollected;
        public Range ExpeditionSicknessFalloutChance;
        public Range ExpeditionSicknessPostFalloutChance;
        public Range ExpeditionRaidersFollowChance;
        public Range ExpeditionInventoryDmgChance;
    }

    [System.Serializable]
    public class DifficultyLevels
    {
        public Difficulty Easy;
        public Difficulty Normal;
        public Difficulty Hard;
    }

    [SerializeField]
    private EGameType _gameType;
    [SerializeField]
    private string _setupDescription;
    [SerializeField]
    private DifficultyLevels _difficulties;
    [SerializeField]
    private string[] _scavengeLevelNames;

    public EGameType GameType { get { return _gameType; } }
    public string SetupDescription { get { return _setupDescription; } }
    public DifficultyLevels Difficulties { get { return _difficulties; } }

    public bool IsScavengeGame()
    {
        return _gameType == EGameType.FULL || _gameType == EGameType.SCAVENGE;
    }

    public bool IsSurvivalGame()
    {
        return _gameType == EGameType.FULL || _gameType == EGameType.SURVIVAL;
    }

    public string GetRandomScavengeLevelName()
    {
        // With an empty name array Random.Range(0, 0) returns 0 and the index throws.
        return _scavengeLevelNames[Random.Range(0, _scavengeLevelNames.Length)];
    }

    public static GameSetup[] LoadGameSetup(EGameType gameType)
    {
        // LoadAll reads every setup asset on each call; an empty array means no asset has that
        // type.
        return Resources.LoadAll<GameSetup>("GameSetups").Where(x => x.GameType == gameType).ToArray();
    }
}
