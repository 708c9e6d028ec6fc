namespace Velsalio
{
    /// <summary>
    /// Camera behaviour of putting practice (IVPuttingSettings.CameraMode).
    /// </summary>
    public enum CameraMode
    {
        FIXED
    }
}
