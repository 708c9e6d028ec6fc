/// <summary>
/// Field masks of the minimap, compared with IVFieldChecker.GetFieldMask values.
/// </summary>
public static class IVMask
{
    public enum IV_Mask
    {
        blackout = (int)IVFieldChecker.MaskType.MT_OTHER    // no course surface under the point
    }
}
