namespace Velsalio
{
    /// <summary>
    /// Side of the green used by putting practice (IVPuttingSettings.CourseType); the course item sets FRONT or
    /// BACK and the cup is placed in front of or behind the pivot.
    /// </summary>
    public enum CourseType
    {
        FRONT,
        BACK
    }
}
