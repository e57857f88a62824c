// Stand-in for the expansion-file (OBB) download plug-in: this machine is not an Android device, so
// RunningOnAndroid() is false and there is no expansion storage.
public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid() { return false; }
    public static string GetExpansionFilePath() { return null; }
    public static string GetMainOBBPath(string expansionPath) { return null; }
    public static string GetPatchOBBPath(string expansionPath) { return null; }
    public static void FetchOBB() { }
}
