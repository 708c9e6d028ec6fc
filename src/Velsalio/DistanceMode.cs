namespace Velsalio
{
    /// <summary>
    /// Putting distance mode; the setting Distance_Mode__pt stores 0 for RANDOM and 1 for FIXED.
    /// </summary>
    public enum DistanceMode
    {
        RANDOM = 0,
        FIXED = 1,
        NONE = 2
    }
}
