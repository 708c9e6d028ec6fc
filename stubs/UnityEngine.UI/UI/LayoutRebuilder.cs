// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder: there are no layout groups to run, so a rebuild changes nothing.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
