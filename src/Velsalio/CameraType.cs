namespace Velsalio
{
    /// <summary>
    /// Camera of putting practice (IVPuttingSettings.CameraType).
    /// </summary>
    public enum CameraType
    {
        REGULAR
    }
}
