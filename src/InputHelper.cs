using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Melrivik.Helper;
using System.Collections.Generic;

namespace Melrivik {
  /// <summary>
  /// A class constructed to handle player input that's evaluated rapidly in update loops.
  /// </summary>
  public class InputHelper {
    private KeyboardState _keyboardState;
    private GamePadState _gamePadState;
    private int _gamePadIndex = -1;
    private readonly InputControl[] _inputs;
    /// <summary>
    /// Holds boxed Keys and GamePadButtonType values side by side. Enum equality compares type as
    /// well as value, so a key and a button with the same number never match each other.
    /// </summary>
    private readonly List<object> _held = new List<object>();
    private float _stickSensitivity;
    private readonly List<Keys> _validKeys = new List<Keys> {
      Keys.D0,
      Keys.D1,
      Keys.D2,
      Keys.D3,
      Keys.D4,
      Keys.D5,
      Keys.D6,
      Keys.D7,
      Keys.D8,
      Keys.D9,
      Keys.NumPad0,
      Keys.NumPad1,
      Keys.NumPad2,
      Keys.NumPad3,
      Keys.NumPad4,
      Keys.NumPad5,
      Keys.NumPad6,
      Keys.NumPad7,
      Keys.NumPad8,
      Keys.NumPad9,
      Keys.A,
      Keys.B,
      Keys.C,
      Keys.D,
      Keys.E,
      Keys.F,
      Keys.G,
      Keys.H,
      Keys.I,
      Keys.J,
      Keys.K,
      Keys.L,
      Keys.M,
      Keys.N,
      Keys.O,
      Keys.P,
      Keys.Q,
      Keys.R,
      Keys.S,
      Keys.T,
      Keys.U,
      Keys.V,
      Keys.W,
      Keys.X,
      Keys.Y,
      Keys.Z,
      Keys.LeftAlt,
      Keys.LeftControl,
      Keys.LeftShift,
      Keys.RightAlt,
      Keys.RightControl,
      Keys.RightShift,
      Keys.Left,
      Keys.Right,
      Keys.Up,
      Keys.Down,
      Keys.Tab,
      Keys.Divide,
      Keys.Multiply,
      Keys.Subtract,
      Keys.Add,
      Keys.Decimal,
      Keys.Insert,
      Keys.Home,
      Keys.PageUp,
      Keys.PageDown,
      Keys.Delete,
      Keys.End,
      Keys.Space,
      Keys.Enter,
      Keys.Back,
      Keys.OemPipe,
      Keys.OemComma,
      Keys.OemPeriod,
      Keys.OemQuestion,
      Keys.OemSemicolon,
      Keys.OemTilde,
      Keys.OemOpenBrackets,
      Keys.OemCloseBrackets,
      Keys.OemQuotes,
      Keys.OemMinus,
      Keys.OemPlus,
      Keys.OemBackslash
    };

    /// <summary>
    /// Returns an array of all pressed keys on the keyboard
    /// </summary>
    public Keys[] PressedKeys {
      // Reflects the state captured by the last RefreshState call, not the live keyboard.
      get { return _keyboardState.GetPressedKeys(); }
    }

    /// <summary>
    /// Returns the list of current Held keys and buttons
    /// </summary>
    public List<object> Held {
      get { return _held; }
    }

    /// <summary>
    /// Constructor. Initializes inputs from configuration and searches for gamepads.
    /// </summary>
    public InputHelper() {
      // Runs once, so the gamepad chosen here is used for the helper's whole lifetime.
      _gamePadIndex = FindActiveGamePad();

      // CheckInput, SetKey and GetKeySetting index this array with (int)inputType, so each entry's
      // position must equal that InputType's numeric value. Inserting or reordering entries shifts
      // every binding after it.
      _inputs = new[] {
        new InputControl(InputType.None, Keys.None, GamePadButtonType.None),
        new InputControl(InputType.Start, Keys.None, GamePadButtonType.Start),
        new InputControl(InputType.Back, Keys.Escape, GamePadButtonType.Back),
        new InputControl(InputType.MenuBack, Keys.Escape, GamePadButtonType.B),
        new InputControl(InputType.Up, (Keys)ConfigHelper.KeyboardUp, GamePadButtonType.Up),
        new InputControl(InputType.Down, (Keys)ConfigHelper.KeyboardDown, GamePadButtonType.Down),
        new InputControl(InputType.Left, (Keys)ConfigHelper.KeyboardLeft, GamePadButtonType.Left),
        new InputControl(InputType.Right, (Keys)ConfigHelper.KeyboardRight, GamePadButtonType.Right),
        new InputControl(InputType.Fire, (Keys)ConfigHelper.KeyboardFire, GamePadButtonType.A),
        new InputControl(InputType.Collect, (Keys)ConfigHelper.KeyboardCollect, GamePadButtonType.X),
        new InputControl(InputType.Spacebar, Keys.Space, GamePadButtonType.None),
        new InputControl(InputType.Enter, Keys.Enter, GamePadButtonType.None),
        new InputControl(InputType.CursorUp, Keys.Up, GamePadButtonType.Up),
        new InputControl(InputType.CursorUp, Keys.Down, GamePadButtonType.Down),
        new InputControl(InputType.CursorUp, Keys.Left, GamePadButtonType.Left),
        new InputControl(InputType.CursorUp, Keys.Right, GamePadButtonType.Right),
        new InputControl(InputType.ShoulderLeft, Keys.Left, GamePadButtonType.ShoulderLeft),
        new InputControl(InputType.ShoulderRight, Keys.Right, GamePadButtonType.ShoulderRight)
      };
      RefreshSensitivity();
    }

