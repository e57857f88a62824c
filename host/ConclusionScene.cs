using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// The end of a game: the ending text from the conclusion texts, the picture of Ted, and the
    /// statistics in two columns of labels and values.
    /// </summary>
    private static void Conclusion()
    {
        Gui();
        GameObject root = Obj("Conclusion");
        GameObject stats = Obj("Statistics", root);
        Add<ConclusionControl>(root, "_texts", Resources.Load<TextCollection>("Texts/Conclusion"),
            "_text", Txt("EndingText", root, string.Empty), "_ted", Add<Image>(Obj("Ted", root)),
            "_conclusionLeftLabel", Txt("LeftLabels", stats, string.Empty), "_conclusionLeftValue", Txt("LeftValues", stats, string.Empty),
            "_conclusionRightLabel", Txt("RightLabels", stats, string.Empty), "_conclusionRightValue", Txt("RightValues", stats, string.Empty));
    }
}
