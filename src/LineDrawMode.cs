/// <summary>
/// Values sent with GameDataEnum.MinimapLineDraw: IVMinimap draws the ball line for 0 and the
/// target line for 1.
/// </summary>
public enum LineDrawMode
{
    OFF_LINE = 0,
    NORMAL_LINE = 1
}