    /// <summary>
    /// Refresh the internal sensitivity values from config file
    /// </summary>
    public void RefreshSensitivity() {
      switch (ConfigHelper.GamepadSensitivity) {
        case 1:
          _stickSensitivity = 0.8f;
          break;
        case 2:
          _stickSensitivity = 0.65f;
          break;
        case 3:
          _stickSensitivity = 0.5f;
          break;
        case 4:
          _stickSensitivity = 0.35f;
          break;
        case 5:
          _stickSensitivity = 0.2f;
          break;
      }
    }

    /// <summary>
    /// Refreshes keyboard state and gamepad state, if a valid gamepad exists.
    /// </summary>
    public void RefreshState() {
      _keyboardState = Keyboard.GetState();

      // With no pad found, _gamePadState keeps its default value and gamepad checks report nothing
      // pressed.
      if (_gamePadIndex > -1) {
        _gamePadState = GamePad.GetState(_gamePadIndex);
      }
    }

    /// <summary>
    /// Check if a key is currently pressed.
    /// </summary>
    /// <param name="key">The key to check</param>
    /// <returns>True if the key is down.</returns>
    public bool IsKeyDown(Keys key) {
      return _keyboardState.IsKeyDown(key);
    }

    /// <summary>
    /// Handles tracking of inputs currently held on keyboard or gamepad
    /// </summary>
    /// <param name="inputType">Input control to check.</param>
    /// <returns>True if control is pressed</returns>
    public bool CheckInput(InputType inputType) {
      return CheckInput(inputType, true);
    }

    /// <summary>
    /// Handles tracking of inputs currently held on keyboard or gamepad
    /// </summary>
    /// <param name="inputType">The control to check input with.</param>
    /// <param name="ignoreHeld">Whether the held state of the key/button should be ignored.</param>
    /// <returns>True if control is pressed</returns>
    public bool CheckInput(InputType inputType, bool ignoreHeld) {
      //Run all checks first so we can detect if a control is still being held down but another control is being pressed too
      var isDown = false;
      // The press is read before the held check so a release is noticed even while the control is
      // being suppressed.
      var isPressed = IsInputPressed(inputType, out var pressedControl);

      //if key is already held, and we're not supposed to ignore held keys, do nothing
      if ((_held.Contains(_inputs[(int)inputType].Key) || _held.Contains(_inputs[(int)inputType].Button)) && !ignoreHeld) {
        //do nothing. Basically, if the key is currently Held - we dont want it pressed again.
        //but need to check if it was released.
        if (!isPressed) {
          _held.Remove(_inputs[(int)inputType].Key);
          _held.Remove(_inputs[(int)inputType].Button);
        }
      }
      else {
        isDown = isPressed;

        if (pressedControl != null && !_held.Contains(pressedControl)) {
          _held.Add(pressedControl);
        }

        if (!isPressed) {
          _held.Remove(_inputs[(int)inputType].Key);
          _held.Remove(_inputs[(int)inputType].Button);
        }
      }

      return isDown;
    }

    /// <summary>
    /// Set the key for the given input.
    /// </summary>
    /// <param name="inputType">The InputType to set.</param>
    /// <param name="key">The key to set.</param>
    public void SetKey(InputType inputType, Keys key) {
      _inputs[(int)inputType].Key = key;
    }

    /// <summary>
    /// Retrieve the current key setting for a given input type.
    /// </summary>
    /// <param name="inputType">InputType enum</param>
    /// <returns>Keys value for the given inputType</returns>
    public Keys GetKeySetting(InputType inputType) {
      return _inputs[(int)inputType].Key;
    }

    /// <summary>
    /// Test if a key is assessed as accepted, or if we need to specify it somehow.
    /// </summary>
    /// <param name="key">The key to test.</param>
    /// <returns>Boolean</returns>
    public bool IsKeyValid(Keys key) {
      return _validKeys.Contains(key);
    }

