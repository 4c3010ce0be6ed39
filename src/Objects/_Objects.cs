namespace Melrivik.Objects
{
    /// <summary>
    /// Actor States
    /// </summary>
    public enum ActorState
    {
        NotSet,
        Disabled,
        Chasing,
        FollowDelay,
        Standing,
        Spawning,
        ReturnToGuardPoint,
        Dead,
        WalkPattern1,
        WalkPattern2,
        Escaping,
        Escaped
    }

    /// <summary>
    /// Actor Types
    /// </summary>
    public enum ActorType
    {
        /// <summary>
        /// Numbering starts at 1, so the zero default of an ActorType field matches no named
        /// member.
        /// </summary>
        GrimReaper = 1,
        Devil,
        Frankenstein,
        Ghost,
        Quasimodo,
        Melrivik,
        Knight,
        Princess,
        Witch,
        Serf
    }

    /// <summary>
    /// Door Themes
    /// </summary>
    public enum DoorStyle
    {
        /// <summary>
        /// Starts at 1 like ActorType; a zero DoorStyle names no member.
        /// </summary>
        Castle = 1,
        Caverns,
        Basement,
        Attic,
        Shortcut,
        CastleFirst,
        CastleFirstMaze
    }

    /// <summary>
    /// Gate Status
    /// </summary>
    public enum GateStatus
    {
        /// <summary>
        /// Starts at 1; Open is 1 and Closing 4, and zero is unnamed.
        /// </summary>
        Open = 1,
        Opening,
        Closed,
        Closing
    }


    /// <summary>
    /// Gate Types
    /// </summary>
    public enum GateType
    {
        White = 1,
        Red,
        Green,
        Cyan,
        Yellow,
        Main
    }

    /// <summary>
    /// Map Entity Physics
    /// </summary>
    public enum MapEntityPhysics
    {
        Default,
        Enabled,
        Disabled
    }
}
