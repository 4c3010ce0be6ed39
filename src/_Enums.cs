/*
 * Declares enums for control rotation, gamepad buttons and input types, each numbered implicitly
 * from zero.
 */
namespace Melrivik
{
    /// <summary>
    /// Control Rotation
    /// </summary>
    public enum ControlRotation
    {
        /// <summary>
        /// The underlying values are positions, not degrees: Rotate45 is 1 and Rotate90 is 2.
        /// </summary>
        Rotate0,
        Rotate45,
        Rotate90
    }

    /// <summary>
    /// Button Types
    /// </summary>
    public enum GamePadButtonType
    {
        None,
        Start,
        Back,
        Up,
        Down,
        Left,
        Right,
        A,
        B,
        X,
        Y,
        ShoulderLeft,
        ShoulderRight
    }

    /// <summary>
    /// What Type of Input
    /// </summary>
    public enum InputType
    {
        None,
        Start,
        Back,
        /// <summary>
        /// MenuBack has no matching GamePadButtonType, so shared names differ in value from here
        /// on: Up is 3 as a button but 4 as an input.
        /// </summary>
        MenuBack,
        Up,
        Down,
        Left,
        Right,
        Fire,
        Collect,
        Spacebar,
        Enter,
        CursorUp,
        CursorDown,
        CursorLeft,
        CursorRight,
        ShoulderLeft,
        ShoulderRight
    }
}
