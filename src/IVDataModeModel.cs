/// <summary>
/// Names that IVNearPinDataModeSystem uses for the parts bound by IVDataModeSystem. Each value is
/// the index of the bound object it names: GameObjects indexes for the objects, Texts indexes for
/// the text.
/// </summary>
public static class IVDataModeModel
{
    public enum Part
    {
        TopviewBallingR = 6,                    // GameObjects.TopViewBaseXLine
        TopviewMask = 8,                        // GameObjects.TopViewDistanceFrame
        SideviewMask = 10,                      // GameObjects.SideViewDistanceFrame
        TopviewTargetDistanceRedFocus = 48,     // GameObjects.TopViewTargetDistanceRedFocus
        SideviewTargetDistanceRedFocus = 49,    // GameObjects.SideViewTargetDistanceRedFocus
        BaseCamera = 52,                        // GameObjects.MainCamera
        BottomRunningResultYard = 16,           // Texts.TargetDistanceValue
    }
}