    /// <summary>
    /// Returns a recognizable or textual description of a key
    /// </summary>
    /// <param name="key">The key to return a description of.</param>
    /// <returns>String representation of the key</returns>
    public string GetKeyDescription(Keys key) {
      var description = key.ToString();

      switch (key) {
        case Keys.D0:
          description = "0";
          break;
        case Keys.D1:
          description = "1";
          break;
        case Keys.D2:
          description = "2";
          break;
        case Keys.D3:
          description = "3";
          break;
        case Keys.D4:
          description = "4";
          break;
        case Keys.D5:
          description = "5";
          break;
        case Keys.D6:
          description = "6";
          break;
        case Keys.D7:
          description = "7";
          break;
        case Keys.D8:
          description = "8";
          break;
        case Keys.D9:
          description = "9";
          break;
        case Keys.NumPad0:
          description = "NP0";
          break;
        case Keys.NumPad1:
          description = "NP1";
          break;
        case Keys.NumPad2:
          description = "NP2";
          break;
        case Keys.NumPad3:
          description = "NP3";
          break;
        case Keys.NumPad4:
          description = "NP4";
          break;
        case Keys.NumPad5:
          description = "NP5";
          break;
        case Keys.NumPad6:
          description = "NP6";
          break;
        case Keys.NumPad7:
          description = "NP7";
          break;
        case Keys.NumPad8:
          description = "NP8";
          break;
        case Keys.NumPad9:
          description = "NP9";
          break;
        case Keys.LeftAlt:
          description = "LAlt";
          break;
        case Keys.LeftControl:
          description = "LCtrl";
          break;
        case Keys.LeftShift:
          description = "LShft";
          break;
        case Keys.RightAlt:
          description = "RAlt";
          break;
        case Keys.RightControl:
          description = "RCtrl";
          break;
        case Keys.RightShift:
          description = "RShft";
          break;
        case Keys.Divide:
          description = "Dvde";
          break;
        case Keys.Multiply:
          description = "Mult";
          break;
        case Keys.Subtract:
          description = "Sub";
          break;
        case Keys.Add:
          description = "Add";
          break;
        case Keys.Decimal:
          description = "Dec";
          break;
        case Keys.PageUp:
          description = "PgUp";
          break;
        case Keys.PageDown:
          description = "PgDn";
          break;
        case Keys.Delete:
          description = "Del";
          break;
        case Keys.OemPipe:
          description = "Pipe";
          break;
        case Keys.OemComma:
          description = ",";
          break;
        case Keys.OemPeriod:
          description = ".";
          break;
        case Keys.OemQuestion:
          description = "?";
          break;
        case Keys.OemSemicolon:
          description = ";";
          break;
        case Keys.OemTilde:
          description = "~";
          break;
        case Keys.OemOpenBrackets:
          description = "[";
          break;
        case Keys.OemCloseBrackets:
          description = "]";
          break;
        case Keys.OemQuotes:
          description = "\"";
          break;
        case Keys.OemMinus:
          description = "-";
          break;
        case Keys.OemPlus:
          description = "+";
          break;
        case Keys.OemBackslash:
          description = "\\";
          break;
        case Keys.Insert:
          description = "Inst";
          break;
        case Keys.Home:
          description = "Home";
          break;
      }

      return description;
    }

    private bool IsInputPressed(InputType inputType, out object pressedControl) {
      var isPressed = false;
      pressedControl = null;

      // Escape always counts for Back, even if Back's key has been rebound through SetKey.
      if (inputType == InputType.Back) {
        if (_keyboardState.IsKeyDown(Keys.Escape)) {
          isPressed = true;
          pressedControl = Keys.Escape;
        }
      }

      // The key is tested before the gamepad. When both are down, only the key is recorded as the
      // pressed control. Release clears both, so held tracking stays consistent.
      if (!isPressed) {
        if (_keyboardState.IsKeyDown(_inputs[(int)inputType].Key)) {
          isPressed = true;
          pressedControl = _inputs[(int)inputType].Key;
        }
        else if (IsGamepadButtonDown(_inputs[(int)inputType].Button)) {
          isPressed = true;
          pressedControl = _inputs[(int)inputType].Button;
        }
      }

      return isPressed;
    }

    /// <summary>
    /// Returns the first connected index from 0 to 3. The loop stops as soon as one is found.
    /// Returns -1 when none is connected.
    /// </summary>
    private int FindActiveGamePad() {
      var gamePadIndex = -1;

      for (var i = 0; i < 4 && gamePadIndex == -1; i++) {

        if (GamePad.GetState(i).IsConnected) {
          gamePadIndex = i;
        }
      }

      return gamePadIndex;
    }

