namespace Velsalio
{
    // camera behaviour of putting practice (IVPuttingSettings.CameraMode)
    public enum CameraMode
    {
        FIXED
    }
}
