using System.Collections.Generic;

public static class Tags
{
    /// <summary>
    /// The game's achievement names and their ids on the Android games platform.
    /// </summary>
    public static Dictionary<string, string> Android_Achievements_Mapper = new Dictionary<string, string>
    {
        { "ACH_KAMIKAZE", "CgkIgame_ach_kamikaze" },
        { "ACH_MUTANT", "CgkIgame_ach_mutant" },
        { "ACH_PAN_KROWA", "CgkIgame_ach_pan_krowa" },
    };
}
