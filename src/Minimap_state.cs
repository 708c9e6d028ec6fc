/// <summary>
/// Values sent with GameDataEnum.MinimapUI: IVMinimap shows the normal map for 0, the zoomed map
/// for 1 and closes the map for 2.
/// </summary>
public enum Minimap_state
{
    MAX_MIN = 0,    // normal view (more than 80 m to the hole)
    MIN_MAX = 1,    // zoom view (80 m or less)
    MAX_MAX = 2     // closed (hole start)
}
