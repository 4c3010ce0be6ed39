/*
 * Declares enums for the game loop's state, the popup being shown and the kind of special object.
 * Members are implicitly numbered from zero, so the first one is each enum's default.
 */
namespace Melrivik.Modules
{
    /// <summary>
    /// Game Loop State
    /// </summary>
    public enum GameLoopState
    {
        Normal,
        Generating,
        Falling,
        ChangingRoom,
        Landed,
        AtTheEnd,
        LivesGone,
        Dying
    }

    /// <summary>
    /// Popup Mode
    /// </summary>
    public enum PopupMode
    {
        None,
        Pause,
        Map,
        Boss
    }

    /// <summary>
    /// Special Objects
    /// </summary>
    public enum SpecialObject
    {
        /// <summary>
        /// NotSet is 0, so an unassigned SpecialObject reads as NotSet rather than as a real
        /// object.
        /// </summary>
        NotSet,
        ShortcutClock,
        ShortcutMirror,
        ShortcutBookcase,
        ShortcutBarrel,
        ActorGrimReaper,
        ActorDevil,
        ActorGhost,
        ActorFrankenstein,
        ActorQuasimodo,
        PentagramPillar,
        Fire
    }
}
