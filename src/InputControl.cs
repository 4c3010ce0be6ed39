/*
 * Holds one action's binding: its input type, plus a keyboard key and a gamepad button, either of
 * which can trigger it.
 */
using Microsoft.Xna.Framework.Input;

namespace Melrivik
{
    public class InputControl
    {
        public InputType Type { get; set; }
        public Keys Key { get; set; }
        public GamePadButtonType Button { get; set; }
        public InputControl(InputType type, Keys key, GamePadButtonType button)
        {
            Type = type;
            Key = key;
            Button = button;
        }
    }
}
