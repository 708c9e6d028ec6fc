namespace BLEClient
{
    /// <summary>
    /// The "type" argument of the native service-discovered callback.
    /// </summary>
    public enum ServiceDiscoveredType
    {
        Service = 0,
        Characteristic = 1
    }
}
