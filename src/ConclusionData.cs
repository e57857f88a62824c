/*
 * Holds the figures of one finished game: flags and values set directly, totals that only grow
 * through the Add methods, and a list of survivor ids. SaveGame writes just the consumption totals
 * and the five counters, as one float array and then one int array. LoadGame reads them back in
 * that order, so every other field keeps whatever ClearConclusionData or a later setter gives it.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// The figures of a finished game that the conclusion screen shows.
/// </summary>
public class ConclusionData : ISaveable
{
    private readonly List<string> _survivors = new List<string>();

    public bool AbsenceFail { get; set; }
    public bool ControlCharsAlive { get; set; }
    public bool GoalAchieved { get; set; }
    public bool GoalFailed { get; set; }
    public EGameResolution Resolution { get; set; }
    public int DaysSurvived { get; set; }
    public float FoodConsumed { get; private set; }
    public float WaterConsumed { get; private set; }
    public int TimesDefendedBunker { get; set; }
    public int YesCount { get; private set; }
    public int NoCount { get; private set; }
    public int ExpeditionCount { get; private set; }
    public int SuccessfulExpeditions { get; private set; }
    public int ItemsBroughtBack { get; private set; }

    public void AddSoupConsumed(float value) { FoodConsumed += value; }
    public void AddWaterConsumed(float value) { WaterConsumed += value; }
    public void AddYesCount(int value) { YesCount += value; }
    public void AddNoCount(int value) { NoCount += value; }
    public void AddExpeditionCount(int value) { ExpeditionCount += value; }
    public void AddSuccessfulExpeditions(int value) { SuccessfulExpeditions += value; }
    public void AddItemsBroughtBack(int value) { ItemsBroughtBack += value; }

    /// <summary>
    /// Records who was alive at the end.
    /// </summary>
    public void SetSurvived(string charId, bool survived)
    {
        // Removing first keeps each id in the list at most once: calling with true twice adds it
        // once, and calling with false drops an earlier entry.
        _survivors.Remove(charId);
        if (survived)
            _survivors.Add(charId);
    }

    public bool HasSurvived(string charId)
    {
        return _survivors.Contains(charId);
    }

    public void ClearConclusionData()
    {
        _survivors.Clear();
        // Resets every flag, figure and the survivor list; GameSessionData calls this before
        // LoadGame, which then fills only the saved totals.
        AbsenceFail = ControlCharsAlive = GoalAchieved = GoalFailed = false;
        Resolution = EGameResolution.NONE;
        DaysSurvived = TimesDefendedBunker = YesCount = NoCount = ExpeditionCount = SuccessfulExpeditions = ItemsBroughtBack = 0;
        FoodConsumed = WaterConsumed = 0f;
    }

    /// <summary>
    /// The figures that add up during a survival game.
    /// </summary>
    public void SaveGame(BinaryFormatter bf, FileStream file)
    {
        bf.Serialize(file, new float[] { FoodConsumed, WaterConsumed });
        bf.Serialize(file, new int[] { YesCount, NoCount, ExpeditionCount, SuccessfulExpeditions, ItemsBroughtBack });
    }

    public void LoadGame(BinaryFormatter bf, FileStream file)
    {
        // Positions must match SaveGame: consumed[0] is food, consumed[1] water, and counts[0] to
        // counts[4] are yes, no, expeditions, successful expeditions and items brought back; a
        // shorter array throws IndexOutOfRangeException.
        float[] consumed = (float[])bf.Deserialize(file);
        FoodConsumed = consumed[0];
        WaterConsumed = consumed[1];
        int[] counts = (int[])bf.Deserialize(file);
        YesCount = counts[0];
        NoCount = counts[1];
        ExpeditionCount = counts[2];
        SuccessfulExpeditions = counts[3];
        ItemsBroughtBack = counts[4];
    }
}
