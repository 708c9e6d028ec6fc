namespace IVWebnAPI.Enums
{
    /// <summary>
    /// Values of the Distance_unit game setting: 0 = m, 1 = yd.
    /// </summary>
    public enum Distance_Unit
    {
        METER = 0,
        YARD = 1
    }
}
