/// <summary>
/// Which practice mode a data mode scene belongs to (IVDataModeSystem._kind).
/// </summary>
public enum DataModeKind
{
    DrivingRange,
    NearPin
}
