using System;
using System.Collections.Generic;
using Melrivik.Helper;
using Melrivik.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Melrivik.Modules
{
	public partial class GameLoop : ModuleBase
	{
		#region Constants

		/// <summary>
		/// The popup rests at 25 once fully in; it starts at -230, and sliding out ends at -230 or
		/// further.
		/// </summary>
		private const int POPUP_SETTLED_POSITION = 25;
		private const int POPUP_HIDDEN_POSITION = -230;
		private const int MESSAGE_HIDDEN_POSITION = 274;
		private const int BOSS_MODE_VIEW_HEIGHT = 224;

		#endregion

		#region Popup and message details

		private readonly List<Message> _messages = new List<Message>();
		private bool _mapKeyHeld;
		private bool _bossKeyHeld;

		#endregion

		#region Popups

		/// <summary>
		/// Opens and closes the popups (pause, map, boss mode), runs the one that is up and slides it in and out.
		/// Play stands still while a popup is up.
		/// </summary>
		private ModuleAction UpdatePopup()
		{
			var result = ModuleAction.Continue;
			var input = GameHelper.Input;
			// The keys are compared with last frame's state so a popup toggles only on the frame a
			// key goes down; otherwise a held key would flip it every frame.
			var mapKey = input.IsKeyDown(Keys.M) || input.IsKeyDown(Keys.Tab);
			var bossKey = input.IsKeyDown(Keys.F12);
			// Only one popup can be up at a time, and a new one opens only in Normal or Landed
			// play, never while dying, falling or changing room.
			var canOpen = _popup == PopupMode.None && (_state == GameLoopState.Normal || _state == GameLoopState.Landed);

			// The order sets priority: boss key over map key over pause. A popup that is up can
			// only be closed by its own key.
			if (bossKey && !_bossKeyHeld && (canOpen || _popup == PopupMode.Boss))
				ToggleBossMode();
			else if (mapKey && !_mapKeyHeld && (canOpen || _popup == PopupMode.Map))
				TogglePopup(PopupMode.Map);
			else if (canOpen && (input.CheckInput(InputType.Back, false) || input.CheckInput(InputType.Start, false)))
				TogglePopup(PopupMode.Pause);
			else if (_popup == PopupMode.Pause && _popupSettled && _popupSpeed == 0)
				result = UpdatePause();
			else if (_popup == PopupMode.Boss)
				UpdateBossMode();

			// These are saved after the checks so the next frame sees this frame's keys as held.
			_mapKeyHeld = mapKey;
			_bossKeyHeld = bossKey;

			// Boss mode never slides; it covers the screen at once.
			if (_popup == PopupMode.Pause || _popup == PopupMode.Map)
				SlidePopup();

			return result;
		}

		/// <summary>
		/// Opens a popup, or starts it sliding out.
		/// </summary>
		private void TogglePopup(PopupMode popup)
		{
			// Asking for the popup that is already up starts it sliding out. SlidePopup clears
			// _popup and _freeze once it is hidden.
			if (_popup == popup)
			{
				_popupSettled = false;
				return;
			}

			_popup = popup;
			_popupPosition = POPUP_HIDDEN_POSITION;
			_popupSpeed = 30;
			// _popupSettled is true while the popup is sliding in or shown, and false while it
			// slides out.
			_popupSettled = true;
			_popupCursor = 0;
			_quitOption = -1;
			_popupBorderEffectCounter = -1;
			_freeze = true;
			_freezeAdvance = true;

			if (popup == PopupMode.Map)
			{
				var room = MapManager.GetMiniMapRectangle(MapManager.CurrentRoom);
				// The marker is centred on the current room's mini-map cell. A cell centred at
				// (100, 60) with an 8x8 marker puts it at (96, 56).
				_mapMarkerPosition = new Vector2(room.Center.X - MapMarker.Width / 2, room.Center.Y - MapMarker.Height / 2);
			}
		}

		/// <summary>
		/// Slides the popup in, easing to a stop, or out; once out, play goes on.
		/// </summary>
		private void SlidePopup()
		{
			if (_popupSettled && _popupSpeed > 0)
			{
				_popupPosition = Math.Min(POPUP_SETTLED_POSITION, _popupPosition + _popupSpeed);
				// Easing: from -230 at speed 30 it moves to -200, then speed 27 takes it to -173,
				// and so on. Speed never falls below 4 until the popup lands on 25, where speed 0
				// lets UpdatePause run.
				_popupSpeed = _popupPosition == POPUP_SETTLED_POSITION ? 0 : Math.Max(4, _popupSpeed * 0.9f);
			}
			else if (!_popupSettled)
			{
				// Sliding out at 24 per frame takes 11 frames from 25: 25 - 264 = -239, which is
				// past -230.
				_popupPosition -= 24;

				if (_popupPosition <= POPUP_HIDDEN_POSITION)
				{
					_popup = PopupMode.None;
					_freeze = false;
				}
			}
		}

		/// <summary>
		/// The pause popup: Continue, Effects and Music (Left and Right change the volume by 10) and Quit, which asks first.
		/// </summary>
		private ModuleAction UpdatePause()
		{
			var input = GameHelper.Input;
			var choose = input.CheckInput(InputType.Fire, false) || input.CheckInput(InputType.Spacebar, false) || input.CheckInput(InputType.Enter, false);
			var left = input.CheckInput(InputType.CursorLeft, false);
			var right = input.CheckInput(InputType.CursorRight, false);

			// While the quit question is up (_quitOption 0 or 1) it takes all pause input. Answer
			// 0 cancels and 1 quits.
			if (_quitOption > -1)
			{
				if (left || right)
				{
					// Left and Right swap the answer between 0 and 1.
					_quitOption = 1 - _quitOption;
					SoundManager.PlaySound(SoundManager.SFX.Step1);
				}
				else if (input.CheckInput(InputType.Back, false) || input.CheckInput(InputType.MenuBack, false) || (choose && _quitOption == 0))
				{
					_quitOption = -1;
					SoundManager.PlaySound(SoundManager.SFX.Chirp);
				}
				else if (choose)
				{
					SoundManager.PlaySound(SoundManager.SFX.Chirp);
					TargetModule = Modules.MainMenu;
					return ModuleAction.Goto;
				}

				return ModuleAction.Continue;
			}

			if (input.CheckInput(InputType.CursorUp, false))
			{
				// Adding 3 modulo 4 steps back with wrap-around, so 0 goes to 3.
				_popupCursor = (_popupCursor + 3) % 4;
				SoundManager.PlaySound(SoundManager.SFX.Step1);
			}
			else if (input.CheckInput(InputType.CursorDown, false))
			{
				_popupCursor = (_popupCursor + 1) % 4;
				SoundManager.PlaySound(SoundManager.SFX.Step1);
			}
			else if ((left || right) && _popupCursor == 1)
			{
				SoundManager.SoundVolume += left ? -10 : 10;
				SoundManager.PlaySound(SoundManager.SFX.Step1);
			}
			else if ((left || right) && _popupCursor == 2)
			{
				MusicManager.MusicVolume += left ? -10 : 10;
			}
			else if (input.CheckInput(InputType.Back, false) || input.CheckInput(InputType.MenuBack, false) || (choose && _popupCursor == 0))
			{
				SoundManager.PlaySound(SoundManager.SFX.Chirp);
				// TogglePopup on the open pause popup starts the slide-out; play resumes when it
				// is hidden.
				TogglePopup(PopupMode.Pause);
			}
			else if (choose && _popupCursor == 3)
			{
				SoundManager.PlaySound(SoundManager.SFX.Chirp);
				// The question opens on answer 0, so pressing choose again does not quit at once.
				_quitOption = 0;
			}

			return ModuleAction.Continue;
		}

		/// <summary>
		/// Boss mode covers the game at once with something that looks like work, and the same key gives it back
		/// where it was.
		/// </summary>
		private void ToggleBossMode()
		{
			if (_popup == PopupMode.Boss)
			{
				_popup = PopupMode.None;
				_freeze = false;
				// This pairs with the MediaPlayer.Pause in the opening branch below.
				MediaPlayer.Resume();
				return;
			}

			_popup = PopupMode.Boss;
			_bossModeCounter = 0;
			_bossModeKeyRepeat = 0;
			_freeze = true;
			_freezeAdvance = true;
			MediaPlayer.Pause();
		}

		/// <summary>
		/// The code on the boss mode screen scrolls with the cursor keys.
		/// </summary>
		private void UpdateBossMode()
		{
			_bossModeCounter++;

			// Down wins when both keys are held.
			var step = GameHelper.Input.IsKeyDown(Keys.Down) ? 12 : GameHelper.Input.IsKeyDown(Keys.Up) ? -12 : 0;

			if (step == 0)
			{
				_bossModeKeyRepeat = 0;
				return;
			}

			// A press moves at once, then a held key moves again every 7th frame (6 frames
			// skipped), 12 pixels each time.
			if (_bossModeKeyRepeat > 0)
			{
				_bossModeKeyRepeat--;
				return;
			}

			_bossModeKeyRepeat = 6;
			// Keeps the 224-high view inside the code image: the cursor stays within
			// 0..Height-224.
			_bossModeCursor = Math.Clamp(_bossModeCursor + step, 0, GraphicsManager.BossModeCode.Height - BOSS_MODE_VIEW_HEIGHT);
		}

		#endregion

		#region Messages

		/// <summary>
		/// Queues a message for the banner.
		/// </summary>
		private void ShowMessage(string text, int duration = 120, int delay = 0)
		{
			_messages.Add(new Message { Text = text, Duration = duration, Delay = delay });
		}

		/// <summary>
		/// Shows the next message, once its delay is over and the banner is free.
		/// </summary>
		private void UpdateMessages()
		{
			_messages.RemoveAll(message => message.Displayed);

			// The banner is busy while _messageTimer is above 0, so a message's delay only starts
			// counting once it is first in the queue and the previous message is over.
			if (_messages.Count == 0 || _messageTimer > 0)
				return;

			var next = _messages[0];

			if (next.Delay > 0)
			{
				// Counts down on the queued item itself. This only carries over between frames
				// while Message is a class.
				next.Delay--;
				return;
			}

			// Marked now and removed from the queue at the start of the next call.
			next.Displayed = true;
			_message = next.Text;
			_messageTimer = next.Duration;
			_messageWidth = (int)GraphicsManager.MeasureString(Font.Main, _message).X + 12;
			_messageRectangle1 = new Rectangle(0, 0, 12, GraphicsManager.Message.Height);
			// The banner is the 12-pixel left cap plus the right end of the texture, cut to the
			// text's width plus 12.
			_messageRectangle2 = new Rectangle(GraphicsManager.Message.Width - _messageWidth, 0, _messageWidth, GraphicsManager.Message.Height);
			// Centred on x 240. Text 100 wide gives _messageWidth 112, so the banner starts at 240
			// - (12 + 112) / 2 = 178.
			_messagePositionX = 240 - (_messageRectangle1.Width + _messageWidth) / 2;
			_messagePositionY = MESSAGE_HIDDEN_POSITION;
			_messageWobble = 0;
		}

		#endregion
	}
}
