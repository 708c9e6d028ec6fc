namespace Velsalio
{
    // camera of putting practice (IVPuttingSettings.CameraType)
    public enum CameraType
    {
        REGULAR
    }
}
