/// <summary>
/// Asynchronous resource loader held by IVManagers; nothing is loaded through it yet.
/// </summary>
public class IVResourceAsyncManager
{
    public void Init()
    {
        // NOP
    }
}
