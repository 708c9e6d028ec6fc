namespace BLEClient
{
    // the "type" argument of the native service-discovered callback
    public enum ServiceDiscoveredType
    {
        Service = 0,
        Characteristic = 1
    }
}
