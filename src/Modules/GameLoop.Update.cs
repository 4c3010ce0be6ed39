/*
 * Runs the game screen one update at a time: Update refreshes input, lets a popup take over, then
 * dispatches on _state to the helpers here and in the rest of the class. Rooms change through
 * shared state: CheckDoors and CheckTrapDoor call LeaveRoom and MapManager.SetCurrentRoom, set
 * _destinationDoorIndex, _state and _stateCounter, and later updates count _stateCounter down
 * before the next state. The HUD fields are filled in during updates and read when drawing; the
 * actors live as long as the GameLoop itself.
 */
using System;
using System.Collections.Generic;
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Objects;
using Melrivik.Physics2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Melrivik.Modules
{
	public partial class GameLoop : ModuleBase
	{
		#region Constants

		private const int WALK_SOUND_DELAY = 16;
		private const int FALL_TIME = 120;
		private const int ENDING_TIME = 360;

		#endregion

		#region HUD details

		private Color _borderColour = Color.White;
		private int _vineColour = 4;
		private int _hudFrameOffset;
		private int _hudLeftPos;
		private int _hudRightPos = 330;
		private string _timeString = string.Empty;
		private float _roomFade;
		private int _lives = 3;
		private Color _healthSkeletonColour = Color.Transparent;
		private Color _invincibilityColour = Color.White;
		private Vector2 _mapMarkerPosition;
		private Vector2 _grimReaperMapMarkerPosition;
		private string _timeTaken = string.Empty;
		private int _roomsVisited;
		private int _quitOption = -1;
		private string _message = string.Empty;
		private int _messageWobble;
		/// <summary>
		/// -1 matches no room level, so the first BuildRoom always starts a level's music.
		/// </summary>
		private int _musicLevel = -1;

		#endregion

		#region Room details

		private GateList _gates;

		#endregion

		#region Pocket details

		private readonly int[] _pocketOffsets = { -24, -12, -18, -9, -12, -6, -6, -3, 0, 0 };
		private readonly int[] _pocketOffsetsShadow = { -24, -12, -18, -9, -12, -6, -6, -3, 0, 0 };
		private int _mainKeyFrameDir = 1;
		private int _skeletonKeyLevel = 3;
		private int _lightningUsage = USAGE_LEVEL * 3 - 1;
		private int _hourglassUsage = USAGE_LEVEL * 3 - 1;
		private readonly List<string> _bulletTypesAvailable = new List<string>();

		#endregion

		#region Actors

		/// <summary>
		/// ProcessDoorHit sets _grimReaper's FollowDoorX and FollowDoorY to where the player comes
		/// in.
		/// </summary>
		private readonly Actor _grimReaper = new Actor("GrimReaper", ActorType.GrimReaper);
		private readonly Actor _devil = new Actor("Devil", ActorType.Devil);
		private readonly Actor _ghost = new Actor("Ghost", ActorType.Ghost);
		private readonly Actor _frankenstein = new Actor("Frankenstein", ActorType.Frankenstein);
		private readonly Actor _quasimodo = new Actor("Quasimodo", ActorType.Quasimodo);
		private readonly Actor _melrivik = new Actor("Melrivik", ActorType.Melrivik);
		private readonly Actor _knight = new Actor("Knight", ActorType.Knight);
		private readonly Actor _princess = new Actor("Princess", ActorType.Princess);
		private readonly Actor _witch = new Actor("Witch", ActorType.Witch);
		private readonly Actor _serf = new Actor("Serf", ActorType.Serf);

		#endregion

		#region Update

		public override ModuleAction Update(GameTime gameTime)
		{
			GameHelper.Input.RefreshState();

			// The popup gets each update first; if it returns anything but Continue, or the game
			// is frozen, nothing below runs this update, not even the HUD or the scene.
			var result = UpdatePopup();

			if (_freeze || result != ModuleAction.Continue)
				return result;

			switch (_state)
			{
				// The player is shown once the counter, set above 120 on entering this state, has
				// counted down to 120.
				case GameLoopState.Generating:
					// The screen tears open, then the player appears
					_stateCounter--;

					if (_stateCounter == 120)
					{
						_player.IsoObject.Visible = true;
						_state = GameLoopState.Normal;
					}

					break;

				// Order matters: input accelerates the body before UpdateRoom steps the physics,
				// and combat runs on the moved positions.
				case GameLoopState.Normal:
					UpdateTime(gameTime);
					UpdatePlayer();
					UpdateRoom();
					UpdateObjects();
					UpdateCombat();

					// Once combat has started dying, the trap door and the doors are not checked,
					// so the player can't leave the room while dying.
					if (_state == GameLoopState.Dying)
						break;

					CheckTrapDoor();
					CheckDoors();
					break;

				case GameLoopState.AtTheEnd:
					result = UpdateEnding();
					break;

				case GameLoopState.Dying:
					UpdateDying();
					break;

				case GameLoopState.LivesGone:
					result = UpdateLivesGone();
					break;

				// CheckDoors has already saved the old room and switched MapManager to the new
				// one, so ProcessDoorHit builds the destination room six updates later.
				case GameLoopState.ChangingRoom:
					_stateCounter--;

					if (_stateCounter == 0)
					{
						ProcessDoorHit(_destinationDoorIndex);
						_state = GameLoopState.Normal;
					}

					break;

				case GameLoopState.Falling:
					UpdateTime(gameTime);
					UpdateFall();
					break;

				// For 20 updates after a fall the room runs but UpdatePlayer doesn't, so input
				// can't move the player yet.
				case GameLoopState.Landed:
					UpdateTime(gameTime);
					UpdateRoom();
					_stateCounter--;

					if (_stateCounter == 0)
						_state = GameLoopState.Normal;

					break;
			}

			UpdateMessages();
			UpdateHUD();
			IsoEngine.Scene.Update();

			return result;
		}

		/// <summary>
		/// The play time and its display.
		/// </summary>
		private void UpdateTime(GameTime gameTime)
		{
			GameHelper.GameTimerMilliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;
			_roomTime += gameTime.ElapsedGameTime.TotalMilliseconds;

			// TotalMinutes keeps counting past the hour: 4,503,000 ms gives "75:03" here and "01h
			// 15m 03s" below.
			var time = TimeSpan.FromMilliseconds(GameHelper.GameTimerMilliseconds);
			_timeString = $"{(int)time.TotalMinutes:00}:{time.Seconds:00}";
			_timeTaken = $"{(int)time.TotalHours:00}h {time.Minutes:00}m {time.Seconds:00}s";
		}

		/// <summary>
		/// Moves the player with the direction inputs: Up is up the screen (north), Left is west, and so on.
		/// </summary>
		private void UpdatePlayer()
		{
			var input = GameHelper.Input;
			var direction = Vector2.Zero;

			// Each input adds its own axis pair and opposite inputs cancel: Up with Down gives
			// zero and falls to the idle branch below.
			if (input.CheckInput(InputType.Up))
				direction += new Vector2(1, 1);

			if (input.CheckInput(InputType.Down))
				direction += new Vector2(-1, -1);

			if (input.CheckInput(InputType.Left))
				direction += new Vector2(1, -1);

			if (input.CheckInput(InputType.Right))
				direction += new Vector2(-1, 1);

			var body = _player.Body;

			if (direction != Vector2.Zero)
			{
				direction.Normalize();
				// Each axis is capped by its share of the normalised direction: Up alone gives
				// (0.707, 0.707), so the combined speed stays at PlayerMaxSpeed; Up with Right
				// gives (0, 2), normalised to (0, 1), so X gets a cap of 0.
				body.MaxSpeedX = Math.Abs(direction.X) * GameVariation.PlayerMaxSpeed;
				body.MaxSpeedY = Math.Abs(direction.Y) * GameVariation.PlayerMaxSpeed;
				body.Accelerate(direction.X * GameVariation.PlayerMaxSpeed, direction.Y * GameVariation.PlayerMaxSpeed);

				_player.IsoObject.Facing = IsoEngine.GetFacing(direction.X, direction.Y, _player.IsoObject.Facing, 4);
				_player.IsoObject.SetAnimation("WALK");

				// While walking a step sound plays every 16 updates; the idle branch sets the
				// counter to 0, so the first step after standing still sounds at once.
				_walkSoundCounter--;

				if (_walkSoundCounter <= 0)
				{
					_walkSoundCounter = WALK_SOUND_DELAY;
					SoundManager.PlaySound(SoundManager.SFX.Step1, 40);
				}
			}
			else if (_player.IsoObject.Anim.ID != "DEFAULT")
			{
				_player.IsoObject.SetAnimation("DEFAULT", true);
				_walkSoundCounter = 0;
			}
		}

		/// <summary>
		/// Moves the room's bodies, follows them with their scene entities, runs the gates and the proximity animations.
		/// </summary>
		private void UpdateRoom()
		{
			// The physics step comes first so the scene entities, refreshed next, show the bodies'
			// new positions.
			P2D.World.Update();
			_objects.RefreshIso();
			_player.RefreshIso();
			_gates.Refresh(false);

			foreach (var item in _proximityAnimations)
			{
				var range = int.Parse(item.UserData["ProximityAnimateRange"]);
				var near = P2D.World.GetDistanceBetweenPoints(_player.Body.X, _player.Body.Y, item.IsoObject.Position.X, item.IsoObject.Position.Y) <= range;

				if (near && item.IsoObject.Anim.ID != "PROXIMITY")
				{
					item.IsoObject.SetAnimation("PROXIMITY");

					// ProximityAnimateSoundOnce holds bool.ToString() from AddObject; "True"
					// becomes "Played" after the first sound so the sound is skipped later, while
					// "False" plays on every entry. The sound plays only when the animation
					// switches, once per entry into range.
					if (item.UserData["ProximityAnimateSoundOnce"] != "Played")
						SoundManager.PlaySound(Enum.Parse<SoundManager.SFX>(item.UserData["ProximityAnimateSound"]));

					if (item.UserData["ProximityAnimateSoundOnce"] == bool.TrueString)
						item.UserData["ProximityAnimateSoundOnce"] = "Played";
				}
				else if (!near && item.IsoObject.Anim.ID == "PROXIMITY")
				{
					item.IsoObject.SetAnimation("DEFAULT");
				}
			}

			// Visited rooms as a percentage: 30 visited of 120 rooms gives 30 / 1.2 = 25.
			_roomsVisited = (int)(MapManager.MapData.Rooms.CountVisited() / (MapManager.MapData.RoomCount / 100f));
		}

		/// <summary>
		/// Walking into an open doorway leaves the room through that door.
		/// </summary>
		private void CheckDoors()
		{
			var body = _player.Body;
			// Matches the non-solid doorway pieces from AddWalls, which carry the door index in
			// UserData["DOOR"]; an empty ID means the player is in no doorway.
			var doorID = P2D.World.GetAreaBlockEntityByKey("DOOR", (int)body.X, (int)body.Y, body.SizeX, body.SizeY);

			if (doorID == string.Empty)
				return;

			var door = MapManager.CurrentRoom.Doors[int.Parse(P2D.World.EntityList.GetByID(doorID).UserData["DOOR"])];

			// A door with no destination leads nowhere, and the main gate ends the game instead of
			// changing room.
			if (door.Destination == string.Empty)
				return;

			if (door.GateType == GateType.Main)
			{
				StartEnding(door);
				return;
			}

			// LeaveRoom runs while MapManager still has the old room, then the destination door
			// index waits for the ChangingRoom state.
			LeaveRoom();
			MapManager.SetCurrentRoom(door.Destination);
			_destinationDoorIndex = door.DestinationIndex;
			_state = GameLoopState.ChangingRoom;
			_stateCounter = 6;
		}

		/// <summary>
		/// Standing on the trap door opens it after a moment, and the player falls to the room below.
		/// </summary>
		private void CheckTrapDoor()
		{
			if (_trapDoor == null)
				return;

			// A bodiless P2DEntity with the trap door's footprint serves only for the overlap
			// test.
			var onTrapDoor = P2D.World.EntitiesIntersect(_player.Body, new P2DEntity(string.Empty, _trapDoor.IsoObject.Position.X, _trapDoor.IsoObject.Position.Y, _trapDoor.IsoObject.SizeX, _trapDoor.IsoObject.SizeY));

			// Stepping off resets the timer, so the player must stand on it 40 updates in a row.
			if (!onTrapDoor)
			{
				_trapDoorTimer = 0;
				return;
			}

			_trapDoorTimer++;

			// At 20 updates the trap door shows as open; at 40 the player falls.
			if (_trapDoorTimer == 20)
				_trapDoor.IsoObject.SetAnimation("OPEN");

			if (_trapDoorTimer < 40)
				return;

			// Fall to the room below, landing where the trap door says
			var landing = new Point2(_trapDoor.UserData["Landing"]);
			// The player keeps facing the same way in the room below.
			var facing = _player.IsoObject.Facing;

			LeaveRoom();
			MapManager.SetCurrentRoom(_trapDoor.UserData["Destination"]);
			_destinationDoorIndex = 0;
			// BuildRoom clears the physics world, so the player has to be added after it.
			BuildRoom();
			AddPlayer(landing.X, landing.Y, facing);

			_player.IsoObject.Visible = false;
			// The fall frames start at the facing's block of the WALK animation; with no WALK
			// animation the multiplier is 0.
			_fallFrameBase = (int)facing * GetPlayerFacingMultiplier();
			_fallFrame = 0;
			_fallFrameTime = 0;
			_hatFallOffset = 0;
			_hatFallFrame = 0;
			_state = GameLoopState.Falling;
			_stateCounter = FALL_TIME;
		}

		private void UpdateFall()
		{
			_fallFrameTime++;

			// The fall frame moves on every 6 updates and cycles 0 to 3; the fall lasts FALL_TIME
			// updates, then Landed for 20 more.
			if (_fallFrameTime == 6)
			{
				_fallFrameTime = 0;
				_fallFrame = (_fallFrame + 1) % 4;
			}

			_stateCounter--;

			if (_stateCounter == 0)
			{
				_player.IsoObject.Visible = true;
				_state = GameLoopState.Landed;
				_stateCounter = 20;
			}
		}

		/// <summary>
		/// The HUD's moving parts: the lives' animation and the portrait's blink.
		/// </summary>
		private void UpdateHUD()
		{
			_lifeAnim = (_lifeAnim + 1) % 32;
			_playerLargeBlinkCounter++;

			// After 200 updates the portrait shows frame 2 for ten updates, then frame 1, and the
			// counter restarts from a random value so blinks come at uneven times.
			if (_playerLargeBlinkCounter > 200)
				_playerLargeFrameIndex = 2;

			if (_playerLargeBlinkCounter > 210)
			{
				_playerLargeFrameIndex = 1;
				_playerLargeBlinkCounter = GameHelper.GetRandomInt(0, 100);
			}
		}

		#endregion

		#region HUD

		/// <summary>
		/// The parts of the large character texture: three portrait frames, the skeleton and the health line.
		/// </summary>
		private void RefreshHUDCharacterRectangles()
		{
			// The texture holds 48 by 60 cells: portrait frames from x 0 by frame index, the
			// skeleton at x 144, and the health line in the row at y 60.
			_playerLargeSource = new Rectangle(_playerLargeFrameIndex * 48, 0, 48, 60);
			_playerLargeDest = new Rectangle(_hudRightPos + 10, 196, 48, 60);
			_skeletonLargeSource = new Rectangle(144, 0, 48, 60);
			_skeletonLargeDest = _playerLargeDest;
			_healthLineSource = new Rectangle(0, 60, 48, 4);
			// The width is 48 scaled by health, multiplied before dividing: half of MAX_HEALTH
			// gives 24 pixels.
			_healthLineDest = new Rectangle(_hudRightPos + 10, 258, 48 * _health / MAX_HEALTH, 4);
			_healthLineColour = _health > 60 ? 12 : _health > 30 ? 14 : 10;
			// At full health the skeleton is fully transparent and it shows more as health falls,
			// blending over the portrait.
			_healthSkeletonColour = Color.White * (1f - _health / (float)MAX_HEALTH);
		}

		/// <summary>
		/// Reflections of the room's mirrors; the shipped rooms have none.
		/// </summary>
		private EntityList SetupMirrorReflection()
		{
			// Callers get an empty list, so no reflection entities are added.
			return new EntityList();
		}

		#endregion
	}
}
