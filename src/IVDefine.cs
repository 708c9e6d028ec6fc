/// <summary>
/// Layer numbers are used as given; OrderInLayer has equal values for Player and Monster.
/// </summary>
public class IVDefine
{    
    public enum Layer
    {
        Monster = 8,
        Ground = 9,
        Block = 10
    }

    public enum OrderInLayer
    {
        Player = 10,
        Monster = 10
    }

    public enum Scene
    {
        Unknown,
        Login,
        Lobby,
        Game
    }

    /// <summary>
    /// Max marks the count of sound kinds.
    /// </summary>
    public enum Sound
    {
        Bgm,
        Effect,
        Speech,
        Max,
    }

    public enum UIEvent
    {
        Click,
        Pressed,
        PointerDown,
        PointerUp
    }

    public enum MouseEvent
    {
        Press,
        PointerDown,
        PointerUp,
        Click,
    }
}
