using System.ComponentModel;

namespace Core.Arch.Enums
{
    public enum ActorType
    {
        Player, Spycatcher
    }
    public enum Anchors
    {
        TL, TC, TR,
        ML, MC, MR,
        BL, BC, BR
    }
    public enum AudioSourceType
    {
    	/// <summary>
    	/// Values double as indexes into AudioManager's mixer group array and must stay 0 to 3.
    	/// </summary>
    	Master = 0,
    	Music = 1,
    	Foley = 2,
    	UIEffect = 3
    }
    public enum ControllerStates
    {
        Closed,
        Closing,
        OpeningRequested,
        Opening,
        Open,
        Busy
    }

    public enum GameStoryType
    {
        A, B, C, D
    }

    public enum KeybindingType
    {
        Map,
        Continue,
        Return,
        Pause,
        StampRight,
        StampLeft,
        SelectStamp
    }
    /// <summary>
    /// How the map treats route choice at the current point.
    /// </summary>
    public enum MapStates
    {
        NoRoutes, 
        RoutesAvailable, 
        RoutesRequired,
    }
    public enum MemoryZone
    {
        Zone0 = 0, Zone1 =1, Zone2 = 2, Zone3 =3
    }
    public enum ScenarioLayer
    {
        Background,
        Midground,
        PlayerImage,
        Foreground
    }
    public enum ScenarioMovementType
    {
        [Description("Static")]
        Static,
        [Description("Moving")]
        Moving
    }
    public enum ScenarioType
    {
        [Description("Town")]
        Town = 1,
        Mountain = 2
    }
    public enum StampTypes
    {
        Blank,
        Aloof, Charismatic, Dramatic, Forceful, Goat, Honorable, Mauser, Sly,
        King, Queen, Knight, Pawn, Rook, Bishop, Time_Passes_In_A_Balloon, 
        AloofB, CharismaticB, DramaticB, ForcefulB, Dog, HonorableB, SlyB, 
        Inside_Line, Outside_Line, Burning_Tyre, Briefcase,
        /// <summary>
        /// Count stays last so it equals the number of stamp kinds.
        /// </summary>
        Count
    }

    public enum TappableStateType
    {
        NotAvailable,
        Ready,
        Tapped
    }

    /// <summary>
    /// Value 1 is unused; stored numbers rely on these explicit values.
    /// </summary>
    public enum Was
    {
        /// <summary> The element was generated successfully </summary>
        Success = 0,
        /// <summary> Failed at the conditions of the gamestate, but conditions can change </summary>
        MatchFault = 2,
        /// <summary> Element was deemed a success, but its owner/parent failed </summary>
        ParentFault = 3,
        /// <summary> The element has failed on geography and can't pass to another route </summary>
        RouteFault = 4
    }
}
