/*
 * Declares the game's font, room style and room background theme enums; with no explicit values,
 * each member is numbered from zero in declaration order.
 */
namespace Melrivik.Helper
{
    /// <summary>
    /// Game Font Identifiers
    /// </summary>
    public enum Font
    {
        Main,
        Diag,
        Tas,
        Score
    }

    /// <summary>
    /// Room Style
    /// </summary>
    public enum RoomStyle
    {
        None,
        Castle,
        CastleHex,
        CastleFirst,
        CastleFirstHex,
        CastleAttic,
        CastleAtticHex,
        Caves,
        StairsDownLeft,
        StairsDownRight,
        Exit,
        Basement,
        BasementHex
    }

    /// <summary>
    /// Background Patterns
    /// </summary>
    public enum RoomTheme
    {
        /// <summary>
        /// Blank is 0, the default for an unassigned RoomTheme, and Blue through White follow as 1
        /// to 7.
        /// </summary>
        Blank,
        Blue,
        Red,
        Magenta,
        Green,
        Cyan,
        Yellow,
        White
    }
}
