/// <summary>
/// Surface kinds that IVSpotFinder compares with IVFieldChecker.GetFieldMask values, so each is the
/// IVFieldChecker.MaskType it stands for. Masks up to Grass_Intermediate are grass.
/// </summary>
public enum GolfCourseFieldType
{
    FAIRWAY = (int)IVFieldChecker.MaskType.MT_FAIRWAY,
    ROUGH = (int)IVFieldChecker.MaskType.MT_ROUGH,
    Grass_Intermediate = (int)IVFieldChecker.MaskType.MT_ROUGH_HEAVY,
    BUNKER = (int)IVFieldChecker.MaskType.MT_BUNKER,
    OutOfRange = (int)IVFieldChecker.MaskType.MT_OTHER,     // no course surface under the point
    BLOCKED = (int)IVFieldChecker.MaskType.MT_OB
}