    /// <summary>
    /// Returns the vertical value of the left thumbstick
    /// </summary>
    public string Test() {
      // Reads the state from the last RefreshState. Without a gamepad, this is the default zero
      // stick position.
      var thumbSticks = _gamePadState.ThumbSticks;
      var leftThumbStick = thumbSticks.Left;

      return leftThumbStick.Y.ToString();
    }

    /// <summary>
    /// Returns false for GamePadButtonType.None and for any type without a case.
    /// </summary>
    private bool IsGamepadButtonDown(GamePadButtonType button) {
      var isDown = false;

      if (_gamePadIndex > -1) {
        switch (button) {
          case GamePadButtonType.Back:
            isDown = _gamePadState.Buttons.Back == ButtonState.Pressed;
            break;
          case GamePadButtonType.Start:
            isDown = _gamePadState.Buttons.Start == ButtonState.Pressed;
            break;
          // Each direction counts from either the D-pad or the left stick beyond the current
          // sensitivity threshold.
          case GamePadButtonType.Up:
            isDown = _gamePadState.DPad.Up == ButtonState.Pressed || _gamePadState.ThumbSticks.Left.Y > _stickSensitivity;
            break;
          case GamePadButtonType.Down:
            // Down and Left use the negated threshold, so the deadzone stays symmetric around
            // centre.
            isDown = _gamePadState.DPad.Down == ButtonState.Pressed || _gamePadState.ThumbSticks.Left.Y < -_stickSensitivity;
            break;
          case GamePadButtonType.Left:
            isDown = _gamePadState.DPad.Left == ButtonState.Pressed || _gamePadState.ThumbSticks.Left.X < -_stickSensitivity;
            break;
          case GamePadButtonType.Right:
            isDown = _gamePadState.DPad.Right == ButtonState.Pressed || _gamePadState.ThumbSticks.Left.X > _stickSensitivity;
            break;
          case GamePadButtonType.A:
            isDown = _gamePadState.Buttons.A == ButtonState.Pressed;
            break;
          case GamePadButtonType.B:
            isDown = _gamePadState.Buttons.B == ButtonState.Pressed;
            break;
          case GamePadButtonType.X:
            isDown = _gamePadState.Buttons.X == ButtonState.Pressed;
            break;
          case GamePadButtonType.Y:
            isDown = _gamePadState.Buttons.Y == ButtonState.Pressed;
            break;
          case GamePadButtonType.ShoulderLeft:
            isDown = _gamePadState.Buttons.LeftShoulder == ButtonState.Pressed;
            break;
          case GamePadButtonType.ShoulderRight:
            isDown = _gamePadState.Buttons.RightShoulder == ButtonState.Pressed;
            break;
        }
      }

      return isDown;
    }

    /// <summary>
    /// Lists the buttons down in the last refreshed state, in a fixed order. It is empty when no
    /// gamepad was found.
    /// </summary>
    private List<GamePadButtonType> GetPressedButtons() {
      var pressedButtons = new List<GamePadButtonType>();

      if (IsGamepadButtonDown(GamePadButtonType.Start)) {
        pressedButtons.Add(GamePadButtonType.Start);
      }
      if (IsGamepadButtonDown(GamePadButtonType.Back)) {
        pressedButtons.Add(GamePadButtonType.Back);
      }
      if (IsGamepadButtonDown(GamePadButtonType.Up)) {
        pressedButtons.Add(GamePadButtonType.Up);
      }
      if (IsGamepadButtonDown(GamePadButtonType.Down)) {
        pressedButtons.Add(GamePadButtonType.Down);
      }
      if (IsGamepadButtonDown(GamePadButtonType.Left)) {
        pressedButtons.Add(GamePadButtonType.Left);
      }
      if (IsGamepadButtonDown(GamePadButtonType.Right)) {
        pressedButtons.Add(GamePadButtonType.Right);
      }
      if (IsGamepadButtonDown(GamePadButtonType.A)) {
        pressedButtons.Add(GamePadButtonType.A);
      }
      if (IsGamepadButtonDown(GamePadButtonType.B)) {
        pressedButtons.Add(GamePadButtonType.B);
      }
      if (IsGamepadButtonDown(GamePadButtonType.X)) {
        pressedButtons.Add(GamePadButtonType.X);
      }
      if (IsGamepadButtonDown(GamePadButtonType.Y)) {
        pressedButtons.Add(GamePadButtonType.Y);
      }
      if (IsGamepadButtonDown(GamePadButtonType.ShoulderLeft)) {
        pressedButtons.Add(GamePadButtonType.ShoulderLeft);
      }
      if (IsGamepadButtonDown(GamePadButtonType.ShoulderRight)) {
        pressedButtons.Add(GamePadButtonType.ShoulderRight);
      }

      return pressedButtons;
    }
  }
}
