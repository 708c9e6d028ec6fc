namespace Velsalio
{
    // putting distance mode; the setting Distance_Mode__pt stores 0 for RANDOM and 1 for FIXED
    public enum DistanceMode
    {
        RANDOM = 0,
        FIXED = 1,
        NONE = 2
    }
}
