/// <summary>
/// Groups game-wide constants: physics layer numbers, surface mask values taken from
/// IV_Ball_Physics.MaskType, sort orders, and small enums for scenes, sound channels and UI or
/// mouse events. None of it holds state; the values only mean something to the code that compares
/// against them.
/// </summary>
public class IVDefine
{    
    public static class Layer
    {
        public const int Monster = 8;
        public const int Ground = 9;
        public const int Block = 10;

        // Field masks that IVSoundHelper.PlayCollisionSound switches on: the IV_Ball_Physics.MaskType
        // value of the surface the ball hit.
        public const int Fairway_Mask = (int)IV_Ball_Physics.MaskType.MT_FAIRWAY;
        public const int Ingreen_Hole_Mask = (int)IV_Ball_Physics.MaskType.MT_GREEN;
        public const int Rough_Mask = (int)IV_Ball_Physics.MaskType.MT_ROUGH;
        public const int RoughBottom_Mask = (int)IV_Ball_Physics.MaskType.MT_ROUGH_HEAVY;
        public const int Bunker_Mask = (int)IV_Ball_Physics.MaskType.MT_BUNKER;
        public const int DREdge_Mask = (int)IV_Ball_Physics.MaskType.MT_OTHER;        // range edges, nets, no surface
        public const int Rock_Mask = (int)IV_Ball_Physics.MaskType.MT_ROCK;
        public const int OB_Mask = (int)IV_Ball_Physics.MaskType.MT_WATER;            // water, out of play
        public const int Tree_Mask = (int)IV_Ball_Physics.MaskType.MT_TREE;
        public const int Tree_Falling_Mask = (int)IV_Ball_Physics.MaskType.MT_LEAF;
        public const int Cart_Road_Mask = (int)IV_Ball_Physics.MaskType.MT_ROAD;
        public const int Pillar_Mask = (int)IV_Ball_Physics.MaskType.MT_STRUCTURE;
        public const int Deco_Mask = (int)IV_Ball_Physics.MaskType.MT_HOLEFLAG;
    }

    /// <summary>
    /// Player and Monster share the value 10, so they compare equal, and converting 10 back to a
    /// name yields only one of them.
    /// </summary>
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
    /// MaxCount marks the count of sound kinds.
    /// </summary>
    public enum Sound
    {
        Bgm,
        Effect,
        Speech,
        /// <summary>
        /// MaxCount is 3, the number of members before it.
        /// </summary>
        MaxCount,
    }

    public enum UIEvent
    {
        Click,
        Pressed,
        PointerDown,
        PointerUp
    }

    /// <summary>
    /// MouseEvent orders its members differently from UIEvent (Click is 0 in UIEvent and 3 here),
    /// so casting a value between the two enums changes its meaning.
    /// </summary>
    public enum MouseEvent
    {
        Press,
        PointerDown,
        PointerUp,
        Click,
    }
}
