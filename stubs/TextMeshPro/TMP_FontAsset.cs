// Stand-in for TextMeshPro's TMPro.TMP_FontAsset: a named font asset that keeps nothing else.
namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
        public TMP_FontAsset() { }
    }
}
